/*
 * Fills one enhancement slot in the ability detail popup. Given an enhancement, it loads the
 * definition's icon sprite through the roguelike asset manager and shows the icon, name and
 * description; given null, it hides them, which the detail view uses for empty padding slots.
 */
using UnityEngine;
using UnityEngine.UI;
using BeastBreaker.Data;
using Galnefen.Localization;
using Galnefen.Attributes;
using BBDaggerAbility = BeastBreaker.Roguelike.Prototype.Abilities.DaggerAbility;
using BBAbilityRunner = BeastBreaker.Roguelike.Prototype.Abilities.BattleAbilityRunner;
using Ability = BeastBreaker.Roguelike.Prototype.Abilities.Ability;
using BeastBreaker.AssetManagement;
using BeastBreaker.Shared;
using CachedAttribute = Galnefen.Attributes.CachedAttribute;
using Debug = UnityEngine.Debug;
using BeastBreaker.Roguelike.Prototype;
using TMPro;
using BeastBreaker.UI;
using System.Threading.Tasks;
using System;

namespace BeastBreaker.Player.Abilities
{
    public class EnhancementView : MonoBehaviour
    {
        public Image icon;
        public TMP_Text nameText;
        public TMP_Text descriptionText;
        /// <summary>
        /// Returns a Task so callers can await every slot together. The icon is assigned only after
        /// the sprite load completes, and a definition with no icon gets an enabled image with a
        /// null sprite.
        /// </summary>
        public async Task SetEnhancement( Enhancement enhancement )
        {
            if( enhancement == null )
            {
                icon.enabled = false;
                if( descriptionText != null )
                    descriptionText.enabled = false;
                if( nameText != null )
                    nameText.enabled = false;
                return;
            }

            // The load is tagged with the definition name and placed in the Global asset group.
            var sprite = enhancement.definition.icon != null ? await RoguelikeToolbox.I.assetManager.Load<Sprite>( enhancement.definition.icon, BBAssetGroup.Global, $"{enhancement.definition.name} enhancement icon" ) : null;
            if( this.icon != null )
            {
                this.icon.sprite = sprite;
                this.icon.enabled = true;
            }
            if( descriptionText != null )
            {
                descriptionText.text = enhancement.definition.description;
                descriptionText.enabled = true;
            }
            if( nameText != null )
            {
                nameText.text = enhancement.definition.displayName;
                nameText.enabled = true;
            }
        }
    }
}
