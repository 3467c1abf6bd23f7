/*
 * Controls the menu shown before a run: the mindmap and the start button. Both start hidden, and
 * Setup shows them, either from Awake when the scene is already set up or from OnReceivedData
 * after a scene change. Starting a run closes the menu, plays the run-start narrative, initializes
 * the prototype state and loads the run scene. Update opens the pause menu when the menu action
 * fires.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Mindmap;
using BeastBreaker.Roguelike.Narrative;
using BeastBreaker.Roguelike.Prototype.Mindmap;
using BeastBreaker.Save;
using UnityEngine;
using Galnefen;
using Galnefen.State;

namespace BeastBreaker.Roguelike.Prototype.PreRunMenu{
    public class PreRunMenuController : MonoBehaviour, ISceneDataReceiver{
        [SerializeField] private PreRunMenuView menuView;
        [SerializeField] private MindmapViewController mindmap;
        private bool isSetup;
        private async void Awake(){
            mindmap.gameObject.SetActive(false);
            menuView.gameObject.SetActive(false);
            // When the scene is already set up, the menu opens here without dialogue; otherwise
            // OnReceivedData opens it.
            if (BBToolbox.I.sceneTransitioner.sceneIsSetUp) {
                await Setup(false);
            }
        }
        private async Task Cleanup(){
            // Disabling the component stops Update's pause checks and runs OnDisable, which
            // unsubscribes the start handler so a second click does nothing.
            enabled = false;
            await menuView.Close();
        }
        public virtual async void OnEnable() {
            menuView.onClickStartRun += OnClickStartRun;
        }
        public virtual async void OnDisable() {
            menuView.onClickStartRun -= OnClickStartRun;
        }
        private void Update() {
            // The timeScale check keeps a second pause from opening while the game is already
            // paused.
            if(GalnefenInput.I.IsActionTriggered("UI/Menu") && Time.timeScale > 0 && !GalnefenInput.I.isDisabled)
                OnPause();
        }
        public async void OnClickStartRun(){
            await Cleanup();
            var narrative = RoguelikeToolbox.I.narrative;
            mindmap.gameObject.SetActive(false);
            await narrative.ShowNettle(true);
            // A failed run-start narrative is only logged, and the run still starts.
            try {
                await narrative.PlayRunStart();
            }catch(Exception e){
                Debug.LogError(e);
            }
            RoguelikeToolbox.I.GetComponent<PrototypeStateInitializer>().Init();
            BBToolbox.I.sceneTransitioner.TransitionToScene(SceneID.Run);
        }
        public async void OnReceivedData(SceneData sceneData){
            RoguelikeToolbox.I.gameState.scene = SceneID.PreRunMenu;
            // Arriving from the main menu skips the autosave.
            if(sceneData.previousScene != SceneID.MainMenu)
                await SaveSystem.I.Autosave();
            await BBToolbox.I.sceneTransitioner.MarkSceneAsSetUp();
            await Setup(true);
        }
        private async Task Setup(bool playDialogue = true){
            // Later calls return once a setup has completed.
            if(isSetup) return;
            if(playDialogue){
                await RoguelikeToolbox.I.narrative.PlayOpenMindmap();
                RoguelikeToolbox.I.narrative.ClearPortraits();
            }
            mindmap.gameObject.SetActive(true);
            menuView.gameObject.SetActive(true);
            isSetup = true;
            mindmap.Refresh();
            await menuView.Open();
        }
        private async void OnPause(){
            // Time stays frozen until the pause menu resolves.
            Time.timeScale = 0;
            var pauseMenu = await BBToolbox.I.GetPauseMenu();
            pauseMenu.warnOnQuit = true;
            var unpauseRequest = await pauseMenu.ResolvePause();
            Time.timeScale = 1;
            // Only a restart request does more than resume: it reinitializes the prototype state.
            if(unpauseRequest.type == UnpauseType.RestartScene){ // restart
                RoguelikeToolbox.I.GetComponent<PrototypeStateInitializer>().Init();
            }
        }
    }
}
