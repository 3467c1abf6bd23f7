/*
 * A companion card ability that launches a ring of projectiles from the arena's edges and damages
 * what they hit. Execute spawns one projectile per evenly spaced angle, each 100 units inward from
 * where a ray from the origin crosses an edge, and launches them midDelay apart without awaiting
 * their flights. On each impact, OnArrowImpact damages the entities hit, spawns particles,
 * destroys the projectile, and may spawn an area of effect. Entities that area reports are passed
 * to OnAoeOverlapEntities for damage.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using BeastBreaker.Player.Abilities;
using BeastBreaker.Records;
using BeastBreaker.VFX;
using Data.Nettle;
using UnityAsync;
using UnityEngine;
using Galnefen;
using Galnefen.VFX;

namespace BeastBreaker.Battle.Companions
{
    public class NettleCardArrowsAbility : NettleCardAbility, IDamageDealer
    {
        [SerializeField] private int projectileCount = 20;
        [SerializeField] private float preDelay = 0.2f;
        [SerializeField] private float midDelay = 0.05f;
        [SerializeField] private PlayerAbilityProjectile projectileData;
        [SerializeField] private GameObject hitParticles;
        [SerializeField, FMODUnity.EventRef]
        private string shootSound;
        [SerializeField, FMODUnity.EventRef]
        private string hitSound;
        [SerializeField] private AreaOfEffect aoePrefab;
        [SerializeField] private ProjectileBehaviour projectileBehavior;
        
        public string damageDealerName => "NettleCardArrowsAbility";

        public override async Task Execute()
        {
            // get arena corners
            var bounds = VoSingleton<FightManager>.I.arena.bounds;
            var bl = bounds.min;
            // tl is the corner at max x and min y, and br is the corner at min x and max y. Taken
            // in order, the four pairs below still trace the whole rectangle.
            var tl = bounds.min + Vector2.right * bounds.width;
            var tr = bounds.max;
            var br = bounds.max - Vector2.right * bounds.width;
            var lines = new[] 
            {
                (bl, tl), // left line
                (tl, tr), // top line
                (tr, br), // right line
                (br, bl), // bottom line
            };
            await Await.Seconds(preDelay);
            // foreach projectile
            var angleStep = 360f / projectileCount;
            for (int i = 0; i < projectileCount; i++)
            {
                // The direction is given length 100000 so that it reaches past the arena's edges.
                // Edges that it doesn't cross return null and are skipped.
                var dir = VoHelp2D.GetVector(i * angleStep, 100000);
                for (int j = 0; j < 4; j++)
                {
                    var line = lines[j];
                    var intersection = VoHelp2D.GetLineIntersection(Vector2.zero, dir, line.Item1, line.Item2);
                    if (intersection == null)
                        continue;
                    // calculate the angle
                    // spawn projectile
                    var projectileObj = Instantiate(projectileData.prefab, null);
                    projectileObj.speedMultiplier = projectileData.speedMultiplier;
                    // This is set high so the arrow keeps moving until an impact ends it.
                    projectileObj.stepsRemaining = 100000;
                    // MoveTowards stops at its target, so a crossing closer than 100 units places
                    // the projectile at the origin.
                    projectileObj.transform.position = Vector2.MoveTowards(intersection.Value, Vector2.zero, 100f);
                    var pos = (Vector2)projectileObj.transform.position;
                    var shootAngle = VoHelp2D.GetAngleDiff(Vector2.zero, pos);
                    // Aim and Shoot are not awaited. Execute finishes after the one-second wait
                    // below, even while arrows are still in flight.
                    AsyncUtils.FireAndForget(() => projectileObj.Aim(VoHelp2D.GetVector(shootAngle, 1), projectileData));
                    // The handler is attached before Shoot so that the first impact is caught.
                    projectileObj.onImpact += OnArrowImpact;
                    AsyncUtils.FireAndForget(() => projectileObj.Shoot(null, projectileBehavior));
                    SoundController.I.PlayOneShot(shootSound);
                    await Await.Seconds(midDelay);
                    // Leaving after the first edge found keeps it to one projectile per angle,
                    // even when a ray crosses two edges.
                    break;
                }
            }
            // Fade out all tile after images
            TileAfterImage.FadeAllAfterImages();
            await Await.Seconds(1f);
        }

        private async Task OnArrowImpact(Projectile projectile, ImpactRecord impact, MovePath movePath)
        {
            SoundController.I.PlayOneShot(hitSound);
            // deal damage to all entities
            foreach (var entity in impact.hitEntities)
            {
                // Direct hits skip a beast core at 1 health or less. Since each hit deals 1, a
                // core at 2 health drops to 1 and is never finished off.
                if (entity.isBeastCore && entity.health <= 1)
                    continue;
                // The damage calls run concurrently rather than one after another.
                AsyncUtils.FireAndForget(() => entity.AttackAndDamage(1, this, impact));
            }

            // spawn particles
            var particles = Instantiate(hitParticles);
            particles.transform.position = impact.pos;
            
            // destroy projectile
            projectile.onImpact -= OnArrowImpact;
            projectile.QueueDestruction();
            
            // spawn aoe
            if (aoePrefab != null)
            {
                var aoe = Instantiate(aoePrefab, impact.pos, Quaternion.identity);
                aoe.onAddEntities += OnAoeOverlapEntities;
                AsyncUtils.FireAndForget(aoe.FlashAndDie);
            }
        }

        /// <summary>
        /// Entities are damaged one at a time, each awaited. A core at 1 health gets 1 - 1 = 0
        /// damage, so this also stops short of finishing a core.
        /// </summary>
        private async Task OnAoeOverlapEntities(List<Entity> entities)
        {
            foreach (var entity in entities)
            {
                var damage = 1;
                if (entity.isBeastCore && entity.health <= 1)
                    damage = entity.health - 1;
                await entity.AttackAndDamage(damage, this, null);
            }
        }
    }
}
