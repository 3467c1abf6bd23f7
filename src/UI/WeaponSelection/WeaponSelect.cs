/*
 * UI pieces for weapon and armor selection. EquipGridView lays equipped weapons out on a four-cell
 * grid: it chooses large, medium or small WeaponViews by weapon size and slot, marks which cells
 * are covered, and fills each uncovered cell with a WeaponSlotPlaceholder showing that cell's slot
 * icon. ArmorView shows either an interactable container, whose ToggleButton reports clicks
 * through onClick, or a non-interactable one. WeaponView fills its interactable container the same
 * way. EquipmentAbilityView shows an ability icon and spawns a tooltip on hover or selection,
 * choosing the side from its screen position. WeaponAbilitySlotView pairs that view with a part
 * name and slot icon.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using BeastBreaker.Data;
using BeastBreaker.Data.Equipment;
using BeastBreaker.Player.Abilities;
using BeastBreaker.Roguelike.Prototype.Abilities;
using System.Linq;
using BeastBreaker.AssetManagement;
using BeastBreaker.Data.AvatarEquipment;
using BeastBreaker.Player;
using BeastBreaker.Roguelike.Prototype;
using UnityEngine.Events;
using BeastBreaker.UI.ArmorSelection;
using Galnefen;
using Galnefen.Localization;
using TMPro;
using UnityEngine.EventSystems;

namespace BeastBreaker.UI.WeaponSelection
{
    public class ArmorView : MonoBehaviour
    {
        /// <summary>
        /// Called with the armor's data, not the instance, when the toggle button is confirmed.
        /// </summary>
        public Action<LegacyArmorSetData> onClick;

        [Header("Interactable")]
        public GameObject interactableContainer;
        public TextView title;
        public EquippedArmorSetView icon;
        public ToggleButton toggleButton;

        [Header("Non-Interactable")]
        public GameObject nonInteractableContainer;

        public ArmorSetDataInstance armor { get; private set; }
        
        private bool isUpgraded;

        public async void Show(ArmorSetDataInstance armor, bool isEquipped = false)
        {
            this.armor = armor;
            // Equipped armor goes only to the non-interactable container; title, icon and confirm
            // handler are left untouched and the button is disabled.
            if (!isEquipped)
            {
                if (title != null)
                {
                    // The display name varies with whether this instance is upgraded.
                    title.SetString(armor.data.GetDisplayName(armor.isUpgraded));
                }
                icon.Show(armor);
                // Assignment replaces any earlier handler, so repeated Show calls don't stack
                // callbacks; the lambda captures this call's armor.
                toggleButton.onConfirm = () =>
                {
                    onClick?.Invoke(armor.data);
                };

                toggleButton.interactable = true;

                interactableContainer.SetActive(true);
                nonInteractableContainer.SetActive(false);
            }
            else
            {
                toggleButton.interactable = false;
                nonInteractableContainer.SetActive(true);
                interactableContainer.SetActive(false);
            }

            // The row itself is activated last, in both branches.
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }

    public class EquipGridView : MonoBehaviour
    {
        public Action<LegacyWeapon> onClickWeapon;
        public WeaponView largeWeaponView;
        /// <summary>
        /// Medium view 0 covers cells 0-1 and view 1 covers cells 2-3; small views are indexed by
        /// cell, so four are needed.
        /// </summary>
        public WeaponView[] mediumWeaponViews;
        public WeaponView[] smallWeaponViews;

        /// <summary>
        /// One per grid cell, indexed like taken, so four entries are expected.
        /// </summary>
        public WeaponSlotPlaceholder[] slotPlaceholders;

        /// <summary>
        /// Null until the first ShowEquipped, then replaced with a new list on each call.
        /// </summary>
        public List<WeaponView> activeWeaponViews { get; private set; }
        
        /// <summary>
        /// Builds a new list on every access: large first, then mediums, then smalls.
        /// </summary>
        private List<WeaponView> allWeaponViews
        {
            get
            {
                var views = new List<WeaponView>();
                views.Add(largeWeaponView);
                views.AddRange(mediumWeaponViews);
                views.AddRange(smallWeaponViews);
                return views;
            }
        }

        private void OnEnable()
        {
        }
        
        private void OnDisable()
        {
        }

        public void ShowEquipped()
        {
            // Hide every view first so that no view from an earlier layout lingers.
            foreach (var weaponView in allWeaponViews)
                weaponView.Hide();
            
            // Weapons already placed; a weapon reported in several slots gets only one view.
            var added = new List<LegacyWeapon>();
            
            var equipment = GlobalGameData.I.avatarData.equipment;
            var expedition = GlobalGameData.I.selectedExpedition;
            var quest = expedition?.quest;

            // A quest with forced weapons overrides the player's selection, and the first forced
            // weapon's type then picks the placeholder icons.
            var isForced = quest != null && quest.forceWeapons.Length > 0;
            var type = isForced ? quest.forceWeapons[0].weaponType : equipment.selectedWeapon;
            
            List<EquippedWeaponSlot> slots = null;
            
            if (isForced)
            {
                // Forced weapons are equipped into a fresh container, each with 0 as the second
                // argument, then resolved into slots against the player's equipment.
                EquippedWeapons equipped = new GenericEquippedWeapons();

                foreach (var w in quest.forceWeapons)
                {
                    equipped.Equip(w, 0);
                }

                slots = equipped.GetEquippedSlots(equipment);
            }
            else
            {
                slots = equipment.GetEquippedSlots(type);
            }
            
            // One flag per cell: cells 0-1 form the first half, cells 2-3 the second.
            var taken = new bool[4];
            activeWeaponViews = new List<WeaponView>();
            
            foreach (var slot in slots)
            {
                if (!added.Contains(slot.weapon))
                {
                    switch (slot.weapon.size)
                    {
                        // A large weapon covers all four cells.
                        case EquipmentSize.Large:
                            activeWeaponViews.Add(largeWeaponView);
                            taken[0] = true;
                            taken[1] = true;
                            taken[2] = true;
                            taken[3] = true;
                            break;
                        case EquipmentSize.Medium:
                            // Slot 0 takes the first half; any other slot value takes medium view
                            // 1 and cells 2-3.
                            if (slot.slot == 0)
                            {
                                activeWeaponViews.Add(mediumWeaponViews[0]);
                                taken[0] = true;
                                taken[1] = true;
                            }
                            else
                            {
                                activeWeaponViews.Add(mediumWeaponViews[1]);
                                taken[2] = true;
                                taken[3] = true;
                            }
                            break;
                        case EquipmentSize.Small:
                            // The cell is slot plus index; for example, slot 2 with index 1 gives
                            // cell 3. The sum must stay between 0 and 3 to index both four-cell
                            // arrays.
                            activeWeaponViews.Add(smallWeaponViews[slot.slot + slot.index]);
                            taken[slot.slot + slot.index] = true;
                            break;
                    }
                    
                    added.Add(slot.weapon);
                }
            }
            
            // Covered cells hide their placeholder. Uncovered ones show the current weapon type's
            // icon for that cell; a single medium in slot 0 leaves cells 2 and 3 showing
            // placeholders.
            for (int i = 0; i < taken.Length; i++)
            {
                if (taken[i])
                {
                    slotPlaceholders[i].Hide();
                }
                else
                {
                    slotPlaceholders[i].Show(type, i);
                }
            }
        }

        private void OnClickWeapon(LegacyWeapon weapon)
        {
            onClickWeapon?.Invoke(weapon);
        }
    }
    
    public class EquipmentAbilityView : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
    {
        [SerializeField]
        private Image icon;
        [SerializeField]
        private GameObject upgradeFrame;
        
        [Header("Left Tooltip")]
        [SerializeField] 
        private RectTransform leftTooltipPoint;
        [SerializeField] private PlayerAbilityDetailView leftTooltipPrefab;
        [Header("Right Tooltip")]
        [SerializeField] 
        private RectTransform rightTooltipPoint;
        [SerializeField] private PlayerAbilityDetailView rightTooltipPrefab;
        [Header("Top Tooltip")]
        [SerializeField] 
        private RectTransform topTooltipPoint;
        [SerializeField] private PlayerAbilityDetailView topTooltipPrefab;
        [Header("Bottom Tooltip")]
        [SerializeField] 
        private RectTransform bottomTooltipPoint;
        [SerializeField] private PlayerAbilityDetailView bottomTooltipPrefab;
        
        /// <summary>
        /// When true and a ToggleButton is on the same object, its select and deselect events also
        /// open and remove the tooltip.
        /// </summary>
        [SerializeField] private bool showTooltipWhenSelected = true;

        private ToggleButton toggleButton;
        /// <summary>
        /// The single live tooltip; it is non-null only between OnSelected and OnDeselected.
        /// </summary>
        private PlayerAbilityDetailView tooltip;

        public Ability ability { get; private set; }

        /// <summary>
        /// Wiring happens once here; OnDestroy removes the same handlers if a button was found.
        /// </summary>
        private void Awake()
        {
            if (this.showTooltipWhenSelected)
            {
                if (this.TryGetComponent(out toggleButton))
                {
                    this.toggleButton.onSelect += OnSelected;
                    this.toggleButton.onDeselect += OnDeselected;
                }
            }
        }
        
        private void OnDisable()
        {
            // Disabling removes any open tooltip, so none is left behind when the view is hidden.
            OnDeselected();
        }

        private void OnDestroy()
        {
            if (this.showTooltipWhenSelected && this.toggleButton != null)
            {
                this.toggleButton.onSelect -= OnSelected;
                this.toggleButton.onDeselect -= OnDeselected;
            }
        }

        /// <summary>
        /// The ability must be non-null, since its fields are read directly.
        /// </summary>
        public void SetAbility(Ability ability)
        {
            this.ability = ability;
            
            if(upgradeFrame != null)
            {
                upgradeFrame.SetActive(ability.isUpgradedAbility);
            }

            if(this.icon != null)
            {
                // The icon stays hidden until its sprite loads, as in the other icon views.
                icon.enabled = false;
                BBAssetManager.I.Load(ability.icon, (asset) => {
                    icon.sprite = asset;
                    icon.enabled = true;
                }, BBAssetGroup.HomeBase, $"icon for ability \"{ability.name}\"");
            }
        }

        public void SetVisible(bool isVisible)
        {
            gameObject.SetActive(isVisible);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            OnSelected();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            OnDeselected();
        }

        /// <summary>
        /// Does nothing without an ability. An existing tooltip is reused, so repeated enter or
        /// select events only summon it again.
        /// </summary>
        void OnSelected()
        {
            if (ability == null)
                return;
            
            if (this.tooltip == null)
            {
                // Converts this view's world position to screen pixels through the main camera;
                // the checks below compare against pixel height and width.
                var viewportPosition = Camera.main.WorldToScreenPoint(transform.position);
                // Checks run in order. Above 80% of the height uses the bottom tooltip, below 25%
                // the top one, past 75% of the width the left one, and anything else the right.
                // For example, y=900 on a 1080-pixel screen exceeds 864, so the bottom tooltip is
                // used.
                if (viewportPosition.y > Screen.height * 0.8f)
                {
                    this.tooltip = Instantiate(this.bottomTooltipPrefab, this.bottomTooltipPoint, false);
                    this.tooltip.SetData(this.ability, true, true);
                    // Each tooltip is created under its anchor point and attached to that same
                    // point.
                    this.tooltip.hoverPopup.AttachTo(this.bottomTooltipPoint);
                }
                else if (viewportPosition.y < Screen.height * 0.25f)
                {
                    this.tooltip = Instantiate(this.topTooltipPrefab, this.topTooltipPoint, false);
                    this.tooltip.SetData(this.ability, true, true);
                    this.tooltip.hoverPopup.AttachTo(this.topTooltipPoint);
                }
                else if (viewportPosition.x > Screen.width * 0.75f)
                {
                    this.tooltip = Instantiate(this.leftTooltipPrefab, this.leftTooltipPoint, false);
                    this.tooltip.SetData(this.ability, true, true);
                    this.tooltip.hoverPopup.AttachTo(this.leftTooltipPoint);
                }
                else
                {
                    this.tooltip = Instantiate(this.rightTooltipPrefab, this.rightTooltipPoint, false);
                    this.tooltip.SetData(this.ability, true, true);
                    this.tooltip.hoverPopup.AttachTo(this.rightTooltipPoint);
                }
            }
            
            // Summoned on every call, including when the tooltip already existed.
            this.tooltip.hoverPopup.Summon();
        }

        void OnDeselected()
        {
            // Returns at once when no tooltip exists, so pointer exit, deselect and disable can
            // all call this in any order.
            if (this.tooltip == null)
                return;
            
            // Dismisses, clears and destroys the tooltip, then nulls the field so the next
            // selection builds a new one.
            this.tooltip.hoverPopup.Dismiss();
            this.tooltip.ClearAbility();
            Destroy(this.tooltip.gameObject);
            this.tooltip = null;
        }
    }

    public class WeaponAbilitySlotView : MonoBehaviour
    {
        public Image slotIcon;
        public TextView abilityName;
        public EquipmentAbilityView abilityView;
        public WeaponSlotLookup slotLookup;

        public int slotIndex { get; private set; }

        /// <summary>
        /// Sets the ability icon and part name right away. The slot icon for the part's weapon type
        /// and slot index is awaited, so it changes after control returns to the caller.
        /// </summary>
        public async void ShowAbility(WeaponPart weaponPart)
        {
            this.slotIndex = slotIndex;

            abilityView.SetAbility(weaponPart.ability);
            abilityName.SetString(weaponPart.displayName);
            this.slotIcon.sprite = await this.slotLookup.GetIcon(weaponPart.weaponType, weaponPart.slotIndex);
        }
    }

    public class WeaponSlotPlaceholder : MonoBehaviour
    {
        public Image slotIcon;
        public WeaponSlotLookup slotLookup;

        /// <summary>
        /// Activates first, then sets the icon once the lookup completes.
        /// </summary>
        public async void Show(WeaponType weaponType, int slotIndex)
        {
            gameObject.SetActive(true);

            this.slotIcon.sprite = await this.slotLookup.GetIcon(weaponType, slotIndex);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }

    public class WeaponView : MonoBehaviour
    {
        /// <summary>
        /// Called with the shown weapon part when the toggle button is confirmed.
        /// </summary>
        public Action<WeaponPart> onClick;
        
        [Header("Interactable")]
        public GameObject interactableContainer;
        public TextView title;
        public List<WeaponAbilitySlotView> slots;
        public GameObject newIndicator;
        public ToggleButton toggleButton;
        /// <summary>
        /// The controller is chosen by isNew: newAnim when new, standardAnim otherwise.
        /// </summary>
        public RuntimeAnimatorController standardAnim;
        public RuntimeAnimatorController newAnim;
        
        [Header("Non-Interactable")]
        public GameObject nonInteractableContainer;
        public List<Image> equippedIcons;
        public WeaponSlotLookup slotLookup;

        public WeaponPart weaponPart { get; private set; }
        public bool isNew { get; private set; }

        public async void Show(WeaponPart weaponPart)
        {
            this.weaponPart = weaponPart;
            // Reset on every Show, so the new indicator is hidden and standardAnim is used.
            this.isNew = false;

            if (title != null)
            {
                title.SetString(weaponPart.displayName);
            }

            // Only the first slot view receives the part, so slots needs at least one entry.
            slots[0].ShowAbility(weaponPart);
            
            // Assignment replaces the earlier handler rather than adding another.
            toggleButton.onConfirm = () =>
            {
                onClick?.Invoke(weaponPart);
            };

            toggleButton.interactable = true;

            newIndicator.SetActive(isNew);
            var animator = GetComponent<Animator>();
            animator.runtimeAnimatorController = isNew ? newAnim : standardAnim;
            // Updating by this frame's delta time evaluates the new controller right away instead
            // of waiting for the next frame.
            animator.Update(Time.deltaTime);
    
            
            // The interactable container is shown and the other hidden, then the whole view is
            // activated.
            interactableContainer.SetActive(true);
            nonInteractableContainer.SetActive(false);
            
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
