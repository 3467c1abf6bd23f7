/*
 * Fires an animator trigger on the player avatar's view and then cancels the view's squash and
 * stretch. The trigger is either a fixed one or one of two chosen by which way the avatar faces.
 * Every execution first logs a warning that names this effect, with the component as context. The
 * effect acts on the fight manager's avatar rather than on the effect's target avatar.
 */
using System.Threading.Tasks;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class PlayAvatarAnimationEffect : UniversalBattleAbilityEffect
    {
        private enum PlayerAvatarAnimationMode
        {
            Trigger,
            TriggerBasedOnFacing
        }

        [SerializeField]
        private PlayerAvatarAnimationMode mode = PlayerAvatarAnimationMode.TriggerBasedOnFacing;

        [SerializeField]
        [ShowIfEnum("mode", nameof(PlayerAvatarAnimationMode.TriggerBasedOnFacing))]
        private string leftTrigger = "SwingSwordUp";
        
        [SerializeField]
        [ShowIfEnum("mode", nameof(PlayerAvatarAnimationMode.TriggerBasedOnFacing))]
        private string rightTrigger = "SwingSwordDown";
        
        [SerializeField]
        [ShowIfEnum("mode", nameof(PlayerAvatarAnimationMode.Trigger))]
        private string trigger;

        protected override void Awake()
        {
            base.Awake();
        }

        protected override async Task Execute()
        {
            Debug.LogWarning("Calling PlayerAvatarAnimationEffect, which is deprecated!", this);

            switch (this.mode)
            {
                case PlayerAvatarAnimationMode.Trigger:
                    FightManager.I.avatar.view.animator.SetTrigger(trigger);
                    break;
                case PlayerAvatarAnimationMode.TriggerBasedOnFacing:
                    // Facing right uses rightTrigger and otherwise leftTrigger. With the defaults,
                    // that is SwingSwordDown when facing right and SwingSwordUp when facing left.
                    FightManager.I.avatar.view.animator.SetTrigger(FightManager.I.avatar.view.IsFacingRight()
                        ? this.rightTrigger
                        : this.leftTrigger);
                    break;
            }

            // Runs after either branch, so squash and stretch is cancelled in both modes.
            FightManager.I.avatar.view.CancelSquashAndStretch();
        }
    }
}
