/*
 * A main menu that sets itself up once: it hides Nettle, shows the continue button only when a
 * local save exists, and opens the view. Setup runs from Start if the scene is already set up, or
 * otherwise from OnReceivedData, which then marks the scene as set up. The isSetup flag stops a
 * second run. New game and continue both clear the game state and close the view before changing
 * scene.
 */
using System.Threading.Tasks;
using Data.ProgressionPrototype;
using Galnefen;
using UnityEngine;
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Save;

namespace BeastBreaker.Roguelike.Shared
{
    public class BBMainMenuController : MainMenuController, ISceneDataReceiver
    {
        public SceneID sceneID;

        private bool isSetup;
        
        private async void Start()
        {
            // If the scene isn't set up yet, setup is left to OnReceivedData.
            if (!BBToolbox.I.sceneTransitioner.sceneIsSetUp)
                return;
            await Setup();
        }

        private async Task Cleanup()
        {
            RoguelikeToolbox.I.gameState = null;
            await view.Close();
        }

        public override async void OnClickNewGame()
        {
            await Cleanup();
            BBToolbox.I.sceneTransitioner.TransitionToScene(sceneID, new LoadOptions { startNewGame = true });
        }

        public override async void OnClickContinue()
        {
            await Cleanup();
            var save = await RoguelikeToolbox.I.saveSystem.GetMostRecentLocalSave<RoguelikePrototypeSave>(Galnefen.SaveSystem.SaveLocation.Local);
            // This local sceneID hides the field, so continue goes to the scene returned from the
            // save rather than the configured one.
            var (sceneID, sceneData) = await BeastBreaker.Save.SaveSystem.I.Load(save);
            BBToolbox.I.sceneTransitioner.TransitionToScene(sceneID, new LoadOptions { startNewGame = false });
        }

        public async void OnReceivedData(SceneData sceneData)
        {
            await Setup();
            
            await BBToolbox.I.sceneTransitioner.MarkSceneAsSetUp(true);
        }

        private async Task Setup()
        {
            if (isSetup)
                return;

            await RoguelikeToolbox.I.narrative.HideNettle();

            var save = await RoguelikeToolbox.I.saveSystem.GetMostRecentLocalSave<RoguelikePrototypeSave>(Galnefen.SaveSystem.SaveLocation.Local);
            view.ShowContinueButton(save != null);

            // The flag is set before the view opens, so a call made during the open returns early.
            isSetup = true;
            
            await view.Open();
        }
    }
}
