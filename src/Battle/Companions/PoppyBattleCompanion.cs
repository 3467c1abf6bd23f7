/*
 * Throws a ring of projectiles inward from the arena's edges with a random spread, and plays a
 * sound on each impact without dealing damage. Execute spawns one projectile for each evenly
 * spaced angle, caps its flight at throwSteps and collects every Shoot task. It finishes only when
 * all of those tasks have completed. OnBounce plays the hit sound, and OnEndMove unhooks both
 * handlers once a projectile stops.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Player.Abilities;
using BeastBreaker.Records;
using UnityEngine;
using UnityAsync;
using Galnefen;
using FMODUnity;

namespace BeastBreaker.Battle.Companions
{
  public class PoppyBattleCompanion : BattleCompanion
  {
    [SerializeField]
    private PlayerAbilityProjectile projectileData = null;

    [SerializeField]
    private GameObject landParticles = null;

    [SerializeField]
    private int throwSteps = 50;

    [SerializeField]
    private int projectileCount = 10;

    [SerializeField]
    private float preDelay = 0.2f;

    [SerializeField]
    private float midDelay = 0.05f;

    [SerializeField, EventRef]
    private string shootSound = null;

    [SerializeField, EventRef]
    private string hitSound = null;

    public override async Task Execute()
    {
      isUsed = true;

      Rect arenaBounds = VoSingleton<FightManager>.I.arena.bounds;
      Vector2 topLeft = arenaBounds.min;
      Vector2 topRight = arenaBounds.min + Vector2.right * arenaBounds.width;
      Vector2 bottomRight = arenaBounds.max;
      Vector2 bottomLeft = arenaBounds.max - Vector2.right * arenaBounds.width;

      (Vector2 lineStart, Vector2 lineEnd)[] lines =
      {
        (topLeft, topRight),
        (topRight, bottomRight),
        (bottomRight, bottomLeft),
        (bottomLeft, topLeft)
      };

      await Await.Seconds(preDelay);

      List<Task> projTasks = new List<Task>();
      // With the default 10 projectiles the throws are 36 degrees apart.
      float projAngle = 360f / projectileCount;

      for (int i = 0; i < projectileCount; i++)
      {
        Vector2 projDir = VoHelp2D.GetVector(i * projAngle, 100000f);

        for (int j = 0; j < 4; j++)
        {
          Vector2? lineInter = VoHelp2D.GetLineIntersection(Vector2.zero, projDir, lines[j].lineStart, lines[j].lineEnd);

          if (lineInter == null) { continue; }

          Projectile projectileObj = Instantiate(projectileData.prefab);

          projectileObj.speedMultiplier = projectileData.speedMultiplier;
          // Flight is capped at throwSteps, 50 by default.
          projectileObj.stepsRemaining = throwSteps;

          projectileObj.transform.position = Vector2.MoveTowards(lineInter.Value, Vector2.zero, 100f);

          float shootAngle = VoHelp2D.GetAngleDiff(Vector2.zero, projectileObj.transform.position);
          // Each throw is turned by up to 10 degrees either way. shootAngle is declared inside the
          // loop, so each lambda captures its own value.
          shootAngle += UnityEngine.Random.Range(-10f, 10f);

          AsyncUtils.FireAndForget(() => projectileObj.Aim(VoHelp2D.GetVector(shootAngle, 1f), projectileData));
          projectileObj.onImpact += OnBounce;
          projectileObj.onEndMove += OnEndMove;

          // The Shoot task is kept rather than fired and forgotten, so Execute can await all of
          // them below.
          projTasks.Add(projectileObj.Shoot(null, null));

          break;
        }

        SoundController.I.PlayOneShot(shootSound);

        await Await.Seconds(midDelay);
      }

      TileAfterImage.FadeAllAfterImages();

      await Task.WhenAll(projTasks);
    }

    private async Task OnBounce(Projectile projectile, ImpactRecord impact, MovePath movePath)
    {
      SoundController.I.PlayOneShot(hitSound);
    }

    private async Task OnEndMove(Projectile projectile, MovePath movePath)
    {
      // Both handlers are removed here because, unlike the arrow companion, OnBounce does not
      // destroy the projectile on impact.
      projectile.onImpact -= OnBounce;
      projectile.onEndMove -= OnEndMove;
    }
  }
}
