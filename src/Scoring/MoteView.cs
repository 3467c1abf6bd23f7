/*
 * Shows one spark's mote progress as a filling bar with sounds. SetData loads the empty and full
 * sprites, sets the name, makes motesPerSpark the bar's per-level size and sets the starting
 * count. Show fades in and animates the bar to start plus added. While the object is enabled, the
 * bar's tick and level-up events play a tick sound scaled by the fill fraction and a completion
 * sound. Skip jumps to the final value instead.
 */
using System.Threading;
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using UnityEngine;
using Galnefen;
using Galnefen.Localization;
using UI = UnityEngine.UI;

namespace BeastBreaker.Scoring {
    public class MoteView : MonoBehaviour, IAnimatedView {
        [SerializeField] CanvasGroupFader fader;
        
        // This is the bar we increment.
        [SerializeField] LevelUpBarView fillBar;
        // This is what we use to represent a full progress bar, like a pie chart.
        [SerializeField] UnityEngine.UI.Image moteCountFill;
        [SerializeField] UnityEngine.UI.Image icon;
        [SerializeField] TextView nameView;
        [SerializeField, FMODUnity.EventRef] string tickSound;
        [SerializeField, FMODUnity.EventRef] string completeSound;
        [SerializeField] float tickSoundParamMax = 10;

        MoteData moteData;
        int remainingMotes;

        /// <summary>
        /// Subscribing here and unsubscribing in OnDisable keeps handlers from stacking when the
        /// object is re-enabled from a pool.
        /// </summary>
        void OnEnable() {
            fillBar.onLevelUp += OnLevelUp;
            fillBar.onGainXpTick += OnGainTick;
        }

        void OnDisable() {
            fillBar.onLevelUp -= OnLevelUp;
            fillBar.onGainXpTick -= OnGainTick;
        }

        void OnGainTick(int count) {
            // The float cast avoids integer division. For example, 3 of 10 gives 0.3, so with
            // tickSoundParamMax 10 the "Mote Up" parameter is 3.
            var pct = (float)fillBar.values.current.xp / fillBar.values.current.threshold;
            SoundController.I.PlayOneShot(tickSound, "Mote Up", pct * tickSoundParamMax);
        }
        
        void OnLevelUp(int count) {
            SoundController.I.PlayOneShot(completeSound);
        }

        public void SetData(MoteData moteData) {
            this.moteData = moteData;
            // The sprites are set in load callbacks, so they may appear after SetData has
            // returned.
            BBAssetManager.I.Load<Sprite>(moteData.emptySprite, asset => {
                icon.sprite = asset;
            }, BBAssetGroup.Global, $"empty {moteData.displayName} mote sprite");
            
            BBAssetManager.I.Load<Sprite>(moteData.fullSprite, asset => {
                moteCountFill.sprite = asset;
            }, BBAssetGroup.Global, $"full {moteData.displayName} mote sprite");

            nameView.SetString(moteData.displayName);

            // Set before SetValue so the starting count is measured against this spark's motes per
            // spark.
            fillBar.xpPerLevel = moteData.motesPerSpark;
            fillBar.SetValue(moteData.startMoteCount);
        }

        public async Task Show(CancellationToken cancellationToken) {
            await fader.Show(cancellationToken);
            await fillBar.AnimateToNewValue(moteData.startMoteCount + moteData.addedMoteCount);
        }

        public void Skip() {
            fader.Skip();
            fillBar.SkipAnimation();
            // The final value is set directly; when the result's level is above 1, the level-up
            // animation is started without waiting.
            if (fillBar.SetValue(moteData.startMoteCount + moteData.addedMoteCount).level > 1) {
                FireAndForgetLevelUp();
            }
        }

        /// <summary>
        /// async void, so Skip returns at once and nothing awaits or observes this animation.
        /// </summary>
        async void FireAndForgetLevelUp() {
            await fillBar.PlayLevelUpAnimation();
        }
    }
}
