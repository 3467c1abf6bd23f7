/*
 * Describes an element as a ScriptableObject asset with a type, icon, banner and tooltip; the
 * display name and the tooltip details both come from the tooltip, which must be assigned.
 */
using UnityEngine;

namespace BeastBreaker.Data
{
    [CreateAssetMenu(menuName = "Beast Breaker/Beast Element", order = -20)]
    public class BeastElement : ScriptableObject
    {
        [Header("Display")]
        public BeastElementType type;
        public Sprite icon;
        public Sprite banner;
        public TooltipData tooltip;

        public string displayName => tooltip.GetShortName();
        public TooltipDetail GetTooltipDetail() => tooltip.details;
    }
}
