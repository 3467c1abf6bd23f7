using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Records;
using FMODUnity;
using UnityAsync;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Battle.TileModifiers
{
  public class StuntedModifier : TileModifier
  {
    [SerializeField][EventRef] private string stopRegrowthSound;
    [SerializeField] private MeshGenerator meshGenerator;
    [SerializeField] private PrefabPool particlesPool;
    /// <summary>
    /// Each adjacent tile is kept with the exact delegate added to it, so StopEvents can remove
    /// that same delegate instance.
    /// </summary>
    private readonly List<ValueTuple<Tile, Func<Task<bool>>>> adjacentTiles = new List<ValueTuple<Tile, Func<Task<bool>>>>();

    // overlay the stunted mask
    // search for adjacent tiles with parts
    // replace their "regrows" behavior
    // hook into same trigger when this is deleted
    protected override void StartEvents()
    {
      // overlay the stunted mask
      CreateOverlay(meshGenerator);

      if (!isRedirectEntity)
      {
        // start watching for death
        beastPart.entity.onDie += OnPartDie;

        // get adjacent hookables
        foreach(var tile in beastPart.beast.tileAdjacencyMatrix.GetAdjacentTiles(beastPart.tile))
        {
          if(tile.TryGetComponent(out BeastBreakable breakable))
          {
            // The lambda captures this tile's center so the effect plays where regrowth was
            // stopped, not on this part.
            Func<Task<bool>> onTryRegrow = () => OnAdjacentTileTryRegrow(tile.GetCenter());
            breakable.onTryRegrow += onTryRegrow;
            adjacentTiles.Add(new ValueTuple<Tile, Func<Task<bool>>>(tile, onTryRegrow));
          }
        }
      }

      // Particles play even on redirect entities, because this sits outside the redirect check.
      SpawnParticles(beastPart.tile.GetCenter());
    }

    protected override void StopEvents()
    {
      // The beast may already be gone at teardown, and without it the adjacency hooks can't be
      // reached.
      if (beastPart == null || beastPart.beast == null || isRedirectEntity)
        return;

      // stop listening for death
      beastPart.entity.onDie -= OnPartDie;

      // remove listeners
      foreach (var pair in adjacentTiles)
        if (pair.Item1.TryGetComponent(out BeastBreakable breakable))
          breakable.onTryRegrow -= pair.Item2;

      // Clearing keeps a second StopEvents call from unsubscribing the stale pairs again.
      adjacentTiles.Clear();
    }

    private void SpawnParticles(Vector3 position)
    {
      ParticleEffect particles = particlesPool.Spawn<ParticleEffect>();

      particles.transform.position = position;
      particles.Play();

      particles.onFinish += () =>
      {
        // Clearing onFinish drops this closure before pooling, so a reused effect doesn't despawn
        // twice.
        particles.onFinish = null;
        particlesPool.Despawn(particles);
      };
    }

    // this is called when the adjacent tile is eligible for regrowth
    private async Task<bool> OnAdjacentTileTryRegrow(Vector2 position)
    {
      // play effect and sound
      SpawnParticles(position);
      SoundController.I.PlayOneShot(stopRegrowthSound);
      // A short pause lets the effect read before the regrowth attempt resolves as refused.
      await Await.Seconds(0.125f);

      // prevent the part from regrowing
      return false;
    }

    private async Task OnPartDie(DeathRecord record)
    {
      beastPart.RemoveTileModifier(this);
    }
  }
}
