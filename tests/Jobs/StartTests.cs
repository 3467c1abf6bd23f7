/*
 * Tests the game's start: it reaches the main menu, a save shows Continue and loads that run, and
 * a second scene transition begun during another still lands and returns input. Each test boots
 * through the shared StartGame, runs frames until the scene is set up, then inspects the active
 * scene.
 */
using BeastBreaker.Data;
using BeastBreaker.Roguelike.Prototype;
using Galnefen;
using Host;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using Xunit;
using SaveSystem = BeastBreaker.Save.SaveSystem;

namespace Tests.Jobs
{
    public class StartTests : TestWorld
    {
        /// <summary>
        /// Searches inactive children too, but only under the active scene's first root object.
        /// </summary>
        static MainMenuView MainMenu() => SceneManager.GetActiveScene().GetRootGameObjects()[0].GetComponentInChildren<MainMenuView>(true);

        [Fact]
        public void StartOpensTheMainMenuWithContinueHiddenWithoutASave()
        {
            RoguelikeToolbox toolbox = StartGame();

            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.True(MainMenu().isOpen);
            Assert.False(MainMenu().continueButton.gameObject.activeSelf);
            Assert.NotNull(toolbox.gameState.runState);
            NoErrors();
        }

        [Fact]
        public void ContinueIsShownWithASaveAndLoadsItIntoTheGameState()
        {
            RoguelikeToolbox toolbox = StartGame();
            toolbox.gameState.runState.avatar.coins.SetAmount(42);
            var saving = SaveSystem.I.Autosave();
            // Autosave is asynchronous, so frames run (up to 60) until it completes before
            // restarting.
            Assert.True(PlayerLoopRunner.RunUntil(() => saving.IsCompleted, 60));

            toolbox = StartGame();
            Assert.True(MainMenu().continueButton.gameObject.activeSelf);
            // The restart still shows 10 coins, not 42, so the save is loaded only on Continue.
            Assert.Equal(10, toolbox.runState.avatar.coins.amount);

            MainMenu().continueButton.Confirm();
            Boot.RunUntilSceneSetUp(600);

            Assert.Equal(SceneID.MainMenu, toolbox.sceneTransitioner.GetCurrentSceneID());
            Assert.Equal(42, toolbox.runState.avatar.coins.amount);
            NoErrors();
        }

        [Fact]
        public void ATransitionStartedWhileAnotherLoadsReachesItsSceneAndGivesInputBack()
        {
            RoguelikeToolbox toolbox = StartGame();
            RunUntil(() => !GalnefenInput.I.isDisabled, "the start's transition ended");
            // Lets the PreRunMenu load finish: its object marks the scene set up on receiving
            // data.
            AddressablesCatalog.RegisterScene("Scenes/PreRunMenu", () => new GameObject("PreRunMenu").AddComponent<SceneReached>());

            toolbox.sceneTransitioner.TransitionToScene(SceneID.PreRunMenu);
            // Requested while the PreRunMenu transition is still loading.
            toolbox.GotoMainMenu();
            Boot.RunUntilSceneSetUp(600);
            RunUntil(() => !GalnefenInput.I.isDisabled, "input came back");

            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.True(MainMenu().isOpen);
        }
    }
}
