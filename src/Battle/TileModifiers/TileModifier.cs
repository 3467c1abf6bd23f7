using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Data;
using UnityEngine;

namespace BeastBreaker.Battle.TileModifiers
{
  public abstract class TileModifier : MonoBehaviour
  {
    public TileModifier prefab { get; private set; }

    public Material uiMaterial;

    public TooltipData tooltipData;

    protected BeastBreakable beastPart;

    public bool hideApplyStamp;

    /// <summary>
    /// This does a component lookup on every read, and it throws if beastPart is not yet set.
    /// </summary>
    protected bool isRedirectEntity => this.beastPart.GetComponent<RedirectEntity>() != null;

    // when a modifier is added, initialize it
    public void SetBeastPart(BeastBreakable beastBreakable, TileModifier prefab)
    {
      this.prefab = prefab;

      this.beastPart = beastBreakable;

      // Parenting without keeping the world position, then snapping to the part, aligns the
      // modifier with its part.
      this.transform.SetParent(this.beastPart.transform, false);
      this.transform.position = beastBreakable.transform.position;

      // StartEvents runs last because subclasses rely on beastPart being set.
      this.StartEvents();
    }

    private void OnDestroy()
    {
      this.StopEvents();
    }

    // override to start events
    protected abstract void StartEvents();

    // override to stop events
    protected abstract void StopEvents();

    // we use this to generate a tinted modifier overlay
    protected void CreateOverlay(MeshGenerator meshGenerator)
    {
      // grab the outline from the tile
      var outline = this.beastPart.tile.innerTile.globalOutline;

      // convert to local space
      for (int i = 0; i < outline.Count; i++)
        outline[i] = meshGenerator.transform.InverseTransformPoint(outline[i]);

      // set the outline on the generator
      meshGenerator.outline = outline;

      // create mesh
      meshGenerator.Generate();

      // draw just above the inner tile, in its sorting layer
      meshGenerator.renderOrder.sortingLayer = this.beastPart.tile.innerTile.renderOrder.sortingLayer;
      // Drawing one order above the inner tile puts the overlay just on top of it within the same
      // layer.
      meshGenerator.renderOrder.orderInLayer = this.beastPart.tile.innerTile.renderOrder.orderInLayer + 1;
    }
  }
}
