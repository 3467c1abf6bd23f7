/*
 * Runs the smith screen, where sparks are spent to upgrade or repair owned weapon parts. Init
 * stores the done callback, Enter wires the view events and lists the parts, and Exit unwires
 * them.
 */
using System;
using BeastBreaker.Roguelike.Prototype.Data;
using System.Linq;
using System.Collections.Generic;

namespace BeastBreaker.Roguelike.Prototype.Controllers{
	public class SmithState : MonoBehaviourFsmState<PrototypeController>{
		[UnityEngine.SerializeField] private SmithActivityView view;
		[UnityEngine.SerializeField] private int upgradeCost = 5;
		[UnityEngine.SerializeField] private int repairCost = 1;
		private Action doneCallback;
		RunState runState => RoguelikeToolbox.I.gameState.runState;
		public void Init(Action doneCallback){
			this.doneCallback = doneCallback;
		}
		public override async void Enter(){
			view.onUpgradeWeaponPart += OnUpgradeWeaponPart;
			view.onRepairWeaponPart += OnRepairWeaponPart;
			view.onContinue += OnContinue;
			view.gameObject.SetActive(true);
			List<WeaponPart> weaponParts = new List<WeaponPart>();
			// Parts in the Hilt slot are left out of the list.
			weaponParts.AddRange(runState.ownedWeapons.Where(w => w.slotName != "Hilt"));
			view.SetUp(weaponParts, upgradeCost, repairCost);
			view.OpenInstantly();
		}
		public override void Exit(){
			view.onUpgradeWeaponPart -= OnUpgradeWeaponPart;
			view.onRepairWeaponPart -= OnRepairWeaponPart;
			view.onContinue -= OnContinue;
			view.CloseInstantly();
		}
		private void OnUpgradeWeaponPart(WeaponPart weaponPart){
			// Sparks are taken only after an upgrade that passes both checks.
			if(runState.avatar.sparks.CanAfford(upgradeCost) && weaponPart.canBeUpgraded){
				weaponPart.Upgrade();
				runState.avatar.sparks.Lose(upgradeCost);
			}
		}
		private void OnRepairWeaponPart(WeaponPart weaponPart){
			if(runState.avatar.sparks.CanAfford(repairCost) && weaponPart.canBeRepaired){
				// Each paid click repairs by 1 for repairCost sparks.
				weaponPart.Repair(1);
				runState.avatar.sparks.Lose(repairCost);
			}
		}
		private void OnContinue() {
			doneCallback?.Invoke();
		}
	}
}
