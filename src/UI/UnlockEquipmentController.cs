/*
 * Plays the unlock fanfare for a piece of equipment. PlayFanfare loads and opens the view, waits
 * for onContinue, then closes it. While it waits, onInspect creates an inspector from the prefab,
 * awaits its Resolve, then destroys it and refocuses the view. The didUpgrade value saved by
 * PlayFanfare is passed on to the inspector.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.Data.Equipment;
using BeastBreaker.Player;
using BeastBreaker.Player.Tutorial;
using BeastBreaker.Roguelike;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Roguelike.Prototype.NoodleEditor;
using BeastBreaker.Roguelike.Prototype.Player;
using DG.Tweening;
using UnityAsync;
using UnityEngine;
using UnityEngine.UI;


namespace BeastBreaker.UI {
	public class UnlockEquipmentController : MonoBehaviour {

		public UnlockEquipmentView view;
		public InspectEquipmentController inspectPrefab;
		public Canvas canvas;

		bool didContinue;
		bool didUpgrade;

		void Awake()
		{
			canvas.worldCamera = Camera.main;
		}

		void OnEnable()
		{
			view.onContinue += OnContinue;
			view.onInspect += OnInspect;
		}

		void OnDisable()
		{
			view.onContinue -= OnContinue;
			view.onInspect -= OnInspect;
		}

		public async Task PlayFanfare(LegacyEquipment equipment, bool didUpgrade)
		{
			this.didUpgrade = didUpgrade;
			didContinue = false;

			view.SetEquipment(equipment, didUpgrade);
			view.Focus();

			await view.Open();

			await Await.Until(() => didContinue);

			await view.Close();

			view.LoseFocus();
		}

		void OnContinue()
		{
			didContinue = true;
		}
		
		async void OnInspect()
		{
			// Releases the unlock view's focus before the inspector opens, because the inspector's
			// Focus expects no other group to hold it.
			view.LoseFocus();
			
			var inspector = Instantiate(inspectPrefab);

			// Only armor sets are resolved; for any other equipment the inspector is destroyed
			// right away and the view regains focus.
			if (view.equipment is LegacyArmorSetData) {
				await inspector.Resolve(view.equipment as LegacyArmorSetData, didUpgrade);
			}

			Destroy(inspector.gameObject);

			view.Focus();
		}
	}
}
