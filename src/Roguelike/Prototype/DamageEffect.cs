/*
 * Recurring passive effect that first picks its targets when triggered: the player's avatar, every
 * vital core of the beast, or one random core. It then either deals a fixed amount of damage to
 * each target or kills each one, crediting the relic as the source. Targets are handled one after
 * another, each awaited before the next.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.Beasts.Battle;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Battle.Miniswitch.Views;
using BeastBreaker.Records;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Roguelike.Prototype
{
    public class DamageEffect : RecurringPassiveEffect
    {
        [SerializeField] Target target;
        [SerializeField] DamageType damageType; 
        public enum Target { Player, AllVitalCores, RandomVitalCore }
        public enum DamageType { FixedAmount, Kill }

        /// <summary>
        /// Used only by FixedAmount. Kill ignores it.
        /// </summary>
        [SerializeField, ShowIfEnum("damageType", nameof(DamageType.FixedAmount))] int amount = 5;
        public override async Task OnTrigger()
        {
            var beastEntities = new List<Entity>();
            switch (target)
            {
                case Target.Player:
                    beastEntities.Add(VoSingleton<FightManager>.I.avatar.entity);
                    break;
                case Target.AllVitalCores:
                case Target.RandomVitalCore:
                    // Both core targets start from the full list of the beast's vitals.
                    beastEntities.AddRange(VoSingleton<FightManager>.I.beast.vitals.Select(td => td.entity));
                    break;
            }

            // RandomVitalCore narrows that list to one picked entity.
            if (target == Target.RandomVitalCore)
            {
                var entity = VoHelp.PickRandom(beastEntities);
                beastEntities.Clear();
                beastEntities.Add(entity);
            }

            switch (damageType)
            {
                case DamageType.FixedAmount:
                    foreach (var entity in beastEntities)
                    {
                        // Awaiting each hit keeps attacks in sequence, so one finishes before the
                        // next starts.
                        await entity.AttackAndDamage(amount, relic);
                    }
                    break;
                case DamageType.Kill:
                    foreach (var entity in beastEntities)
                    {
                        await entity.Die(relic, false); 
                    }
                    break;
            }
        }
    }
}
