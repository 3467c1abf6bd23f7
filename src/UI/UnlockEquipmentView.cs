/*
 * Presents an unlock or upgrade notice for one piece of equipment, armor or weapon, inside a
 * generic unlock overlay. SetData loads the asset by address and passes it to SetEquipment, which
 * hides every preview view, shows the armor view for armor, picks a slot-based name for weapons,
 * fills the header format and plays sounds. While the close button group has focus, cancel closes
 * the view and the inspect action raises onInspect. Closing sets the flag that
 * WaitUntilFinishedViewing polls, and OnOpenStart clears it again for the next showing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using BeastBreaker.Data.Equipment;
using BeastBreaker.Shared;
using BeastBreaker.UI.WeaponSelection;
using UnityAsync;
using UnityEngine;
using UnityEngine.UI;
using Galnefen;
using Galnefen.Localization;


namespace BeastBreaker.UI
{
    public class UnlockEquipmentView : GenericUnlockView
    {
        public Action onInspect;

        public WeaponView smallWeaponView;
        public WeaponView mediumWeaponView;
        public WeaponView largeWeaponView;
        public ArmorView armorView;
        public TextView headerText;
        public WeaponSlotLookup slotLookup;
        public RectTransform container;

        [FMODUnity.EventRef]
        public string unlockSound;

        [FMODUnity.EventRef]
        public string unlockWeaponSound;

        [FMODUnity.EventRef]
        public string upgradeSound;
        /// <summary>
        /// Input action name that Update polls while the close group is focused.
        /// </summary>
        public string inspectAction = "UI/Inspect";

        /// <summary>
        /// Each format has one placeholder, filled with the name chosen in SetEquipment.
        /// </summary>
        public string newText = "Unlocked New {0}!";
        public string upgradeText = "Upgraded {0}!";

        public ToggleButtonGroup closeButtonGroup;

        public LegacyEquipment equipment { get; private set; }

        /// <summary>
        /// Flips every frame while opening, so each child VoLayoutGroup is enabled on one frame and
        /// disabled on the next.
        /// </summary>
        private bool hackyFlickerToggle;
        /// <summary>
        /// Reset in OnOpenStart, set by OnClose, and awaited by WaitUntilFinishedViewing.
        /// </summary>
        private bool didPressClose;

        protected override void OnEnable()
        {
            base.OnEnable();
            closeButton.onConfirm += OnClose;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            closeButton.onConfirm -= OnClose;
        }

        private void Update()
        {
            // Input is read only while this view's close group is focused; cancel takes priority
            // over inspect in the same frame.
            if (closeButtonGroup.isFocused)
            {
                if (GalnefenInput.I.IsCancelButtonDown())
                {
                    OnClose();
                }
                else if (GalnefenInput.I.IsActionTriggered(inspectAction))
                {
                    OnInspect();
                }
            }
            
            if(isOpening)
            {
                foreach(VoLayoutGroup group in gameObject.GetComponentsInChildren<VoLayoutGroup>())
                {
                    group.enabled = hackyFlickerToggle;
                }
                hackyFlickerToggle = !hackyFlickerToggle;
            }
        }

        public override void OnOpenStart()
        {
            didPressClose = false;
            Instantiate(particlePrefab);
        }


        public override async Task SetData(string equipmentAddress)
        {
            // Addresses starting with "Armor" load armor set data; every other address is treated
            // as a weapon.
            if (equipmentAddress.StartsWith("Armor"))
            {
                var data = await BBAssetManager.I.Load<LegacyArmorSetData>(equipmentAddress, BBAssetGroup.HomeBase, $"armor data at address '{equipmentAddress}' for UnlockEquipmentView");
                SetEquipment(data, false);
            }
            else
            {
                var data = await BBAssetManager.I.Load<LegacyWeapon>(equipmentAddress, BBAssetGroup.HomeBase, $"weapon data at address '{equipmentAddress}' for UnlockEquipmentView");
                SetEquipment(data, false);
            }
        }


        /// <summary>
        /// Callers cannot await this method. It hides all four previews first so nothing from a
        /// previous item stays visible.
        /// </summary>
        public async void SetEquipment(LegacyEquipment equipment, bool didUpgrade)
        {
            this.equipment = equipment;

            smallWeaponView.Hide();
            mediumWeaponView.Hide();
            largeWeaponView.Hide();
            armorView.Hide();

            string nameSingular = "";

            if (equipment is LegacyArmorSetData)
            {
                var armorView2 = new ArmorSetDataInstance()
                {
                    data = (LegacyArmorSetData)equipment,
                    isUpgraded = didUpgrade
                };
                armorView.Show(armorView2, false);

                nameSingular = slotLookup.GetArmorName();
                SoundController.I.PlayOneShot(didUpgrade ? upgradeSound : unlockSound);
            }
            else if (equipment is LegacyWeapon)
            {
                var weaponData = (LegacyWeapon)equipment;

                switch (weaponData.size)
                {
                    case EquipmentSize.Small:
                        break;
                    case EquipmentSize.Medium:
                        break;
                    case EquipmentSize.Large:
                        break;
                }

                // The slot count picks the label: four slots name the whole kit, two name a part
                // chosen by whether the first slot is 0, and any other count names the component
                // at the first slot. For example, slots {2, 3} give the part name at index 1.
                List<int> slots = weaponData.GetAllSlots().ToList();
                if (slots.Count == 4)
                {
                    nameSingular = slotLookup.GetKitName(weaponData.weaponType);
                }
                else if (slots.Count == 2)
                {
                    if (slots[0] == 0)
                    {
                        nameSingular = slotLookup.GetPartName(weaponData.weaponType, 0);
                    }
                    else
                    {
                        nameSingular = slotLookup.GetPartName(weaponData.weaponType, 1);
                    }
                }
                else
                {
                    nameSingular = slotLookup.GetComponentName(weaponData.weaponType, slots[0]);
                }
            }

            // The header uses the upgrade format when didUpgrade is set and the unlock format
            // otherwise, with nameSingular as the argument.
            headerText.SetString(didUpgrade ? upgradeText : newText, nameSingular);

            SoundController.I.PlayOneShot(didUpgrade ? upgradeSound : unlockWeaponSound);

        }

        public override void Focus()
        {
            // When another Default or Category group already holds focus, an error is logged, but
            // the close group is still focused below.
            if (ToggleButtonGroup.IsAnythingFocused("Default"))
            {
                Debug.LogError($"Need to focus on {name}, but {ToggleButtonGroup.GetFocusedGroup("Default")} is already focused. Be sure to unfocus any 'Default' and 'Category' ToggleButtonGroups before showing an overlay.");
            }

            if (ToggleButtonGroup.IsAnythingFocused("Category"))
            {
                Debug.LogError($"Need to focus on {name}, but {ToggleButtonGroup.GetFocusedGroup("Category")} is already focused. Be sure to unfocus any 'Default' and 'Category' ToggleButtonGroups before showing an overlay.");
            }

            closeButtonGroup.Focus();
        }

        public override void LoseFocus()
        {
            closeButtonGroup.LoseFocus(true);
        }

        protected override async Task WaitUntilFinishedViewing()
        {
            // Completes only after OnClose sets the flag, which is polled rather than signalled.
            await Await.Until(() => didPressClose);
        }

        private void OnClose()
        {
            didPressClose = true;
            // Raises the inherited onContinue event as well as setting the flag.
            onContinue?.Invoke();
        }

        private void OnInspect()
        {
            onInspect?.Invoke();
        }
    }
}
