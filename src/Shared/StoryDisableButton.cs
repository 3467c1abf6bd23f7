/*
 * Disables or hides a button while an active DisableButton dialogue event matches its id. Start
 * subscribes to event activation and deactivation, and only changes of the DisableButton type
 * trigger a new check. OnDestroy unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;
using Galnefen;
using Galnefen.Attributes;
using BeastBreaker.Dialogue;

namespace BeastBreaker.Shared {
    public class StoryDisableButton : MonoBehaviour {
        [SerializeField] private string id;
        [SerializeField] private bool hideInsteadOfDisable;

        [SerializeField, Cached] private ToggleButton toggleButton;

        private void Start() {
            GlobalGameData.I.dialogueManager.onEventActivated += OnEventActiveStateChanged;
            GlobalGameData.I.dialogueManager.onEventDeactivated += OnEventActiveStateChanged;

            Evaluate();
        }

        private void OnDestroy() {
            // Unsubscribes only while GlobalGameData is valid.
            if (GlobalGameData.isValid) {
                GlobalGameData.I.dialogueManager.onEventActivated -= OnEventActiveStateChanged;
                GlobalGameData.I.dialogueManager.onEventDeactivated -= OnEventActiveStateChanged;
            }
        }

        private void OnEventActiveStateChanged(DialogueEvent evt) {
            if (evt.type == DialogueEventType.DisableButton)
                Evaluate();
        }

        private void Evaluate() {
            bool shouldDisable = false;
            foreach (var evt in GlobalGameData.I.dialogueManager.activeEvents) {
                // Ids are compared ignoring case.
                if (evt.type == DialogueEventType.DisableButton && evt.id.Equals(id, System.StringComparison.OrdinalIgnoreCase)) {
                    shouldDisable = true;
                    break;
                }
            }

            // Hiding deactivates the object, but it stays subscribed because only OnDestroy
            // removes the handlers. It can therefore be shown again when the event is deactivated.
            if (hideInsteadOfDisable)
                gameObject.SetActive(!shouldDisable);
            else if (toggleButton != null)
                toggleButton.interactable = !shouldDisable;
        }
    }
}
