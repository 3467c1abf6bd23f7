/*
 * Tracks which entities overlap an area-of-effect collider and raises async add and remove events
 * as that set changes. UpdateOverlap queries physics, compares the hits with the stored list, and
 * awaits the remove event before the add event. A one-shot is shown with FlashAndDie, which runs
 * one overlap pass, waits, and destroys the object. A constant effect is shown with ShowAsConstant
 * and refreshed by outside calls to UpdateOverlap.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype;
using UnityAsync;
using UnityEngine;
using UnityEngine.Serialization;
using Galnefen.Attributes;
using AsyncSEvent = BeastBreaker.AsyncCallback<System.Collections.Generic.List<BeastBreaker.Entity>>;

namespace BeastBreaker
{
    // Contains an instance of constant overlapping data within tiles spawned as an effect
    // Can be a single hit effect or instance effect
    // Call UpdateOverlap at the end/start of every turn
    public class AreaOfEffect : MonoBehaviour
    {
        [Cached]
        public Collider2D collider;

        public AsyncSEvent onAddEntities = new AsyncSEvent();
        public AsyncSEvent onRemoveEntities = new AsyncSEvent();

        public GameObject preview;
        public GameObject effects;

        public bool isOneShot = true;
        
        [ShowIfBool(nameof(isOneShot))]
        public float destroyDelay = .1f;

        [FormerlySerializedAs("flashTime")]
        [ShowIfBool(nameof(isOneShot))]
        public float freezeTime = .1f;

        public ImpactRecord impact { get; set; }

        public bool isConstant { get; set; }

        public List<Entity> entities { get; private set; }

        /// <summary>
        /// Set by ShowAsPreview and after a one-shot's overlap pass. While it is true, OnDisable
        /// returns at once, with no removal event and no clearing of entities.
        /// </summary>
        private bool isPreview = false;
        
        private void Awake()
        {
            entities = new List<Entity>();
            
            gameObject.SetActive(true);
            effects.SetActive(false);
            preview.SetActive(false);
        }

        void Reset()
        {
            // Editor Reset only: puts new components on the AvatarAttack layer.
            gameObject.layer = (int)GameLayer.AvatarAttack;
        }

        public void OnEnable()
        {
        }
        
        /// <summary>
        /// Unity does not await this async void method, so the removal handlers may still be
        /// running after the object is disabled; entities is cleared only once they finish.
        /// </summary>
        public async void OnDisable()
        {
            if (isPreview) return;

            if (entities.Count > 0)
            {
                await onRemoveEntities?.Invoke(entities);
            }
            
            entities.Clear();
        }

        public async Task UpdateOverlap()
        {
            // The beast's colliders are repositioned and transforms synced first, so the physics
            // query sees current positions rather than those from the last physics step.
            FightManager.I.beast.PositionColliders();
            Physics2D.SyncTransforms();

            ContactFilter2D filter = new ContactFilter2D
            {
                useLayerMask = true,
                layerMask = BBToolbox.I.gameSettings.damageCollisionMask,
            };

            // The query fills at most 32 results, so any further overlapping colliders are not
            // seen.
            Collider2D[] results = new Collider2D[32];

            HashSet<Entity> currentlyOverlapping = new HashSet<Entity>();
            int numOverlaps = Physics2D.OverlapCollider(collider, filter, results);

            for (int i = 0; i < numOverlaps; i++)
            {
                Entity entity = results[i].gameObject.GetComponent<Entity>();
                if (entity == null) continue;

                currentlyOverlapping.Add(entity);
            }

            // For example, if entities holds {A,B} and the query finds {B,C}, then A is removed
            // and announced first, and C is added afterwards, leaving {B,C}.
            List<Entity> gainedEntities = new List<Entity>();
            List<Entity> lostEntities = new List<Entity>();

            foreach (Entity current in currentlyOverlapping)
            {
                if (!entities.Contains(current))
                {
                    gainedEntities.Add(current);
                }
            }

            foreach (Entity old in entities)
            {
                if (!currentlyOverlapping.Contains(old))
                {
                    lostEntities.Add(old);
                }
            }

            if (lostEntities.Count > 0)
            {
                foreach (Entity lost in lostEntities)
                {
                    entities.Remove(lost);
                }

                await onRemoveEntities.Invoke(lostEntities);
            }

            if (gainedEntities.Count > 0)
            {
                entities.AddRange(gainedEntities);

                await onAddEntities.Invoke(gainedEntities);
            }

            // Once a non-constant one-shot has applied its hit, it is flagged as a preview so that
            // its later disable does not announce the removal of the entities it hit.
            if (isOneShot && !isConstant)
            {
                isPreview = true;
            }
        }

        public void ShowAsPreview()
        {
            isPreview = true;
            preview.SetActive(true);
        }

        public void ShowAsConstant()
        {
            if (isOneShot) Debug.LogError($"Trying to show AOE {name} as a constant effect, but it is a one-shot.");

            isPreview = false;
            effects.SetActive(true);
        }

        /// <summary>
        /// Shows the effect, applies one overlap pass and holds for freezeTime seconds. It then
        /// schedules destruction after destroyDelay, so the returned task completes before the
        /// object is destroyed.
        /// </summary>
        public async Task FlashAndDie()
        {
            if (!isOneShot) Debug.LogError($"Trying to flash AOE {name}, but it is not a one-shot.");

            preview.SetActive(false);
            effects.SetActive(true);

            await UpdateOverlap();
            await Await.Seconds(freezeTime);

            DelayDestroy();
        }

        private async void DelayDestroy()
        {
            await Await.Seconds(destroyDelay);
            Destroy(gameObject);
        }
    }
}
