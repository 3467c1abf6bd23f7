/*
 * Boots the game into a test folder and checks settings, the pre-run menu with its mindmap, the
 * start of a run, and saving. SettingsTests writes or breaks settings.json before Boot.Start, then
 * reads the sound bus volumes and GameManager values. MenuAndSaveTests builds its data assets in
 * its constructor and registers them in the Addressables catalogue. Scene addresses map to methods
 * that fill the scene, so a load by address builds the menu or a run marker. Each test then drives
 * the menus or the save system, and save checks read the JSON files under the Saves folder back
 * through deserialization.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker;
using BeastBreaker.Data;
using BeastBreaker.Roguelike.Narrative;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Roguelike.Prototype.Abilities;
using BeastBreaker.Roguelike.Prototype.Controllers;
using BeastBreaker.Roguelike.Prototype.Mindmap;
using BeastBreaker.Roguelike.Prototype.PreRunMenu;
using BeastBreaker.Roguelike.RogueMovement;
using BeastBreaker.Save;
using Data.Mindmap;
using Data.Nettle;
using FMODUnity;
using Galnefen;
using Galnefen.Localization;
using Galnefen.SaveSystem;
using Host;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.Jobs
{
    /// <summary>The settings file read at the start (or written with defaults), handed to the sound buses and the game's readers.</summary>
    public class SettingsTests : TestWorld
    {
        /// <summary>
        /// Boot.Start reads this file from the test folder.
        /// </summary>
        string settingsPath => Path.Combine(folder, "settings.json");

        /// <summary>
        /// The folder must exist before a test writes the settings file ahead of booting.
        /// </summary>
        public SettingsTests() => Directory.CreateDirectory(folder);

        static float BusVolume(string path)
        {
            // The bus reports its level through an out parameter rather than a return value.
            RuntimeManager.GetBus(path).getVolume(out float volume);
            return volume;
        }

        /// <summary>The game starts (its toolbox holds the settings) and a battle scene's GameManager is about.</summary>
        void StartWithGameManager()
        {
            Boot.Start(folder);
            // The GameManager is added after boot and given one frame, so its startup code runs
            // with the settings already loaded.
            new GameObject("GameManager").AddComponent<GameManager>();
            PlayerLoopRunner.RunFrame();
        }

        [Fact]
        public void SavedSettingsReachSoundBusesAndGameReaders()
        {
            // The file sets all three audio levels plus shake and fast mode; zoom intensity is
            // left out.
            File.WriteAllText(settingsPath, "{\"audio\":{\"masterLevel\":0.5,\"musicLevel\":0.25,\"sfxLevel\":0.75},\"game\":{\"shakeIntensity\":0.3,\"fastMode\":true}}");

            StartWithGameManager();

            Assert.Equal(0.5f, BusVolume("bus:/"));
            Assert.Equal(0.25f, BusVolume("bus:/Music"));
            Assert.Equal(0.75f, BusVolume("bus:/SFX"));
            var settings = (BBSettings)SettingsController.I.state;
            Assert.Equal(0.3f, settings.game.shakeIntensity);
            // The zoom value missing from the file takes its default of 1.
            Assert.Equal(1f, settings.game.zoomIntensity);
            // Fast mode set to true makes projectiles use the fast speed.
            Assert.Equal(GameManager.I.fastModeSpeed, GameManager.I.projectileSpeed);
            NoErrors();
        }

        [Fact]
        public void BrokenSettingsFileIsRewrittenWithDefaults()
        {
            // The JSON stops partway, so reading it fails.
            File.WriteAllText(settingsPath, "{\"audio\":{\"masterLevel\":");
            // The Music bus is set to 0.1 first, so a later reading of 1 proves the defaults were
            // applied and not left over.
            RuntimeManager.GetBus("bus:/Music").setVolume(0.1f);

            StartWithGameManager();

            // The rewritten file must parse and hold the defaults: levels and shake at 1, fast
            // mode off.
            var written = JsonConvert.DeserializeObject<BBSettings>(File.ReadAllText(settingsPath));
            Assert.Equal(1f, written.audio.musicLevel);
            Assert.Equal(1f, written.game.shakeIntensity);
            Assert.False(written.game.fastMode);
            Assert.Equal(1f, BusVolume("bus:/Music"));
            // With fast mode off, projectiles use the normal speed.
            Assert.Equal(GameManager.I.normalModeSpeed, GameManager.I.projectileSpeed);
            NoErrors();
        }

        [Fact]
        public void VolumeSlidersSetTheirBusAndSfxPlaysPreview()
        {
            // No boot runs in this test, so the player loop is reset by hand.
            PlayerLoopRunner.Reset();
            var go = new GameObject("Audio menu");
            // The object stays inactive until every field is set, so nothing the watcher does on
            // becoming active sees them unset.
            go.SetActive(false);
            var watcher = go.AddComponent<AudioSettingsWatcher>();
            watcher.masterSlider = new GameObject("Master").AddComponent<SliderToggleButton>();
            watcher.musicSlider = new GameObject("Music").AddComponent<SliderToggleButton>();
            watcher.sfxSlider = new GameObject("Sfx").AddComponent<SliderToggleButton>();
            watcher.soundEffect = "event:/UI/Preview";
            go.SetActive(true);
            // Events played during set-up are cleared, so only what the sliders play is counted.
            RuntimeManager.playedEvents.Clear();

            watcher.musicSlider.SetValue(0.4f);
            watcher.sfxSlider.SetValue(0.6f);

            Assert.Equal(0.4f, BusVolume("bus:/Music"));
            Assert.Equal(0.6f, BusVolume("bus:/SFX"));
            // Only the SFX slider plays the preview; the music slider plays none.
            Assert.Equal(new[] { "event:/UI/Preview" }, RuntimeManager.playedEvents);
        }
    }

    /// <summary>
    /// The game started to its main menu, with the data assets, the pre-run menu scene and a
    /// run scene that the jobs reach (as the project's scenes and prefabs would hold them).
    /// </summary>
    public class MenuAndSaveTests : TestWorld
    {
        readonly RoguelikeToolbox toolbox;
        readonly SwordPartDefinition hilt;
        readonly RelicDefinition heartRelic, shopRelic, bonusRelic;
        readonly NettleCardDefinition card;
        readonly ConsumableDefinition potion;
        readonly ActivityData rubble, sand;
        readonly MindmapNode rootNode, leafNode;
        PreRunMenuView menuView;
        MindmapNodeView rootView, leafView;
        BeastBreaker.Resources.ResourceLabelView pointsView;

        /// <summary>
        /// Saves are written to a folder inside the test folder.
        /// </summary>
        string saveFolder => Path.Combine(folder, "Saves");
        MetaState meta => toolbox.metaState;

        public MenuAndSaveTests()
        {
            toolbox = Boot.Start(folder);

            hilt = Asset<SwordPartDefinition>("Weapons/Hilt");
            hilt.displayName = "Hilt";
            // The starting sword part carries this ability prefab, so a sword built from it gets
            // an ability.
            hilt.abilityPrefab = Prefab<SwordAbility>("HiltAbility");
            heartRelic = Asset<RelicDefinition>("Relics/Heart");
            // The heart relic's passive raises maximum health and projectile steps, which the
            // run-start test reads as 25 health and 4 steps becoming 6.
            heartRelic.passivePrefab = Prefab<Passive>("HeartPassive", typeof(IncreaseMaxHealthEffect), typeof(IncreaseProjectileStepsEffect));
            shopRelic = Asset<RelicDefinition>("Relics/Shop");
            bonusRelic = Asset<RelicDefinition>("Relics/Bonus");
            card = Asset<NettleCardDefinition>("Cards/Arrows");
            card.displayName = "Arrows";
            potion = Asset<ConsumableDefinition>("Consumables/Potion");
            potion.uses = 2;
            rubble = Asset<ActivityData>("Activities/Rubble");
            rubble.type = ActivityType.Rubble;
            sand = Asset<ActivityData>("Activities/Sand");
            sand.type = ActivityType.Sand;
            // Sets the pool's field named items, so the authored pool is [heart, shop].
            Set(toolbox.relicPool, "items", new[] { heartRelic, shopRelic });

            // Unlocking the root adds the bonus relic to the pool, and unlocking the leaf removes
            // the shop relic.
            rootNode = Node("Mindmap/Root", SetModifier<RelicSetModifier, RelicSet, RelicDefinition>(toolbox.relicPool, bonusRelic, adds: true));
            leafNode = Node("Mindmap/Leaf", SetModifier<RelicSetModifier, RelicSet, RelicDefinition>(toolbox.relicPool, shopRelic, adds: false));
            // The bucket is found under the label NarrativeBucket, and its address is the key the
            // save test stores narrative progress under.
            var bucket = Asset<NarrativeBucket>("Narrative/WinRun", "NarrativeBucket");
            bucket.trigger = NarrativeTrigger.WinRun;
            bucket.conditions = new List<NarrativeCondition>();
            bucket.dialogues = new List<Data.DataTableRef>();

            // The toolbox's initializer gets the same starting values as the toolbox copy in the
            // pre-run menu scene.
            Starting(toolbox.stateInitializer);
            AddressablesCatalog.RegisterScene("Scenes/PreRunMenu", PopulatePreRunMenu);
            // The run scene only needs a marker showing that it was reached.
            AddressablesCatalog.RegisterScene("Scenes/Run", () => new GameObject("Run").AddComponent<SceneReached>());
            // Waits up to 600 frames for the first scene to finish setting up.
            Boot.RunUntilSceneSetUp(600);
        }

        // ---- Pre-run menu and mindmap unlocks ----

        [Fact]
        public void MindmapUnlockSpendsPointChangesPoolRevealsNodeAndAutosaves()
        {
            OpenPreRunMenuFromNewGame();
            // A new game starts with one point and, as checked below, no save folder yet.
            Assert.Equal(1, meta.unlockPoints.amount);
            Assert.Equal("1", Get<TMP_Text>(pointsView, "label").text);
            // The leaf starts hidden, so its unknown sprite shows.
            Assert.True(Get<SpriteRenderer>(leafView, "unknown").enabled);
            Assert.False(Directory.Exists(saveFolder));

            // The leaf requires the root, so clicking it first spends nothing.
            leafView.OnPointerClick(null);
            PlayerLoopRunner.RunFrames(5);
            Assert.Equal(1, meta.unlockPoints.amount);

            rootView.OnPointerClick(null);
            // Unlocking autosaves, so the test waits up to 600 frames for a file to appear.
            Assert.True(PlayerLoopRunner.RunUntil(() => Directory.Exists(saveFolder) && Directory.GetFiles(saveFolder).Length > 0, 600));

            Assert.Equal(0, meta.unlockPoints.amount);
            Assert.Equal(new[] { rootNode }, meta.unlockedNodes);
            Assert.Contains(bonusRelic, toolbox.relicPool.allItems);
            // Unlocking the root reveals the leaf's icon.
            Assert.True(Get<SpriteRenderer>(leafView, "icon").enabled);
            // An unlocked node no longer shows its cost.
            Assert.False(Get<GameObject>(rootView, "cost").activeSelf);
            Assert.Equal("0", Get<TMP_Text>(pointsView, "label").text);
            var saved = VoSaveSystem.DeserializeSave<RoguelikePrototypeSave>(File.ReadAllText(Directory.GetFiles(saveFolder).Single()));
            Assert.Equal(SceneID.PreRunMenu, saved.scene);
            // The save stores unlocked nodes by their asset address.
            Assert.Equal(new[] { "Mindmap/Root" }, saved.metaState.unlockedNodes);

            // visible now, but no point is left to pay for it
            leafView.OnPointerClick(null);
            PlayerLoopRunner.RunFrames(5);
            Assert.Equal(new[] { rootNode }, meta.unlockedNodes);
            NoErrors();
        }

        [Fact]
        public void NewRunResetsPoolsReappliesUnlocksAndKeepsMetaProgress()
        {
            meta.unlockPoints.SetAmount(3);
            meta.unlockedNodes.Add(rootNode);
            meta.unlockedNodes.Add(leafNode);

            // Init runs twice so that applying unlocks a second time cannot stack changes on the
            // pool.
            toolbox.stateInitializer.Init();
            toolbox.stateInitializer.Init();

            // authored [heart, shop]; root adds bonus, leaf removes shop, the starting relic leaves the pool
            Assert.Equal(new[] { bonusRelic }, toolbox.relicPool.allItems);
            // A new run leaves meta progress as it was: the points and both unlocks are kept.
            Assert.Equal(3, meta.unlockPoints.amount);
            Assert.Equal(2, meta.unlockedNodes.Count);
        }

        // ---- Start a run ----

        [Fact]
        public void StartRunBuildsStartingStateAndOpensRunScene()
        {
            OpenPreRunMenuFromNewGame();

            menuView.startRunButton.Confirm();
            // Confirming the start button loads the Run scene, so the test waits for it to set up.
            Boot.RunUntilSceneSetUp(600);

            Assert.Equal("Run", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            var run = toolbox.runState;
            var inventory = run.inventory;
            var sword = Assert.IsType<SwordPart>(inventory.equippedWeapons[0]);
            Assert.Same(hilt, sword.definition);
            // The starting hilt starts with full durability of 3.
            Assert.Equal("3/3", $"{sword.durability.amount}/{sword.durability.max}");
            Assert.NotNull(sword.ability);
            // There are five equipped slots although only one starting weapon fills the first.
            Assert.Equal(5, inventory.equippedWeapons.Count);
            Assert.Equal(new WeaponPart[] { null, null }, inventory.sideWeapons);
            Assert.Equal(new Consumable[] { null, null, null }, inventory.consumables);
            Assert.Same(heartRelic, inventory.relics.Single().definition);
            // The starting relic leaves the pool; the root is not unlocked, so no bonus relic is
            // added.
            Assert.Equal(new[] { shopRelic }, toolbox.relicPool.allItems);
            Assert.Equal("Arrows", run.avatar.nettleDeck.Single().displayName);
            // Health is full at 25, with the heart passive applied.
            Assert.Equal((25, 25), (run.avatar.health.amount, run.avatar.health.max));
            // The projectile step modifier turns a base of 4 into 6.
            Assert.Equal(6, run.avatar.projectileStepModifiers.Calculate(4));
            Assert.Equal((10, 6, 6, 4), (run.avatar.coins.amount, run.avatar.sparks.amount, run.avatar.resets.amount, run.avatar.weaponSlotCount.amount));
            // chance deck of size 30: 0, 3, ... 99, then 100
            Assert.Equal(Enumerable.Range(0, 34).Select(i => i * 3).Append(100), run.avatar.randomChanceDeck.items.OrderBy(x => x));
            NoErrors();
        }

        // ---- Save and autosave ----

        [Fact]
        public void AutosaveThenLoadGivesTheSameState()
        {
            // Init builds a fresh run state without going through the menus.
            toolbox.stateInitializer.Init();
            var run = toolbox.runState;
            run.seed = "seed-7";
            run.tier = 2;
            run.avatarCoords = new Vector2Int(1, 0);
            run.activitiesPerformed.Add(ActivityType.Rubble);
            var sword = (SwordPart)run.inventory.equippedWeapons[0];
            // Upgrading raises maximum durability from 3 to 4, and losing 2 leaves 2 of 4, as
            // checked after the load.
            sword.Upgrade();
            sword.LoseDurability(2);
            run.inventory.sideWeapons[1] = new SwordPart(hilt);
            run.inventory.consumables[1] = new Consumable(potion);
            run.inventory.relics[0].currentValue.SetAmount(4);
            run.avatar.coins.SetAmount(17);
            // Damage 4 takes health from 25 to 21.
            run.avatar.Damage(4);
            // A hand-built two-cell grid covers a warning, an activity and its saved state.
            run.grid = new CityMap { width = 2, height = 1, isValid = true, cells = new List<Cell> { new Cell(), new Cell { coords = new Vector2Int(1, 0) } } };
            run.grid.cells[0].SetWarning(true);
            run.grid.cells[1].SetActivity(rubble);
            run.grid.cells[1].activityState = new RubbleActivityState { techCollected = 5 };
            run.sandController = new SandController(new SandController.Config { sandActivity = sand, numTurnsToWait = 3 });
            // The deck is copied before saving, so its order can be compared after loading.
            var sandDeck = run.sandController.sandChanceDeck.deck.ToList();
            meta.unlockPoints.SetAmount(3);
            meta.unlockedNodes.Add(rootNode);
            toolbox.gameState.narrativeState.bucketState["Narrative/WinRun"] = 1;

            // Run blocks on the task until the autosave has finished.
            Run(SaveSystem.I.Autosave());
            // Clearing the game state forces the load to rebuild it from the file.
            toolbox.gameState = null;
            var save = Run(toolbox.saveSystem.GetMostRecentLocalSave<RoguelikePrototypeSave>(SaveLocation.Local));
            var (scene, _) = Run(SaveSystem.I.Load(save));

            // The state was saved from the main menu, so loading returns that scene.
            Assert.Equal(SceneID.MainMenu, scene);
            Assert.Equal(3, meta.unlockPoints.amount);
            Assert.Equal(new[] { rootNode }, meta.unlockedNodes);
            // Loading reapplies the saved unlocks, so the root's bonus relic is back in the pool.
            Assert.Contains(bonusRelic, toolbox.relicPool.allItems);
            Assert.Equal(1, toolbox.gameState.narrativeState.bucketState["Narrative/WinRun"]);
            // Loading replaces the run state, so it is read again from the toolbox.
            run = toolbox.runState;
            Assert.Equal(("seed-7", 2, new Vector2Int(1, 0)), (run.seed, run.tier, run.avatarCoords));
            Assert.Equal(new[] { ActivityType.Rubble }, run.activitiesPerformed);
            Assert.Equal((17, 21, 25), (run.avatar.coins.amount, run.avatar.health.amount, run.avatar.health.max));
            Assert.Equal("Arrows", run.avatar.nettleDeck.Single().displayName);
            var equipped = run.inventory.equippedWeapons;
            sword = Assert.IsType<SwordPart>(equipped[0]);
            Assert.Equal((hilt, true, 2, 4), (sword.definition as SwordPartDefinition, sword.isUpgraded, sword.durability.amount, sword.durability.max));
            Assert.NotNull(sword.ability);
            Assert.Equal(5, equipped.Count);
            Assert.All(equipped.Skip(1), Assert.Null);
            Assert.Null(run.inventory.sideWeapons[0]);
            Assert.Same(hilt, run.inventory.sideWeapons[1].definition);
            var consumable = run.inventory.consumables[1];
            Assert.Equal((potion.name, 2), (consumable.assetName, consumable.uses.amount));
            Assert.Equal((heartRelic, 4), (run.inventory.relics.Single().definition, run.inventory.relics[0].currentValue.amount));
            Assert.Equal((2, true, true), (run.grid.width, run.grid.isValid, run.grid.cells[0].isWarning));
            Assert.Same(rubble, run.grid.cells[1].activity);
            Assert.Equal(new Vector2Int(1, 0), run.grid.cells[1].coords);
            Assert.Equal(5, Assert.IsType<RubbleActivityState>(run.grid.cells[1].activityState).techCollected);
            Assert.Same(sand, run.sandController.sandActivity);
            Assert.Equal(3, run.sandController.numTurnsToWait);
            // The sand chance deck comes back in its saved order, not a reshuffled one.
            Assert.Equal(sandDeck, run.sandController.sandChanceDeck.deck);
            NoErrors();
        }

        [Fact]
        public void NextAutosaveReplacesThePreviousSaveOfItsLine()
        {
            var first = Run(SaveSystem.I.Autosave());
            var second = Run(SaveSystem.I.Autosave());

            // Only one file remains, named after the second save's id, so the second autosave
            // replaced the first.
            Assert.Equal(new[] { second.metadata.saveId + ".json" }, Directory.GetFiles(saveFolder).Select(Path.GetFileName));
            // The line id is kept, the new save records the old save's id as the one it overwrote,
            // and the save count goes up by one.
            Assert.Equal((first.metadata.lineageId, first.metadata.saveId, first.metadata.saveCount + 1),
                (second.metadata.lineageId, second.metadata.overwriteId, second.metadata.saveCount));
        }

        [Fact]
        public void BackFromRunThePreRunMenuAutosavesWithMetaProgress()
        {
            OpenPreRunMenuFromNewGame();
            menuView.startRunButton.Confirm();
            Boot.RunUntilSceneSetUp(600);
            // Points changed during the run must reach the pre-run menu and its save.
            meta.unlockPoints.SetAmount(5);

            toolbox.sceneTransitioner.TransitionToScene(SceneID.PreRunMenu);
            Boot.RunUntilSceneSetUp(600);
            Assert.True(PlayerLoopRunner.RunUntil(() => menuView.isOpen, 600));

            Assert.Equal(5, meta.unlockPoints.amount);
            Assert.Equal("5", Get<TMP_Text>(pointsView, "label").text);
            // The return to the menu wrote a single save holding that scene and the 5 points.
            var saved = VoSaveSystem.DeserializeSave<RoguelikePrototypeSave>(File.ReadAllText(Directory.GetFiles(saveFolder).Single()));
            Assert.Equal((SceneID.PreRunMenu, 5), (saved.scene, saved.metaState.unlockPoints.amount));
            NoErrors();
        }

        // ---- the scenes and assets ----

        /// <summary>Starts a new game from the main menu, as the player does, and waits for the pre-run menu to open.</summary>
        void OpenPreRunMenuFromNewGame()
        {
            // The new game button is the main menu's.
            Object.FindObjectOfType<MainMenuView>().newGameButton.Confirm();
            Boot.RunUntilSceneSetUp(600);
            Assert.True(PlayerLoopRunner.RunUntil(() => menuView.isOpen, 600));
        }

        /// <summary>The prototype's starting values, as the toolbox prefab holds them.</summary>
        void Starting(PrototypeStateInitializer initializer)
        {
            // One hilt, one heart relic, one Arrows card, one fragment and a chance deck size of
            // 30.
            initializer.startingWeapons = new List<SwordPartDefinition> { hilt };
            initializer.startingRelics = new List<RelicDefinition> { heartRelic };
            initializer.startingNettleCards = new List<NettleCardDefinition> { card };
            initializer.startingFragments = 1;
            initializer.chanceDeckSize = 30;
        }

        /// <summary>The pre-run menu scene: its copy of the toolbox prefab, the menu and the mindmap with two nodes, the second needing the first.</summary>
        void PopulatePreRunMenu()
        {
            // The pre-run menu scene carries its own toolbox object with the same starting values.
            var toolboxCopy = new GameObject("Toolbox");
            toolboxCopy.AddComponent<RoguelikeToolbox>();
            Starting(toolboxCopy.AddComponent<PrototypeStateInitializer>());

            var menu = new GameObject("PreRunMenu").AddComponent<PreRunMenuController>();
            menuView = new GameObject("PreRunMenuView", typeof(CanvasGroup)).AddComponent<PreRunMenuView>();
            menuView.buttonGroup = menuView.gameObject.AddComponent<ToggleButtonGroup>();
            menuView.startRunButton = Child<ToggleButton>(menuView.transform, "StartRun");
            var mindmap = new GameObject("Mindmap").AddComponent<MindmapViewController>();
            // The points label needs both text components to show the count.
            var points = new GameObject("Points", typeof(TextMeshProUGUI), typeof(TextView));
            points.transform.SetParent(mindmap.transform);
            pointsView = points.AddComponent<BeastBreaker.Resources.ResourceLabelView>();
            // The field is private, so it is set by name.
            Set(mindmap, "pointsView", pointsView);
            rootView = NodeView(mindmap.transform, rootNode);
            // The leaf lists the root view as required, so it stays locked until the root is
            // unlocked.
            leafView = NodeView(mindmap.transform, leafNode, rootView);
            Set(menu, "menuView", menuView);
            Set(menu, "mindmap", mindmap);
        }

        static MindmapNodeView NodeView(Transform parent, MindmapNode node, params MindmapNodeView[] required)
        {
            var view = Child<MindmapNodeView>(parent, node.name);
            view.node = node;
            view.requiredNodes = required.ToList();
            Set(view, "icon", Child<SpriteRenderer>(view.transform, "Icon"));
            Set(view, "unknown", Child<SpriteRenderer>(view.transform, "Unknown"));
            // Both materials use a null shader.
            Set(view, "defaultMaterial", new Material((Shader)null));
            Set(view, "grayscaleMaterial", new Material((Shader)null));
            Set(view, "cost", Child<Transform>(view.transform, "Cost").gameObject);
            // A pool of two line renderers built from the Line child.
            var lines = Child<ObjectPool>(view.transform, "Lines");
            Set(lines, "prefab", Child<LineRenderer>(lines.transform, "Line").gameObject);
            Set(lines, "capacity", 2);
            Set(view, "linePool", lines);
            return view;
        }

        static MindmapNode Node(string address, MindmapNodeUnlock unlock)
        {
            var node = Asset<MindmapNode>(address);
            node.unlock = unlock;
            node.icon = Icon();
            return node;
        }

        /// <summary>
        /// Builds a modifier that adds its single item to the set, or removes it when adds is
        /// false.
        /// </summary>
        static TModifier SetModifier<TModifier, TSet, TItem>(TSet set, TItem item, bool adds)
            where TModifier : SetModifier<TSet, TItem> where TSet : Set<TItem> where TItem : ScriptableObject
        {
            var modifier = ScriptableObject.CreateInstance<TModifier>();
            modifier.set = set;
            modifier.items = new[] { item };
            modifier.mode = adds ? SetModifier<TSet, TItem>.Mode.Add : SetModifier<TSet, TItem>.Mode.Remove;
            return modifier;
        }

        /// <summary>A data asset in the Addressables catalogue under its address (and labels).</summary>
        static T Asset<T>(string address, params string[] labels) where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = address;
            // Only addressable asset types store their address on themselves; others are found
            // through the catalogue alone.
            if (asset is Galnefen.AssetManagement.AddressableScriptableObject addressable) addressable.address = address;
            AddressablesCatalog.Register(address, asset, labels);
            return asset;
        }

        static T Prefab<T>(string name, params Type[] components) where T : Component => Prefab(() => new GameObject(name, components).AddComponent<T>());

        static T Child<T>(Transform parent, string name) where T : Component
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent);
            // An existing component is reused, so asking for a Transform returns the one every
            // GameObject already has instead of adding a second.
            return child.GetComponent<T>() ?? child.AddComponent<T>();
        }
    }
}
