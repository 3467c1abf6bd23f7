/*
 * Collects pickups around the avatar while its projectile travels. The component's enabled flag is
 * off after Awake, turned on when a move starts and off when it ends. Each step the projectile
 * takes runs TryPickup, which finds colliders on the pickup layer within the avatar's pickup
 * radius, converted from grid steps to world units. It awaits each pickup's PickUp and then raises
 * onPickupCollected.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.Player;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker.Pickups
{
    public class PickupCollector : MonoBehaviour
    {
        public event Action<Pickup> onPickupCollected;

        public LayerMask pickupMask;

        /// <summary>
        /// The radius in grid steps: the avatar's starting radius run through the modifiers of the
        /// current run.
        /// </summary>
        public int pickupRadius =>
            avatarState.pickupRadiusModifiers.Calculate(FightManager.I.avatar.startingPickupRadius);

        public float worldRadius => pickupRadius * BBToolbox.I.gameSettings.stepSize;

        private Avatar                avatar;
        private Collider2D[]          overlap;
        private AvatarState           avatarState => RoguelikeToolbox.I.gameState.runState.avatar;

        private void Awake()
        {
            avatar                         = GetComponent<Avatar>();
            avatar.projectile.onStartMove += OnProjectileStartMove;
            avatar.projectile.onEndMove   += OnProjectileEndMove;
            avatar.projectile.onTakeStep  += OnProjectileTakeStep;
            avatar.onAbilityEnd           += OnAbilityEnd;

            // A fixed buffer of ten, so overlaps beyond the tenth in a single check are not
            // returned.
            overlap = new Collider2D[10];
            enabled = false;
        }

        private void OnDestroy()
        {
            avatar.projectile.onStartMove -= OnProjectileStartMove;
            avatar.projectile.onEndMove   -= OnProjectileEndMove;
            avatar.onAbilityEnd           -= OnAbilityEnd;
        }

        private void OnProjectileStartMove(Projectile projectile)
        {
            enabled = true;
        }

        private void OnProjectileEndMove(Projectile projectile, MovePath arg)
        {
            enabled = false;
        }

        private async Task OnAbilityEnd(Ability ability)
        {
            // Pushes pending transform changes into the physics world so the next overlap query
            // sees current positions.
            Physics2D.SyncTransforms();
        }

        private async Task OnProjectileTakeStep(Projectile projectile, int stepsMoved, MovePath movePath)
        {
            await TryPickup();
        }

        public async Task TryPickup()
        {
            var overlapCount = Physics2D.OverlapCircleNonAlloc(transform.position, worldRadius, overlap, pickupMask.value);
            if (overlapCount > 0)
            {
                for (var i = 0; i < overlapCount; i++)
                {
                    var pickup = overlap[i]
                        .gameObject.GetComponent<Pickup>();
                    if (pickup != null)
                    {
                        // Each pickup is awaited before the next one is handled, so collection
                        // follows overlap order.
                        await pickup.PickUp(avatar.entity);
                        onPickupCollected?.Invoke(pickup);
                    }
                }
            }
        }
    }
}
