/*
 * Shows dialogue on screen. It manages portraits for Nettle, Thistle and other speakers, three
 * dialogue boxes, and a full-screen button that blocks clicks and advances text. The controller
 * calls StartDialogue, then PlayLine for each line, then EndDialogue. currentBox carries the open
 * box between these calls, so lines in a row for the same box reuse it. Both the button and the
 * submit input advance text through OnAdvance.
 */
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Dialogue;
using BeastBreaker.Roguelike.Prototype;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Galnefen;

namespace BeastBreaker.Roguelike.Narrative
{
    public class NarrativeView : MonoBehaviour
    {
        // Properties

        public NettleUIView nettleUi
        {
            get
            {
                // Outside a run there is no run UI, so this returns null and ToggleNettle uses
                // nettleDisplay instead.
                if (!RoguelikeToolbox.I.isInRun) return null; 
                return RoguelikeToolbox.I.run.ui.nettleView;
            }
        }

        // Caches 
        [Galnefen.Attributes.Cached]
        public Canvas canvas;

        public Image nettleDisplay;
        public Image thistleDisplay;
        public Image npcDisplay;
        public DialogueBox thistleBox;
        public DialogueBox npcBox;
        public TMP_Text npcName;
        public DialogueBox grannyBox;
        public Button screenButton;

        private DialogueBox currentBox;

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
            // These async methods contain no await, so they finish synchronously. Calling them
            // without awaiting is enough to set the hidden starting state.
            ToggleNettle(false, false);
            ToggleThistle(false);
            ToggleNPC(false, ""); 
            DisableRaycastBlocker();    
        }

        private void OnEnable()
        {
            screenButton.onClick.AddListener(OnAdvance);
        }

        private void OnDisable()
        {
            // Removes every listener on the button, not only OnAdvance.
            screenButton.onClick.RemoveAllListeners();
        }

        private void Update()
        {
            // Submit input is ignored unless a line is showing.
            if (this.currentBox == null) return;
            if (GalnefenInput.I.IsActionTriggered("UI/Submit"))
            {
                OnAdvance();
            }
        }

        // Public Methods

        public async Task ToggleNettle(bool flag, bool doShowDeck)
        {
            if (RoguelikeToolbox.I.isInRun)
            {
                // In a run, Nettle stays visible whenever the deck is requested, even if flag is
                // false.
                nettleUi.ToggleNettle(flag || doShowDeck);
                nettleUi.ToggleUI(doShowDeck);
                return;
            }
            nettleDisplay.gameObject.SetActive(flag);
        }

        public async Task ToggleThistle(bool flag)
        {
            thistleDisplay.gameObject.SetActive(flag);
        }

        public async Task ToggleNPC(bool flag, string actorName = "")
        {
            npcDisplay.gameObject.SetActive(flag);
            npcName.text = actorName; 
        }

        public async Task StartDialogue()
        {
            EnableRaycastBlocker(); 
        }

        public async Task EndDialogue()
        {
            if (currentBox != null)
            {
                await currentBox.Close();
                currentBox = null; 
            }
            DisableRaycastBlocker();
        }

        public async Task PlayLine(DialogueLineData line)
        {
            Debug.Log("Playing line: " + line.text); 
            // Other line types are logged and skipped, and the dialogue continues with the next
            // line.
            if (line.type != DialogueLineType.SpeakLine)
            {
                Debug.LogWarning("Only the SpeakLine action is currently supported. Skipping line.");
                return;
            }

            // The three named speakers match regardless of case. Any other name is shown as
            // written in the NPC name label.
            switch (line.actor.ToLower())
            {
                case "nettle":
                    // Nettle speaks through the NPC box while her own portrait is shown.
                    ToggleNettle(true, false);
                    ToggleThistle(false);
                    ToggleNPC(false);
                    await PlayLine(line, npcBox);
                    break;
                case "thistle":
                    ToggleNettle(false, false);
                    ToggleThistle(true);
                    ToggleNPC(false);
                    await PlayLine(line, thistleBox);
                    break;
                case "granny":
                    // Granny has no portrait here, so all three portraits are hidden.
                    ToggleNettle(false, false);
                    ToggleThistle(false);
                    ToggleNPC(false); 
                    await PlayLine(line, grannyBox);
                    break;
                default:
                    ToggleNettle(false, false);
                    ToggleThistle(false);
                    ToggleNPC(true, line.actor);
                    await PlayLine(line, npcBox);
                    break;
            }
        }

        /// <summary>
        /// Finishes only after the box reports the line as resolved, which is what makes the
        /// controller's line loop wait.
        /// </summary>
        private async Task PlayLine(DialogueLineData line, DialogueBox box)
        {
            // Close the previous box when switching boxes
            if (currentBox != null && currentBox != box)
            {
                // The previous box is closed before another is used, so only one box is open at a
                // time.
                await currentBox.Close();
            }
            currentBox = box;

            // Update the dialogue box
            if (!box.isOpen)
            {
                // Text is cleared before opening, so leftover text from an earlier dialogue is not
                // shown.
                box.ClearText();
                await box.Open();
            }
            await box.SetText(line.text);
            box.SetLineStatus(line.status);

            // Wait for the line to resolve
            await box.ResolveTextLine();
        }

        private void OnAdvance()
        {
            // Advance the current box when input is triggered
            if (currentBox == null) return;
            // One press does one thing: it advances a line that is waiting, otherwise it reveals
            // the full text. If neither applies, it does nothing.
            if (currentBox.isWaitingToAdvance)
            {
                currentBox.Advance();
                return; 
            }

            // Display the full text if it's being revealed
            if (currentBox.isRevealingText)
            {
                currentBox.FullyRevealText();
                return; 
            }
        }

        private void EnableRaycastBlocker()
        {
            // The same button acts as the click blocker and the click-to-advance target, so it is
            // active only during a dialogue.
            screenButton.gameObject.SetActive(true); 
        }

        private void DisableRaycastBlocker()
        {
            screenButton.gameObject.SetActive(false); 
        }
    }
}
