/*
 * Tooltip asset that wraps a TooltipDetail and adds an optional short name.
 */
using UnityEngine;

namespace BeastBreaker.Data
{
    [CreateAssetMenu(menuName = "Beast Breaker/Tooltip Data")]
    public class TooltipData : ScriptableObject
    {
        [SerializeField] private string optionalShortName;
        public TooltipDetail details;
        /// <summary>
        /// Static, so a single flag is shared by every instance.
        /// </summary>
        public static bool disableTooltips;
        
        /// <summary>
        /// Falls back to the detail title when the short name is null or empty.
        /// </summary>
        public string GetShortName() => string.IsNullOrEmpty(optionalShortName)
            ? details.title
            : optionalShortName;
    }
}
