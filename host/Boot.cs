// The start: Unity's part of starting the game (start-up hooks, the boot scene's objects, the main menu scene in the catalogue, the frame loop), done by code as no scene files exist.
using System;
using System.Collections.Generic;
using System.Reflection;
using BeastBreaker;
using BeastBreaker.Data;
using BeastBreaker.Roguelike.Narrative;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Roguelike.Shared;
using Data.Mindmap;
using Data.Nettle;
using Galnefen;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Config = BeastBreaker.Roguelike.Prototype.Data.Config;

namespace Host
{
    public static class Boot
    {
        /// <summary>The Error and Exception messages the engine logged since the last Start.</summary>
        public static readonly List<string> errors = new List<string>();

        /// <summary>The scene the latest transition has loaded (made active if loaded Single); null until it has.</summary>
        static SceneID? loadedScene;

        /// <summary>
        /// Starts the game as Unity does: the start-up hooks, then the boot scene (the toolbox object and a
        /// BBInitializeScene, which wake at once). The main menu scene is registered for the transition that
        /// BBInitializeScene starts on the second frame. Returns the toolbox.
        /// </summary>
        public static RoguelikeToolbox Start(string persistentDataPath)
        {
            PlayerLoopRunner.Reset();
            AddressablesCatalog.Clear();
            Application.persistentDataPath = persistentDataPath;
            errors.Clear();
            Application.logMessageReceived -= OnLogMessage;
            Application.logMessageReceived += OnLogMessage;
            loadedScene = null;

            // Unity runs these once per process; both only (re)register or reset, so each Start runs them again.
            PlayerLoopRunner.RunInitializeOnLoadMethods(typeof(RoguelikeToolbox).Assembly);
            // A new process has none of the game's lazily made singletons and no save loaded; the ones of a
            // previous Start would still listen to its destroyed toolbox, or overwrite its save.
            SetField(typeof(SoundController), "instance", null);
            SetField(typeof(BeastBreaker.Save.SaveSystem), "currentSave", null);

            AddressablesCatalog.RegisterScene("Scenes/MainMenu", PopulateMainMenu);
            var tooltip = ScriptableObject.CreateInstance<TooltipData>();
            tooltip.name = "Sparks";
            tooltip.details = new TooltipDetail("Sparks", "Spent at the smith to upgrade and repair weapon parts.");
            AddressablesCatalog.Register("Tooltips/Sparks", tooltip, "TooltipData");

            RoguelikeToolbox toolbox = null;
            SceneManager.OpenScene("Boot", LoadSceneMode.Single, () =>
            {
                toolbox = CreateToolbox();
                new GameObject("InitializeScene").AddComponent<BBInitializeScene>();
            });
            toolbox.sceneTransitioner.onPreTransitionToScene += sceneID => loadedScene = null;
            toolbox.sceneTransitioner.onPostTransitionToScene += sceneID => loadedScene = sceneID;
            return toolbox;
        }

        /// <summary>
        /// Runs frames until the scene transition in progress (or the next one to start) has finished: its
        /// scene loaded (and active, if loaded Single) and marked as set up. Returns true then; throws a
        /// TimeoutException after maxFrames.
        /// </summary>
        public static bool RunUntilSceneSetUp(int maxFrames)
        {
            SceneTransitioner transitioner = BBToolbox.I.sceneTransitioner;
            if (!PlayerLoopRunner.RunUntil(() => loadedScene != null && transitioner.sceneIsSetUp, maxFrames))
            {
                throw new TimeoutException(loadedScene == null
                    ? $"No scene was loaded by a transition within {maxFrames} frames (active scene \"{SceneManager.GetActiveScene().name}\")"
                    : $"The {loadedScene} scene was not marked as set up within {maxFrames} frames");
            }
            loadedScene = null;
            return true;
        }

        static void OnLogMessage(string condition, string stackTrace, LogType type)
        {
            if (type == LogType.Exception) errors.Add(stackTrace);
            else if (type == LogType.Error) errors.Add(condition);
        }

