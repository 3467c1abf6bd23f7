/*
 * Smith panel that shows a weapon part beside a preview of its upgraded form and enables the
 * upgrade and repair buttons from spark affordability and the part's state. It spends nothing
 * itself: confirmed buttons are forwarded to onUpgrade and onRepair for another component to act
 * on. Handlers for the part, the avatar's sparks and both buttons are bound on enable, unbound on
 * disable, and moved to the new part by SetUp, so any change to sparks or durability redraws the
 * panel.
 */
using System;
using DG.Tweening;
using UnityEngine;
using Galnefen;
using Galnefen.UISystem;
using Galnefen.UISystem.Views;
using TMPro;
using BeastBreaker.Player.Abilities;
using BeastBreaker.Resources;
using ToggleButton = Galnefen.ToggleButton;

namespace BeastBreaker.Roguelike.Prototype
{
    public class SmithPanelView : MonoBehaviour
    {
        /// <summary>
        /// Raised when the upgrade button is confirmed; the subscriber carries out the upgrade and
        /// any spending.
        /// </summary>
        public Action onUpgrade;
        public Action onRepair;

        [SerializeField] private WeaponPartView weaponPartView;
        [SerializeField] private WeaponPartView upgradePartView;
        [SerializeField] private ToggleButton upgradeButton;
        [SerializeField] private ToggleButton repairButton;
        [SerializeField] private TMP_Text upgradeText;
        [SerializeField] private TMP_Text repairText;

        private int upgradeCost;
        private int repairCost;
        
        public WeaponPart weaponPart {get; private set;}
        private WeaponPart upgradePreviewPart;

        private GameState gameState => RoguelikeToolbox.I.gameState;

        private void OnEnable()
        {
            BindEvents();
        }

        private void OnDisable()
        {
            UnbindEvents();
        }
        
        public void SetUp(WeaponPart weaponPart, int upgradeCost, int repairCost)
        {
            // Detaches from the previous part before replacing it; otherwise changes to the old
            // part would keep redrawing this panel.
            UnbindEvents();

            this.weaponPart = weaponPart;
            this.upgradeCost = upgradeCost;
            this.repairCost = repairCost;
            if (weaponPart.canBeUpgraded)
            {
                // The preview is the GetCopy result with one Upgrade applied, built once per SetUp
                // and not rebuilt when the real part changes later.
                upgradePreviewPart = this.weaponPart.GetCopy();
                upgradePreviewPart.Upgrade();
            }
            else
            {
                upgradePreviewPart = null;
            }
            
            BindEvents();
            RefreshUI();
        }

        private void BindEvents()
        {
            // weaponPart is null before the first SetUp, so only the sparks and button handlers
            // are attached then.
            if (weaponPart != null)
            {
                weaponPart.onStateChange += RefreshUI;
                weaponPart.durability.onChangeAmount += OnDurabilityChange;
            }

            // Requires the toolbox's game state and run state to exist whenever this panel is
            // enabled.
            gameState.runState.avatar.sparks.onChangeAmount += OnSparkChange;
            upgradeButton.onConfirm += OnUpgrade;
            repairButton.onConfirm += OnRepair;
        }

        private void UnbindEvents()
        {
            if (weaponPart != null)
            {
                weaponPart.onStateChange -= RefreshUI;
                weaponPart.durability.onChangeAmount -= OnDurabilityChange;
            }

            gameState.runState.avatar.sparks.onChangeAmount -= OnSparkChange;
            upgradeButton.onConfirm -= OnUpgrade;
            repairButton.onConfirm -= OnRepair;

        }

        /// <summary>
        /// Redraws right after the subscriber runs; repair has no such redraw and instead relies on
        /// the durability change event.
        /// </summary>
        private void OnUpgrade()
        {
            onUpgrade?.Invoke();
            RefreshUI();
        }
        
        private void OnRepair()
        {
            onRepair?.Invoke();
        }

        private void OnSparkChange(ResourceChangeRecord record)
        {
            RefreshUI();
        }

        private void OnDurabilityChange(ResourceChangeRecord record)
        {
            RefreshUI();
        }
        
        /// <summary>
        /// Each button needs both enough sparks and the part's permission; with 3 sparks and an
        /// upgrade cost of 5, upgrade stays disabled even on an upgradeable part.
        /// </summary>
        private void RefreshUI()
        {
            if (weaponPart != null)
            {
                weaponPartView.SetWeaponPart(weaponPart);
                upgradeButton.interactable = (gameState.runState.avatar.sparks.CanAfford(upgradeCost) && weaponPart.canBeUpgraded);
                repairButton.interactable = gameState.runState.avatar.sparks.CanAfford(repairCost) && weaponPart.canBeRepaired;
            }

            // The preview is hidden as soon as the real part can no longer be upgraded, even if a
            // preview copy still exists.
            if ( upgradePreviewPart != null && weaponPart.canBeUpgraded)
            {
                upgradePartView.gameObject.SetActive(true);
                upgradePartView.SetWeaponPart(upgradePreviewPart);
            }
            else
            {
                upgradePartView.gameObject.SetActive(false);
            }
            
            // Only a cost of exactly 1 uses "spark"; a cost of 0 reads "Upgrade (0 sparks)".
            upgradeText.text = $"Upgrade ({upgradeCost} {(upgradeCost == 1 ? "spark" : "sparks")})";
            repairText.text = $"Repair ({repairCost} {(repairCost == 1 ? "spark" : "sparks")})";
        }
    }
}
