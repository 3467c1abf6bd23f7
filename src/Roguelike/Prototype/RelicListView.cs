/*
 * Shows a list of relics by despawning all pooled views and spawning one RelicView per relic, once
 * when the list is set and again each time the list raises onListChanged.
 */
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype
{
    public class RelicListView : MonoBehaviour
    {
        [SerializeField] private ObjectPool viewPool;
        public VoList<Relic> relics { get; private set; }
        
        public void SetRelics(VoList<Relic> relics)
        {
            this.relics = relics;
            relics.onListChanged += RefreshList;
            RefreshList();
        }

        private void RefreshList()
        {
            viewPool.DespawnAll();
            foreach (Relic r in relics)
            {
                viewPool.Spawn<RelicView>().SetRelic(r);
            }
        }
    }
}
