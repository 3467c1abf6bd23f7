/*
 * Runs a modal inspection of one piece of equipment. Each Resolve overload loads armor or a weapon
 * part into the view, opens and focuses it, waits until the view raises onContinue, then closes it
 * and releases focus. The didContinue flag is the only state shared between an awaiting Resolve
 * and OnContinue, and OnContinue is subscribed only while this component is enabled.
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
	public class InspectEquipmentController : MonoBehaviour {

		public InspectEquipmentView view;
		public Canvas canvas;

		bool didContinue;

		void Awake()
		{
			// The canvas starts on the main camera; OverrideCamera can replace it after this runs.
			canvas.worldCamera = Camera.main;
		}

		void OnEnable()
		{
			view.onContinue += OnContinue;
		}

		void OnDisable()
		{
			view.onContinue -= OnContinue;
		}

		public void OverrideCamera(Camera overrideCamera)
		{
			canvas.worldCamera = overrideCamera;
		}

		public async Task Resolve(LegacyArmorSetData equipment, bool isUpgraded)
		{
			didContinue = false;
			view.SetArmor(equipment, isUpgraded);

			// Open is started but not awaited so that Focus runs alongside it; both finish before
			// the wait for continue begins.
			var openTask = view.Open();
			await view.Focus();
			await openTask;
			// didContinue is reset at the start of each Resolve, so every pass waits for a fresh
			// continue.
			await Await.Until(() => didContinue);
			await view.Close();

			view.LoseFocus();
		}
		
		public async Task Resolve(WeaponPart weaponPart)
		{
			didContinue = false;
			view.SetWeaponPart(weaponPart);

			var openTask = view.Open();
			await view.Focus();
			await openTask;
			await Await.Until(() => didContinue);
			await view.Close();

			view.LoseFocus();
		}

		void OnContinue()
		{
			didContinue = true;
		}
	}
}
