/*
 * Fills the battle companion list from the avatar, spawning one pooled CompanionView per companion
 * and hiding the header when there are none.
 */
using BeastBreaker.Player;

namespace BeastBreaker.Battle.Companions {
    using UnityEngine;

    public class CompanionsView : MonoBehaviour {
        [SerializeField] private GameObject header;

        [SerializeField] private PrefabPool companionPool;

        public void Init(BeastBreaker.Player.Avatar avatar) {
            header.SetActive(avatar.companions.Count > 0);

            foreach (var companion in avatar.companions) {
                companionPool.Spawn<CompanionView>().Init(companion);
            }
        }
    }
}
