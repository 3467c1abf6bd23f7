/*
 * Bonus tile that, once resolved, adds inertia to those of the avatar's weapon abilities that use
 * it. It then stamps a green label and reports the trigger.
 */
using System.Threading.Tasks;
using BeastBreaker.Records;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Battle.TileModifiers
{
    public class BonusInertiaModifier : BaseBonusModifier
    {
        [SerializeField] private int amount = 2;
        
        protected override async Task OnDamaged(DamageRecord record)
        {
            if (isResolved) return;
            await base.OnDamaged(record);
            
            var playerAbilities = FightManager.I.avatar.weapon.playerAbilities;
            foreach (var ability in playerAbilities)
            {
                // Abilities that do not use inertia are left unchanged.
                if (ability.usesInertia)
                {
                    // Each gain is started without being awaited, so the stamp and the trigger go
                    // ahead before the gains finish.
                    AsyncUtils.FireAndForget(() => ability.inertia.Gain(amount));
                }
            }
            
            BBToolbox.I.stamps.Stamp(
                "+Inertia!",
                Color.green,
                transform.position,
                BBToolbox.I.visualSettings.genericStamp,
                bounds: FightManager.I.arena.bounds
            );
            
            await RegisterTrigger(record);
        }
    }
}
