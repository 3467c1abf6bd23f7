using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Records;
using UnityAsync;
using UnityEngine;
using Galnefen;
using Galnefen.FX;

namespace BeastBreaker.Battle.TileModifiers
{
  public class UnstableModifier : TileModifier
  {
    [SerializeField] private MeshGenerator meshGenerator;
    [SerializeField] private float aoePreDelay = 0.1f;
    [SerializeField] private float aoePostDelay = 0.1f;
    [SerializeField] private AreaOfEffect aoePrefab;
    [SerializeField][ColorUsage(true, true)] private Color flashColor;
    [SerializeField] private float flashTime = 1f;
    [SerializeField] private Galnefen.FX.ShakeDefinition explodeShake;
    /// <summary>
    /// Static, so every unstable modifier shares one count; chained explosions in a single turn add
    /// to it.
    /// </summary>
    private static int triggerCounter = 0;

    // create tinted Unstable overlay
    // hook into beast death
    protected override void StartEvents()
    {
      CreateOverlay(meshGenerator);

      if (!isRedirectEntity)
      {
        // start watching for death
        beastPart.entity.onDie += OnDied;

        // reset trigger counter every player turn
        VoSingleton<FightManager>.I.onPlayerTurnStart += OnPlayerTurnStart;
      }

      // flash all unstable tiles at start of battle
      beastPart.tile.Flash(flashColor, flashTime);
    }

    // at the start of the players turn, reset trigger counter
    private async Task OnPlayerTurnStart()
    {
      // Every unstable instance resets the same static counter, so the reset is repeated but
      // harmless.
      triggerCounter = 0;
    }

    // unhook watchers
    protected override void StopEvents()
    {
      // Uses Unity's null check, which also treats a destroyed part as missing.
      if (!beastPart || isRedirectEntity)
        return;

      // stop listening for death
      beastPart.entity.onDie -= OnDied;

      // stop listening for turn events
      if (VoSingleton<FightManager>.I != null)
        VoSingleton<FightManager>.I.onPlayerTurnStart -= OnPlayerTurnStart;
    }

    // when part dies, trigger explosion
    private async Task OnDied(DeathRecord record)
    {
      // spawn AOE effect
      var aoe = GameObject.Instantiate(aoePrefab, beastPart.tile.GetCenter(), Quaternion.identity);
      aoe.onAddEntities += OnAoeOverlapEntities;
      // Only the first explosion of a turn gets the pre and post pauses; later ones in a chain
      // play without delays so cascades resolve quickly.
      triggerCounter++;

      // pause
      if (triggerCounter <= 1)
        await Await.Seconds(aoePreDelay);

      // Shake!
      VoSingleton<WorldCamera>.I.shaker.Shake(explodeShake, 1f);

      if (triggerCounter > 1)
      {
        // Chained explosions skip the freeze and destroy delays.
        aoe.freezeTime = 0f;
        aoe.destroyDelay = 0f;
      }

      // animate
      await aoe.FlashAndDie();

      // pause
      if (triggerCounter <= 1)
        await Await.Seconds(aoePostDelay);

      // remove ourselves
      beastPart.RemoveTileModifier(this);
    }

    // damage entities who overlapped the AOE
    private async Task OnAoeOverlapEntities(List<Entity> entities)
    {
      // damage entities
      foreach (var entity in entities)
        await entity.AttackAndDamage(2, null, null, false);
    }
  }
}
