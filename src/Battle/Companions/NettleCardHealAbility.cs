/*
 * A companion card ability that uses the same edge-to-center launch pattern as the arrows ability
 * but deals no damage. Each projectile gets a random spread of up to ±10 degrees and travels at
 * most throwSteps steps. Impacts only play a sound. Execute collects every Shoot task and waits
 * for all of them, so it returns only after every flight ends. OnEndMove detaches both
 * per-projectile handlers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Player.Abilities;
using BeastBreaker.Records;
using Data.Nettle;
using UnityAsync;
using UnityEngine;
using Galnefen;
using BeastBreaker.Data;

namespace BeastBreaker.Battle.Companions
{
    public class NettleCardHealAbility : NettleCardAbility
    {
        [SerializeField] private int throwSteps = 50;
        [SerializeField] private int projectileCount = 10;
        [SerializeField] private float preDelay = 0.2f;
        [SerializeField] private float midDelay = 0.05f;
        [SerializeField] private PlayerAbilityProjectile projectileData;
        [SerializeField] private GameObject landParticles;
        [SerializeField, FMODUnity.EventRef]
        private string shootSound;
        [SerializeField, FMODUnity.EventRef]
        private string hitSound;
        [SerializeField] private ProjectileBehaviour projectileBehavior;

        public override async Task Execute()
        {
            // get arena corners
            var bounds = VoSingleton<FightManager>.I.arena.bounds;
            var bl = bounds.min;
            // As in the arrows ability, these corners in order trace the rectangle's perimeter.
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
            var tasks = new List<Task>();
            // With 10 projectiles, the step is 36 degrees.
            var angleStep = 360f / projectileCount;
            for (int i = 0; i < projectileCount; i++)
            {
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
                    // This caps the flight length, unlike the arrows ability's near-unlimited
                    // steps.
                    projectileObj.stepsRemaining = throwSteps;
                    projectileObj.transform.position = Vector2.MoveTowards(intersection.Value, Vector2.zero, 100f);
                    var pos = (Vector2)projectileObj.transform.position;
                    var shootAngle = VoHelp2D.GetAngleDiff(Vector2.zero, pos);
                    // For example, a computed angle of 36 becomes a value between 26 and 46.
                    shootAngle += UnityEngine.Random.Range(-10f, 10f);
                    AsyncUtils.FireAndForget(() => projectileObj.Aim(VoHelp2D.GetVector(shootAngle, 1), projectileData));
                    projectileObj.onImpact += OnBounce;
                    projectileObj.onEndMove += OnEndMove;
                    // The task is kept rather than discarded so the WhenAll below can wait for
                    // every flight.
                    tasks.Add(projectileObj.Shoot(null, projectileBehavior));
                    SoundController.I.PlayOneShot(shootSound);
                    await Await.Seconds(midDelay);
                    // Stopping at the first edge crossed keeps it to one projectile per angle.
                    break;
                }
            }
            // Fade out all tile after images
            TileAfterImage.FadeAllAfterImages();
            // An empty task list completes at once.
            await Task.WhenAll(tasks);
        }

        private async Task OnBounce(Projectile projectile, ImpactRecord impact, MovePath movePath)
        {
            SoundController.I.PlayOneShot(hitSound);
        }

        /// <summary>
        /// Detaches both handlers once movement ends, so the projectile no longer calls back into
        /// this ability.
        /// </summary>
        private async Task OnEndMove(Projectile projectile, MovePath movePath)
        {
            projectile.onImpact -= OnBounce;
            projectile.onEndMove -= OnEndMove;
        }
    }
}
