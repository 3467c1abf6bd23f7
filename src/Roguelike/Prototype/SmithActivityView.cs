/*
 * Blacksmith screen that lists weapon parts as pooled panels, each offering upgrade and repair,
 * and forwards the chosen action as onUpgradeWeaponPart or onRepairWeaponPart with the part; a
 * continue button raises onContinue. SetUp rebuilds the whole list on every call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Roguelike.Prototype
{
    public class SmithActivityView : OpenCloseView
    {
        #region Events

        public Action<WeaponPart> onUpgradeWeaponPart;
        public Action<WeaponPart> onRepairWeaponPart;
        public Action onContinue;

        #endregion

        #region Serialized fields
        
        [SerializeField]
        private Transform weaponPartsArea;
        
        [SerializeField] 
        private ObjectPool smithPanelPool;
        
        [SerializeField] 
        private ToggleButton continueButton;

        #endregion

        #region Private fields
        
        private List<SmithPanelView> panels = new();

        #endregion
        
        #region Unity events

        protected override void Awake()
        {
            base.Awake();

            // Removes any children left in the area in the scene so only panels from SetUp show
            // there.
            foreach (Transform child in weaponPartsArea)
            {
                Destroy(child.gameObject);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            
            continueButton.onConfirm += OnContinue;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            
            continueButton.onConfirm -= OnContinue;
        }

        #endregion

        #region Public interface

        public void SetUp(List<WeaponPart> weaponParts, int upgradeCost, int repairCost)
        {
            foreach (var panel in panels)
            {
                // Both handlers are cleared before despawning so a pooled panel reused later does
                // not report on the old part.
                panel.onUpgrade = null;
                panel.onRepair = null;
                smithPanelPool.Despawn(panel);
            }
            panels.Clear();

            foreach (var part in weaponParts)
            {
                var panel = smithPanelPool.Spawn<SmithPanelView>();
                panel.transform.SetParent(weaponPartsArea);
                // Every part gets the same upgrade and repair cost.
                panel.SetUp(part, upgradeCost, repairCost);
                panel.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                
                panel.onUpgrade += () =>
                {
                    // panel.weaponPart is read at click time, so the event carries the part the
                    // panel holds then.
                    onUpgradeWeaponPart?.Invoke(panel.weaponPart);
                };
                panel.onRepair += () =>
                {
                    onRepairWeaponPart?.Invoke(panel.weaponPart);
                };
                
                panels.Add(panel);
            }
        }

        #endregion

        #region Event handlers

        private void OnContinue()
        {
            onContinue?.Invoke();
        }

        #endregion
    }
}
