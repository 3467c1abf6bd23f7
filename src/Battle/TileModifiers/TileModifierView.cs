/*
 * Shows one tile modifier as a UI entry. SetData stores the modifier and copies its short
 * localized name and UI material. The tooltip shown on selection comes from that same modifier's
 * tooltip details, so SetData must run before any tooltip request.
 */
using BeastBreaker.Data;
using BeastBreaker.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Galnefen.Attributes;
using Galnefen.Localization;


namespace BeastBreaker.Battle.TileModifiers
{
  public class TileModifierView : ShowTooltipWhenSelected, IPointerEnterHandler, IPointerExitHandler
  {
    [SerializeField] [Cached(CacheMode.Self)] private TextView nameText;
 
    [SerializeField] private Image materialBg;

    private TileModifier tileModifier;

    public void SetData(TileModifier tileModifier)
    {
      this.tileModifier = tileModifier;
      this.nameText.localizedString = tileModifier.tooltipData.GetShortName();
      this.materialBg.material = this.tileModifier.uiMaterial;
    }

    protected override TooltipDetail GetTooltipDetails()
    {
      return this.tileModifier.tooltipData.details;
    }
  }
}
