/*
 * Spawns a swarm effect at the player's avatar and plays its sound. After swarmTime it applies two
 * configured status effects with their values, then waits a short closing delay.
 */
using System.Threading.Tasks;
using BeastBreaker.Player;
using BeastBreaker.Player.StatusEffects;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Battle.Companions
{
    public class CinnabarBattleCompanion : BattleCompanion
    {
        [SerializeField] [FMODUnity.EventRef] private string swarmSound;
        [SerializeField] private GameObject swarmEffect;
        [SerializeField] private float preDelay = 0.1f;
        [SerializeField] private StatusEffect statusEffectPrefab1;
        [SerializeField] private int statusEffectValue1;
        [SerializeField] private StatusEffect statusEffectPrefab2;
        [SerializeField] private int statusEffectValue2;
        [SerializeField] private float swarmTime = 3;
        [SerializeField] private float postDelay = 0.2f;

        public override async Task Execute()
        {
            // Marked used before any delay, so listeners update immediately.
            isUsed = true;
            await Await.Seconds(preDelay);
            var avatar = FightManager.I.avatar;
            Object.Instantiate(swarmEffect).transform.position = avatar.transform.position;
            SoundController.I.PlayOneShot(swarmSound);
            await Await.Seconds(swarmTime);
            // Status effects land only after the whole swarm time, about 3.1s after Execute starts
            // with defaults (0.1 pre plus 3 swarm).
            avatar.AddStatusEffect(statusEffectPrefab1, statusEffectValue1);
            avatar.AddStatusEffect(statusEffectPrefab2, statusEffectValue2);
            // Callers awaiting Execute wait roughly 3.3s in total with default values.
            await Await.Seconds(postDelay);
        }
    }
}
