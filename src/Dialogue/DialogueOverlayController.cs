using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using UnityAsync;
using DG.Tweening;
using System.Threading.Tasks;
using UnityEngine.AddressableAssets;
using Galnefen;
using XNode;
using BeastBreaker.Data;
using BeastBreaker.VFX;
using BeastBreaker.DialogueTriggers;
using BeastBreaker.AssetManagement;


namespace BeastBreaker.Dialogue
{
    [RequireComponent(typeof(DialogueOverlayView))]
    public class DialogueOverlayController : MonoBehaviour
    {
        [SerializeField, Header("Data")] AssetReferenceDialogueData conversation;

        DialogueOverlayView view;
        Dictionary<string, DialogueActor> actors;
        System.Threading.CancellationTokenSource skipConvoCTS;
        Task currentConvoTask;


        #region Lifecycle

        // If child of a scene being unloaded, this will be destroyed.
        void Awake() {
            view = GetComponent<DialogueOverlayView>();
            actors = new Dictionary<string, DialogueActor>();
            currentConvoTask = null;
        }

        /// <summary>
        /// Actors were instantiated as separate objects, so they are destroyed here along with the
        /// controller.
        /// </summary>
        void OnDestroy() {
            foreach(KeyValuePair<string, DialogueActor> actor in actors) {
                GameObject.Destroy(actor.Value.gameObject);
            }
        }

        void OnEnable() {
            view.onSkip += CancelConversationTask;
            view.onAdvance += AdvanceDialogue;

            // Every enable adds one disable request and every disable removes it, so the counts
            // stay balanced.
            GalnefenInput.I.AddDisableRequest();
        }

        void OnDisable() {
            view.onSkip -= CancelConversationTask;
            view.onAdvance -= AdvanceDialogue;

            GalnefenInput.I.RemoveDisableRequest();
        }

        async void Start() {
            // Conversation is defined in the inspector
            if(conversation.RuntimeKeyIsValid()) {
                await PlayConversation(conversation);
            }
        }

        #endregion


        #region External functions

        /// <summary>
        /// Plays the dialogue with the given id.
        /// Waits until the dialogue is complete.
        /// If a dialogue is already playing, the current dialogue will be ended before playing the new dialogue.
        /// </summary>
        /// <param name="conversationAddress">Addressable address of the dialogue data scriptable object to play</param>
        /// <param name="background">Option of which assets to appear in the background</param>
        public async Task PlayConversation(string conversationAddress, DialogueBackground background = DialogueBackground.None, bool showLoadingOverlayOnEnd = false) {
            DialogueDataObj conversation = await BBAssetManager.I.Load<DialogueDataObj>(conversationAddress, BBAssetGroup.Dialogue, "dialogue data scriptable object");
            await PlayConversation(conversation, background, showLoadingOverlayOnEnd);
        }

        public async Task PlayConversation(AssetReferenceDialogueData conversation, DialogueBackground background = DialogueBackground.None, bool showLoadingOverlayOnEnd = false) {
            DialogueDataObj dataObj = await BBAssetManager.I.Load<DialogueDataObj>(conversation, BBAssetGroup.Dialogue, "dialogue data scriptable object");
            await PlayConversation(dataObj, background, showLoadingOverlayOnEnd);
        }

        /// <summary>
        /// Plays the given dialogue.
        /// Waits until the dialogue is complete.
        /// If a dialogue is already playing, the current dialogue will be ended before playing the new dialogue.
        /// </summary>
        /// <param name="conversation">The dialogue object to play</param>
        /// <param name="background">Option of which assets to appear in the background</param>
        public async Task PlayConversation(DialogueDataObj conversation, DialogueBackground background = DialogueBackground.None, bool showLoadingOverlayOnEnd = false) {
            await PlayConversation(conversation.data, conversation.name, background, showLoadingOverlayOnEnd);
        }

        public async Task PlayConversation(DialogueData conversation, string convoId, DialogueBackground background = DialogueBackground.None, bool showLoadingOverlayOnEnd = false) {
            // Only one conversation plays at a time: the running one is cancelled and fully
            // awaited before the new one starts.
            if(IsPlayingConversation()) {
                await SkipConversation();
            }

            // Kept while playing so IsPlayingConversation and SkipConversation can see and await
            // it; cleared only after it completes.
            currentConvoTask = PlayConversationFromData(conversation, background, showLoadingOverlayOnEnd);
            await currentConvoTask;
            currentConvoTask = null;
        }

