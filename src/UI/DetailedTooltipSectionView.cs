using BeastBreaker.Data;
using Galnefen.Localization;
using UnityEngine;

namespace BeastBreaker.UI
{
    /// <summary>
    /// One section of a detailed tooltip: an optional heading over its description.
    /// </summary>
    public class DetailedTooltipSectionView : MonoBehaviour
    {
        [SerializeField] private TextView titleText;
        public TextView descriptionText;

        public void Show(TooltipSection section)
        {
            // A section without a title shows its description alone.
            titleText.gameObject.SetActive(!string.IsNullOrEmpty(section.title));
            titleText.localizedString = section.title;
            descriptionText.localizedString = section.description;
        }
    }
}
