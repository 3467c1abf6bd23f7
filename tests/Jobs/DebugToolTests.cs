using System;
using System.Collections.Generic;
using System.Linq;
using BeastBreaker;
using BeastBreaker.AssetManagement;
using BeastBreaker.Battle;
using BeastBreaker.Data;
using BeastBreaker.DebugTools;
using BeastBreaker.Dialogue;
using BeastBreaker.Player.Weapons;
using BeastBreaker.Roguelike.Prototype;
using Galnefen.AssetManagement;
using Host;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests.Jobs
{
    /// <summary>
    /// The rest of the debug tools: the run's seed box, the test-setup beast picker and the IMGUI overlays (fps and
    /// resolution, sound log, in-game log, dialogue data), driven as the user would through the GUI stand-in.
    /// </summary>
    public class DebugToolTests : TestWorld
    {
        public override void Dispose()
        {
            base.Dispose();
            // Runs after the base teardown so the next test starts at 1920 x 1080 fullscreen, the
            // resolution the fps test's first reading expects, even though that test switches to
            // 1280 x 720 windowed.
            Screen.SetResolution(1920, 1080, true);
        }

        /// <summary>
        /// Only the text of each recorded entry, in draw order; tests that check colours read
        /// GUI.drawn directly.
        /// </summary>
        static List<string> Drawn => GUI.drawn.Select(d => d.text).ToList();

        /// <summary>The start through to the main menu, then a scene of the tool's own objects beside it.</summary>
        RoguelikeToolbox StartWith(Action populate)
        {
            RoguelikeToolbox toolbox = StartGame();
            // Additive keeps the main menu scene booted by StartGame loaded beside the tool's
            // objects, which populate builds when the scene opens.
            SceneManager.OpenScene("DebugOverlay", LoadSceneMode.Additive, populate);
            return toolbox;
        }

        /// <summary>A toggled overlay, as the debug canvas holds it: off until the user turns its toggle on.</summary>
        static Toggle Overlay<T>(out T view) where T : MonoBehaviour
        {
            var toggle = new GameObject("Toggle").AddComponent<Toggle>();
            view = new GameObject(typeof(T).Name).AddComponent<T>();
            // The view is wired to a new toggle, and the tests see nothing drawn until they set
            // its isOn.
            Set(view, "toggle", toggle);
            return toggle;
        }

        // ---- The seed box of the run scene (opened on its own, as from the editor) ----

        /// <summary>
        /// The start, then the Run scene opened directly (no scene data): its map scene and tier are those MapTests builds.
        /// </summary>
        RoguelikeToolbox StartInRunScene()
        {
            RoguelikeToolbox toolbox = StartGame();
            var maps = new MapTests();
            maps.MakeActivities();
            var tier = maps.Tier("tier1");
            // Registered ahead of the Run scene so that starting the map can load RogueMovement
            // built from this single tier.
            AddressablesCatalog.RegisterScene("Scenes/RogueMovement", () => maps.PopulateMap(new[] { tier }));
            RegisterNarrative();
            // Single mode replaces the menu scene, and no scene data is passed, which is the case
            // in which the seed box is drawn.
            SceneManager.OpenScene("Run", LoadSceneMode.Single, maps.PopulateRun);
            // Two frames let the Run scene set up before the tests look for the Start button.
            PlayerLoopRunner.RunFrames(2);
            return toolbox;
        }

        [Fact]
        public void SeedBoxStartsTheMapWithTheTypedSeedAndThenHides()
        {
            RoguelikeToolbox toolbox = StartInRunScene();
            Assert.Contains("Start", Drawn);

            GUI.Type("debug-seed");
            PlayerLoopRunner.RunFrame();
            // The typed seed is drawn back on the next frame, so the box holds it before Start is
            // pressed.
            Assert.Contains("debug-seed", Drawn);
            GUI.Click("Start");
            PlayerLoopRunner.RunFrame();
            // Allows up to 600 frames for the map scene to load and report itself set up.
            Boot.RunUntilSceneSetUp(600);

            Assert.Equal("debug-seed", toolbox.gameState.runState.seed);
            Assert.True(toolbox.gameState.runState.grid.isValid);
            Assert.Contains("RogueMovement", Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name));
            // Start no longer being drawn shows the box hid once the map began.
            Assert.DoesNotContain("Start", Drawn);
            NoErrors();
        }

        [Fact]
        public void SeedBoxLeftEmptyStartsTheMapWithARandomSeed()
        {
            RoguelikeToolbox toolbox = StartInRunScene();
            GUI.Click("Start");
            PlayerLoopRunner.RunFrame();
            Boot.RunUntilSceneSetUp(600);

            // With nothing typed, a seed is still chosen, so the run's seed is never left empty.
            Assert.False(string.IsNullOrEmpty(toolbox.gameState.runState.seed));
            Assert.True(toolbox.gameState.runState.grid.isValid);
            NoErrors();
        }

        // ---- The test-setup beast picker of the battle scene ----

        static BeastIdentity PickableBeast(string name)
        {
            var beast = MapTests.Beast(name);
            // A fresh GUID key per beast lets the asset manager's status string show which beast's
            // battle prefab is being loaded.
            beast.battlePrefab = new AssetReferenceGameObject(Guid.NewGuid().ToString("N"));
            // The Beasts/ prefix is where the picker finds the beasts it lists.
            AddressablesCatalog.Register("Beasts/" + name, beast, "BeastIdentity");
            return beast;
        }

        /// <summary>
        /// The battle scene as the debug start reaches it from the main menu: the picker, the battle setup and the sword view.
        /// The picker's own config comes first, then one copy of the default config per beast in the catalogue.
        /// </summary>
        TestSetup OpenTestSetup(BattleConfig defaultConfig, params BattleConfig[] configs)
        {
            TestSetup picker = null;
            AddressablesCatalog.RegisterScene("Scenes/Battle", () =>
            {
                // The sword view gets an end-turn button because the picked config's loadout is
                // later read back from its weaponParts.
                new GameObject("SwordView").AddComponent<SwordViewController>().endTurnButton = new GameObject("EndTurn").AddComponent<Galnefen.ToggleButton>();
                var setup = new GameObject("BattleSetup").AddComponent<BattleSetup>();
                Set(setup, "avatarPrefab", new AssetReferenceAvatar(Guid.NewGuid().ToString("N")));
                picker = new GameObject("TestSetup").AddComponent<TestSetup>();
                Set(picker, "battleSetup", setup);
                // Only the extra configs go in here; the catalogue beasts are listed after them.
                Set(picker, "configs", configs.ToList());
                Set(picker, "defaultConfig", defaultConfig);
            });
            // previousScene is left at its default here, while the removal test passes Map to
            // reach the other branch.
            RoguelikeToolbox.I.sceneTransitioner.TransitionToScene(SceneID.Battle, new SceneData());
            Boot.RunUntilSceneSetUp(600);
            return picker;
        }

        static SwordPartDefinition Sword()
        {
            var sword = ScriptableObject.CreateInstance<SwordPartDefinition>();
            // The sword's ability prefab carries a SwordAbility so the sword view has something to
            // build from the part.
            sword.abilityPrefab = Prefab(() => new GameObject("SwordAbility").AddComponent<BeastBreaker.Roguelike.Prototype.Abilities.SwordAbility>());
            return sword;
        }

        [Fact]
        public void BeastPickerSetsUpTheBattleOfThePickedBeastWithTheConfigsLoadout()
        {
            RoguelikeToolbox toolbox = StartGame();
            BeastIdentity zeta = PickableBeast("Zeta"), alpha = PickableBeast("Alpha");
            // Two separate definitions let the reference checks below tell the config's part from
            // the one equipped beforehand.
            SwordPartDefinition sword = Sword(), oldSword = Sword();
            var defaultConfig = ScriptableObject.CreateInstance<BattleConfig>();
            defaultConfig.tierData = ScriptableObject.CreateInstance<TierData>();
            defaultConfig.tierData.arenaBackground = new AssetReferenceGameObject(Guid.NewGuid().ToString("N"));
            defaultConfig.testSetupWeaponPartOverrides = new WeaponPartDefinition[] { sword };
            defaultConfig.weaponType = WeaponType.Sword;
            var custom = ScriptableObject.CreateInstance<BattleConfig>();
            custom.name = "Custom";
            var inventory = toolbox.gameState.runState.inventory;
            // An already equipped part, so the test can show the setup replaces the loadout rather
            // than adding to it.
            inventory.equippedWeapons.Add(WeaponPart.Create(oldSword));

            OpenTestSetup(defaultConfig, custom);
            // The beasts are loaded from the catalogue over several frames, so the test waits up
            // to 60 frames for Zeta to be drawn.
            Assert.True(PlayerLoopRunner.RunUntil(() => Drawn.Contains("Zeta"), 60), "the beasts were not listed");
            string[] modes = Enum.GetNames(typeof(IntroMode));
            // Custom comes first, then Alpha ahead of Zeta though registered after it, then one
            // button per IntroMode name.
            Assert.Equal(new[] { "Custom", "Alpha", "Zeta" }.Concat(modes), Drawn);

            GUI.Click("Zeta");
            PlayerLoopRunner.RunFrame();
            var logged = new List<string>();
            Application.LogCallback capture = (condition, stackTrace, type) => logged.Add(condition);
            // The log is captured only around the intro-mode click, the step that starts the
            // battle setup.
            Application.logMessageReceived += capture;
            GUI.Click(nameof(IntroMode.AmbushIntro));
            PlayerLoopRunner.RunFrame();
            Application.logMessageReceived -= capture;

            // the battle setup is loading the picked beast into the battle; the loadout is the config's, the old one dropped
            Assert.Contains("Waiting for all battle assets to load during setup...", logged);
            string loads = BBAssetManager.I.GetAssetStatusDebugString();
            // Zeta's prefab key shows as loading while Alpha's key is absent, so only the picked
            // beast is loaded.
            Assert.Contains($"GameObject \"{zeta.battlePrefab.RuntimeKey}\" loading", loads);
            Assert.DoesNotContain(alpha.battlePrefab.RuntimeKey.ToString(), loads);
            // Single shows the old sword was dropped and the config's override is the only
            // equipped part, and the sword view holds the same definition.
            Assert.Same(sword, Assert.Single(inventory.equippedWeapons).definition);
            Assert.Same(sword, Assert.Single(UnityEngine.Object.FindObjectOfType<SwordViewController>().weaponParts).definition);
            NoErrors();
        }

        [Fact]
        public void BeastPickerReachedOtherThanFromTheMainMenuRemovesItself()
        {
            StartGame();
            TestSetup picker = null;
            // The picker is built alone, with no battle setup, since it is expected to remove
            // itself before using one.
            AddressablesCatalog.RegisterScene("Scenes/Battle", () => picker = new GameObject("TestSetup").AddComponent<TestSetup>());
            RoguelikeToolbox.I.sceneTransitioner.TransitionToScene(SceneID.Battle, new SceneData { previousScene = SceneID.Map });
            Assert.True(PlayerLoopRunner.RunUntil(() => SceneManager.GetActiveScene().name == "Battle", 300));
            PlayerLoopRunner.RunFrame();
            // A destroyed Unity object compares equal to null through the overloaded ==, which is
            // why this is not Assert.Null.
            Assert.True(picker == null);
            // With the picker gone, the scene never reports itself set up.
            Assert.False(RoguelikeToolbox.I.sceneTransitioner.sceneIsSetUp);
        }

        // ---- Overlays ----

        [Fact]
        public void FpsViewShowsTheFrameRateAndTheResolutionAfterAChange()
        {
            TMP_Text text = null;
            // TextMeshProUGUI is added when the object is created, so the view finds a TMP_Text on
            // its own object.
            StartWith(() => text = new GameObject("Fps", typeof(TextMeshProUGUI)).AddComponent<DebugFpsResolutionView>().GetComponent<TMP_Text>());

            // A 1/30 s frame gives 30; after a 0.2 s frame the reading is 05, two digits with a
            // leading zero.
            PlayerLoopRunner.RunFrame(1f / 30f);
            Assert.Equal("30\n1920 x 1080 @ 60Hz", text.text);
            Screen.SetResolution(1280, 720, false);
            PlayerLoopRunner.RunFrame(0.2f);
            Assert.Equal("05\n1280 x 720 @ 60Hz", text.text);
            NoErrors();
        }

        [Fact]
        public void SoundLogShowsPlayedSoundsNewestFirstWhileToggledOn()
        {
            SoundLogView view = null;
            Toggle toggle = null;
            StartWith(() => toggle = Overlay(out view));
            // Old plays 70 frames before New, so it is older than the fade time while New is
            // fresh; New also passes a parameter name and value.
            SoundController.I.PlayOneShot("event:/Old");
            PlayerLoopRunner.RunFrames(70);
            SoundController.I.PlayOneShot("event:/New", "Intensity", 1f);
            PlayerLoopRunner.RunFrame();
            // Both sounds are already recorded but nothing is drawn while the toggle is off; they
            // appear on the first frame after it is turned on.
            Assert.Empty(Drawn);

            toggle.isOn = true;
            PlayerLoopRunner.RunFrame();
            Assert.Equal(new[] { "event:/New", "event:/Old" }, Drawn);
            // a fresh entry is near white, one older than the fade time is grey
            Assert.InRange(GUI.drawn[0].color.r, 0.95f, 1f);
            Assert.Equal(Color.gray, GUI.drawn[1].color);
            NoErrors();
        }

        [Fact]
        public void InGameLogShowsLoggedMessagesColouredByType()
        {
            // No StartGame here: the loop is reset and a single scene holds only the log view.
            PlayerLoopRunner.Reset();
            SceneManager.OpenScene("DebugOverlay", LoadSceneMode.Single, () => new GameObject("Log").AddComponent<InGameLogView>());
            Debug.Log("hello");
            Debug.LogWarning("careful");
            Debug.LogError("broken");
            PlayerLoopRunner.RunFrame();

            // Each message is followed by its "+" button, and both take the message type's colour:
            // white for a log, yellow for a warning, red for an error.
            Assert.Equal(new[] { "hello", "+", "careful", "+", "broken", "+" }, Drawn);
            Assert.Equal(new[] { Color.white, Color.white, Color.yellow, Color.yellow, Color.red, Color.red }, GUI.drawn.Select(d => d.color));
        }

        [Fact]
        public void InGameLogOpensOneEntrysStackTraceAndKeepsNothingLoggedWhileDisabled()
        {
            PlayerLoopRunner.Reset();
            InGameLogView view = null;
            SceneManager.OpenScene("DebugOverlay", LoadSceneMode.Single, () => view = new GameObject("Log").AddComponent<InGameLogView>());
            string stack = null;
            // ??= keeps the first stack trace only, the one for "first".
            Application.LogCallback capture = (condition, stackTrace, type) => stack ??= stackTrace;
            Application.logMessageReceived += capture;
            Debug.Log("first");
            Application.logMessageReceived -= capture;
            // Logged after the capture is removed, so stack still belongs to "first".
            Debug.Log("second");
            PlayerLoopRunner.RunFrame();

            // The first "+" drawn belongs to "first"; after the click its button reads "-" and its
            // stack trace is drawn beneath it.
            GUI.Click("+");
            PlayerLoopRunner.RunFrame();
            PlayerLoopRunner.RunFrame();
            Assert.Equal(new[] { "first", "-", stack, "second", "+" }, Drawn);

            // A message logged while the view is disabled is not kept, so it stays missing after
            // re-enabling.
            view.enabled = false;
            Debug.Log("unseen");
            view.enabled = true;
            PlayerLoopRunner.RunFrame();
            Assert.DoesNotContain("unseen", Drawn);
        }

        [Fact]
        public void DialogueDataViewShowsEventsCompanionsAndStoryPhases()
        {
            DialogueDataView view = null;
            Toggle toggle = null;
            StartWith(() => toggle = Overlay(out view));
            AddressablesCatalog.Register("Quests/None", ScriptableObject.CreateInstance<QuestData>(), "QuestData");
            GlobalGameData data = GlobalGameData.I;
            // Clears the global data so only the events, companions and story set up below are
            // drawn.
            data.Reset();
            DialogueManager dialogue = data.dialogueManager;
            var met = new DialogueEvent { type = DialogueEventType.TalkToNpc, id = "met" };
            // The event's id is the companion's name, which is why "Bowscout" is listed under
            // Active Events.
            var talk = new DialogueEvent { type = DialogueEventType.TalkToNpc, id = nameof(CompanionId.Bowscout) };
            dialogue.storyDatabase.stories.Add(new DialogueStory
            {
                id = "intro",
                phases = { new DialogueStoryPhase { requiredEvents = { met } }, new DialogueStoryPhase { requiredEvents = { talk } } },
            });
            // met is completed and talk only activated, so only talk is listed as active and the
            // intro story shows phase 2, the phase that requires talk.
            dialogue.ActivateEvent(met);
            dialogue.CompleteEvent(met);
            dialogue.ActivateEvent(talk);
            var bowscout = ScriptableObject.CreateInstance<CompanionData>();
            bowscout.id = CompanionId.Bowscout;
            // Bowscout is unlocked and its V, U and AP rows all read True.
            data.avatarData.unlockedCompanions.Add(bowscout);
            var cinnabar = ScriptableObject.CreateInstance<CompanionData>();
            cinnabar.id = CompanionId.Cinnabar;
            // Cinnabar is only made visible, so its V row reads True while U and AP read False.
            data.avatarData.SetCompanionVisibility(cinnabar, true);
            PlayerLoopRunner.RunFrame();
            Assert.Empty(Drawn);

            toggle.isOn = true;
            PlayerLoopRunner.RunFrame();
            Assert.Equal(new[]
            {
                "Active Events", "Bowscout",
                "Characters",
                "Bowscout", "<color=grey>V</color>: True", "<color=grey>U</color>: True", "<color=grey>AP</color>: True",
                "Cinnabar", "<color=grey>V</color>: True", "<color=grey>U</color>: False", "<color=grey>AP</color>: False",
                "Story Progress", "intro", "<color=grey>Phase</color>: 2",
            }, Drawn);
            NoErrors();
        }
    }
}
