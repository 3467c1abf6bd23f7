/*
 * Renders one trigger row of the ability detail popup. The header shows the icon and name
 * configured for that trigger, and the description is built from the given tooltip lines after
 * each is localized and ability values are substituted.
 */
using System;
using System.Text;
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.UI;
using BeastBreaker.Roguelike.Prototype.Abilities;
using BeastBreaker.Shared;
using UnityEngine;
using UnityEngine.UI;
using Galnefen.Localization;
using Galnefen.Attributes;
using BBAbility = BeastBreaker.Roguelike.Prototype.Abilities.Ability;

namespace BeastBreaker.Player.Abilities
{
    /// <summary>
    /// View for a Player Abilities Details trigger popup
    /// </summary>
    public class PlayerAbilityTriggerView : MonoBehaviour
    {

        /// <summary>
        /// Inspector mapping from a trigger to its header icon and name string; every trigger
        /// passed to Refresh needs an entry.
        /// </summary>
        [System.Serializable]
        public class TriggerData
        {
            public AbilityTrigger trigger;
            public Sprite icon;
            public string nameString;
        }

        [SerializeField] GameObject header;
        [SerializeField] Image icon;
        [SerializeField, Cached] TextView nameText;
        public TextView descriptionText;
        public HoverText hoverText => descriptionHoverText;
        [SerializeField] HoverText descriptionHoverText;

        [SerializeField] TriggerData[] triggerData;

        public async Task Refresh( BBAbility ability, AbilityTrigger trigger, string[] texts )
        {
            // Override the default icon and text
            var data = triggerData.FirstOrDefault(  x => x.trigger == trigger );
            // A trigger with no TriggerData entry throws instead of falling back to a default
            // header.
            if( data == null )
            {
                throw new NotImplementedException( $"No trigger data setup for {trigger}!" );
            }
            icon.sprite = data.icon;
            icon.gameObject.SetActive( icon.sprite != null );
            nameText.localizedString = data.nameString;

            // Override text with parsed ability data
            for( int i = 0; i < texts.Length; i++ )
            {
                // Localizes in place, awaiting each line one at a time, so the caller's array is
                // overwritten.
                texts[i] = await Galnefen.Localization.Localizer.GetString( texts[i] );
            }
            if( descriptionText != null )
            {
                descriptionText.localizedString = AbilityTextUtil.BuildTooltipString( ability, string.Join( '\n', texts ) );
                descriptionText.localizedString = descriptionText.localizedString;
                // Triggers of type None show only the description lines, with no header.
                header.SetActive( data.trigger != AbilityTrigger.None );
            }
        }
    }
}
