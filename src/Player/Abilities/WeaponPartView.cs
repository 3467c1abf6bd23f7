/*
 * Displays one owned weapon part as a toggle card: icon, name, charge cost, resource counters,
 * movement steps, durability, and a background chosen from the part's state. SetWeaponPart fills
 * the card and subscribes to the ability's knife and inertia events and to the part's durability
 * changes. Clear unsubscribes those handlers and drops the part. Step counts are polled every
 * frame in Update, while durability and combo visuals react to events.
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
using BeastBreaker.Resources;

namespace BeastBreaker.Player.Abilities
{
    public class WeaponPartView : AbilityToggle
    {
        // Basic Components
        public Image icon;
        public GameObject upgradeFrame;
        [Cached] public TextView nameField;

        // Resource Fields
        [Header("Resource Views")]
        public AbilityVariableView costView;
        public ResourceView ammoView;
        public ResourceView knifeCountView;
        public CanvasPopper daggerPopper;
        public ResourceView hammerInertiaView;
        public GameObject hammerBuffer;
        public CanvasPopper hammerPopper;

        // Steps Info
        [Header("Steps")]
        public TMP_Text stepCountField;
        public string stepCountString;
        public Image stepImage;
        public Sprite playerStepIcon;
        public Sprite projectileStepIcon;

        // Durability
        [Header("Durability")]
        public GameObject durabilityContainer;
        public GameObject brokenIndicator;
        public TMP_Text durabilityCount;

        // Appearance
        [Header("Appearance")]
        public Image background;

        // Backing fields
        public WeaponPart weaponPart { get; private set; }
        /// <summary>
        /// Null whenever no weapon part is set, which makes Update skip its step check.
        /// </summary>
        public override Ability ability => weaponPart?.ability;

        // Cached fields
        BBAbilityRunner abilityRunner;
        /// <summary>
        /// Step count last rendered, so the text is rebuilt only when ability.steps changes.
        /// </summary>
        int showingSteps;

        /// <summary>
        /// The base update runs first. If steps go from 3 to 2, the field is rebuilt once and then
        /// skipped on later frames until the value changes again.
        /// </summary>
        protected override void Update()
        {
            base.Update();

            if( ability != null )
            {
                int currentSteps = ability.steps;
                if( currentSteps != showingSteps )
                {
                    UpdateStepField( currentSteps );
                }
            }
        }

        /// <summary>
        /// weaponPart must be non-null, because the ability is read through it immediately. The
        /// handlers added here are removed only by Clear.
        /// </summary>
        public virtual void SetWeaponPart( WeaponPart weaponPart )
        {
            this.weaponPart = weaponPart;
            abilityRunner = ability.GetComponent<BBAbilityRunner>();

            // The icon stays hidden until the asynchronous load callback assigns the sprite; an
            // ability without a valid icon key keeps it hidden.
            icon.enabled = false;
            if( ability.icon != null && ability.icon.RuntimeKeyIsValid() )
            {
                BBAssetManager.I.Load<Sprite>( ability.icon,
                    ( asset ) =>
                    {
                        icon.sprite = asset;
                        icon.enabled = true;
                    }, BBAssetGroup.Battle, ability.name + " ability icon" );
            }

            if( nameField != null )
            {
                nameField.localizedString = ability.displayName;
            }

            // Disable everything and reenable as needed
            ammoView.gameObject.SetActive( false );
            knifeCountView.gameObject.SetActive( false );
            hammerInertiaView.gameObject.SetActive( false );
            hammerBuffer.SetActive( false );

            // Icons
            stepImage.sprite = ability.movementType == AbilityMovementType.Projectile
                ? projectileStepIcon
                : playerStepIcon;

            // Costs
            costView.SetVariable( ability.chargeCostVariable );
            if( ability.usesKnives )
            {
                knifeCountView.SetResource( ability.knives );
                knifeCountView.gameObject.SetActive( ability.usesKnives );
                // Each knife gained plays the dagger pop effect until Clear unsubscribes.
                ability.knives.onGain += OnGainDagger;
            }

            if( ability.usesInertia )
            {
                hammerInertiaView.SetResource( ability.inertia );
                hammerInertiaView.gameObject.SetActive( true );
                ability.inertia.onGain += OnGainCombo;
                // The hammer buffer appears on the first inertia gain and hides again when inertia
                // returns to zero.
                ability.inertia.onFirstGain += OnActivateCombo;
                ability.inertia.onBecomeZero += OnDeactivateCombo;
            }
            if( ability.usesAmmo )
            {
                ammoView.SetResource( ability.ammoCost );
                // Shown only when the ammo cost is above zero, even though the ability uses ammo.
                ammoView.gameObject.SetActive( ability.ammoCost > 0 );
            }

            // Appearance
            if( weaponPart.appearance != null )
            {
                // Broken takes precedence over upgraded, so a part that is both shows the broken
                // background. Without appearance data, the background keeps its previous sprite.
                if( weaponPart.isBroken )
                {
                    background.sprite = weaponPart.appearance.brokenBackground;
                }
                else if( weaponPart.isUpgraded )
                {
                    background.sprite = weaponPart.appearance.upgradedBackground;
                }
                else
                {
                    background.sprite = weaponPart.appearance.defaultBackground;
                }
            }
            else
            {
                Debug.LogWarning( $"Weapon Part {weaponPart.definition.name} is missing appearance data!" );
            }

            weaponPart.durability.onChangeAmount += OnDurabilityChange;
            UpdateDurability();

            UpdateStepField( ability.steps );
            button.isOn = false;
        }

        /// <summary>
        /// Unsubscribes according to the concrete ability type, then removes the durability handler
        /// and the cost variable before dropping the part. It dereferences weaponPart, so a part
        /// must be set.
        /// </summary>
        public void Clear()
        {
            if( ability is BeastBreaker.Roguelike.Prototype.Abilities.HammerAbility hammerAbility )
            {
                hammerAbility.inertia.onGain -= OnGainCombo;
                hammerAbility.inertia.onFirstGain -= OnActivateCombo;
                hammerAbility.inertia.onBecomeZero -= OnDeactivateCombo;
            }
            else if( ability is BeastBreaker.Roguelike.Prototype.Abilities.DaggerAbility daggerAbility )
            {
                daggerAbility.knives.onGain -= OnGainDagger;
            }

            weaponPart.durability.onChangeAmount -= OnDurabilityChange;
            costView.SetVariable( null );
            weaponPart = null;
        }

        void UpdateStepField( int steps )
        {
            showingSteps = steps;
            // The steps argument only updates the cache; the text itself comes from substituting
            // the ability's values into stepCountString.
            stepCountField.text = AbilityTextUtil.BuildTooltipString( ability, stepCountString );
        }

        void OnDurabilityChange( ResourceChangeRecord record )
        {
            UpdateDurability();
        }

        /// <summary>
        /// Indestructible parts hide the whole durability block. Otherwise the count shows the
        /// current durability amount, and the broken marker follows isBroken.
        /// </summary>
        void UpdateDurability()
        {
            if( !weaponPart.isIndestructible )
            {
                durabilityContainer.SetActive( true );
                brokenIndicator?.SetActive( weaponPart.isBroken );
                durabilityCount.text = weaponPart.durability.amount.ToString();
            }
            else
            {
                durabilityContainer.SetActive( false );
            }
        }

        void OnGainDagger( ResourceChangeRecord record )
        {
            daggerPopper.Pop();
        }

        void OnGainCombo( ResourceChangeRecord record )
        {
            hammerPopper.Pop();
        }

        void OnActivateCombo( ResourceChangeRecord record )
        {
            hammerBuffer.SetActive( true );
        }

        void OnDeactivateCombo( ResourceChangeRecord record )
        {
            hammerBuffer.SetActive( false );
        }
    }
}
