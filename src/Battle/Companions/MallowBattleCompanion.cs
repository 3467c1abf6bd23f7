/*
 * Throws a ring of projectiles spawned near the arena edges. Execute builds the arena edges the
 * same way as Echo. For each evenly spaced angle it spawns a projectile from projectileData,
 * jitters its aim, wires OnBounce and OnEndMove, and starts it. Each Shoot task is collected, and
 * Execute completes only after all of them have finished.
 */
using BeastBreaker.Player.Abilities;
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Controller;
using BeastBreaker.Data;
using BeastBreaker.Records;
using FMODUnity;
using UnityAsync;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Battle.Companions
{
    public class MallowBattleCompanion : BattleCompanion
    {
        /// <summary>
        /// The entry for each launch is picked by VoHelp.WrapCount of the launch index and the
        /// array length.
        /// </summary>
        [SerializeField] private PlayerAbilityProjectile[] projectileData;
        /// <summary>
        /// The step budget that each thrown projectile starts with.
        /// </summary>
        [SerializeField] private int throwSteps = 10;
        [SerializeField] private int projectileCount = 3;
        
        [SerializeField] private float preDelay = 0.2f;
        [SerializeField] private float midDelay = 0.05f;
        
        [SerializeField, EventRef] private string shootSound;
        [SerializeField, EventRef] private string hitSound;
        [SerializeField] private ProjectileBehaviour projectileBehavior;
        
        public delegate Task MyFunction();
        
        public override async Task Execute()
        {
            isUsed = true;

            Rect bounds = FightManager.I.arena.bounds;
            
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
            
            List<Task> projectileTasks = new List<Task>();
            
            // The default of 3 gives 120° steps: 0, 120, 240.
            float angleDiff = 360f / projectileCount;
            for (int i = 0; i < projectileCount; i++)
            {
                Vector2 projectileLine = VoHelp2D.GetVector(i * angleDiff, 100000f);
                
                // Same first-crossed-edge rule as Echo: break after one spawn, and no spawn or
                // delay when the ray crosses no edge.
                for (var j = 0; j < walls.Length; j++)
                {
                    Vector2? intersection = VoHelp2D.GetLineIntersection(
                        Vector2.zero, 
                        projectileLine, 
                        walls[j].Item1,
                        walls[j].Item2);
                    
                    if (!intersection.HasValue) continue;
                    
                    PlayerAbilityProjectile useProjectile = 
                        projectileData[VoHelp.WrapCount(i, projectileData.Length)];

                    Projectile projectileObj = Instantiate(useProjectile.prefab);
                    projectileObj.speedMultiplier = useProjectile.speedMultiplier;
                    projectileObj.stepsRemaining = throwSteps;

                    // Placed 100 units inward from the edge point, landing on the origin if the
                    // edge is closer than that.
                    projectileObj.transform.position = Vector2.MoveTowards(intersection.Value, Vector2.zero, 100f);

                    float shootAngle = VoHelp2D.GetAngleDiff(Vector2.zero, projectileObj.transform.position);

                    // Up to ±10° of random spread; the Aim lambda below captures this
                    // per-iteration value.
                    shootAngle += Random.Range(-10f, 10f);
                    
                    AsyncUtils.FireAndForget(() => projectileObj.Aim(VoHelp2D.GetVector(shootAngle, 1), useProjectile));
                    
                    projectileObj.onImpact += OnBounce;
                    projectileObj.onEndMove += OnEndMove;
                    // The task is kept rather than discarded, so that Execute can wait on every
                    // projectile.
                    projectileTasks.Add(projectileObj.Shoot(null, projectileBehavior));
                    SoundController.I.PlayOneShot(shootSound);
                    
                    await Await.Seconds(midDelay);
                    break;
                }
            }

            BeastBreaker.Beasts.Tiles.TileAfterImage.FadeAllAfterImages();
            
            // Completes once every Shoot task has finished; if one has faulted, this await throws.
            await Task.WhenAll(projectileTasks);
        }

        /// <summary>
        /// Runs on each impact the projectile reports and does nothing beyond playing the hit
        /// sound.
        /// </summary>
        private async Task OnBounce(Projectile projectile, ImpactRecord impact, MovePath movePath)
        {
            SoundController.I.PlayOneShot(hitSound);
        }

        /// <summary>
        /// Detaches both handlers when movement ends, so a finished projectile no longer calls back
        /// into this companion.
        /// </summary>
        private async Task OnEndMove(Projectile projectile, MovePath movePath)
        {
            projectile.onImpact -= OnBounce;
            projectile.onEndMove -= OnEndMove;
        }
    }   
}
