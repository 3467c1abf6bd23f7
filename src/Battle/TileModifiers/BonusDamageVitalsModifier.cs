/*
 * Bonus tile that, once resolved, attacks each living vital of its beast for damageAmount, three
 * by default, naming itself as the dealer. It then reports the trigger.
 */
using System.Threading.Tasks;
using BeastBreaker.Records;

namespace BeastBreaker.Battle.TileModifiers
{
    public class BonusDamageVitalsModifier : BaseBonusModifier, IDamageDealer
    {
        public int damageAmount = 3;
        
        public string damageDealerName => "Damage Vitals Tile";
        
        protected override async Task OnDamaged(DamageRecord record)
        {
            if (isResolved) return;
            await base.OnDamaged(record);

            foreach (var tile in beastPart.beast.vitals)
            {
                // Dead vitals are skipped, and the hits land one after another because each is
                // awaited.
                if (tile.entity.isAlive)
                {
                    await tile.entity.AttackAndDamage(damageAmount, this);
                }
            }
            
            await RegisterTrigger(record);
        }
    }
}
