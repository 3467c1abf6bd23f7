/*
 * Passive effect that, during a battle, listens for breakables breaking on the beast and, once no
 * tile connected to the broken one is a living scale, damages each connected core by amount,
 * crediting the relic.
 */
using BeastBreaker.Records;
using System.Threading.Tasks;
using BeastBreaker.Beasts.Tiles;
using System.Linq;
using BeastBreaker.Battle;
using UnityAsync;

namespace BeastBreaker.Roguelike.Prototype
{
    public class DamageNakedCore : PassiveEffect
    {
        public int amount;

        public override async Task OnStartBattle()
        {
            FightManager.I.beast.onBreakableBreak += OnBreak;
        }
        
        public override async Task OnEndBattle()
        {
            FightManager.I.beast.onBreakableBreak -= OnBreak;
        }
        
        private async Task OnBreak(DeathRecord death)
        {
            var tile = death.targetEntity.GetComponent<Tile>();
            var neighbors = BeastUtil.GetAllConnectedTiles(FightManager.I.beast, tile);

            //dont proc while any connected scale is still intact
            if (neighbors.Where(t => t.data.type == TileType.Scale).Where(t=>t.entity.isAlive).ToList().Count != 0)
                return;
            
            // Reached only when every connected scale is dead; cores are attacked one at a time,
            // each attack awaited before the next.
            var coreEntities = neighbors.Where(t => t.data.type == TileType.Core).Select(t => t.entity);
            
            foreach (var c in coreEntities)
            {
                await c.AttackAndDamage(amount, relic);
            }

            // This 0.2 second wait runs even when no core was connected.
            await Await.Seconds(0.2f);
        }
    }
}
