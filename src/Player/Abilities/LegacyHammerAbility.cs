/*
 * Hammer ability whose combo Resource, created at initialization, adds extra movement steps, and
 * whose weapon resource is the avatar's actions.
 */
using BeastBreaker.Resources;
using BeastBreaker.Roguelike.Prototype;
using UnityEngine;

namespace BeastBreaker.Player.Abilities
{
    public class LegacyHammerAbility : LegacyPlayerAbility
    {
        // Components
        [Header("Hammer")]
        [Tooltip("Gives X extra steps to move range per Inertia")]
        public int extraStepsMultiplier;

        public Resource combo { get; set; }

        // Methods
        public override void Initialize(Avatar avatar, bool isUpgraded,
            Data.LegacyAbilityVariableData variableData)
        {
            base.Initialize(avatar, isUpgraded, variableData);
            combo = new Resource(0, 5);
        }

        public override Variable GetSteps()
        {
            Variable steps = base.GetSteps();

            // Only a positive base is boosted, so the default -1 stays -1; e.g. base 3, combo 2
            // and multiplier 1 give 5 steps.
            if (steps.value > 0)
            {
                steps.value += combo * extraStepsMultiplier;
            }

            return steps;
        }

        public override int GetWeaponResourceCount()
        {
            return targetAvatar.actions;
        }
    }
}
