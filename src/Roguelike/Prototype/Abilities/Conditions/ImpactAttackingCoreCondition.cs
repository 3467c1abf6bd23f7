/*
 * Checked for each hit entity. It passes when the entity is a beast core and any of its beast's
 * attacks is active, enabled and not cancelled, and lists that entity among its attacking
 * entities.
 */
using System.Linq;
using BeastBreaker.Beasts.Parts;

namespace BeastBreaker.Roguelike.Prototype.Abilities.Conditions
{
    public class ImpactAttackingCoreCondition : RestrictedTargetBattleAbilityCondition
    {
        protected override bool EvaluateCondition(Entity entity, BattleAbilityConditionData conditionData)
        {
            var core = entity.GetComponent<BeastCore>();
            if (core == null)
                return false;
            return core.beast.GetAllAttacks().Any(attack => attack.isActiveAndEnabled && !attack.wasCancelled && attack.attackingEntities.Contains(entity));
        }
    }
}
