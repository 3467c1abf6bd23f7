/*
 * Map effect that repairs each non-null weapon in both the equipped list and the side weapon list,
 * either fully or by the referenced amount.
 */
using BeastBreaker.Battle.Abilities;
using UnityEngine;
using UnityEngine.Serialization;

namespace BeastBreaker.Roguelike.Prototype.Abilities
{
    public class RepairEffect : MapAbilityEffect
    {
        public bool fullRepair;
        [HideIfBool(nameof(fullRepair))]
        public AbilityVariableReference amount = new (AbilityVariableReference.Mode.Variable) ;
        public override void Run()
        {
            var gameState = RoguelikeToolbox.I.gameState;
            foreach (var weapon in gameState.runState.inventory.equippedWeapons) {
                if (weapon != null) {
                    if (fullRepair) {
                        weapon.RepairFully();
                    }
                    else {
                        // amount.currentValue is read again for each weapon, so a variable-backed
                        // amount is recomputed on every repair.
                        weapon.Repair(amount.currentValue);
                    }
                }
            }
            // Side weapons get the same handling as equipped ones, including skipping null
            // entries.
            foreach (var weapon in gameState.runState.inventory.sideWeapons) {
                if (weapon != null) {
                    if (fullRepair) {
                        weapon.RepairFully();
                    }
                    else {
                        weapon.Repair(amount.currentValue);
                    }
                }
            }
        }
    }
}