        static RoguelikeToolbox CreateToolbox()
        {
            PlayerLoopRunner.buildingPrefabs = true;
            SceneTransitioner sceneTransitioner;
            CursorController cursor;
            VoStampManager stamps;
            NarrativeController narrative;
            PauseMenuController pauseMenu;
            try
            {
                sceneTransitioner = CreateSceneTransitioner();
                cursor = new GameObject("CursorController").AddComponent<CursorController>();
                cursor.defaultCursor = new Texture2D(32, 32);
                cursor.clickCursor = new Texture2D(32, 32);
                cursor.aimCursor = new Texture2D(32, 32);
                cursor.aimDisabledCursor = new Texture2D(32, 32);
                stamps = new GameObject("StampManager").AddComponent<VoStampManager>();
                narrative = CreateNarrativeController();
                pauseMenu = CreatePauseMenu();
            }
            finally
            {
                PlayerLoopRunner.buildingPrefabs = false;
            }

            var gameSettings = ScriptableObject.CreateInstance<GameSettings>();
            // Shots bounce off walls, scales, cores and barriers and hit what they pierce; the avatar is kept out of walls, scales and cores.
            gameSettings.baseCollision = new CollisionModifier { layers = new List<GameLayer> { GameLayer.Wall, GameLayer.BeastScale, GameLayer.BeastCore, GameLayer.BeastBarrier } };
            gameSettings.damageCollisionMask = LayerMask.GetMask("BeastScale", "BeastCore", "BeastBreakable");
            gameSettings.avatarCollisionMask = LayerMask.GetMask("Wall", "BeastScale", "BeastCore");
            // The weapon sound settings asset, under Resources where SettingsManager loads it; it maps no sounds here.
            Resources.Add(string.Format(SettingsManager.path, "WeaponSounds"), ScriptableObject.CreateInstance<BeastBreaker.Battle.Settings.WeaponSoundSettings>());
            var visualSettings = ScriptableObject.CreateInstance<VisualSettings>();
            visualSettings.varPositiveColor = Color.green;
            visualSettings.varNegativeColor = Color.red;
            visualSettings.hoverColor = Color.yellow;
            visualSettings.genericStamp = new StampInfo();
            visualSettings.damageStamp = new StampInfo();
            visualSettings.criticalStamp = new StampInfo { fontSize = 48f };
            visualSettings.sparkStamp = new StampInfo();

            // Components in the order Unity wakes them on the object: the toolbox first.
            var go = new GameObject("Toolbox");
            var toolbox = go.AddComponent<RoguelikeToolbox>();
            toolbox.sceneTransitionerPrefab = sceneTransitioner;
            toolbox.cursorControllerPrefab = cursor;
            toolbox.stampManagerPrefab = stamps;
            toolbox.narrativeControllerPrefab = narrative;
            toolbox.pauseMenuPrefab = pauseMenu;
            toolbox.gameSettings = gameSettings;
            toolbox.visualSettings = visualSettings;
            toolbox.config = new Config();
            toolbox.weaponPool = CreatePool<SwordPartSet, SwordPartDefinition>();
            toolbox.relicPool = CreatePool<RelicSet, RelicDefinition>();
            toolbox.consumablePool = CreatePool<ConsumableSet, ConsumableDefinition>();
            toolbox.cardPool = CreatePool<NettleCardSet, NettleCardDefinition>();
            toolbox.enhancementPool = CreatePool<EnhancementSet, EnhancementDefinition>();

            var initializer = go.AddComponent<PrototypeStateInitializer>();
            initializer.startingWeapons = new List<SwordPartDefinition>();
            initializer.startingRelics = new List<RelicDefinition>();
            initializer.startingNettleCards = new List<NettleCardDefinition>();

            go.AddComponent<GalnefenInput>();
            go.AddComponent<SettingsController>();
            go.AddComponent<BBSettingsInitializer>();
            go.AddComponent<AudioSettingsController>();
            return toolbox;
        }

