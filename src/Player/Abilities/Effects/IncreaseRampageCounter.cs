/*
 * Raises the fight manager's flee counter by a configured amount, one by default, each time the
 * effect executes.
 */
using System.Threading.Tasks;
using BeastBreaker.Roguelike.Prototype.Abilities;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class IncreaseRampageCounter : UniversalBattleAbilityEffect
    {
        public AbilityVariableReference amount = new AbilityVariableReference(1);

        protected override async Task Execute()
        {
            await FightManager.I.flee.Gain(amount.currentValue);
        }
    }
}
