/*
 * Displays one BeastElement in the UI. SetElement stores the element, puts its display name into
 * the cached text view, and shows or hides the icon and banner images depending on whether the
 * element has a sprite for each. The tooltip base class later calls GetTooltipDetails, which reads
 * the stored element.
 */
using BeastBreaker.Data;
using BeastBreaker.Extensions;
using BeastBreaker.Main;
using BeastBreaker.UI;
using UnityEngine;
using UnityEngine.UI;
using Galnefen;
using Galnefen.Attributes;
using Galnefen.Framework;
using Galnefen.Localization;

namespace BeastBreaker.Beasts
{
    public class BeastElementView : ShowTooltipWhenSelected
    {
        [Cached(CacheMode.Always)]
        public TextView nameStringEvent;

        public Image icon;
        public Image banner;
        
        /// <summary>
        /// Stays null until SetElement runs, and until then GetTooltipDetails returns no tooltip.
        /// </summary>
        private BeastElement element;

        public async void SetElement(BeastElement element)
        {
            this.element = element;
            nameStringEvent.localizedString = element.displayName;
            // A missing sprite hides the whole image object, so a sprite left from an earlier
            // element cannot stay on screen.
            if (element.icon != null)
            {
                icon.gameObject.SetActive(true);
                icon.sprite                     = element.icon;
            }
            else
            {
                icon.gameObject.SetActive(false);
            }

            if (element.banner != null)
            {
                banner.gameObject.SetActive(true);
                banner.sprite = element.banner;
            }
            else
            {
                banner.gameObject.SetActive(false);
            }
        }

        protected override TooltipDetail GetTooltipDetails()
        {
            if (element == null)
            {
                return null;
            }
            return element.GetTooltipDetail();
        }
    }
}