        static SceneTransitioner CreateSceneTransitioner()
        {
            var transitioner = new GameObject("SceneTransitioner").AddComponent<SceneTransitioner>();
            var overlay = new GameObject("LoadingOverlay", typeof(CanvasGroup)).AddComponent<LoadingOverlayView>();
            overlay.transform.SetParent(transitioner.transform);
            new GameObject("LoadingSprite").AddComponent<SpriteRenderer>().transform.SetParent(overlay.transform);
            SetField(transitioner, "loadingOverlay", overlay);
            return transitioner;
        }

        static NarrativeController CreateNarrativeController()
        {
            var narrative = new GameObject("NarrativeController", typeof(Canvas)).AddComponent<NarrativeController>();
            var view = narrative.gameObject.AddComponent<NarrativeView>();
            view.nettleDisplay = Child<Image>(view.transform, "Nettle");
            view.thistleDisplay = Child<Image>(view.transform, "Thistle");
            view.npcDisplay = Child<Image>(view.transform, "Npc");
            view.npcName = Child<TextMeshProUGUI>(view.transform, "NpcName");
            view.screenButton = Child<Button>(view.transform, "ScreenButton");
            return narrative;
        }

        static PauseMenuController CreatePauseMenu()
        {
            var pauseMenu = new GameObject("PauseMenu").AddComponent<PauseMenuController>();
            var bbPauseMenu = pauseMenu.gameObject.AddComponent<BBPauseMenuController>();
            pauseMenu.view = new GameObject("PauseMenuView", typeof(CanvasGroup)).AddComponent<OpenCloseView>();
            pauseMenu.view.transform.SetParent(pauseMenu.transform);
            pauseMenu.buttonGroup = pauseMenu.view.gameObject.AddComponent<ToggleButtonGroup>();
            pauseMenu.resumeButton = Child<ToggleButton>(pauseMenu.view.transform, "Resume");
            pauseMenu.restartButton = Child<ToggleButton>(pauseMenu.view.transform, "Restart");
            pauseMenu.mainMenuButton = Child<ToggleButton>(pauseMenu.view.transform, "MainMenu");
            var abandon = Child<ToggleButton>(pauseMenu.view.transform, "Abandon");
            pauseMenu.customButtons.Add(new PauseMenuController.CustomButton { customType = "Abandon", button = abandon });
            SetField(bbPauseMenu, "abandonButton", abandon);
            pauseMenu.quitWarning = new GameObject("QuitWarning");
            pauseMenu.quitWarning.transform.SetParent(pauseMenu.view.transform);
            return pauseMenu;
        }

        /// <summary>The main menu scene's objects: the menu controller, which starts a new game in the pre-run menu, and its view.</summary>
        static void PopulateMainMenu()
        {
            var controller = new GameObject("MainMenu").AddComponent<BBMainMenuController>();
            controller.sceneID = SceneID.PreRunMenu;
            var view = new GameObject("MainMenuView", typeof(CanvasGroup)).AddComponent<MainMenuView>();
            view.transform.SetParent(controller.transform);
            view.gameObject.AddComponent<ToggleButtonGroup>();
            view.newGameButton = Child<ToggleButton>(view.transform, "NewGame");
            view.continueButton = Child<ToggleButton>(view.transform, "Continue");
            view.gameObject.SetActive(false);
            SetField(controller, "view", view);
        }

        static TSet CreatePool<TSet, TItem>() where TSet : Set<TItem> where TItem : ScriptableObject
        {
            var pool = ScriptableObject.CreateInstance<TSet>();
            SetField(pool, "items", new TItem[0]);
            return pool;
        }

        static T Child<T>(Transform parent, string name) where T : Component
        {
            var child = new GameObject(name).AddComponent<T>();
            child.transform.SetParent(parent);
            return child;
        }

        /// <summary>Sets a [SerializeField] private field, as the editor does from a scene or prefab (a static one when target is a Type).</summary>
        static void SetField(object target, string name, object value)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type type = target as Type ?? target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, flags | (target is Type ? BindingFlags.Static : BindingFlags.Instance));
                if (field != null)
                {
                    field.SetValue(target is Type ? null : target, value);
                    return;
                }
            }
            throw new MissingFieldException(target.ToString(), name);
        }
    }
}
