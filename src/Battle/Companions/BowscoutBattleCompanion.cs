/*
 * Fires a ring of arrows inward from the arena's edges and damages whatever they hit. Execute
 * spawns one projectile for each evenly spaced angle and subscribes OnArrowImpact to it. That
 * handler deals the damage and destroys the arrow, and when an area prefab is set it hooks
 * OnAoeOverlapEntities for a second round of damage. Both damage paths leave a beast core at one
 * health. Execute does not wait for the arrows to land.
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
  public class BowscoutBattleCompanion : BattleCompanion, IDamageDealer
  {
    [SerializeField]
    private PlayerAbilityProjectile projectileData = null;

    [SerializeField]
    private GameObject hitParticles = null;

    [SerializeField]
    private int projectileCount = 20;

    [SerializeField]
    private float preDelay = 0.2f;

    [SerializeField]
    private float midDelay = 0.05f;

    [SerializeField, EventRef]
    private string shootSound = null;

    [SerializeField, EventRef]
    private string hitSound = null;

    [SerializeField]
    private AreaOfEffect aoePrefab = null;

    public override async Task Execute()
    {
      isUsed = true;

      // The four corners come from the rectangle's min and max, and the edges below are chained
      // around it so all four sides are tested.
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

      // With the default 20 projectiles the angles are 0, 18, 36 and so on, up to 342 degrees.
      float projAngle = 360f / projectileCount;

      for (int i = 0; i < projectileCount; i++)
      {
        Vector2 projDir = VoHelp2D.GetVector(i * projAngle, 100000f);

        // The long ray from the origin is tested against each edge in turn, and the first edge it
        // crosses gives the spawn point. The break below stops a second arrow from spawning where
        // two edges meet at a corner.
        for (int j = 0; j < 4; j++)
        {
          Vector2? lineInter = VoHelp2D.GetLineIntersection(Vector2.zero, projDir, lines[j].lineStart, lines[j].lineEnd);

          if (lineInter == null) { continue; }

          Projectile projectileObj = Instantiate(projectileData.prefab);

          projectileObj.speedMultiplier = projectileData.speedMultiplier;
          projectileObj.stepsRemaining = 100000;

          // MoveTowards pulls the spawn point up to 100 units from the edge toward the origin.
          projectileObj.transform.position = Vector2.MoveTowards(lineInter.Value, Vector2.zero, 100f);

          AsyncUtils.FireAndForget(() => projectileObj.Aim(VoHelp2D.GetVector(VoHelp2D.GetAngleDiff(Vector2.zero, projectileObj.transform.position), 1f), projectileData));
          projectileObj.onImpact += OnArrowImpact;

          AsyncUtils.FireAndForget(() => projectileObj.Shoot(null, null));

          break;
        }

        // The shoot sound and the delay run once per angle, even when no edge was crossed.
        SoundController.I.PlayOneShot(shootSound);

        await Await.Seconds(midDelay);
      }

      TileAfterImage.FadeAllAfterImages();

      // Only a fixed second passes after the last arrow is fired; the arrows are not awaited.
      await Await.Seconds(1f);
    }

    private async Task OnArrowImpact(Projectile projectile, ImpactRecord impact, MovePath movePath)
    {
      SoundController.I.PlayOneShot(hitSound);

      foreach (Entity entity in impact.hitEntities)
      {
        // A beast core at one health or less is skipped, so arrows never finish it off.
        if (entity.isBeastCore && entity.health <= 1) { continue; }

        AsyncUtils.FireAndForget(() => entity.AttackAndDamage(1, this, impact));
      }

      Instantiate(hitParticles).transform.position = impact.pos;

      // The handler is removed before destruction is queued, so a later impact from this arrow
      // cannot deal damage again.
      projectile.onImpact -= OnArrowImpact;
      projectile.QueueDestruction(terminateMovement: true);

      if (aoePrefab != null)
      {
        AreaOfEffect aoe = Instantiate(aoePrefab, impact.pos, Quaternion.identity);

        aoe.onAddEntities += OnAoeOverlapEntities;

        AsyncUtils.FireAndForget(() => aoe.FlashAndDie());
      }
    }

    private async Task OnAoeOverlapEntities(List<Entity> entities)
    {
      foreach (Entity entity in entities)
      {
        int damage = 1;

        // A core at one health takes 0 damage here and stays at one.
        if (entity.isBeastCore && entity.health <= 1)
        {
          damage = entity.health - 1;
        }

        await entity.AttackAndDamage(damage, this);
      }
    }

    public string damageDealerName { get; }
  }
}
