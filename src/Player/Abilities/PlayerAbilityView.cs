/*
 * A battle HUD button for one ability. SetAbility fills in the icon, name, upgrade frame, cost,
 * step text and the knife, inertia and ammo counters, and subscribes to resource events.
 * ClearAbility removes those subscriptions and drops the ability. OnEnable and OnDisable hook and
 * unhook the toggle button's events. A toggle on a usable button is forwarded through onToggled,
 * while switching on an unusable button is undone. Selecting or hovering shows a detail popup that
 * is created once and reused. Update refreshes the step text and dismisses the popup while
 * tooltips are disabled globally.
 */
using System;
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using BeastBreaker.Resources;
using BeastBreaker.Roguelike.Prototype.Abilities;
using BeastBreaker.Shared;
using BeastBreaker.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Galnefen;
using Galnefen.Attributes;
using Galnefen.Localization;

namespace BeastBreaker.Player.Abilities
{
    /// <summary>
    /// Aggregates data from an Ability into a graphical form for display in the battle scene
    /// Should only interact with the Ability's public fields
    /// </summary>
    public class PlayerAbilityView : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
    {
        /// <summary>
        /// Carries the ability and the new toggle state. It is raised only when the button is
        /// usable.
        /// </summary>
        public event Action<Ability, bool> onToggled;
        public event Action onShowTooltip;
        public event Action onHideTooltip;

        public Ability ability { get; private set; }
        BattleAbilityRunner abilityRunner;

        public Image icon;

        public GameObject upgradeFrame;

        public ToggleButton button;

        /// <summary>
        /// May be left unassigned; SetAbility checks for null before writing the name.
        /// </summary>
        [Cached] public TextView nameField;

        [Header("Resource Views")]

        public AbilityVariableView costView;
        public ResourceView ammoView;

        public ResourceView knifeCountView;
        public CanvasPopper daggerPopper;

        public ResourceView hammerInertiaView;
        public GameObject hammerBuffer;
        public CanvasPopper hammerPopper;

        [Header("Steps")]

        public TMP_Text stepCountField;
        public string stepCountString;

        public Image stepImage;

        public Sprite playerStepIcon;
        public Sprite projectileStepIcon;

        [Header("Tooltip")]

        public PlayerAbilityDetailView popupPrefab;
        public Transform hoverAttachPoint;
        /// <summary>
        /// Created on the first SpawnPopup and kept afterwards, so later shows reuse the same
        /// instance.
        /// </summary>
        PlayerAbilityDetailView popup;

        /// <summary>
        /// The step count last written to the text. Update compares against it so the string is
        /// rebuilt only when the count changes.
        /// </summary>
        int showingSteps;

        void OnEnable()
        {
            button.onToggle += OnToggleButton;
            button.onSelect += OnButtonSelected;
            button.onDeselect += OnButtonDeselected;
        }

        void OnDisable()
        {
            button.onToggle -= OnToggleButton;
            button.onSelect -= OnButtonSelected;
            button.onDeselect -= OnButtonDeselected;
        }

        void Update()
        {
            // An unbound or cleared view does no per-frame work.
            if (ability == null)
            {
                return;
            }

            // This dismisses an open popup as soon as tooltips are disabled globally, not just on
            // the next hover.
            if(TooltipData.disableTooltips && popup != null)
			{
                DestroyPopup();
			}

            int steps = ability.steps;
            if(steps != showingSteps)
            {
                UpdateStepField(steps);
            }
        }

