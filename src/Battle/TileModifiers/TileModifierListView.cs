using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Beasts;
using BeastBreaker.Data;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Battle.TileModifiers
{
  public class TileModifierListView : MonoBehaviour
  {
    [SerializeField] private PrefabPool modifierPool;

    /// <summary>
    /// Keyed by type, so a beast holding several modifiers of one type shows a single entry.
    /// </summary>
    private Dictionary<Type, TileModifierView> views = new Dictionary<Type, TileModifierView>();

    private Beast beast;

    public void SetBeast(Beast beast)
    {
      this.beast = beast;

      // watch for addition/removal
      beast.onTileModifierTypeAdded += OnTileModifierAdded;
      // These handlers are added on every SetBeast call and only removed in OnDestroy, so calling
      // it twice subscribes twice.
      beast.onTileModifierTypeRemoved += OnTileModifierRemoved;

      // despawn all
      modifierPool.DespawnAll();
      views.Clear();
      
      // set active views to started
      foreach(var type in beast.GetAllActiveTileModifierTypes())
      {
        // grab the first instance of each modifier type (will not be null here)
        var modifier = beast.GetTileModifiers(type)[0];
        // Replays each active type through the add handler to rebuild the list after the despawn
        // above.
        OnTileModifierAdded(modifier);
      }
    }

    // removing ourselves from the beasts events
    private void OnDestroy()
    {
      if (beast == null) return;

      beast.onTileModifierTypeAdded -= OnTileModifierAdded;
      beast.onTileModifierTypeRemoved -= OnTileModifierRemoved;
    }

    // when a new TileModifier is added to the beast
    private async Task OnTileModifierAdded(TileModifier modifier)
    {
      // Modifiers without tooltip data never get a view.
      if (modifier.tooltipData == null)
        return;

      // Only the first modifier of a type creates the view; later ones of the same type are
      // ignored.
      if (views.ContainsKey(modifier.GetType()))
        return;

      var view = modifierPool.Spawn<TileModifierView>();

      view.SetData(modifier);

      // Each new view resorts the shared toggle group so the list order stays consistent.
      views.Add(modifier.GetType(), view);

      view.button.group.BuildSortedToggleList(null);
    }

    // when a TileModifier is removed from the beast
    private async Task OnTileModifierRemoved(TileModifier modifier)
    {
      // Removal is per type, so it should fire only when no modifier of that type is left.
      if (views.TryGetValue(modifier.GetType(), out var view))
      {
        modifierPool.Despawn(view);
        views.Remove(modifier.GetType());
      }
    }
  }
}
