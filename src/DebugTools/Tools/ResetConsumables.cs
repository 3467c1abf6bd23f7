/*
 * A one-shot debug tool that marks each of the avatar's consumables as unused for the current
 * turn.
 */
using UnityEngine;
using Galnefen;

namespace BeastBreaker.DebugTools.Tools
{
    public class ResetConsumables : DebugTool
    {
        public override string name => "Reset Consumables";

        public override bool isToggle => false;

        public override void Execute()
        {
            foreach(var consumable in FightManager.I.avatar.consumables)
            {
                // Clearing this flag is all the tool does; turn state and charges are left as they
                // are.
                consumable.ability.usedThisTurn.value = false;
            }
        }

        public ResetConsumables(DebugToolViewController viewController) : base(viewController)
        {

        }
    }
}
