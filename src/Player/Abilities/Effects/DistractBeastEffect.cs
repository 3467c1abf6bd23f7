/*
 * Cancels one or more of the beast's pending attacks and, if any were cancelled, shows a distract
 * alert. The mode chooses the targets. All cancels every attack the beast reports. Random cancels
 * one active attack. Hit cancels the first cancellable attack tied to an entity the projectile
 * hit. The alert is started without awaiting it, so the effect finishes before the alert does.
 */
using BeastBreaker.Beasts;
using BeastBreaker.Player.Abilities.Config;
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Roguelike.Prototype.Abilities;
using BeastBreaker.Roguelike.Prototype.Gates;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class DistractBeastEffect : UniversalBattleAbilityEffect
    {
        /// <summary>
        /// Random is the default set on the field below.
        /// </summary>
        public enum CancelMode { All, Random, Hit }
        [SerializeField] private CancelMode cancelMode = CancelMode.Random;

        protected override async Task Execute(PlayerAbilityTrigger trigger, Projectile projectile = null, ImpactRecord impact = null, MovePath path = null, AreaOfEffect aoe = null, int stepCount = 0)
        {
            bool shouldShowDistractToast = false;

            switch (cancelMode)
            {
                case CancelMode.All:
                    // Cancels every attack regardless of isActive; the alert shows as long as the
                    // beast reports at least one attack.
                    foreach (var att in VoSingleton<FightManager>.I.beast.GetAllAttacks())
                    {
                        att.Cancel();
                        shouldShowDistractToast = true;
                    }
                    break;
                case CancelMode.Random:
                    // Only active attacks are eligible; with none, nothing is cancelled and no
                    // alert shows.
                    var options = VoSingleton<FightManager>.I.beast.GetAllAttacks().Where(x => x.isActive).ToArray();

                    if (options.Length != 0)
                    {
                        var att = options.PickRandom();
                        att.Cancel();
                        shouldShowDistractToast = true;
                    }
                    break;
                case CancelMode.Hit:
                    // Hit mode needs impact data; without it an error is logged and nothing is
                    // cancelled.
                    if (impact == null)
                    {
                        Debug.LogError($"{nameof(DistractBeastEffect)} cancelMode is set to {nameof(CancelMode.Hit)} but is not being used in the OnProjectileImpact event.");
                        break;
                    }

                    foreach (var entity in impact.hitEntities)
                    {
                        // Only an attack that lists this entity among its attacking entities and
                        // is both able to attack and visible qualifies.
                        var att = VoSingleton<FightManager>.I.beast.GetAllAttacks().FirstOrDefault(a => a.attackingEntities.Contains(entity) && a.canAttack && a.isVisible);

                        if (att != null)
                        {
                            shouldShowDistractToast = true;
                            att.Cancel();
                            // Leaves the entity loop, so at most one attack is cancelled per
                            // execution even when several hit entities qualify.
                            break;
                        }
                    }
                    break;
            }

            if (shouldShowDistractToast)
            {
                // Fire-and-forget, so the effect's task does not wait for the alert.
                AsyncUtils.FireAndForget(() => RoguelikeToolbox.I.run.ui.alerts.ShowDistract());
            }
        }
    }
}
