/*
 * Builds the hover popup that explains a player ability. SetData gathers tooltip lines per trigger
 * from the ability and, when the run owns a weapon part carrying this ability, from that part's
 * enhancement mods. It then spawns one trigger view per trigger, fills steps, costs and
 * enhancement slots, and waits two frames. Finally it spawns a keyword popup for each link found
 * in the trigger texts. A version counter lets a newer SetData call abandon an older one that is
 * still awaiting, and ClearAbility runs before each fill and on destroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Roguelike.Prototype.Abilities;
using BeastBreaker.Shared;
using BeastBreaker.UI;
using TMPro;
using UnityAsync;
using UnityEngine;
using UnityEngine.UI;
using Galnefen.Localization;
using Galnefen.Attributes;
using Color = UnityEngine.Color;

namespace BeastBreaker.Player.Abilities
{
    /// <summary>
    /// A Detail View popup specifically for what Player Abilities can do
    /// </summary>
    public class PlayerAbilityDetailView : MonoBehaviour
    {
        /// <summary>
        /// Minimum number of enhancement slots shown; empty slots pad the list up to this count.
        /// </summary>
        public const int SHOW_ENHANCEMENT_COUNT = 4;

        public HoverPopup hoverPopup { get; private set; }
        [Cached( CacheMode.Auto )] public TextView title;
        public Image titleBG;
        public Image movementTypeIcon;
        public Sprite movementTypeAvatarSprite;
        public Sprite movementTypeProjectileSprite;
        public TMP_Text stepsText;
        public string stepsString;
        public Ability ability { get; private set; }

        public PrefabPool triggerPool;
        public GraphicRaycaster graphicRaycaster;

        public GameObject enhancementContainer;
        public PrefabPool enhancementPool;
        public AbilityTrigger[] triggerSortOrder;

        public GameObject costContainer;
        public GameObject chargeContainer;
        public TMP_Text chargeText;
        public GameObject ammoContainer;
        public TMP_Text ammoText;
        public GameObject knifeContainer;
        public TMP_Text knifeText;

        /// <summary>
        /// True once at least one keyword link in the trigger texts resolved to tooltip data during
        /// the latest fill.
        /// </summary>
        public bool isShowingKeywords { get; private set; }
        [Header( "Popup" )]
        public PrefabPool keyworkPool;

        /// <summary>
        /// Incremented on each SetData call. An awaiting call compares its captured copy with this
        /// value to detect that it has been superseded.
        /// </summary>
        private int setDataVersion;

        void Awake()
        {
            hoverPopup = GetComponent<HoverPopup>();
            graphicRaycaster.enabled = false;
        }

        void OnDestroy()
        {
            ClearAbility();
        }

        /// <summary>
        /// Being async void, callers cannot await completion or observe exceptions. Rapid repeat
        /// calls are handled by the version checks after awaits, not by cancellation.
        /// </summary>
        public async void SetData( Ability ability, bool showSteps = true, bool showCosts = false )
        {
            int version = ++setDataVersion;
            // SingleOrDefault gives null when no owned weapon carries this ability, which skips
            // enhancement tooltips and slots. It throws if more than one owned weapon does.
            WeaponPart weaponPart = RoguelikeToolbox.I.gameState.runState.ownedWeapons.SingleOrDefault( w => w.ability == ability );
            ClearAbility();
            this.ability = ability;
            isShowingKeywords = false;
            title.localizedString = ability.displayName;

            // Fill out bullet point triggers
            List<PlayerAbilityTriggerView> views = new List<PlayerAbilityTriggerView>();
            // Tooltip lines grouped per trigger: the ability's own lines come first, and
            // enhancement lines are appended after them in the order returned.
            Dictionary<AbilityTrigger, List<string>> triggers = new Dictionary<AbilityTrigger, List<string>>();
            foreach( var tooltip in ability.tooltips )
            {
                if( !triggers.ContainsKey( tooltip.trigger ) )
                {
                    triggers[tooltip.trigger] = new List<string>();
                }
                triggers[tooltip.trigger].Add( tooltip.text );
            }

            // Add tooltips from Enhancements
            if( weaponPart != null )
            {
                var enhanceTooltips = weaponPart.GetTooltipMods();
                foreach( var pair in enhanceTooltips )
                {
                    if( !triggers.ContainsKey( pair.Key ) )
                    {
                        triggers[pair.Key] = new List<string>();
                    }
                    foreach( var text in pair.Value )
                    {
                        triggers[pair.Key].Add( text );
                    }
                }
            }

            triggerPool.DespawnAll();
            // Views follow triggerSortOrder, so a trigger missing from that array is never shown,
            // even if it has lines. Each refresh is awaited in turn.
            foreach( var trigger in triggerSortOrder )
            {
                if( triggers.ContainsKey( trigger ) )
                {
                    var view = triggerPool.Spawn<PlayerAbilityTriggerView>();
                    // ToArray passes a copy, because Refresh overwrites the array entries with
                    // localized text.
                    await view.Refresh( ability, trigger, triggers[trigger].ToArray() );
                    // Another SetData started during the await, so this call stops rather than
                    // keep filling the shared pools.
                    if( version != setDataVersion )
                    {
                        return;
                    }
                    views.Add( view );
                }
            }

            // Set up movement icons
            if( showSteps )
            {
                stepsText.text = AbilityTextUtil.BuildTooltipString( ability, stepsString );
                movementTypeIcon.gameObject.SetActive( true );
                switch( ability.movementType )
                {
                    case AbilityMovementType.Player:
                        movementTypeIcon.sprite = movementTypeAvatarSprite;
                        break;
                    case AbilityMovementType.Projectile:
                        movementTypeIcon.sprite = movementTypeProjectileSprite;
                        break;
                    default:
                        Debug.LogWarning( "Ability with None movement type?" );
                        movementTypeIcon.sprite = movementTypeAvatarSprite;
                        break;
                }
            }
            else
            {
                stepsText.text = "";
                movementTypeIcon.gameObject.SetActive( false );
            }

            // Cost populating
            if( showCosts )
            {
                bool hasCost = false;

                // Each cost row is visible only for a positive amount, and the activeSelf checks
                // below read those decisions back. For example, charge 2, ammo 0 and knives 0
                // shows only the charge row and keeps the cost container on.
                chargeContainer.SetActive( ability.chargeCost > 0 );
                ammoContainer.SetActive( ability.ammoCost > 0 );
                knifeContainer.SetActive( ability.knives > 0 );
                if( chargeContainer.activeSelf )
                {
                    chargeText.text = ability.chargeCost.ToString();
                    hasCost = true;
                }
                if( ammoContainer.activeSelf )
                {
                    ammoText.text = ability.ammoCost.amount.ToString();
                    hasCost = true;
                }
                if( knifeContainer.activeSelf )
                {
                    knifeText.text = ability.knives.amount.ToString();
                    hasCost = true;
                }

                costContainer.SetActive( hasCost );
            }
            else
            {
                costContainer.SetActive( false );
            }

            // Enhancements
            if( weaponPart != null && weaponPart.canEnhance )
            {
                enhancementContainer.SetActive( true );
                enhancementPool.DespawnAll();
                int enhancementCount = weaponPart.enhancements.Count;
                List<Task> tasks = new List<Task>();
                foreach( var item in weaponPart.enhancements )
                {
                    var enhance = enhancementPool.Spawn<EnhancementView>();
                    tasks.Add( enhance.SetEnhancement( item ) );
                }
                // Pads with empty slots: one enhancement yields three null views, four slots in
                // total. With four or more enhancements, no padding is added.
                for( int i = enhancementCount; i < SHOW_ENHANCEMENT_COUNT; i++ )
                {
                    var enhance = enhancementPool.Spawn<EnhancementView>();
                    tasks.Add( enhance.SetEnhancement( null ) );
                }

                // All slot icon loads run concurrently, and SetData resumes once every one has
                // finished.
                await Task.WhenAll( tasks );
            }
            else
            {
                enhancementContainer.SetActive( false );
            }

            // Wait a frame for the layout rebuilder, and another for the lists to be populated
            await Await.NextUpdate();
            await Await.NextUpdate();
            // Checked again because a newer call may have started during the enhancement loads or
            // the frame waits.
            if( version != setDataVersion )
            {
                return;
            }

            // Keyword view
            foreach( var linkID in views.SelectMany( x => x.descriptionText.text.textInfo.linkInfo.Take( x.descriptionText.text.textInfo.linkCount ) ).Select( x => x.GetLinkID() ).Distinct() )
            {
                var data = RoguelikeToolbox.I.tooltips.GetTooltip( linkID );
                if( data == null )
                {
                    Debug.LogWarning( $"Unknown link type {linkID}" );
                    continue;
                }
                keyworkPool.Spawn<PlayerAbilityKeywordView>().SetData( data );
                isShowingKeywords = true;
            }
        }

        /// <summary>
        /// Only resets the ability and the keyword popups; the trigger and enhancement pools are
        /// despawned inside SetData instead.
        /// </summary>
        public void ClearAbility()
        {
            ability = null;
            keyworkPool.DespawnAll();
        }
    }
}
