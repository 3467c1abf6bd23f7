/*
 * Passes when the projectile overlaps any active attack of the current beast. When the data has no
 * projectile, the target avatar's entity is checked instead.
 */
using BeastBreaker.Systems;
using BeastBreaker.Beasts;

namespace BeastBreaker.Roguelike.Prototype.Abilities.Conditions
{
    public class IsInBeastAttackZoneCondition : BattleAbilityCondition
    {
        protected override bool EvaluateCondition(BattleAbilityConditionData conditionData)
        {
            Entity entity;
            if (conditionData.projectile != null)
            {
                entity = conditionData.projectile.entity;
            } else {
                entity = targetAvatar.entity;
            }
            foreach (var beastAttack in VoSingleton<FightManager>.I.beast.GetAllActiveAttacks())
            {
                // Refreshes each attack's set of overlapping entities before querying it; the loop
                // returns at the first attack that overlaps.
                beastAttack.EvaluateAllOverlappingEntities();
                if (beastAttack.IsOverlappingEntity(entity))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
