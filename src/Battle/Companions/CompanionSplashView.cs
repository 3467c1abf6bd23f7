/*
 * Shows a full-screen splash when a companion is activated in a fight and a short outro when it
 * completes, driven by FightManager events subscribed in Start. PlaySplash loads the splash sprite
 * and a random dialogue line, then plays the animator, particles and sound. It waits for the
 * animation signal and player input, fades out and starts a preload of the companion's sprite
 * prefab. PlayOutro waits for that sprite collection and shows the outro line with the line's
 * expression. It then hides the object, and disabling destroys the collection so each splash
 * builds a fresh one.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using BeastBreaker.Characters;
using BeastBreaker.Data;
using BeastBreaker.Roguelike.Prototype;
using DG.Tweening;
using UnityAsync;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Galnefen;
using Galnefen.Attributes;
using Galnefen.Localization;

namespace BeastBreaker.Battle.Companions {
    public class CompanionSplashView : MonoBehaviour {
        [SerializeField] private Image image;
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private Animator animator;
        [SerializeField] private Transform characterParent;
        [SerializeField] private Transform particleParent;
        [SerializeField] private GameObject particlePrefab;
        [SerializeField] private GameObject upgradedParticlePrefab;
        [SerializeField] private ParticleSystem bgParticles;
        [SerializeField] private ParticleSystem bgParticlesUpgraded;
        [SerializeField] private ToggleButton continueButton;
        [SerializeField, Cached] private TextView splashText;
        [SerializeField, Cached] private TextView outroText;
        
        private bool animationFinished = false;
        private CharacterSpriteCollection characterSprites;

        /// <summary>
        /// The object starts inactive; PlaySplash and PlayOutro reactivate it themselves when the
        /// events fire.
        /// </summary>
        private void Start() {
            FightManager.I.onFightStart += OnFightStart;
            FightManager.I.onCompanionActivated += PlaySplash;
            FightManager.I.onCompanionCompleted += PlayOutro;
            gameObject.SetActive(false);
        }

        private void OnEnable() {
        }
        
        /// <summary>
        /// Runs when PlayOutro deactivates the object, so the sprite collection built after each
        /// splash is destroyed and the field reset to null, which makes the next PlayOutro wait for
        /// a new preload.
        /// </summary>
        private void OnDisable() {
            if(characterSprites != null) {
                Destroy(characterSprites.gameObject);
                characterSprites = null;
            }
        }

        private void OnDestroy() {
            // FightManager.I may already be gone when this view is destroyed, so the handlers are
            // removed only if it still exists.
            if(FightManager.I != null) {
                FightManager.I.onCompanionActivated -= PlaySplash;
                FightManager.I.onCompanionCompleted -= PlayOutro;
                FightManager.I.onFightStart -= OnFightStart;
            }
        }

        public async Task PlaySplash(BattleCompanion battleCompanion) {
            gameObject.SetActive(true);
            GetComponent<Canvas>().worldCamera = RoguelikeToolbox.I.run.camera;
            canvasGroup.alpha = 1f;
            image.enabled = false;
            await RoguelikeToolbox.I.narrative.HideNettle();
            
            Image splashImage = this.image;
            splashImage.sprite = await BBAssetManager.I.Load<Sprite>(battleCompanion.companionData.splashImage, BBAssetGroup.Battle, $"battle splash image for companion \"{battleCompanion.companionData.name}\"");

            CompanionData companion = battleCompanion.companionData;
            bool isUpgraded = false;
            AssetReferenceDialogueData[] dialogueRefs = isUpgraded ? companion.splashDialogueUpgraded : companion.splashDialogue;
            DialogueLineData line = await GetDialogueLine(dialogueRefs, battleCompanion);
            splashText.SetString(line.text);

            animationFinished = false;
            animator.SetTrigger("ShowSplash");
            
            Instantiate(isUpgraded ? upgradedParticlePrefab : particlePrefab, particleParent);
            ParticleSystem bgParticles = isUpgraded ? bgParticlesUpgraded : this.bgParticles;
            bgParticles.Play();
            SoundController.I.PlayOneShot(battleCompanion.appearSound);
            // wait one frame before showing the image to skip frame where the character is still visible from the previous splash
            await Await.NextUpdate();
            this.image.enabled = true;
            
            // Two gates in order: the animator must report the end of the show animation through
            // Signal_AnimationFinished, then the player must give any input, with continueButton
            // passed to the input wait.
            await Await.Until(() => animationFinished);
            await GalnefenInput.I.WaitForAnyInput(continueButton);

            bgParticles.Pause();
            bgParticles.Clear();
            await canvasGroup.DOFade(0f, 0.15f).WaitForCompletion();
            animator.SetTrigger("Clear");
            this.image.enabled = false;
            // Not awaited: the sprite prefab loads after this method returns, and PlayOutro later
            // waits on the field it assigns.
            PreloadCharacterSprites(battleCompanion.companionData);
        }
        
        private async void PreloadCharacterSprites(CompanionData companion) {
            GameObject prefab = await BBAssetManager.I.Load<GameObject>(companion.spritesPrefab, BBAssetGroup.Battle, $"sprite prefab for companion \"{companion.name}\"");
            GameObject go = Instantiate(prefab, characterParent, false);
            // characterSprites is set here, before Preload is awaited, and this assignment is what
            // ends the wait in PlayOutro.
            characterSprites = go.GetComponent<CharacterSpriteCollection>();
            characterSprites.assetGroup = BBAssetGroup.Battle;
            await characterSprites.Preload(companion.postSplashExpression);
        }

        public async void PlayOutro(BattleCompanion battleCompanion) {
            // we have to wait until sprites have finished preloading to avoid issues with interrupting the sprite loading when we set the expression
            await Await.Until(() => characterSprites != null);
            
            gameObject.SetActive(true);
            canvasGroup.alpha = 1f;

            CompanionData companion = battleCompanion.companionData;
            bool isUpgraded = false;
            AssetReferenceDialogueData[] dialogueRefs = isUpgraded ? companion.splashOutroDialogueUpgraded : companion.splashOutroDialogue;
            DialogueLineData line = await GetDialogueLine(dialogueRefs, battleCompanion);
            outroText.SetString(line.text);
            characterSprites.SetExpression(line.expression);

            animationFinished = false;
            animator.SetTrigger("ShowOutro");
            // Steps the animator once right after the trigger so the outro transition starts this
            // frame rather than at the next animator update.
            animator.Update(Time.deltaTime);
            
            await Await.Until(() => animationFinished);
            await canvasGroup.DOFade(0f, 0.15f).WaitForCompletion();
            await RoguelikeToolbox.I.narrative.ShowNettle(true);
            // Deactivating runs OnDisable, which destroys the preloaded sprite collection.
            gameObject.SetActive(false);
        }

        private async Task OnFightStart() {
            // Starts a splash sprite load for every companion without awaiting any of them; the
            // method has no await and finishes at once.
            foreach(BattleCompanion companion in FightManager.I.avatar.companions) {
                AsyncUtils.FireAndForget(() => BBAssetManager.I.Load<Sprite>(companion.companionData.splashImage, BBAssetGroup.Battle, $"battle splash image for companion \"{companion.companionData.name}\""));
            }
        }

        private async Task<DialogueLineData> GetDialogueLine(AssetReferenceDialogueData[] dialogueRefs, BattleCompanion battleCompanion) {
            return await GetDialogueLine(dialogueRefs.PickRandom(), battleCompanion);
        }
        
        private async Task<DialogueLineData> GetDialogueLine(AssetReferenceDialogueData dialogueRef, BattleCompanion battleCompanion) {
            DialogueDataObj dialogueDataObj = await BBAssetManager.I.Load<DialogueDataObj>(dialogueRef, BBAssetGroup.Battle, $"companion splash dialogue data for {battleCompanion.companionData.name}");
            // Only the first line of the loaded dialogue is used; a dialogue with no lines would
            // throw here.
            return dialogueDataObj.data.lines[0];
        }

        /// <summary>
        /// Sets the flag polled by PlaySplash and PlayOutro; each clears it before firing its
        /// trigger, so a signal left from an earlier animation can't end the new wait.
        /// </summary>
        private void Signal_AnimationFinished() {
            animationFinished = true;
        }
    }
}
