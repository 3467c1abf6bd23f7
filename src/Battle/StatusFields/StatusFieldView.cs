/*
 * UI entry that shows a status field's icon, icon color, localized name and background color, and
 * supplies that field's tooltip details when selected.
 */
using BeastBreaker.Battle.StatusFields.Effects;
using BeastBreaker.Data;
using BeastBreaker.UI;
using UnityEngine;
using UnityEngine.UI;
using Galnefen.Attributes;
using Galnefen.Extensions;
using Galnefen.Localization;

namespace BeastBreaker.Battle.StatusFields
{
    public class StatusFieldView : ShowTooltipWhenSelected
    {
        [SerializeField] private Image icon;
        [SerializeField] private Image background;
        
        [SerializeField, Cached] private TextView nameText;
        
        /// <summary>
        /// Set by SetData and read by GetTooltipDetails, so SetData must run before the tooltip is
        /// requested.
        /// </summary>
        private StatusField statusField;
        
        public void SetData(StatusField statusField)
        {
            this.statusField = statusField;
            icon.sprite = statusField.icon;
            icon.color = statusField.iconColor;
            nameText.localizedString = statusField.displayName;
            background.color = statusField.uiColor;
        }
        
        protected override TooltipDetail GetTooltipDetails()
        {
            return statusField.tooltip.details;
        }
    }
}
