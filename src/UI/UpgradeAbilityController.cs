/*
 * Runs a yes-or-no upgrade prompt for a weapon part as an awaitable call. TryUpgrade fills and
 * opens the view, waits until the view reports upgrade or cancel, starts closing without waiting,
 * and returns the choice. The view's events set the two flags that TryUpgrade polls.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.Player.Abilities;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.UI.WeaponSelection;
using TMPro;
using UnityAsync;
using UnityEngine;
using UnityEngine.UI;
using Galnefen;
using Galnefen.Localization;

namespace BeastBreaker.UI
{
    public class UpgradeAbilityController : MonoBehaviour
    {
        public UpgradeAbilityView view;
        public Canvas canvas;

        private bool didFinish;
        private bool didUpgrade;

        private void Awake()
        {
            canvas.worldCamera = Camera.main;
        }

        private void OnEnable()
        {
            view.onUpgrade += OnUpgrade;
            view.onCancel += OnCancel;
        }

        private void OnDisable()
        {
            view.onUpgrade -= OnUpgrade;
            view.onCancel -= OnCancel;
        }

        public async Task<bool> TryUpgrade(WeaponPart weaponPart)
        {
            view.SetWeaponPart(weaponPart);

            await view.Open();

            await Await.Until(() => didFinish);

            // Close runs in the background, so the result is returned before the view finishes
            // closing.
            AsyncUtils.FireAndForget(view.Close);

            return didUpgrade;
        }

        private void OnUpgrade()
        {
            didFinish = true;
            didUpgrade = true;
        }

        private void OnCancel()
        {
            didFinish = true;
            didUpgrade = false;
        }
    }
}
