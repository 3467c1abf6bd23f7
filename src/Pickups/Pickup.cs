/*
 * Base class for pickups in a fight. PickUp runs at most once per object: it disables the collider
 * and any child radius view, then passes the collecting entity to the subclass's OnPickup.
 * Subclasses can call SuckTowards to fly the pickup to a target frame by frame; it then plays the
 * sound, awaits OnSuckedUp and destroys the object. MoveTo is the eased tween that scatters a
 * pickup after it spawns.
 */
using System;
using System.Threading.Tasks;
using DG.Tweening;
using FMODUnity;
using UnityAsync;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Pickups
{
    public abstract class Pickup : MonoBehaviour
    {
        public FloatRange moveDuration;
        public bool       useBezierCurve;
        public float      suckSnap       = 20f;
        public float      bezierDuration = 0.5f;

        [EventRef]
        public string pickupSound;

        /// <summary>
        /// Set before OnPickup is awaited, so a second call that arrives while the first is still
        /// running returns early.
        /// </summary>
        private bool isPickedUp;

        protected abstract Task OnPickup(Entity entity);

        public async Task PickUp(Entity entity)
        {
            if (!CanPickup() || isPickedUp)
            {
                return;
            }

            isPickedUp = true;
            GetComponent<Collider2D>()
               .enabled = false;
            var pickupRadius = GetComponentInChildren<PickupRadiusView>();
            if (pickupRadius != null)
            {
                pickupRadius.gameObject.SetActive(false);
            }

            await OnPickup(entity);
        }

        public async void MoveTo(Vector2 position)
        {
            await transform.DOMove(position, moveDuration.Range())
                           .SetEase(Ease.OutQuart)
                           .AsyncWaitForCompletion();
        }

        protected async Task SuckTowards(Transform target)
        {
            var startPosition = (Vector2) transform.position;
            var speed         = suckSnap * UnityEngine.Random.Range(0.8f, 1.5f);
            var startTime     = Time.time;
            // The curve's middle point is the perpendicular of the direction to the target, scaled
            // by the starting distance and given a random sign. For a target 100 units due east
            // this is (0, 100) or (0, -100).
            var bezierP1 = Vector2.Perpendicular(((Vector2) target.position - startPosition).normalized) *
                           Vector2.Distance(transform.position, target.position) * Mathf.Sign(UnityEngine.Random.value - 0.5f);

            // The loop stops within one grid step of the target; the distance is read every frame
            // because the target can move.
            while (Vector2.Distance(transform.position, target.position) > BBToolbox.I.gameSettings.stepSize)
            {
                if (useBezierCurve)
                {
                    var t = (Time.time - startTime) / bezierDuration;

                    transform.position = VoHelp2D.GetBezierPoint(startPosition,
                                                          bezierP1,
                                                          target.position,
                                                          t);
                }
                else
                {
                    transform.position = Vector3.Lerp(transform.position, target.position, Time.deltaTime * speed);
                }

                await Await.NextUpdate();
                // The object may have been destroyed during the wait, and touching its transform
                // afterwards would throw, so the method stops.
                if (this == null)
                {
                    return;
                }
            }

            SoundController.I.PlayOneShot(pickupSound);
            await OnSuckedUp();

            Destroy(gameObject);
        }

        protected virtual async Task OnSuckedUp()
        {
            await Await.NextUpdate();
        }

        protected virtual bool CanPickup()
        {
            return true;
        }
    }
}
