/*
 * Base for a tutorial made of ordered phases. From Awake, a subclass's Init passes its phases to
 * SetupPhases, which binds each phase to this controller. Each later call to NextPhase ends the
 * current phase and begins the next. Phases call back through the controller to advance and to
 * show conversations, and Hide fades the whole object out.
 */
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using BeastBreaker.Dialogue;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace BeastBreaker.Shared.Tutorial {
    
    public abstract class TutorialController : MonoBehaviour {

        public bool allowBeastRampage;
        public bool canLoseFight;
        public bool allowAbandonExpedition = true;

        public abstract bool shouldShowScoringScreen { get; }

        /// <summary>
        /// -1 means no phase has begun, so the first NextPhase only begins phase 0.
        /// </summary>
        private int phaseIndex = -1;
        private TutorialPhase[] phases;
        [SerializeField] private AssetReferenceGameObject dialogueOverlay;
        protected TutorialPhase currentPhase => phases[phaseIndex];
        protected int currentPhaseIndex => phaseIndex;

        private void Awake() {
            Init();
        }

        protected abstract void Init();

        protected void SetupPhases(params TutorialPhase[] phases) {
            this.phases = phases;
            foreach (TutorialPhase phase in phases) {
                phase.Init(this);
            }
        }

        public void NextPhase() {
            if (phaseIndex != -1) {
                phases[phaseIndex].OnEnd();
            }
            phaseIndex++;
            if (phaseIndex >= phases.Length) {
                Debug.LogError("Tried to advance to next tutorial phase but there is none!");
                return;
            }
            phases[phaseIndex].OnBegin();
        }

        public virtual async Task ShowConvo(AssetReferenceDialogueData dialogueData) {
            // The overlay prefab is loaded for each conversation, and the Dialogue asset group is
            // unloaded only after the overlay instance is destroyed.
            GameObject convoUiPrefab = await BBAssetManager.I.Load<GameObject>(dialogueOverlay, BBAssetGroup.Dialogue, "dialogue overlay");
            DialogueOverlayController overlay = Instantiate(convoUiPrefab).GetComponent<DialogueOverlayController>();
            await overlay.PlayConversation(dialogueData, DialogueBackground.None, false);
            Destroy(overlay.gameObject);
            BBAssetManager.I.Unload(BBAssetGroup.Dialogue);
        }

        public void Hide() {
            // Reuses an existing CanvasGroup or adds one, so the fade always has a target.
            CanvasGroup group = gameObject.TryGetComponent(out CanvasGroup c) ? c : gameObject.AddComponent<CanvasGroup>();
            group.DOFade(0f, 0.5f);
        }
        
    }

}
