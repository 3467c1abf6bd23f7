/*
 * Checked for each hit entity. Any beast core passes, but with onlyVitalCores set, only cores
 * whose TileData marks them vital pass.
 */
using BeastBreaker.Beasts.Tiles;

namespace BeastBreaker.Roguelike.Prototype.Abilities.Conditions
{
    public class ImpactCoreCondition : RestrictedTargetBattleAbilityCondition
    {
        public bool onlyVitalCores;
        
        protected override bool EvaluateCondition(Entity entity, BattleAbilityConditionData conditionData)
        {
            if (onlyVitalCores)
            {
                return entity.isBeastCore && entity.GetComponent<TileData>().isVital;
            }
            return entity.isBeastCore;
        }
    }
}