        public virtual void SetAbility(Ability ability)
        {
            this.ability = ability;
            abilityRunner = ability.GetComponent<BattleAbilityRunner>();

            // The icon stays hidden until the asynchronous load returns. An invalid or null key
            // leaves it hidden.
            icon.enabled = false;
            if (ability.icon != null && ability.icon.RuntimeKeyIsValid())
            {
                BBAssetManager.I.Load<Sprite>(ability.icon,
                                              (asset) =>
                                              {
                                                  icon.sprite = asset;
                                                  icon.enabled = true;
                                              },
                                              BBAssetGroup.Battle,
                                              ability.name + " ability icon");
            }

            if(nameField != null)
            {
                nameField.localizedString = this.ability.displayName;
            }

            upgradeFrame.SetActive(ability.isUpgradedAbility);

            // All optional counters are hidden first, so a view reused for a new ability does not
            // keep the previous ability's counters.
            ammoView.gameObject.SetActive(false);
            knifeCountView.gameObject.SetActive(false);
            hammerInertiaView.gameObject.SetActive(false);
            hammerBuffer.SetActive(false);

            stepImage.sprite = ability.movementType == AbilityMovementType.Projectile ? projectileStepIcon : playerStepIcon;

            // Binds to the ability's charge cost variable; ClearAbility resets it with null.
            costView.SetVariable(ability.chargeCostVariable);


            if (ability.usesKnives)
            {
                knifeCountView.SetResource(ability.knives);
                // Inside this branch usesKnives is true, so the view is always shown here.
                knifeCountView.gameObject.SetActive(ability.usesKnives);
                // ClearAbility removes this handler when the ability is a DaggerAbility.
                ability.knives.onGain += OnGainDagger;
            }

            if (ability.usesInertia)
            {
                hammerInertiaView.SetResource(ability.inertia);
                hammerInertiaView.gameObject.SetActive(true);
                ability.inertia.onGain += OnGainCombo;
                // First gain shows the buffer and dropping to zero hides it, so the buffer tracks
                // whether any inertia is held.
                ability.inertia.onFirstGain += OnActivateCombo;
                ability.inertia.onBecomeZero += OnDeactivateCombo;
            }

            if (ability.usesAmmo)
            {
                ammoView.SetResource(ability.ammoCost);
                // Bound whenever ammo is used, but shown only for a cost above zero.
                ammoView.gameObject.SetActive(ability.ammoCost > 0);
            }

            UpdateStepField(ability.steps);

            // Make sure the toggle is unselected
            button.isOn = false;
        }

        public void ClearAbility()
        {
            // The cast results are checked with else-if, so at most one set of handlers is
            // removed.
            HammerAbility hammerAbility = ability as HammerAbility;
            DaggerAbility daggerAbility = ability as DaggerAbility;

            if(hammerAbility != null)
            {
                hammerAbility.inertia.onGain -= OnGainCombo;
                hammerAbility.inertia.onFirstGain -= OnActivateCombo;
                hammerAbility.inertia.onBecomeZero -= OnDeactivateCombo;
            }
            else if(daggerAbility != null)
            {
                daggerAbility.knives.onGain -= OnGainDagger;
            }

            // With ability null, Update and SpawnPopup stop doing work until SetAbility binds a
            // new ability.
            costView.SetVariable(null);
            ability = null;
        }

        void UpdateStepField(int steps)
        {
            // Recorded first so that Update's comparison matches what is displayed.
            showingSteps = steps;
            // The text is built from the template and the ability. The steps argument only records
            // what was shown.
            stepCountField.text = AbilityTextUtil.BuildTooltipString(ability, stepCountString);
        }

        #region Button Callbacks

        void OnToggleButton(bool isOn)
        {
            // When usable, the popup is dismissed so it does not cover the selection, and the
            // change is forwarded.
            if (button.isUsable)
            {
                DestroyPopup();
                onToggled?.Invoke(ability, isOn);
            }
            else
            {
                // When unusable, switching on is reverted at once, while switching off passes
                // silently.
                if (isOn)
                {
                    button.isOn = false;
                }
            }
        }

        void OnButtonSelected()
        {
            SpawnPopup();
        }

        void OnButtonDeselected()
        {
            DestroyPopup();
        }

        public void OnPointerEnter(PointerEventData pointerData)
        {
            SpawnPopup();
        }

        public void OnPointerExit(PointerEventData pointerData)
        {
            DestroyPopup();
        }

        #endregion

        #region Resource Listeners

        void OnGainDagger(ResourceChangeRecord record)
        {
            daggerPopper.Pop();
        }

        void OnGainCombo(ResourceChangeRecord record)
        {
            hammerPopper.Pop();
        }

        void OnActivateCombo(ResourceChangeRecord record)
        {
            hammerBuffer.SetActive(true);
        }

        void OnDeactivateCombo(ResourceChangeRecord record)
        {
            hammerBuffer.SetActive(false);
        }

        #endregion

        #region Popup Logic

        void SpawnPopup()
        {
            // Checked here, as well as in Update, so no popup is summoned while tooltips are
            // disabled.
            if(TooltipData.disableTooltips)
			{
                return;
			}

            if (ability == null)
            {
                return;
            }

            if(popup == null)
            {
                // Parented under the attach point without keeping world position, so the popup
                // sits at the point's local origin.
                popup = Instantiate(popupPrefab, hoverAttachPoint, false);
                popup.hoverPopup.AttachTo(hoverAttachPoint);
            }
            // Refreshed on every show so that a reused popup reflects the currently bound ability.
            popup.SetData(ability, true, false);

            popup.hoverPopup.Summon();
            onShowTooltip?.Invoke();
        }

        void DestroyPopup()
        {
            if(popup == null)
            {
                return;
            }

            // The popup is dismissed, not destroyed, so the instance stays for the next
            // SpawnPopup.
            popup.hoverPopup.Dismiss();

            onHideTooltip?.Invoke();
        }

        #endregion
    }
}
