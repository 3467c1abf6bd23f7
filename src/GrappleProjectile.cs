/*
 * Shows a rope from a projectile back to its shooter, and reels the shooter in once the projectile
 * stops. Enabling subscribes to the projectile's start and end events, and disabling removes them.
 * The start event sets isMoving, which gates the rope update in LateUpdate. The end event tweens
 * the shooter to the path end, tries a pickup at each tween step, and clears isMoving only after
 * the tween completes.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using DG.Tweening;
using Galnefen.Attributes;
using Galnefen;
using UnityAsync;
using BeastBreaker.Pickups;

namespace BeastBreaker
{
    public class GrappleProjectile : MonoBehaviour
    {

        [Cached] public Projectile projectile;

        public Transform rope;
        public Ease retractEase;
        /// <summary>
        /// Distance per second of retraction; the tween duration is distance / retractSpeed, so 500
        /// units at 100 take 5 seconds whatever the distance.
        /// </summary>
        public float retractSpeed = 100;

        private bool isMoving = false;

        void OnEnable() {
            projectile.onStartMove += OnProjectileStartMove;
            projectile.onEndMove += OnProjectileEndMove;
        }

        void OnDisable() {
            projectile.onStartMove -= OnProjectileStartMove;
            projectile.onEndMove -= OnProjectileEndMove;
        }

        /// <summary>
        /// Runs after the frame's movement, stretching the rope's x scale to the distance to the
        /// shooter and rotating it to the angle of the vector from shooter to rope.
        /// </summary>
        void LateUpdate() {
            if (!isMoving) return;

            var pos = rope.position;
            var relativeShooterPos = projectile.shooter.transform.position - pos;
            rope.localScale = new Vector3(relativeShooterPos.magnitude, 1, 1);
            rope.rotation = Quaternion.AngleAxis(VoHelp2D.GetAngle(-relativeShooterPos), Vector3.forward);
        }

        void OnProjectileStartMove(Projectile projectile) {
            isMoving = true;
        }

        /// <summary>
        /// Moves the shooter, not the projectile, from its current position to movePath.end with
        /// retractEase. Because this method awaits the tween's completion, callers awaiting
        /// onEndMove resume only after the retraction ends.
        /// </summary>
        async Task OnProjectileEndMove(Projectile projectile, MovePath movePath) {
            var shooterTrans = projectile.shooter.transform;

            float dist = ((Vector2)shooterTrans.position - movePath.end).magnitude;
            float duration = dist / retractSpeed;

            var pickupCollector = projectile.shooter.GetComponent<PickupCollector>();

            await DOTween.To(
                () => shooterTrans.position,
                async p => {
                    shooterTrans.position = p;
                    await pickupCollector.TryPickup();
                },
                (Vector3)movePath.end, duration
            ).SetEase(retractEase).WaitForCompletion();

            isMoving = false;
        }
    }
}
