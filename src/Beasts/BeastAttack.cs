/*
 * Fires a beast attack zone whose collider is tested against every avatar's position at the moment
 * of firing, then either damages each avatar inside or activates a status field. Whether it can
 * fire depends on the cancelled flag and on how many entities behind its attacking tiles are
 * alive. OnEnable and OnDisable hook those entities' deaths and resurrections to hide or show the
 * zone. Show and Hide toggle the mesh renderer and create or destroy a single status field
 * preview, and TriggerAttack activates that same preview, so a status field attack relies on Show
 * having run first.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Battle.StatusFields;
using BeastBreaker.Beasts.Tiles;
using UnityEngine;
using UnityEngine.Events;
using Galnefen;
using Galnefen.FX;
using System.Linq;
using BeastBreaker.Args;
using BeastBreaker.Player;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker.Beasts
{
    [RequireComponent(typeof(TileShape))]
    [RequireComponent(typeof(Collider2D))]
    public class BeastAttack : MonoBehaviour
    {
        public enum AttackType {
            Damage,
            StatusField
        }
        
        /// <summary>
        /// Width and height, in world units, of the status field icon drawn as an editor gizmo.
        /// </summary>
        private const int ICON_GIZMO_SIZE = 250;
        
        /// <summary>
        /// When set, a damage attack deals 1 instead of the beast's strength.
        /// </summary>
        public bool isDrained { get; set; }

        public AttackType attackType;
        [ShowIfEnum(nameof(attackType), nameof(AttackType.StatusField))]
        public StatusField statusFieldPrefab;

        /// <summary>
        /// Created by Show, destroyed by Hide and handed off by TriggerAttack; Show only creates
        /// one when this is null, so at most one exists per attack.
        /// </summary>
        private StatusField statusFieldPreview;

        public List<TileData> attackingTiles;
        [Tooltip("The minimum number of attacking entities that have to be alive for the attack to trigger, 0 means all are required")]
        public int numAttackingEntitiesNecessary;

        [Header("Juice")]
        public Galnefen.FX.ShakeDefinition attackShake;
        
        public bool isActive => gameObject.activeInHierarchy;
        public bool isVisible => meshGenerator != null && meshGenerator.meshRenderer != null && meshGenerator.meshRenderer.enabled;

        /// <summary>
        /// Set by Cancel; cleared by Uncancel or at the end of every TriggerAttack.
        /// </summary>
        public bool wasCancelled;
        
        private Collider2D collider { get; set; }
        
        /// <summary>
        /// Avatar entities whose positions were inside the collider at the last
        /// EvaluateAllOverlappingEntities call.
        /// </summary>
        private List<Entity> overlappingEntities {
            get;
            set;
        }

        /// <summary>
        /// Looked up on first use and cached.
        /// </summary>
        MeshGenerator _meshGenerator;
        MeshGenerator meshGenerator {
            get {
                if (_meshGenerator == null) {
                    _meshGenerator = GetComponent<MeshGenerator>();
                }
                return _meshGenerator;
            }
        }

        TileShape_Circle circleShapeCached;
        public TileShape_Circle circleShape {
            get {
                if (circleShapeCached == null) {
                    circleShapeCached = GetComponent<TileShape_Circle>();
                }
                return circleShapeCached;
            }
        }

        Beast beastCached;
        
        /// <summary>
        /// Convenience property that gets the parent beast
        /// </summary>
        public Beast beast {
            get {
                if (beastCached == null) {
                    beastCached = GetComponentInParent<Beast>();
                }
                return beastCached;
            }
        }

        /// <summary>
        /// The beast can attack as long as we have enough tiles alive connected to the attack
        /// </summary>
        public bool canAttack {
            get {
                if (wasCancelled) {
                    return false;
                }

                int aliveTiles = 0;
                if (attackingEntities != null) {
                    foreach (var entity in attackingEntities) {
                        if (entity.isAlive) {
                            aliveTiles++;
                        }
                    }
                }

                // Zero means every attacking entity must be alive; with no attacking tiles at all,
                // 0 >= 0 lets the attack fire.
                if (numAttackingEntitiesNecessary == 0) {
                    return aliveTiles >= attackingEntities.Count;
                } else {
                    return aliveTiles >= numAttackingEntitiesNecessary;
                }
            }
        }

        /// <summary>
        /// Builds a new list on every access, in the order of attackingTiles, so index 0 is the
        /// first tile's entity; canAttack rebuilds it on each read.
        /// </summary>
        public List<Entity> attackingEntities => attackingTiles.Select(t => t.entity).ToList();

        /// <summary>
        /// In the editor, Reset puts the object on the DamageZone layer and turns off mortar on its
        /// shape.
        /// </summary>
        private void Reset() {
            gameObject.layer = (int)GameLayer.DamageZone;
            
            GetComponent<TileShape>().hasMortar = false;
        }

        private void Awake() {
            collider = GetComponent<Collider2D>();
            overlappingEntities = new();
        }

        /// <summary>
        /// OnDisable undoes these subscriptions using the entities from the current attackingTiles,
        /// so that list should not change while the component is enabled.
        /// </summary>
        private void OnEnable() {
            if (attackingEntities != null) {
                foreach (var entity in attackingEntities) {
                    entity.onDie += OnAttachedEntityDie;
                    entity.onResurrect += OnAttachedEntityResurrect;
                }
            }
        }

        private void OnDisable() {
            if (attackingEntities != null) {
                foreach (var entity in attackingEntities) {
                    entity.onDie -= OnAttachedEntityDie;
                    entity.onResurrect -= OnAttachedEntityResurrect;

                }
            }
        }

        /// <summary>
        /// Triggers the attack, dealing damage on each entity it is overlapping
        /// </summary>
        public async Task TriggerAttack()
        {
            // A cancelled attack, or one with too few living entities, skips every effect but
            // still clears the cancelled flag below.
            if (canAttack) {
                // Overlaps are recomputed at the moment of firing, so avatars that moved since the
                // preview are judged by where they are now.
                EvaluateAllOverlappingEntities();

                switch(attackType) {
                    case AttackType.Damage:
                        // The cast drops the fractional part of strength, e.g. 4.7 deals 4.
                        int damage = isDrained ? 1 : (int)beast.stats.strength;
                        
                        // Iterates a copy so the loop is unaffected if the overlap list is rebuilt
                        // while a hit is being awaited.
                        List<Entity> entitiesCopy = new(overlappingEntities);
                        foreach (var entity in entitiesCopy)
                        {
                            // Hits are awaited one after another; the damage source is the first
                            // attacking entity, or null when there are no attacking tiles.
                            await entity!.AttackAndDamage(damage, attackingEntities.Count > 0 ? attackingEntities[0] : null);
                        }
                        break;

                    case AttackType.StatusField:
                        statusFieldPreview.Activate();
                        // The preview becomes the live field, and the reference is dropped so a
                        // later Hide cannot destroy it.
                        statusFieldPreview = null;
                        break;
                }

                

                if (attackShake != null)
                {
                    WorldCamera.I.shaker.Shake(attackShake);
                }
            }

            // Cleared whether or not the attack fired, so a cancel only blocks one trigger.
            wasCancelled = false;
        }
        
        /// <summary>
        /// Only avatars are candidate targets; the HashSet keeps an entity that appears twice from
        /// being hit twice.
        /// </summary>
        public List<Entity> GetAllPossibleEntities() {
            HashSet<Entity> entities = new();
            
            foreach(Avatar a in Avatar.allAvatars) {
                entities.Add(a.entity);
            }

            return entities.ToList();
        }

        public void EvaluateAllOverlappingEntities() {
            // The object is switched on for the test, because an inactive object's collider takes
            // no part in physics queries, and its previous activeSelf state is restored
            // afterwards.
            bool wasActive = gameObject.activeSelf;
            gameObject.SetActive(true);

            overlappingEntities.Clear();
            foreach (var entity in GetAllPossibleEntities()) {
                // Only the entity's transform position is tested, not its own collider.
                if (collider.OverlapPoint(entity.transform.position)) {
                    overlappingEntities.Add(entity);
                }
            }

            gameObject.SetActive(wasActive);
        }

        /// <summary>
        /// Reflects the last evaluation, not the current positions.
        /// </summary>
        public bool IsOverlappingEntity(Entity entity) {
            return overlappingEntities.Contains(entity);
        }
        
        /// <summary>
        /// Cancel the attack
        /// </summary>
        public void Cancel() {
            wasCancelled = true;
            Hide();
        }

        public void Uncancel() {
            wasCancelled = false;
        }

        public void RefreshShape() {
            // The mesh is rebuilt from the inner outline of the TileShape.
            meshGenerator.outline = GetComponent<TileShape>().GetInnerOutline();
            meshGenerator.Generate();
        }

        public void SetVisible(bool flag) {
            if (flag) {
                Show();
            }
            else {
                Hide();
            }
        }
        
        public void Show() {
            // The zone mesh is shown only while the attack can fire.
            if (meshGenerator != null && meshGenerator.meshRenderer != null && canAttack) {
                meshGenerator.meshRenderer.enabled = true;
            }

            if (attackType == AttackType.StatusField && canAttack && statusFieldPreview == null) {
                // A preview instance is created only when none exists yet.
                statusFieldPreview = Instantiate(statusFieldPrefab, circleShape.GetCenter(), Quaternion.identity);
                // The preview is centred on the circle shape and sized by its radius, so status
                // field attacks need a TileShape_Circle.
                statusFieldPreview.Init(circleShape.radius);
            }
        }

        /// <summary>
        /// Hide ignores canAttack and always clears the preview.
        /// </summary>
        public void Hide() {
            if (meshGenerator != null && meshGenerator.meshRenderer != null) {
                meshGenerator.meshRenderer.enabled = false;
            }

            if (statusFieldPreview != null) {
                Destroy(statusFieldPreview.gameObject);
                statusFieldPreview = null;
            }
        }

        /// <summary>
        /// Hides only once the deaths leave too few living entities.
        /// </summary>
        private void OnAttachedEntityDie(Records.DeathRecord deathRecord) {
            if (!canAttack) {
                Hide();
            }
        }

        private void OnAttachedEntityResurrect() {
            if (canAttack) {
                Show();
            }
        }

        private void OnDrawGizmos()
        {
            if (attackType == AttackType.StatusField && circleShape != null) {
                Vector2 center = circleShape.GetCenter();
                if (statusFieldPrefab != null) {
                    // The negative height makes the rect span from 125 units above the circle's
                    // center down to 125 below, centering the icon on it.
                    Gizmos.DrawGUITexture(new Rect(center.x - ICON_GIZMO_SIZE / 2, center.y + ICON_GIZMO_SIZE / 2, ICON_GIZMO_SIZE, -ICON_GIZMO_SIZE), statusFieldPrefab.icon.texture);
                }
            }
        }
    }
}
