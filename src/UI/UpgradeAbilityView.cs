/*
 * Displays a weapon part's base and upgraded abilities side by side with icons, and reports the
 * player's choice through onUpgrade or onCancel. Choices come from the two buttons or, while the
 * view is open, from the cancel and confirm inputs.
 */
using System;
using BeastBreaker.AssetManagement;
using BeastBreaker.Player.Abilities;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.UI.WeaponSelection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Galnefen;
using Galnefen.Localization;

namespace BeastBreaker.UI
{
    public class UpgradeAbilityView : OpenCloseView
    {
        public Action onUpgrade;
        public Action onCancel;
        
        public PlayerAbilityDetailView oldAbilityDetails;
        public PlayerAbilityDetailView newAbilityDetails;
        public EquipmentAbilityView oldIcon, newIcon;
        
        public ToggleButton cancelButton;
        public ToggleButton upgradeButton;


        protected override void OnEnable()
        {
            base.OnEnable();
            cancelButton.onConfirm += OnCancel;
            upgradeButton.onConfirm += OnUpgrade;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            cancelButton.onConfirm -= OnCancel;
            upgradeButton.onConfirm -= OnUpgrade;
        }

        private void Update()
        {
            // Cancel is checked first, so if both inputs fire in the same frame only onCancel is
            // raised. No input is read while the view is closed.
            if (isOpen && GalnefenInput.I.IsCancelButtonDown())
            {
                OnCancel();
            }
            else if (isOpen && GalnefenInput.I.IsConfirmButtonDown())
            {
                OnUpgrade();
            }
        }

        /// <summary>
        /// Both detail views get the same two true flags; only the ability differs between the old
        /// and new sides.
        /// </summary>
        public async void SetWeaponPart(WeaponPart weaponPart)
        {
            oldAbilityDetails.SetData(weaponPart.baseAbility, true, true);
            newAbilityDetails.SetData(weaponPart.upgradedAbility, true, true);
            
            oldIcon.SetAbility(weaponPart.baseAbility);
            newIcon.SetAbility(weaponPart.upgradedAbility);
        }
        
        private void OnCancel()
        {
            onCancel?.Invoke();
        }

        private void OnUpgrade()
        {
            onUpgrade?.Invoke();
        }
    }
}