        private async Task PlayConversationFromData(DialogueData conversation, DialogueBackground background = DialogueBackground.None, bool showLoadingOverlayOnEnd = false) {
            // reset the skip task
            if(skipConvoCTS != null) {
                skipConvoCTS.Dispose();
                skipConvoCTS = null;
            }

            // Disable player control during the conversation
            GalnefenInput.I.AddDisableRequest();

            skipConvoCTS = new System.Threading.CancellationTokenSource();
            // Started before loading so a skip requested during loading or opening is noticed as
            // soon as the line loop begins.
            Task skipTask = WaitForSkip();

            // Preload any actors used in the conversation
            await LoadAllActors(conversation);

            // Set up backgrounds
            await view.SetBackground(background);

            // Set up first actor
            DialogueActor actor = actors[conversation.lines[0].actor];
            string expression = conversation.lines[0].expression;
            await view.StartConversation(actor, expression, null, null);

            // Start conversation
            await view.Open();

            // Input is blocked for the whole load-and-open phase and released only once the
            // overlay is fully open, so the player cannot act on the world while it slides in.
            GalnefenInput.I.RemoveDisableRequest();

            // Play conversation
            if(background == DialogueBackground.Outside) {
                SoundController.I.PlayMusic(MusicTrack.OutsideBase);
            }

            // Default status unless a prior line for some reason assigned a status
            view.SetLineStatus(DialogueStatus.None);

            for(int i = 0; i < conversation.lines.Count; i++) {
                DialogueLineData line = conversation.lines[i];

                // Don't continue to play lines if the conversation has been cancelled
                if(skipConvoCTS.IsCancellationRequested) {
                    break;
                }

                // Create tasks
                List<Task> tasks = new List<Task>();

                // Add task to speak line
                if(line.type == DialogueLineType.SpeakLine) {
                    view.SetLineStatus(line.status);
                    // Blank name overrides and expressions become null, so the view can fall back
                    // to its defaults.
                    tasks.Add(view.SpeakLine(actors[line.actor], ValidateString(line.nameOverride), line.text, ValidateString(line.expression), DialogueSideOfScreen.Auto, skipConvoCTS.Token));
                }
                
                // Play effects
                foreach(DialogueEffect effect in line.effects) {
                    tasks.Add(view.PlayEffect(effect.type, effect.parameter));
                }

                // Wait for effects to finish
                if(tasks.Count > 0) {
                    Task tasksTask = Task.WhenAll(tasks);
                    // Skipping stops waiting on the current line and its effects; the loop then
                    // sees the cancelled token and breaks, so the remaining lines never start.
                    await await Task.WhenAny(tasksTask, skipTask);
                }
            }
            
            // Show Loading Overlay to cover awkward reset that might be seen awkwardly for the player
            if(showLoadingOverlayOnEnd) {
                // Not awaited, so the conversation finishes closing while the loading overlay
                // appears over it.
                AsyncUtils.FireAndForget(() => {
                    return BBToolbox.I.sceneTransitioner.ShowLoadingOverlay();
                });
            }

            // End conversation
            GalnefenInput.I.AddDisableRequest();

            Task sliderSelectTask = view.EndConversation();

            // Wait for end-of-convo effect to end before hiding it
            await Await.Seconds(0.65f);

            if(background == DialogueBackground.Outside) {
                SoundController.I.StopMusic(MusicTrack.OutsideBase);
            }

            // Cleared before Close, so a skip pressed while the overlay closes finds no source and
            // does nothing.
            skipConvoCTS.Dispose();
            skipConvoCTS = null;

            GalnefenInput.I.RemoveDisableRequest();

            await view.Close();

            await sliderSelectTask;
        }

        /// <summary>
        /// If in the middle of a conversation, skips the conversation and waits until it completely ends.
        /// </summary>
        public async Task SkipConversation() {
            if(currentConvoTask != null) {
                CancelConversationTask();
            }

            // Checked again because the cancel itself does not end the task; the caller waits
            // until the conversation has fully closed.
            if(currentConvoTask != null) {
                await currentConvoTask;
            }
        }

