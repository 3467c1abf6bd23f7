/*
 * Launches a ring of projectiles spawned near the arena edges and lodges each one in the first
 * living entity it strikes. Execute marks the companion used and derives the four arena edges. For
 * each evenly spaced angle it finds the edge that a ray from the world origin crosses, spawns a
 * projectile near that point, aims it, hooks OnArrowImpact and starts it without awaiting. Execute
 * waits only on its own delays, so projectiles can still be flying after it returns.
 */
using BeastBreaker.Data;
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Controller;
using BeastBreaker.Entities.Beasts;
using BeastBreaker.Pickups;
using BeastBreaker.Player.Abilities;
using BeastBreaker.Records;
using FMODUnity;
using UnityAsync;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Battle.Companions
{
    public class EchoBattleCompanion : BattleCompanion, IDamageDealer
    {
        /// <summary>
        /// Number of launch angles; each angle whose ray reaches an arena edge gets one projectile
        /// and one midDelay pause.
        /// </summary>
        [SerializeField] private int projectileCount = 10;
        
        [SerializeField] private PlayerAbilityProjectile projectileData;
        [SerializeField] private GameObject hitParticles;

        [SerializeField] private float preDelay = 0.2f;
        [SerializeField] private float midDelay = 0.05f;
        
        [SerializeField, EventRef] private string shootSound;
        [SerializeField, EventRef] private string hitSound; 
        [SerializeField] private ProjectileBehaviour projectileBehavior;
        
        /// <summary>
        /// Never assigned in this class, so it reads as null.
        /// </summary>
        public string damageDealerName { get; }

        public override async Task Execute()
        {
            isUsed = true;

            Rect bounds = FightManager.I.arena.bounds;
            
            // The corners run (xMin,yMin), (xMax,yMin), (xMax,yMax), (xMin,yMax), so the
            // consecutive pairs below trace the whole rectangle.
            Vector2 cornerTL = bounds.min;
            Vector2 cornerTR = bounds.min + Vector2.right * bounds.width;
            Vector2 cornerBR = bounds.max;
            Vector2 cornerBL = bounds.max - Vector2.right * bounds.width;

            var walls = new (Vector2, Vector2)[]
            {
                (cornerTL, cornerTR),
                (cornerTR, cornerBR),
                (cornerBR, cornerBL),
                (cornerBL, cornerTL),
            };
            
            
            await Await.Seconds(preDelay);
            
            // E.g. 10 projectiles give 36° steps: 0, 36, ..., 324; with a count of zero the loop
            // body never runs.
            float angleDiff = 360f / projectileCount;
            for (int i = 0; i < projectileCount; i++)
            {
                // A ray 100000 units long from the world origin, so that it can cross an arena
                // edge.
                Vector2 projectileLine = VoHelp2D.GetVector(i * angleDiff, 100000f);

                // Only the first edge the ray crosses is used: the break after spawning stops a
                // ray through a corner from spawning twice, and a ray that crosses no edge spawns
                // nothing and skips the delay.
                for (var j = 0; j < walls.Length; j++)
                {
                    Vector2? intersection = VoHelp2D.GetLineIntersection(
                        Vector2.zero, 
                        projectileLine, 
                        walls[j].Item1,
                        walls[j].Item2);
                    
                    if (!intersection.HasValue) continue;
                    
                    {
                        Projectile projectileObj = Instantiate(projectileData.prefab);
                        projectileObj.speedMultiplier = projectileData.speedMultiplier;
                        // A very large step budget, where Mallow uses its configurable throwSteps.
                        projectileObj.stepsRemaining = 100000;
                        projectileObj.collision.AddModifier(projectileData.collisionModifier);

                        // Moved 100 units from the edge point toward the origin; MoveTowards never
                        // overshoots, so an edge point closer than 100 puts the projectile exactly
                        // at the origin.
                        projectileObj.transform.position = Vector2.MoveTowards(intersection.Value, Vector2.zero, 100f);
                    
                        // The direction is the angle from the origin to the spawn position, taken
                        // as a unit vector, so the position must be set before this line.
                        AsyncUtils.FireAndForget(() => projectileObj.Aim(
                            VoHelp2D.GetVector(
                                VoHelp2D.GetAngleDiff(Vector2.zero, projectileObj.transform.position),
                                1),
                            projectileData));
                    
                        projectileObj.onImpact += OnArrowImpact;
                    
                        // Started without awaiting, so Execute never tracks when projectiles
                        // finish.
                        AsyncUtils.FireAndForget(() => projectileObj.Shoot(null, projectileBehavior));
                    }
                    
                    SoundController.I.PlayOneShot(shootSound);
                    
                    await Await.Seconds(midDelay);
                    break;
                }
            }

            BeastBreaker.Beasts.Tiles.TileAfterImage.FadeAllAfterImages();
            
            // Holds Execute for one second after the last launch before it returns.
            await Await.Seconds(1f);
        }

        /// <summary>
        /// Plays the hit sound, kills every beast-scale entity in the impact, and lodges the
        /// projectile in the first living non-scale entity. Hit particles spawn at the impact point
        /// on every call, even when nothing is lodged.
        /// </summary>
        private async Task OnArrowImpact(Projectile projectile, ImpactRecord impact, MovePath movePath)
        {
            SoundController.I.PlayOneShot(hitSound);
            foreach (var entity in impact.hitEntities)
            {
                // Scales die without stopping the projectile, so every scale in this impact is
                // destroyed.
                if (entity.isBeastScale)
                {
                    AsyncUtils.FireAndForget(() => entity.Die(this, false));
                    continue;
                }

                if (!entity.isAlive)
                    continue;
                
                // Stop it, snap it to the contact point and parent it to the entity, so the
                // projectile stays stuck and moves with that entity.
                projectile.Stop();
                projectile.transform.position = impact.pos;
                projectile.transform.SetParent(entity.transform);

                if (projectile.TryGetComponent(out DaggerItem dagger))
                {
                    AsyncUtils.FireAndForget(() => dagger.OnAttachToObject(entity));
                }
                else
                {
                    Debug.LogError($"Dagger {projectile.name} does not have a DaggerItem component!", projectile);
                }
                    
                // Only one entity receives the projectile.
                break;
            }
            
            Instantiate(hitParticles).transform.position = impact.pos;
        }

        /// <summary>
        /// Each entity takes 1 damage, except a vital beast core at health 1 or less, which takes
        /// health - 1 instead (e.g. 0 at health 1); entities are damaged one after another, and
        /// each call is awaited.
        /// </summary>
        private async Task OnAoeOverlapEntities(List<Entity> entities)
        {
            foreach (Entity entity in entities)
            {
                int damage = 1;
                if (entity.isBeastCore && 
                    FightManager.I.beast.vitalEntities.Contains(entity) &&
                    entity.health <= 1)
                {
                    damage = entity.health - 1;
                }
                
                await entity.AttackAndDamage(damage, this, null);
            }
        }
    }   
}
