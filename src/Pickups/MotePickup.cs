/*
 * A mote pickup that floats with a circular wiggle and, once collected, is drawn to the collector.
 * Its SparkData is then tallied in the fight's collected-mote counts. A freshly dropped mote
 * starts uncollectable, with its collider and radius view off. It turns on again when the avatar
 * finishes an ability or begins a turn, whichever event fires first.
 */
using System.Threading.Tasks;
using BeastBreaker.Roguelike.Prototype.Abilities;
using Galnefen;
using UnityEngine;
using DG.Tweening;
using BeastBreaker.Data;

namespace BeastBreaker.Pickups
{
    public class MotePickup : Pickup
    {
        public SparkData data;

        public float fadeOutDuration = 0.4f;

        [Tooltip("Distance from the avatar the pickup is actually collected")]
        public float collectRadius = 10f;
        [Tooltip("The time it takes for this object to reach the avatar once picked up")]
        public float attractDuration = 0.4f;

        public Transform spriteTransform; // Should be a child with an optional script which makes it wiggle around for visual effect

        public float spriteWiggleSpeed = 1f;
        public float spriteWiggleDist = 50f;

        /// <summary>
        /// A one-shot guard: after the first pickup, later OnPickup calls do nothing.
        /// </summary>
        bool enablePickup = true;

        SpriteRenderer[] sprites;

        float seed;

        public bool wasJustSpawned { get; private set; }

        void Awake()
        {
            sprites = GetComponentsInChildren<SpriteRenderer>();
            foreach(var sprite in sprites)
            {
                // From() reverses the tween, so each sprite starts white and fades to its own
                // colour over 0.5 seconds.
                sprite.DOColor(Color.white, 0.5f).From();
            }

            // A random phase offset, so that nearby motes do not wiggle in step.
            seed = Random.value * 100000f;
        }

        void OnDestroy()
        {
            // Handlers are still attached only while wasJustSpawned is true, because EnablePickup
            // removes them. The FightManager check covers teardown after the manager is gone.
            if (wasJustSpawned && FightManager.I != null)
            {
                FightManager.I.avatar.onAbilityEnd -= OnPlayerAbilityComplete;
                FightManager.I.avatar.onTurnBegin -= EnablePickup;
            }
        }

        void Update()
        {
            // The sprite traces a circle of radius spriteWiggleDist. With spriteWiggleSpeed 1, one
            // lap takes about 2π ≈ 6.28 seconds.
            spriteTransform.localPosition = new Vector3(Mathf.Cos(seed + (Time.time * spriteWiggleSpeed)) * spriteWiggleDist, Mathf.Sin(seed + (Time.time * spriteWiggleSpeed)) * spriteWiggleDist, 0);
        }

        /// <summary>
        /// Gets called by the script which spawned this after spawn
        /// </summary>
        public void OnJustSpawned()
        {
            // With the collider off, the drop cannot be collected in the same action that created
            // it.
            GetComponent<Collider2D>().enabled = false;

            PickupRadiusView pickupRadius = GetComponentInChildren<PickupRadiusView>();  
            if (pickupRadius != null)
            {
                pickupRadius.gameObject.SetActive(false);
            }

            // This marks that the avatar handlers below are attached, so OnDestroy knows to remove
            // them.
            wasJustSpawned = true;

            // Either event re-enables the pickup. EnablePickup then removes both handlers, so it
            // runs only once.
            FightManager.I.avatar.onAbilityEnd += OnPlayerAbilityComplete;
            FightManager.I.avatar.onTurnBegin += EnablePickup;
        }

        void OnPlayerAbilityComplete(Ability ability)
        {
            EnablePickup();
        }

        void EnablePickup()
        {
            GetComponent<Collider2D>().enabled = true;

            Debug.Log("Re-enable");
            // Passing true is required because the radius view was deactivated in OnJustSpawned,
            // and an inactive child would not be found otherwise.
            PickupRadiusView pickupRadius = GetComponentInChildren<PickupRadiusView>(true);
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
            // This blocks a second collection while the pickup is already moving toward the
            // collector.
            if(!enablePickup)
			{
                return;
			}

            enablePickup = false;

            // The attraction is queued as an avatar shoot task rather than run directly here.
            FightManager.I.avatar.AddShootTask(SuckTowards(entity.transform));
        }

        protected override async Task OnSuckedUp()
        {
            // Do stamp
            BBToolbox.I.stamps.Stamp($"+{data.displayName}",
                                     data.stampColor,
                                     transform.position,
                                     BBToolbox.I.visualSettings.sparkStamp,
                                     bounds: FightManager.I.arena.bounds);

            // Counts are keyed by SparkData. The first mote of a kind creates the entry at 1, and
            // each later one adds 1.
            if(FightManager.I.collectedMotes.ContainsKey(data))
            {
                FightManager.I.collectedMotes[data] += 1;
            }
            else
            {
                FightManager.I.collectedMotes[data] = 1;
            }

            // Destroying the object runs OnDestroy, which only detaches handlers if the mote was
            // still pending.
            Destroy(gameObject);
        }
    }
}