        /// <summary>
        /// Returns true if a conversation is currently playing.
        /// </summary>
        public bool IsPlayingConversation() {
            return currentConvoTask != null;
        }

        private void AdvanceDialogue() {
            // A single press either moves on from a fully shown line or finishes revealing the one
            // being typed, never both.
            if(view.dialogueBox.isWaitingToAdvance) {
                view.dialogueBox.Advance();
            }
            else if(view.dialogueBox.isRevealingText) {
                view.dialogueBox.FullyRevealText();
            }
        }

        private void CancelConversationTask() {
            if(skipConvoCTS != null) {
                skipConvoCTS.Cancel();
            }
        }

        // Returns once the skip cancellation token has been activated
        private async Task WaitForSkip() {
            // Also completes when the source is cleared at the end of a conversation, so this task
            // never outlives the conversation that started it.
            await Await.Until(() => skipConvoCTS == null || skipConvoCTS.IsCancellationRequested);
        }

        #endregion


        #region Loading

        private async Task LoadActor(string name, DialogueData conversation) {
            // Guards against the name "Skip" in dialogue data; the actor must be written as
            // "Skipper".
            if(name == "Skip") throw new Exception("Skip should be referred to as \"Skipper\" in dialogue data");

            // Actors stay cached across conversations on this controller, so each is loaded and
            // instantiated only once.
            if(actors.ContainsKey(name)) return;

            // Load the actor data
            string address = "Actors/" + name;
            DialogueActorData actorData = await BBAssetManager.I.Load<DialogueActorData>(address, BBAssetGroup.Dialogue, $"actor data for actor \"{name}\"");

            if(actorData == null) throw new Exception($"Could not load actor named \"{name}\": no actor data found at address \"{address}\"");

            // Load the actor prefab
            GameObject prefab = await BBAssetManager.I.Load<GameObject>(actorData.actorPrefab, BBAssetGroup.Dialogue, $"actor prefab for actor \"{name}\"");

            if(prefab == null) throw new Exception($"Could not load actor named \"{name}\": no actor prefab defined in actor data \"{address}\"");

            // Instantiate the loaded actor prefab
            DialogueActor actor = Instantiate(prefab, new Vector3(), Quaternion.identity).GetComponent<DialogueActor>();
            actor.name = actorData.name; // overrides "(Clone)" suffix that Instantiate gives it
            actor.displayName = actorData.displayName;
            actor.actorHeight = actorData.height;
            actor.transform.SetParent(view.leftSide);

            // Preload actor expressions
            await actor.PreloadExpressions(conversation);

            // Disable the actor's gameobject
            actor.gameObject.SetActive(false);

            // Added only after the awaits finish; the names come from a set, so the parallel loads
            // never add the same key twice.
            actors.Add(name, actor);
        }

        private async Task LoadAllActors(DialogueData conversation) {
            await Task.WhenAll(GetAllActorNames(conversation).Select(name => {
                return LoadActor(name, conversation);
            }));
        }

        private List<string> GetAllActorNames(DialogueData conversation) {
            HashSet<string> names = new HashSet<string>();

            foreach(DialogueLineData d in conversation.lines) {
                // Lines with a null or blank actor, such as effect-only lines, load no actor.
                if(IsValidString(d.actor) && !names.Contains(d.actor)) {
                    names.Add(d.actor);
                }
            }

            return names.ToList();
        }

        #endregion


        #region Helpers

        private bool IsValidString(string s) {
            // Whitespace-only strings count as empty.
            return s != null && s.Trim() != "";
        }

        private string ValidateString(string s) {
            if(!IsValidString(s)) {
                return null;
            }

            return s;
        }

        public bool ConditionIsFulfilled(DialogueDataCondition[] conditions) {
            // A null or empty condition list counts as fulfilled; otherwise every condition must
            // hold.
            if (conditions == null || conditions.Length == 0) {
                return true;
            }

            foreach (DialogueDataCondition cond in conditions) {

                if (!GlobalGameData.I.dialogueManager.IsConditionFulfilled((DialogueConditionType)cond.type, cond.id, cond.intValue)) {
                    return false;
                }
            }

            return true;
        }

        #endregion
    }
}
