/*
 * Plays a staggered scan over the current beast's living cores, then places a tile modifier on
 * every core. It then holds for a final delay before the returned task finishes.
 */
using System.Threading.Tasks;
using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Data;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Battle.Companions
{
    public class AlchemillaBattleCompanion : BattleCompanion
    {
        [SerializeField] [FMODUnity.EventRef] private string scanSound;
        [SerializeField] private TileModifier tileModifierPrefab;
        [SerializeField] private GameObject scanEffectPrefab;
        [SerializeField] private float preDelay = 0.2f;
        [SerializeField] private float midDelay = 0.05f;
        [SerializeField] private float postDelay = 2;

        public override async Task Execute()
        {
            // Set before the first await, so onUsedChanged listeners see the companion as spent as
            // soon as Execute starts.
            isUsed = true;
            await Await.Seconds(preDelay);
            var beast = FightManager.I.beast;
            foreach (var core in beast.allCores)
            {
                if (core.entity.isAlive)
                {
                    var explosion = Object.Instantiate(scanEffectPrefab);
                    explosion.transform.position = core.tile.GetCenter();
                    SoundController.I.PlayOneShot(scanSound);
                    // Staggers the effects: with midDelay 0.05 and three living cores, the last
                    // one spawns about 0.1s after the first.
                    await Await.Seconds(midDelay);
                }
            }

            // Unlike the scan loop, this applies the modifier to every core with no isAlive check.
            foreach (var core in beast.allCores) core.AddTileModifier(tileModifierPrefab);

            await Await.Seconds(postDelay);
        }
    }
}
