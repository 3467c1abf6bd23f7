/*
 * A spark pickup: when touched, it starts flying to the collecting entity as one of the avatar's
 * shoot tasks. On arrival it grants one spark to the run's avatar, releases its collect effects
 * and stamps a text label. OnJustSpawned makes a fresh spark inert by disabling its collider and
 * radius view until the avatar's next ability ends or turn begins. Both of those events go to
 * EnablePickup, which turns the collider and radius view back on and unsubscribes both handlers.
 * Its sprites tween in from white to their own colours and wiggle on a circle phased by a random
 * seed.
 */
using System.Threading.Tasks;
using BeastBreaker.Battle;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Roguelike.Prototype.Abilities;
using DG.Tweening;
using UnityEngine;

namespace BeastBreaker.Pickups
{
    public class SparkPickup : Pickup
    {
        public      float     fadeOutDuration = 0.4f;
        [Tooltip("Distance from the avatar the pickup is actually collected")]
        public      float     collectRadius   = 10f;
        [Tooltip("The time it takes for this object to reach the avatar once picked up")]
        public      float     attractDuration = 0.4f;
        public      float     spriteWiggleSpeed = 1f;
        public      float     spriteWiggleDist  = 50f;
        public      Transform spriteTransform;
        public      Transform collectFxRoot;
        private     bool           enablePickup = true;
        private     SpriteRenderer[] sprites;
        private     float            seed;
        public bool wasJustSpawned { get; private set; }

        private void Awake()
        {
            sprites = GetComponentsInChildren<SpriteRenderer>();
            foreach (var sprite in sprites)
            {
                sprite.DOColor(Color.white, 0.5f)
                      .From();
            }

            // Random phase so that sparks spawned together don't wiggle in step.
            seed = Random.value * 100000;
        }

        private void OnDestroy()
        {
            // Only a spark still waiting on those events holds subscriptions; the FightManager
            // check skips unsubscribing once the fight is gone.
            if (wasJustSpawned && FightManager.I != null)
            {
                FightManager.I.avatar.onAbilityEnd -= OnPlayerAbilityComplete;
                FightManager.I.avatar.onTurnBegin -= EnablePickup;
            }
        }

        private void Update()
        {
            spriteTransform.localPosition = new Vector3(Mathf.Cos(seed + Time.time * spriteWiggleSpeed) * spriteWiggleDist,
                                            Mathf.Sin(seed + Time.time * spriteWiggleSpeed) * spriteWiggleDist, 0);
        }

        public void OnJustSpawned()
        {
            GetComponent<Collider2D>()
               .enabled = false;
            var pickupRadius = GetComponentInChildren<PickupRadiusView>();
            if (pickupRadius != null)
            {
                pickupRadius.gameObject.SetActive(false);
            }

            wasJustSpawned = true;
            FightManager.I.avatar.onAbilityEnd += OnPlayerAbilityComplete;
            FightManager.I.avatar.onTurnBegin += EnablePickup;
        }

        private void OnPlayerAbilityComplete(Ability ability)
        {
            EnablePickup();
        }

        private void EnablePickup()
        {
            GetComponent<Collider2D>()
                .enabled = true;
            Debug.Log("Re-enable");
            // Passing true also finds the radius view while it is inactive, which it is after
            // OnJustSpawned has hidden it.
            var pickupRadius = GetComponentInChildren<PickupRadiusView>(true);
            if (pickupRadius != null)
            {
                Debug.Log("Re-enable!!");
                pickupRadius.gameObject.SetActive(true);
            }

            wasJustSpawned = false;
            FightManager.I.avatar.onAbilityEnd -= OnPlayerAbilityComplete;
            FightManager.I.avatar.onTurnBegin -= EnablePickup;
        }

        protected override async Task OnPickup(Entity entity)
        {
            // Stops a second flight from being queued for the same spark.
            if (!enablePickup)
                return;
            enablePickup = false;
            // The flight starts here and its task goes to the avatar, so OnPickup returns without
            // waiting for it.
            FightManager.I.avatar.AddShootTask(SuckTowards(entity.transform));
        }

        protected override async Task OnSuckedUp()
        {
            RoguelikeToolbox.I.gameState.runState.avatar.sparks.Gain(1, false);

            foreach (Transform child in collectFxRoot)
            {
                child.rotation = Quaternion.Euler(0, 0, Random.value * 360);
                child.gameObject.SetActive(true);
                TrailRenderer trailRenderer;
                if (child.TryGetComponent(out trailRenderer))
                {
                    trailRenderer.autodestruct = true;
                }
                else if (child.TryGetComponent<ParticleEffect>(out var pEffect))
                {
                    pEffect.Play();
                }
            }

            // Detached so the trails and particles outlive the spark destroyed below; trails set
            // to autodestruct remove their own objects once they have no points left.
            collectFxRoot.DetachChildren();
            BBToolbox.I.stamps.Stamp("+Mote", Color.white, transform.position,
                BBToolbox.I.visualSettings.sparkStamp, null, null, FightManager.I.arena.bounds);
            Destroy(gameObject);
        }
    }
}
