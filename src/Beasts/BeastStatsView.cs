/*
 * Shows a BeastStats object. SetBeastStats stores the stats and sets the name, then either fills
 * the aggro, strength and defense views from the stats or puts each view into its unknown display.
 * RevealAll or RevealStats can be called later to fill the views from the stored stats.
 */
using BeastBreaker.Extensions;
using BeastBreaker.Main;
using BeastBreaker.Resources;
using BeastBreaker.UI;
using UnityEngine;
using Galnefen;
using Galnefen.Attributes;
using Galnefen.Localization;
using Galnefen.UI;

namespace BeastBreaker.Beasts
{
    public class BeastStatsView : MonoBehaviour
    {
        [Cached]
        public TextView      nameField;
        public ResourceView  aggView;
        public ResourceView  strView;
        public ResourceView  defView;
        public CanvasPopper  ramPopper;
        public CanvasPopper  atkPopper;
        public CanvasPopper  grwPopper;

        public BeastStats stats { get; private set; }
        
        public void SetBeastStats(string displayName, BeastStats stats, bool revealAll = true)
        {
            // RevealStats reads this field, so SetBeastStats must be called before any reveal.
            this.stats = stats;
            
            nameField.localizedString = displayName;
            if (revealAll)
            {
                RevealAll();
            }
            else
            {
                aggView.DisplayUnknown();
                strView.DisplayUnknown();
                defView.DisplayUnknown();
            }
        }

        public void RevealAll()
        {
            RevealStats();
        }

        /// <summary>
        /// Each view takes the matching Resource object from the stored stats.
        /// </summary>
        public void RevealStats()
        {
            aggView.SetResource(stats.aggro);
            strView.SetResource(stats.strength);
            defView.SetResource(stats.defense);
        }
    }
}
