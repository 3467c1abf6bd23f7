/*
 * Shows the popup for one keyword: it sets the title, then rebuilds the section list. When the
 * description is non-empty it becomes a first untitled section, followed by each section of the
 * tooltip data in order.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Animations;
using BeastBreaker.Data;
using Galnefen.Localization;
using Galnefen.Attributes;
using UnityAsync;
using BeastBreaker.UI;

namespace BeastBreaker.Player.Abilities
{
    public class PlayerAbilityKeywordView : MonoBehaviour
    {
        [SerializeField, Cached( CacheMode.Auto )] TextView nameText;
        [SerializeField, Cached( CacheMode.Auto )] PrefabPool sectionPool;

        public void SetData( TooltipDetail data )
        {
            nameText.localizedString = data.title;
            // Despawning first lets the same view be refilled for another keyword without leftover
            // sections.
            sectionPool.DespawnAll();
            if( !string.IsNullOrEmpty( data.description ) )
            {
                var descriptionSection = sectionPool.Spawn<DetailedTooltipSectionView>();
                descriptionSection.Show( new TooltipSection( null, data.description ) );
            }
            foreach( var section in data.sections )
            {
                var newSection = sectionPool.Spawn<DetailedTooltipSectionView>();
                newSection.Show( section );
            }
        }
    }
}
