/*
 * Tile modifier that draws an overlay. Unless its part is a redirect entity, it also adds
 * bonusDamage to each attack on that part and stamps a label, and it removes itself when the part
 * dies.
 */
using System.Threading.Tasks;
using BeastBreaker.Battle.Companions;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Battle.TileModifiers
{
    public class CrackedModifier : TileModifier
    {
        [SerializeField] private int bonusDamage;
        
        [SerializeField] private MeshGenerator meshGenerator;

        protected override void StartEvents()
        {
            CreateOverlay(meshGenerator);
            
            if (isRedirectEntity) return;

            beastPart.entity.onAttacked += OnAttacked;
            beastPart.entity.onDie += OnDied;
        }
        
        protected override void StopEvents()
        {
            // Only the part's entity events were subscribed, so unlike the regrow modifiers this
            // needs no beast check.
            if (beastPart == null || isRedirectEntity) return;
            
            beastPart.entity.onAttacked -= OnAttacked;
            beastPart.entity.onDie -= OnDied;
        }

        private async Task OnAttacked(AttackRecord record)
        {
            // Attacks from a BattleCompanion get neither the bonus nor the stamp.
            if (record.attacker is BattleCompanion) return;
            
            // Adds to the damage carried by the attack record before the stamp is shown.
            await record.damage.Gain(bonusDamage);
            BBToolbox.I.stamps.Stamp(
                "CRACKED",
                Color.yellow,
                transform.position,
                BBToolbox.I.visualSettings.genericStamp,
                bounds: FightManager.I.arena.bounds
            );
        }

        private async Task OnDied(DeathRecord record)
        {
            beastPart.RemoveTileModifier(this);
        }
    }
}
