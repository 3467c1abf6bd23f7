using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Battle.Companions;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Battle.TileModifiers
{
    /// <summary>
    /// Bonus tile that, when the player hits it, spawns an area blast damaging every entity it
    /// overlaps.
    /// </summary>
    public class ExplosiveModifier : BaseBonusModifier
    {
        [SerializeField] private AreaOfEffect aoePrefab;
        [SerializeField] private int damage = 1;
        
        protected override async Task OnDamaged(DamageRecord record)
        {
            // Player must physically hit Explosive for it to work. If it's destroyed by a Companion, the damage is
            // counted, but the AOE doesn't trigger
            if (record.attacker is BattleCompanion) return;
            
            if (isResolved) return;
            await base.OnDamaged(record);
         
            // Without impact data the blast sits at the tile center facing up; with it, it follows
            // the hit point and incoming direction.
            var aoe = Instantiate(aoePrefab);
            aoe.impact = record.impact;
            
            if (aoe.impact != null)
            {
                aoe.transform.position = record.impact.pos;
                aoe.transform.up = record.impact.preImpactDir;
            }
            else
            {
                aoe.transform.position = beastPart.tile.GetCenter();
                aoe.transform.up = Vector3.up;
            }
            // Scale is reset so the prefab's own scale does not change the blast radius.
            aoe.transform.localScale = Vector3.one;
            aoe.onAddEntities += OnAoeOverlap;
            
            await aoe.FlashAndDie();
            
            // Importantly, the AOE damage happens AFTER the bonus tile is destroyed. This means it doesn't retrigger on
            // other bonus tiles, as "isResolved" will be true. If the behaviour needs to change, you can set
            // "isResolved" to false here after "await aoe.FlashAndDie();"
            
            await RegisterTrigger(record);
        }
        
        /// <summary>
        /// Each overlapped entity is damaged in turn, awaiting each before the next.
        /// </summary>
        private async Task OnAoeOverlap(List<Entity> entities)
        {
            foreach (var entity in entities)
            {
                await entity.AttackAndDamage(damage, null);
            }
        }
    }
}
