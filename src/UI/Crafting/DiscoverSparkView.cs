/*
 * Open/close view that announces a newly discovered spark. Opening spawns a particle effect.
 * SetSpark fills in the name and full-size icon and plays a one-shot sound. WaitForAnyInput lets a
 * caller await the player's dismissal before moving on.
 */
using BeastBreaker.Data;
using UnityEngine;
using Galnefen.Localization;
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using UnityEngine.UI;
using Galnefen;
using FMODUnity;

namespace BeastBreaker.UI.Crafting
{
    public class DiscoverSparkView : OpenCloseView
    {
        public GameObject   particlePrefab;

        public Image           icon;
        public TextView        nameField;

        public ToggleButton     closeButton;

        [EventRef]
        public string           sound;

        public override void OnOpenStart()
        {
            // Instantiated with no parent, so the particles sit at the scene root rather than
            // under this view.
            Instantiate(particlePrefab);
        }

        public async void SetSpark(SparkData spark)
        {
            // The name goes in as an argument of the text view's string rather than replacing the
            // text.
            nameField.SetArguments(spark.displayName);

            // Hidden until the full icon has loaded, then re-enabled in the callback.
            icon.enabled = false;
            BBAssetManager.I.Load(spark.iconFull, (asset) => {
                icon.sprite = asset;
                icon.enabled = true;
            }, BBAssetGroup.HomeBase, $"full icon for spark \"{spark.name}\"");

            SoundController.I.PlayOneShot(sound);
        }

        public async Task WaitForAnyInput()
        {
            // Completes on any input, with the close button passed to the input wait.
            await GalnefenInput.I.WaitForAnyInput(closeButton);
        }
    }
}
