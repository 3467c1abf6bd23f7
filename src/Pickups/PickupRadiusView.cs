/*
 * Draws a pickup radius as a scaled circle and tweens it to the avatar's modified pickup radius in
 * world units. It refreshes whenever the run's radius modifiers change. When it sits under a
 * projectile it starts hidden and appears once that projectile finishes a move.
 */
using System.Threading.Tasks;
using BeastBreaker.Roguelike.Prototype;
using DG.Tweening;
using UnityEngine;

namespace BeastBreaker.Pickups
{
    public class PickupRadiusView : MonoBehaviour
    {
        private Projectile projectile;

        private AvatarState avatarState => RoguelikeToolbox.I.gameState.runState.avatar;

        private void Awake()
        {
            projectile = GetComponentInParent<Projectile>();
            if (projectile != null)
            {
                gameObject.SetActive(false);
                projectile.onEndMove += OnProjectileEndMove;
            }

            avatarState.pickupRadiusModifiers.onChange += OnPickupRadiusModifiersChanged;
            // Starting at zero scale makes the first update grow the circle in over 0.2 seconds.
            transform.localScale                       =  Vector3.zero;
            UpdatePickupRadiusView();
        }

        private void OnDestroy()
        {
            // Only unsubscribes while the toolbox still exists, since
            // avatarState is reached through the toolbox.
            if (RoguelikeToolbox.I != null)
            {
                avatarState.pickupRadiusModifiers.onChange -= OnPickupRadiusModifiersChanged;
            }

            if (projectile != null)
            {
                projectile.onEndMove -= OnProjectileEndMove;
            }
        }

        private void OnPickupRadiusModifiersChanged()
        {
            UpdatePickupRadiusView();
        }

        private async Task OnProjectileEndMove(Projectile projectile, MovePath movePath)
        {
            gameObject.SetActive(true);
        }

        private void UpdatePickupRadiusView()
        {
            if (FightManager.I != null && FightManager.I.avatar != null)
            {
                // Kills any running scale tween so that quick successive modifier changes don't
                // compete over the scale.
                transform.DOKill();
                // For example, a modified radius of 3 steps with a step size of 16 tweens to a
                // scale of 48.
                transform.DOScale(Vector3.one * avatarState.pickupRadiusModifiers.Calculate(FightManager.I.avatar.startingPickupRadius) *
                                  BBToolbox.I.gameSettings.stepSize, 0.2f);
            }
        }
    }
}
