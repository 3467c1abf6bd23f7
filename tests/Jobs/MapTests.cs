using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BeastBreaker;
using BeastBreaker.Data;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Roguelike.Prototype.Controllers;
using BeastBreaker.Roguelike.Prototype.Views;
using BeastBreaker.Roguelike.RogueMovement;
using BeastBreaker.StsMapPrototype;
using Data;
using Data.Mindmap;
using Data.ProgressionPrototype.Tilemap;
using Galnefen;
using Galnefen.FX;
using MapGenerator = BeastBreaker.Roguelike.RogueMovement.MapGenerator;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Jobs
{
    /// <summary>
    /// J5-J10, J32, J33 (map side): the run shell opens the map, which generates a tier, runs its intro, moves the avatar,
    /// spreads sand, dispatches activities and ends the run in victory, defeat or abandon.
    /// </summary>
    public class MapTests : TestWorld
    {
        RoguelikeToolbox toolbox;
        PrototypeController map;
        RunController run;
        ActivityData spawnActivity, exitActivity, wallActivity, sandActivity, battleActivity, eliteActivity, rubbleActivity;

        // ---- Assets (what the project's ScriptableObject assets would hold) ----

        static ActivityData Activity(ActivityType type, bool clearOnComplete = true)
        {
            var a = ScriptableObject.CreateInstance<ActivityData>();
            a.name = type.ToString();
            a.type = type;
            a.clearOnComplete = clearOnComplete;
            return a;
        }

        static MapGenerator.SpawnRule Rule(ActivityData contents, int count, int xMin, int xMax, int yMin, int yMax)
            => new MapGenerator.SpawnRule { name = contents.name, contents = contents, count = new IntRange(count, count), xPosition = new IntRange(xMin, xMax), yPosition = new IntRange(yMin, yMax) };

        internal void MakeActivities()
        {
            spawnActivity = Activity(ActivityType.Spawn, false);
            exitActivity = Activity(ActivityType.Exit);
            wallActivity = Activity(ActivityType.Wall);
            sandActivity = Activity(ActivityType.Sand);
            battleActivity = Activity(ActivityType.Battle);
            eliteActivity = Activity(ActivityType.Battle);
            eliteActivity.beastClass = BeastClass.Elite;
            rubbleActivity = Activity(ActivityType.Rubble, false);
        }

        /// <summary>A 6x3 tier: spawn in the first column, exit in the last, a wall, battles (one elite) and rubble between.</summary>
        internal TierData Tier(string name, float sandChanceStart = 0.15f)
        {
            var generator = ScriptableObject.CreateInstance<MapGenerator>();
            generator.name = name;
            generator.width = new IntRange(6, 6);
            generator.height = new IntRange(3, 3);
            generator.wall = wallActivity;
            generator.spawnRules = new List<MapGenerator.SpawnRule>
            {
                Rule(spawnActivity, 1, 0, 0, 1, 1),
                Rule(exitActivity, 1, -1, -1, 0, 2),
                Rule(wallActivity, 1, 2, 3, 0, 2),
                Rule(battleActivity, 2, 1, 4, 0, 2),
                Rule(eliteActivity, 1, 1, 4, 0, 2),
                Rule(rubbleActivity, 1, 1, 4, 0, 2),
            };
            generator.sandControllerConfig = new SandController.Config { sandActivity = sandActivity, sandChanceStart = sandChanceStart };
            var tileset = ScriptableObject.CreateInstance<TilesetDefinition>();
            var tile = ScriptableObject.CreateInstance<TileDefinition>();
            tile.size = new Vector2Int(1, 1);
            tileset.tiles = new[] { tile };
            var tier = ScriptableObject.CreateInstance<TierData>();
            tier.name = name;
            tier.mapGenerator = generator;
            tier.tileset = tileset;
            tier.beasts = new[] { Beast(name + "-a"), Beast(name + "-b") };
            tier.elites = new[] { Beast(name + "-elite") };
            tier.bosses = new[] { Beast(name + "-boss") };
            return tier;
        }

        internal static BeastIdentity Beast(string name)
        {
            var b = ScriptableObject.CreateInstance<BeastIdentity>();
            b.name = name;
            var table = ScriptableObject.CreateInstance<DefaultNamespace.Testing.BeastStatsTable>();
            table.SetRows(new[] { new BeastStatProgression { id = name, str = new[] { 3 }, grw = new[] { 2 }, ram = new[] { 1 } } });
            b.statTable = new DataTableRef { table = table, id = name };
            return b;
        }

        // ---- Scene objects (what the Run and RogueMovement scenes would hold) ----

        static T Make<T>(Transform parent) where T : Component => (T)Make(typeof(T), parent, new List<Type>());

        static Component Make(Type type, Transform parent, List<Type> path)
        {
            var go = new GameObject(type.Name);
            if (parent != null) go.transform.SetParent(parent, false);
            Component c = go.AddComponent(type);
            path.Add(type);
            Fill(c, c.transform, path);
            path.RemoveAt(path.Count - 1);
            return c;
        }

        /// <summary>
        /// Sets the empty inspector fields of a component as a scene would hold them: objects and components (of a concrete type)
        /// on child objects, serializable classes, empty arrays and lists. A type is not made again inside itself.
        /// </summary>
        static void Fill(object target, Transform owner, List<Type> path)
        {
            for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type ft = f.FieldType;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null || f.IsInitOnly || f.GetValue(target) != null && !(f.GetValue(target) is UnityEngine.Object o && !o)) continue;
                    if (ft == typeof(GameObject))
                    {
                        var child = new GameObject(f.Name);
                        child.transform.SetParent(owner, false);
                        f.SetValue(target, child);
                    }
                    else if (typeof(Component).IsAssignableFrom(ft))
                    {
                        Type concrete = ft.IsAbstract ? ft.Assembly.GetTypes().FirstOrDefault(x => ft.IsAssignableFrom(x) && !x.IsAbstract && !x.IsGenericType) : ft;
                        if (concrete != null && !path.Contains(concrete)) f.SetValue(target, Make(concrete, owner, path));
                    }
                    else if (ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(ft));
                    else if (ft.IsClass && !ft.IsAbstract && ft.IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null && !path.Contains(ft))
                    {
                        object value = Activator.CreateInstance(ft);
                        f.SetValue(target, value);
                        path.Add(ft);
                        Fill(value, owner, path);
                        path.RemoveAt(path.Count - 1);
                    }
                }
        }

        /// <summary>Points a pool at a template object holding the component its users spawn.</summary>
        static void Pool(ObjectPool pool, Type spawned)
        {
            Component template = Make(spawned, pool.transform, new List<Type>());
            Set(pool, "prefab", template.gameObject);
        }

        internal void PopulateRun()
        {
            var root = new GameObject("Run");
            var ui = Make<RunUIController>(root.transform);
            var hud = Get<PlayerHudView>(ui, "playerHud");
            Pool(hud.weaponPartPool, typeof(BeastBreaker.Player.Abilities.WeaponPartView));
            Pool(hud.consumableSlotPool, typeof(BeastBreaker.Battle.Consumables.ConsumableSlotView));
            run = root.AddComponent<RunController>();
            run.ui = ui;
            run.camera = Make<Camera>(root.transform);
        }

        static readonly Type[] mapStates =
        {
            typeof(IntroState), typeof(SpreadSandState), typeof(ChooseLocationState), typeof(PerformActivityState), typeof(PostActivityState),
            typeof(PauseState), typeof(PlayerDefeatedState), typeof(PlayerVictoryState), typeof(RubbleState),
        };

        internal void PopulateMap(TierData[] tiers)
        {
            var root = new GameObject("PrototypeController");
            foreach (Type state in mapStates) Make(state, root.transform, new List<Type>());
            var rubbleView = root.GetComponentInChildren<RubbleActivityView>(true);
            Pool(Get<ObjectPool>(rubbleView, "logPool"), typeof(RubbleActivityLogMessageView));
            map = root.AddComponent<PrototypeController>();
            map.tierData = tiers;
            map.stepSound = "event:/Map/Step";
            map.sandWarnSound = "event:/Map/SandWarn";
            map.sandFillSound = "event:/Map/SandFill";
            map.mainCanvas = Make<Canvas>(root.transform);
            map.postBattleView = Make<PostBattleView>(root.transform);
            map.popupView = Make<PopupView>(root.transform);
            map.gridView = Make<GridView>(root.transform);
            Pool(map.gridView.cellPool, typeof(CellView));
            var sandTiles = ScriptableObject.CreateInstance<AutoTileDefinition>();
            sandTiles.sprites = Enumerable.Range(0, 16).Select(i => new AutoTileDefinition.SpriteInfo { matrix = (TileAdjacencyMatrix)i }).ToArray();
            Set(map.gridView.GetComponentInChildren<AutoTileSpriteView>(true), "tile", sandTiles);
            map.avatarView = Make<GridAvatarView>(root.transform);
            map.cameraControls = Make<CameraControls>(root.transform);
            map.shaker = Make<ShakeController>(root.transform);
            map.damageShake = ScriptableObject.CreateInstance<Galnefen.FX.ShakeDefinition>();
            map.damageShake.curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 0f);
        }

        /// <summary>
        /// The start, then the run scene as the pre-run menu opens it (J5): the run shell opens the map additively with the seed.
        /// </summary>
        void StartRun(string seed, params TierData[] tiers)
        {
            toolbox = Host.Boot.Start(folder);
            if (tiers.Length == 0)
            {
                MakeActivities();
                tiers = new[] { Tier("tier1") };
            }
            AddressablesCatalog.RegisterScene("Scenes/Run", PopulateRun);
            AddressablesCatalog.RegisterScene("Scenes/RogueMovement", () => PopulateMap(tiers));
            AddressablesCatalog.RegisterScene("Scenes/PreRunMenu", () => new GameObject("PreRunMenu").AddComponent<SceneReached>());
            RegisterNarrative();
            SceneReached.received = null;
            Host.Boot.RunUntilSceneSetUp(600);
            toolbox.sceneTransitioner.TransitionToScene(SceneID.Run, new SceneData(new LoadOptions { randomSeed = seed }));
            Assert.True(PlayerLoopRunner.RunUntil(() => map != null && Top() != null, 600), "the map scene did not start: " + string.Join("\n", Host.Boot.errors));
        }

        RunState runState => toolbox.gameState.runState;

        Fsm<PrototypeController> Fsm => Get<Fsm<PrototypeController>>(map, "fsm");

        /// <summary>The state the map's state machine is in (the top of its stack).</summary>
        object Top()
        {
            var fsm = Fsm;
            if (fsm == null) return null;
            var states = Get<IEnumerable>(fsm, "states");
            return states.Cast<object>().FirstOrDefault();
        }

        void RunUntilState<T>(int maxFrames = 900)
            => Assert.True(PlayerLoopRunner.RunUntil(() => Top() is T, maxFrames), $"map stayed in {Top()?.GetType().Name}, expected {typeof(T).Name}: " + string.Join("\n", Host.Boot.errors));

        /// <summary>Through the intro: the camera pans, then the first sand turn runs and the player may choose.</summary>
        void RunIntro()
        {
            RunUntilState<ChooseLocationState>();
            PlayerLoopRunner.RunFrame();
        }

        void Step(Vector2 direction)
        {
            GalnefenInput.I.GetAction("UI/Navigate").SetValue(direction);
            PlayerLoopRunner.RunFrames(2);
        }

        Cell CellOf(ActivityData a) => runState.grid.cells.First(c => c.activity == a);

        /// <summary>Puts the avatar next to the cell (on a side within the map) and steps onto it, as the player would.</summary>
        void WalkOnto(Cell target)
        {
            Vector2Int side = new[] { Vector2Int.left, Vector2Int.right, Vector2Int.down, Vector2Int.up }.First(d => runState.grid.GetCell(target.coords + d) != null);
            runState.avatarCoords = target.coords + side;
            Step(-(Vector2)side);
        }

        void ConfirmPopup()
        {
            var button = Get<ToggleButton>(map.popupView, "continueButton");
            Assert.True(PlayerLoopRunner.RunUntil(() => map.popupView.gameObject.activeSelf, 300), "no popup shown");
            button.Confirm();
        }

        static void AssertReached(string scene)
        {
            Assert.True(PlayerLoopRunner.RunUntil(() => SceneReached.received != null, 600), "did not go to " + scene + ": " + string.Join("\n", Host.Boot.errors));
            Assert.Contains(scene, Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name));
        }

        void AssertLeftForPreRunMenu()
        {
            AssertReached("PreRunMenu");
            Assert.Equal("PreRunMenu", SceneManager.GetActiveScene().name);
            Assert.False(toolbox.isInRun);
        }

        string[] SaveFiles() => Directory.Exists(folder) ? Directory.GetFiles(folder, "*", SearchOption.AllDirectories) : new string[0];

        // ---- One test a job ----

        [Fact]
        public void J5_RunShellBindsHudAndOpensTheMapAdditively()
        {
            StartRun("shell");

            Assert.Same(run, toolbox.run);
            Assert.Same(run.camera, map.mainCanvas.worldCamera);
            Assert.Equal(new[] { "Run", "RogueMovement" }, Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name).Where(n => n == "Run" || n == "RogueMovement"));
            Assert.Equal("Run", SceneManager.GetActiveScene().name);
            Assert.True(run.ui.isOnMap);
            Assert.True(Get<MapHudView>(run.ui, "mapHudView").gameObject.activeSelf);
            // the HUD shows the run's health and one slot view per consumable slot
            var hud = Get<PlayerHudView>(run.ui, "playerHud");
            Assert.Equal(runState.inventory.consumables.Count, hud.consumableViews.Count);
            NoErrors();
        }

        [Fact]
        public void J6_MapGeneratesFromTheTierAndIntroHandsOverToThePlayer()
        {
            StartRun("tier-intro");

            Assert.Equal("tier-intro", runState.seed);
            Assert.True(runState.grid.isValid);
            Assert.Equal(SceneID.Map, toolbox.gameState.scene);
            Cell spawn = runState.grid.cells.Single(c => c.activityType == ActivityType.Spawn);
            Assert.Equal(spawn.coords, runState.avatarCoords);
            Assert.Equal(new Vector3(spawn.coords.x + 0.5f, spawn.coords.y + 0.5f, 0f), map.avatarView.transform.localPosition);
            Assert.All(runState.grid.cells.Where(c => c.activity == battleActivity), c => Assert.Contains(c.GetActivityState<BattleActivityState>().beast, map.tierData[0].beasts));
            var elite = runState.grid.cells.Single(c => c.activity == eliteActivity).GetActivityState<BattleActivityState>();
            Assert.Equal((BeastClass.Elite, map.tierData[0].elites[0]), (elite.beastClass, elite.beast));
            Assert.All(runState.grid.cells.Where(c => c.isWall), c => Assert.NotNull(c.tile));
            Assert.Equal(runState.grid.size, map.gridView.GetComponentsInChildren<CellView>().Count(v => v.cell != null));
            Assert.IsType<IntroState>(Top());

            RunIntro();
            Assert.Equal(0, runState.sandController.numTurns);
            Assert.True(map.cameraControls.enabled);
            Assert.Equal(0f, map.cameraControls.transform.position.x, 3);
            NoErrors();
        }

        [Fact]
        public void J7_MovingStepsOntoOpenCellsAndNotIntoWallsOrOffTheMap()
        {
            StartRun("move");
            RunIntro();
            Vector2Int start = runState.avatarCoords;

            Step(Vector2.left);
            Assert.Equal(start, runState.avatarCoords);
            Assert.IsType<ChooseLocationState>(Top());

            Cell wall = runState.grid.cells.First(c => c.isWall);
            runState.avatarCoords = wall.coords + Vector2Int.left;
            Step(Vector2.right);
            Assert.Equal(wall.coords + Vector2Int.left, runState.avatarCoords);

            runState.avatarCoords = start;
            runState.grid.GetCell(start + Vector2Int.right).ClearActivity();
            Step(Vector2.right);
            Assert.Equal(start + Vector2Int.right, runState.avatarCoords);
            Assert.Contains(FMODUnity.RuntimeManager.playedEvents, e => e == map.stepSound);
            RunUntilState<ChooseLocationState>();
            Assert.Equal(1, runState.sandController.numTurns);
            NoErrors();
        }

        [Fact]
        public void SteppingOntoSandBuriesAndOntoABattleOpensTheFightWithItsBeastAndLevel()
        {
            // no sand chance: the spread after the first step must not bury the elite cell
            MakeActivities();
            StartRun("visit", Tier("tier1", sandChanceStart: 0f));
            AddressablesCatalog.RegisterScene("Scenes/Battle", () =>
            {
                var battle = new GameObject("Battle");
                battle.AddComponent<SceneReached>();
                battle.AddComponent<FightManager>().scoringController = new GameObject("Scoring").AddComponent<BeastBreaker.Scoring.ScoringScreenController>();
            });
            RunIntro();
            int health = runState.avatar.health;

            Cell elite = CellOf(eliteActivity);
            Vector2Int start = runState.avatarCoords;
            Vector2Int toSand = new[] { Vector2Int.right, Vector2Int.up, Vector2Int.down }.First(d => runState.grid.GetCell(start + d) is Cell c && c != elite);
            runState.grid.GetCell(start + toSand).SetActivity(sandActivity);
            Step(toSand);
            RunUntilState<PauseState>();
            Assert.Equal(health - map.damagePerSand, runState.avatar.health);
            RunUntilState<ChooseLocationState>();

            WalkOnto(elite);
            AssertReached("Battle");
            var fight = SceneReached.received.GetData<FightData>();
            Assert.Equal((BeastClass.Elite, map.tierData[0].elites[0]), (fight.beastClass, fight.beastIdentity));
            TierData tier = map.tierData[0];
            Assert.Equal(tier.baseBeastLevel + tier.beastLevelModPerX * elite.coords.x + tier.beastLevelModElite, fight.beastStats.level.amount);
            Assert.DoesNotContain("RogueMovement", Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name));
            NoErrors();
        }

        [Fact]
        public void J8_SandWarnsTheSpawnThenFillsWarnedCellsAndBuriesThePlayer()
        {
            MakeActivities();
            StartRun("sand", Tier("tier1", sandChanceStart: 1f));
            RunIntro();
            SandController sand = runState.sandController;
            Cell spawn = runState.grid.cells.Single(c => c.activityType == ActivityType.Spawn);

            sand.Spread(map);
            sand.Spread(map);
            Assert.Equal(sand.numTurnsToWait, sand.numTurns);
            Assert.True(spawn.isWarning);
            Assert.Contains(FMODUnity.RuntimeManager.playedEvents, e => e == map.sandWarnSound);

            // the player stands on the warned cell when the next turn's sand fills it: buried, 5 damage
            int health = runState.avatar.health;
            runState.avatarCoords = spawn.coords;
            map.GoToState<SpreadSandState>().Init(map.OnNextTurn);
            RunUntilState<PauseState>();
            Assert.True(spawn.isSand);
            Assert.False(spawn.isWarning);
            Assert.Equal(health - map.damagePerSand, runState.avatar.health);
            RunUntilState<ChooseLocationState>();

            // a buried player without the health for it loses the run
            runState.avatar.health.SetAmount(map.damagePerSand);
            map.OnPlayerBuried();
            RunUntilState<PlayerDefeatedState>();
            NoErrors();
        }

        [Fact]
        public void J9_ExitLeadsToTheNextTierAndThePastLastTierWinsAnUnlockPoint()
        {
            MakeActivities();
            StartRun("exit", Tier("tier1"), Tier("tier2"));
            RunIntro();
            runState.avatar.health.SetAmount(3);
            int points = toolbox.metaState.unlockPoints;

            WalkOnto(CellOf(exitActivity));
            RunUntilState<IntroState>();
            Assert.Equal(2, runState.tier);
            Assert.Same(map.tierData[1].mapGenerator.wall, runState.grid.cells.First(c => c.isWall).activity);
            Assert.Equal(runState.avatar.health.max, runState.avatar.health.amount);
            Assert.Equal(runState.grid.cells.Single(c => c.activityType == ActivityType.Spawn).coords, runState.avatarCoords);
            Assert.All(runState.grid.cells.Where(c => c.activity == battleActivity), c => Assert.Contains(c.GetActivityState<BattleActivityState>().beast, map.tierData[1].beasts));
            RunIntro();

            WalkOnto(CellOf(exitActivity));
            RunUntilState<PlayerVictoryState>();
            ConfirmPopup();
            AssertLeftForPreRunMenu();
            Assert.Equal(points + 1, toolbox.metaState.unlockPoints.amount);
            Assert.NotEmpty(SaveFiles());
            NoErrors();
        }

        [Fact]
        public void J10_ActivityRunsItsStateThenSandSpreadsAndTheTurnIsSaved()
        {
            StartRun("rubble");
            RunIntro();
            int coins = runState.avatar.coins;
            Cell rubble = CellOf(rubbleActivity);

            WalkOnto(rubble);
            Assert.True(PlayerLoopRunner.RunUntil(() => runState.avatar.coins > coins, 300), "rubble was not dug");
            RunUntilState<ChooseLocationState>();
            Assert.Equal(coins + 5, runState.avatar.coins.amount);
            Assert.Contains(ActivityType.Rubble, runState.activitiesPerformed);
            Assert.Same(rubbleActivity, rubble.activity);
            Assert.Equal(1, runState.sandController.numTurns);
            Assert.NotEmpty(SaveFiles());
            NoErrors();
        }

        [Fact]
        public void J32_DefeatShowsGameOverThenSavesAndGoesToThePreRunMenu()
        {
            StartRun("defeat");
            RunIntro();

            map.OnPlayerTrapped();
            RunUntilState<PlayerDefeatedState>();
            ConfirmPopup();
            AssertLeftForPreRunMenu();
            Assert.NotEmpty(SaveFiles());
            NoErrors();
        }

        [Fact]
        public void J33_AbandonFromTheMapPauseMenuGoesToThePreRunMenu()
        {
            StartRun("abandon");
            RunIntro();

            GalnefenInput.I.GetAction("UI/Menu").Press();
            GalnefenInput.I.GetAction("UI/Menu").Release();
            Assert.True(PlayerLoopRunner.RunUntil(() => PauseMenuController.isActive, 60), "pause menu did not open");
            Assert.Equal(0f, Time.timeScale);
            var menu = toolbox.GetPauseMenu().Result;
            menu.customButtons.Single(b => b.customType == "Abandon").button.Confirm();
            AssertLeftForPreRunMenu();
            Assert.Equal(1f, Time.timeScale);
            NoErrors();
        }

        // ---- The rules these jobs rest on ----

        [Fact]
        public void SameSeedGivesTheSameMapAndBeasts()
        {
            string Layout()
            {
                StartRun("same-seed");
                string s = string.Join(";", runState.grid.cells.Select(c => $"{c.activityType}:{c.GetActivityState<BattleActivityState>()?.beast?.name}"));
                PlayerLoopRunner.Reset();
                map = null;
                return s;
            }

            Assert.Equal(Layout(), Layout());
        }

        [Fact]
        public void GenerationKeepsToTheSpawnRulesAndEveryOpenCellReachesTheExit()
        {
            toolbox = Host.Boot.Start(folder);
            MakeActivities();
            var unlocked = ScriptableObject.CreateInstance<MindmapNode>();
            unlocked.name = "unlocked";
            toolbox.metaState.unlockedNodes.Add(unlocked);
            var shop = Activity(ActivityType.Shop);
            var rest = Activity(ActivityType.Rest);
            MapGenerator generator = Tier("rules").mapGenerator;
            var battles = generator.spawnRules.Single(r => r.contents == battleActivity);
            battles.disableAdjacentCopies = true;
            generator.spawnRules.Add(new MapGenerator.SpawnRule { name = "locked", contents = shop, count = new IntRange(1, 1), xPosition = new IntRange(1, 4), yPosition = new IntRange(0, 2), requiresMindmapUnlock = true, mindmapNode = "locked" });
            generator.spawnRules.Add(new MapGenerator.SpawnRule { name = "unlocked", contents = rest, count = new IntRange(1, 1), xPosition = new IntRange(1, 4), yPosition = new IntRange(0, 2), requiresMindmapUnlock = true, mindmapNode = "unlocked" });

            for (int seed = 0; seed < 20; seed++)
            {
                UnityEngine.Random.InitState(seed);
                var grid = new CityMap(generator);
                Assert.True(grid.isValid);
                Assert.Equal(18, grid.cells.Count);
                Assert.Equal(new Vector2Int(0, 1), grid.cells.Single(c => c.activity == spawnActivity).coords);
                Assert.Equal(5, grid.cells.Single(c => c.activity == exitActivity).coords.x);
                Assert.InRange(grid.cells.Single(c => c.activity == wallActivity).coords.x, 2, 3);
                var battleCells = grid.cells.Where(c => c.activity == battleActivity).ToList();
                Assert.Equal(2, battleCells.Count);
                Assert.All(battleCells, c => Assert.False(grid.IsAdjacentTo(c.coords, battleActivity)));
                Assert.DoesNotContain(grid.cells, c => c.activity == shop);
                Assert.Single(grid.cells, c => c.activity == rest);
                Assert.All(grid.cells.Where(c => !c.isBlocking), c => Assert.True(grid.HasRouteTo(c.coords, ActivityType.Exit)));
            }

            // a rule that cannot fit fails every attempt and leaves the map invalid; a rule outside the map stops at once
            battles.count = new IntRange(12, 12);
            Assert.False(new CityMap(generator).isValid);
            battles.count = new IntRange(1, 1);
            battles.xPosition = new IntRange(0, 6);
            Assert.Throws<Exception>(() => new CityMap(generator));
        }

        [Fact]
        public void SandSpreadsOnlyIntoOpenNeighboursAndAWarningBecomesSandNextTurn()
        {
            MakeActivities();
            StartRun("spread", Tier("tier1", sandChanceStart: 1f));
            RunIntro();
            SandController sand = runState.sandController;
            Cell spawn = runState.grid.cells.Single(c => c.activityType == ActivityType.Spawn);
            sand.Spread(map);
            sand.Spread(map);
            sand.Spread(map);
            Assert.True(spawn.isSand);

            // with chance 1 every open orthogonal neighbour of sand is warned, walls never are; the following turn fills them
            var neighbours = VoHelp2D.orthDirs.Select(d => runState.grid.GetCell(spawn.coords + d)).Where(c => c != null).ToList();
            Assert.All(neighbours, c => Assert.Equal(!c.isBlocking, c.isWarning));
            Assert.DoesNotContain(runState.grid.cells, c => c.isWarning && !neighbours.Contains(c));
            sand.Spread(map);
            Assert.All(neighbours.Where(c => !c.isWall), c => Assert.True(c.isSand));
            NoErrors();
        }

        [Fact]
        public void SandChanceChangesOnlyWithinZeroToOne()
        {
            StartRun("chance");
            runState.sandController.sandChance = 0.95f;
            map.UpdateSandChance(0.1f);
            Assert.Equal(0.95f, runState.sandController.sandChance, 4);
            map.UpdateSandChance(-0.5f);
            Assert.Equal(0.45f, runState.sandController.sandChance, 4);
            map.UpdateSandChance(-0.45f);
            Assert.Equal(0.45f, runState.sandController.sandChance, 4);
        }

        [Fact]
        public void ComingBackToAMapWithAGridKeepsItAndGoesStraightToChoosing()
        {
            StartRun("reload");
            RunIntro();
            CityMap grid = runState.grid;
            Vector2Int coords = runState.avatarCoords;
            toolbox.sceneTransitioner.UnloadScene(SceneID.Map);
            map = null;
            PlayerLoopRunner.RunFrames(2);

            toolbox.sceneTransitioner.TransitionToScene(SceneID.Map, new SceneData(new LoadOptions { randomSeed = "reload" }), false, LoadSceneMode.Additive);
            Assert.True(PlayerLoopRunner.RunUntil(() => map != null && Top() != null, 600));
            Assert.IsType<ChooseLocationState>(Top());
            Assert.Same(grid, runState.grid);
            Assert.Equal(coords, runState.avatarCoords);
            NoErrors();
        }
    }
}
