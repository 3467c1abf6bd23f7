/*
 * Provides a test panel for picking and playing dialogue conversations through a
 * DialogueOverlayController. Each time the component is enabled, it fills a dropdown with the ids
 * from the dialogue manager's metadata. Pasting CSV text and pressing load swaps the dropdown to
 * the parsed conversations, and the loadedCsv flag decides which dictionary a play request reads
 * from. A typed id can also be played by building an address under "Conversations/". While a
 * conversation plays, the tester UI is hidden and the overlay shown, then the two are swapped
 * back.
 */
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using System.Collections.Generic;
using TMPro;
using UnityAsync;
using UnityEngine;
using UnityEngine.UI;

namespace BeastBreaker.Dialogue {
    public class DialogueOverlayTester : MonoBehaviour {
        [SerializeField] private DialogueOverlayController dialogueOverlay;

        [Header("Children")]
        [SerializeField] private GameObject ui;
        [SerializeField] private TMP_InputField csvTextArea;
        [SerializeField] private Button loadButton;
        [SerializeField] private Dropdown conversationsDropdown;
        [SerializeField] private Button playButton;
        [SerializeField] private TMP_InputField addressField;
        [SerializeField] private Button loadConvoButton;
        /// <summary>
        /// Entries are only added or overwritten and never cleared, so ids from earlier CSV loads
        /// stay here even though the dropdown shows only the latest load.
        /// </summary>
        private Dictionary<string, DialogueData> csvConvos;
        private Dictionary<string, AssetReferenceDialogueData> preloadedConvos;
        /// <summary>
        /// Reset to false on every enable, so after a re-enable, play reads preloadedConvos even if
        /// CSV data was loaded before.
        /// </summary>
        private bool loadedCsv;

        private void Awake() {
            csvConvos = new Dictionary<string, DialogueData>();
            preloadedConvos = new Dictionary<string, AssetReferenceDialogueData>();

            conversationsDropdown.ClearOptions();
        }

        private void OnEnable() {
            loadButton.onClick.AddListener(OnLoadClicked);
            playButton.onClick.AddListener(onPlayClicked);
            loadConvoButton.onClick.AddListener(onLoadConvoClicked);

            // Rebuilt on each enable. If two metadata entries share an id, the dictionary keeps
            // the last one, but the dropdown lists both.
            preloadedConvos = new Dictionary<string, AssetReferenceDialogueData>();
            List<string> values = new List<string>();

            foreach (var metadata in GlobalGameData.I.dialogueManager.GetAllMetadata()) {
                values.Add(metadata.id);
                preloadedConvos[metadata.id] = metadata.dialogueData;
            }
            
            conversationsDropdown.ClearOptions();
            conversationsDropdown.AddOptions(values);

            loadedCsv = false;
        }

        private void OnDisable() {
            loadButton.onClick.RemoveListener(OnLoadClicked);
            playButton.onClick.RemoveListener(onPlayClicked);
            loadConvoButton.onClick.RemoveListener(onLoadConvoClicked);
        }

        private void OnLoadClicked() {
            // Empty or whitespace-only text leaves both the dropdown and loadedCsv unchanged.
            if (csvTextArea.text.Trim() == "") { return; }
            List<string> values = new List<string>();

            foreach (var pair in LoadConversationsFromCSVData(csvTextArea.text)) {
                values.Add(pair.Key);
                csvConvos[pair.Key] = pair.Value;
            }
            conversationsDropdown.ClearOptions();
            conversationsDropdown.AddOptions(values);
            
            loadedCsv = true;
        }

        async void onPlayClicked() {
            if (conversationsDropdown.options.Count == 0 || conversationsDropdown.value < 0) { return; }
            // The dropdown's display text is the dictionary key, so option text and keys must
            // match exactly.
            string convoId = conversationsDropdown.options[conversationsDropdown.value].text;

            // Any running conversation is skipped and one more frame is awaited before the new one
            // starts.
            if (dialogueOverlay.IsPlayingConversation()) { 
                await dialogueOverlay.SkipConversation();
                await Await.NextUpdate();
            }

            Debug.Log($"Playing conversation \"{convoId}\"");

            dialogueOverlay.gameObject.SetActive(true);
            ui.SetActive(false);
            // After a CSV load with id "intro", csvConvos["intro"] is played. The background still
            // comes from the manager's metadata, so ids that exist only in the CSV get
            // DialogueBackground.None.
            if (loadedCsv) {
                await dialogueOverlay.PlayConversation(csvConvos[convoId], convoId, GetBackground(convoId), false);
            } else {
                await dialogueOverlay.PlayConversation(preloadedConvos[convoId], GetBackground(convoId), false);
            }
            
            // Runs only after the awaited conversation finishes, restoring the tester UI.
            ui.SetActive(true);
            dialogueOverlay.gameObject.SetActive(false);
        }

        async void onLoadConvoClicked() {
            string convoId = addressField.text.Trim();
            string address = $"Conversations/{convoId}";

            if (dialogueOverlay.IsPlayingConversation()) { 
                await dialogueOverlay.SkipConversation();
                await Await.NextUpdate();
            }

            Debug.Log($"Playing conversation \"{convoId}\"");

            dialogueOverlay.gameObject.SetActive(true);
            ui.SetActive(false);
            
            try {
                // The background is looked up with the typed id rather than the full
                // "Conversations/" address; with no metadata for it, the result is DialogueBackground.None.
                await dialogueOverlay.PlayConversation(address, GetBackground(convoId), false);
            } catch (BBAssetManager.AssetLoadException) {
                // The UI is still restored below after a failed load.
                Debug.LogWarning($"\"{address}\" is not a valid conversation address");
            }
            
            ui.SetActive(true);
            dialogueOverlay.gameObject.SetActive(false);
        }

        /// <summary>
        /// Falls back to DialogueBackground.None when the manager returns no metadata for the id.
        /// </summary>
        private DialogueBackground GetBackground(string convoId) {
            DialogueScriptMetadata metadata = GlobalGameData.I.dialogueManager.GetMetadata(convoId);
            if (metadata != null) {
                return metadata.background;
            } else {
                return DialogueBackground.None;
            }
        }

        private Dictionary<string, DialogueData> LoadConversationsFromCSVData(string data) {
            return DialogueParser.ParseDialogueDataFromCSV(data);
        }
    }
}
