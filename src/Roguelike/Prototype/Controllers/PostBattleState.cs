/*
 * Handles the return from a battle scene. A loss hands off to the controller's defeat popup.
 * Otherwise every equipped, destructible weapon loses one durability, the results view is shown,
 * and its continue event leads on to PerformActivityState. The handler is added in Enter and
 * removed in Exit, so repeated visits don't stack handlers.
 */
using System.Linq;
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype.Controllers
{
    public class PostBattleState : MonoBehaviourFsmState<PrototypeController>
    {
        [SerializeField]
        private Views.PostBattleView view;

        private EndCondition endCondition;

        public void Init(EndCondition endCondition)
        {
            this.endCondition = endCondition;
        }

        public override void Enter()
        {
            RunState runState = RoguelikeToolbox.I.gameState.runState;
            // A fleeing beast or a quit also counts as a loss, not only an empty health bar or a dead
            // avatar.
            if (runState.avatar.health.isEmpty || this.endCondition == EndCondition.AvatarDied || this.endCondition == EndCondition.BeastFlee || this.endCondition == EndCondition.PlayerQuit)
            {
                this.context.OnPlayerDefeated();
                return;
            }

            // Empty slots in equippedWeapons are null and are skipped.
            foreach (WeaponPart weapon in runState.inventory.equippedWeapons)
            {
                if (weapon == null || weapon.isIndestructible)
                    continue;
                weapon.LoseDurability(1);
            }

            // The four numbers are passed as zero; only the weapons array carries data.
            this.view.Show(new Views.PostBattleView.Data(0, 0, 0, 0, runState.inventory.equippedWeapons.ToArray()));

            this.view.onContinue += this.OnContinue;
        }
        public override void Exit()
        {
            this.view.onContinue -= this.OnContinue;
        }

        private void OnContinue()
        {
            // The battle cell's activity then reaches the Battle case, which records it and moves
            // on to PostActivityState.
            this.context.GoToState<PerformActivityState>();
        }
    }
}
