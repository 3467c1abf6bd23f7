/*
 * Builds in memory what the Run and RogueMovement scenes and their assets would hold, then boots
 * the game and drives a run through them. The asset helpers make ScriptableObject instances:
 * activities, a tier with its map generator, and beasts. The scene helpers use reflection to add
 * components and fill their serialized references as Unity's serializer would. StartRun registers
 * builders with the Addressables catalogue, so loading a scene runs PopulateRun or PopulateMap. It
 * then waits until the map's state machine has a state. The remaining helpers give input and read
 * the map's state machine, so they need StartRun to have run first.
 */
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
using Data.ProgressionPrototype.Tilemap;
using Galnefen;
using Galnefen.FX;
using MapGenerator = BeastBreaker.Roguelike.RogueMovement.MapGenerator;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Jobs
{
    /// <summary>
    /// A run as the program joins it: the start, the Run scene, the map scene (RogueMovement) and the data their assets hold;
    /// the player drives it with the input stand-in. Job tests of the map, its activities and the battle enter through it.
    /// </summary>
    public abstract partial class RunWorld : TestWorld
    {
        /// <summary>
        /// Returned by Host.Boot.Start in StartRun; runState and the save-file helpers read through
        /// it, so it is null until a run starts.
        /// </summary>
        protected RoguelikeToolbox toolbox;
        /// <summary>
        /// Assigned in PopulateMap when the RogueMovement scene loads; StartRun polls for it to
        /// become non-null.
        /// </summary>
        protected PrototypeController map;
        protected RunController run;
        /// <summary>
        /// Created by MakeActivities, which must run before Tier because the tier's spawn rules and
        /// sand config read these fields. The helpers that find a cell, such as CellOf, match these
        /// by reference.
        /// </summary>
        protected ActivityData spawnActivity, exitActivity, wallActivity, sandActivity, battleActivity, eliteActivity, rubbleActivity;

        // ---- Assets (what the project's ScriptableObject assets would hold) ----

        internal static ActivityData Activity(ActivityType type, bool clearOnComplete = true)
        {
            // The name is the type's string, so battleActivity and eliteActivity share the name
            // "Battle" and differ only in beastClass.
            var a = ScriptableObject.CreateInstance<ActivityData>();
            a.name = type.ToString();
            a.type = type;
            a.clearOnComplete = clearOnComplete;
            return a;
        }

        /// <summary>
        /// The count range has equal ends, so each rule asks for exactly count placements; the
        /// rule's name is copied from its contents.
        /// </summary>
        internal static MapGenerator.SpawnRule Rule(ActivityData contents, int count, int xMin, int xMax, int yMin, int yMax)
            => new MapGenerator.SpawnRule { name = contents.name, contents = contents, count = new IntRange(count, count), xPosition = new IntRange(xMin, xMax), yPosition = new IntRange(yMin, yMax) };

        internal void MakeActivities()
        {
            // Spawn and rubble keep their activity after completion (clearOnComplete false); every
            // other activity here clears.
            spawnActivity = Activity(ActivityType.Spawn, false);
            exitActivity = Activity(ActivityType.Exit);
            wallActivity = Activity(ActivityType.Wall);
            sandActivity = Activity(ActivityType.Sand);
            battleActivity = Activity(ActivityType.Battle);
            eliteActivity = Activity(ActivityType.Battle);
            // The elite is a battle activity marked Elite, so CellOf can tell the two battle kinds
            // apart by reference.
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
            // Spawn sits at x 0, y 1, the middle of the three rows. The wall is confined to
            // columns 2 to 3, while the two battles, the elite and the rubble may land in columns
            // 1 to 4.
            generator.spawnRules = new List<MapGenerator.SpawnRule>
            {
                Rule(spawnActivity, 1, 0, 0, 1, 1),
                Rule(exitActivity, 1, -1, -1, 0, 2),
                Rule(wallActivity, 1, 2, 3, 0, 2),
                Rule(battleActivity, 2, 1, 4, 0, 2),
                Rule(eliteActivity, 1, 1, 4, 0, 2),
                Rule(rubbleActivity, 1, 1, 4, 0, 2),
            };
            // sandChanceStart is passed through unchanged, 0.15 unless the caller gives another.
            generator.sandControllerConfig = new SandController.Config { sandActivity = sandActivity, sandChanceStart = sandChanceStart };
            var tileset = ScriptableObject.CreateInstance<TilesetDefinition>();
            var tile = ScriptableObject.CreateInstance<TileDefinition>();
            tile.size = new Vector2Int(1, 1);
            // A tileset of a single 1x1 tile definition.
            tileset.tiles = new[] { tile };
            var tier = ScriptableObject.CreateInstance<TierData>();
            tier.name = name;
            tier.mapGenerator = generator;
            tier.tileset = tileset;
            // Each beast gets its own stat table keyed by its name, for example "tier1-a",
            // "tier1-b", "tier1-elite" and "tier1-boss".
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
            // One row whose id equals the DataTableRef id below, so a lookup by that id finds it;
            // each stat holds a single value (str 3, grw 2, ram 1).
            table.SetRows(new[] { new BeastStatProgression { id = name, str = new[] { 3 }, grw = new[] { 2 }, ram = new[] { 1 } } });
            b.statTable = new DataTableRef { table = table, id = name };
            return b;
        }

        // ---- Scene objects (what the Run and RogueMovement scenes would hold) ----

        internal static T Build<T>(Transform parent = null) where T : Component => (T)Build(typeof(T), parent);

        internal static Component Build(Type type, Transform parent)
        {
            var go = new GameObject(type.Name);
            // worldPositionStays false keeps the default local position, so the child sits at its
            // parent's origin.
            if (parent != null) go.transform.SetParent(parent, false);
            return AddTo(go, type);
        }

        static Component AddTo(GameObject go, Type type)
        {
            if (type == typeof(BeastBreaker.Resources.ResourceView))
                type = typeof(BeastBreaker.Resources.ResourceLabelView);
            if (type == typeof(BeastBreaker.Battle.TileModifiers.TileModifier))
                type = typeof(BeastBreaker.Battle.TileModifiers.SparkDropModifier);
            if (type.IsAbstract)
                type = type.Assembly.GetTypes().Concat(typeof(FightManager).Assembly.GetTypes()).First(t => type.IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters);
            // Reuses a component already on the object instead of adding a second one.
            Component component = go.GetComponent(type) ?? go.AddComponent(type);
            // Every game component's object also gets a CanvasGroup if it lacks one.
            if (type.Assembly == typeof(FightManager).Assembly && go.GetComponent<CanvasGroup>() == null) go.AddComponent<CanvasGroup>();
            if (component is Renderer renderer) renderer.sharedMaterial = new Material((Shader)null);
            // Each component built here starts a fresh depth of 2. Component and GameObject
            // references are therefore not limited by depth, because each child built for them is
            // filled again from 2.
            Fill(component, 2);
            return component;
        }

        /// <summary>
        /// What a scene or prefab holds in the game's own components: a serialized reference left empty points at the
        /// object of that type above it, else gets an object of its own below the component; a [Cached] one is found
        /// where the game looks, else put on the component's object. Lists, arrays, strings and serializable classes (depth levels
        /// down) are never null, as Unity's serializer makes them.
        /// </summary>
        internal static void Fill(object target, int depth)
        {
            // Null for ScriptableObjects and plain serializable classes; their Component and
            // GameObject fields are then left alone.
            var owner = target as Component;
            // Walks the type and its bases only while they belong to the game's assembly.
            // DeclaredOnly visits each level's fields once, and the walk stops at the first Unity
            // or system base.
            for (Type type = target.GetType(); type != null && type.Assembly == typeof(FightManager).Assembly; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool cached = field.IsDefined(typeof(Galnefen.Attributes.CachedAttribute));
                    // Skips readonly and [NonSerialized] fields, and fields that are neither
                    // public, [Cached] nor [SerializeField]. Fields already holding a value are
                    // skipped too, so initialisers and earlier assignments survive.
                    if (field.IsInitOnly || field.IsNotSerialized || !(field.IsPublic || cached || field.IsDefined(typeof(SerializeField))) || field.GetValue(target) != null)
                        continue;
                    Type fieldType = field.FieldType;
                    object value = null;
                    if (typeof(Component).IsAssignableFrom(fieldType) || fieldType == typeof(GameObject))
                    {
                        if (owner == null) continue;
                        // A [Cached] reference is searched among children, including inactive
                        // ones, then parents, and is otherwise added to the owner's own object.
                        if (cached)
                            value = owner.GetComponentInChildren(fieldType, true) ?? owner.GetComponentInParent(fieldType) ?? AddTo(owner.gameObject, fieldType);
                        else if (fieldType.Assembly == typeof(FightManager).Assembly)
                            value = owner.GetComponentInParent(fieldType);
                        if (value == null)
                        {
                            // A Transform or GameObject field gets a bare child named after the
                            // field; a RectTransform field gets that child's RectTransform.
                            if (typeof(Transform).IsAssignableFrom(fieldType) || fieldType == typeof(GameObject))
                            {
                                var go = new GameObject(field.Name);
                                go.transform.SetParent(owner.transform, false);
                                value = fieldType == typeof(GameObject) ? go : fieldType == typeof(RectTransform) ? go.AddComponent<RectTransform>() : go.transform;
                            }
                            else value = Build(fieldType, owner.transform);
                        }
                    }
                    else if (depth <= 0) continue;
                    else if (typeof(ScriptableObject).IsAssignableFrom(fieldType))
                    {
                        // Abstract ScriptableObject fields stay null.
                        if (!fieldType.IsAbstract)
                        {
                            value = ScriptableObject.CreateInstance(fieldType);
                            Fill(value, depth - 1);
                        }
                    }
                    else if (fieldType == typeof(string)) value = "";
                    else if (fieldType == typeof(AnimationCurve)) value = new AnimationCurve();
                    else if (fieldType.IsArray) value = Array.CreateInstance(fieldType.GetElementType(), 0);
                    else if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(fieldType);
                    else if (fieldType.IsClass && !fieldType.IsAbstract && fieldType.IsSerializable && !typeof(Delegate).IsAssignableFrom(fieldType) && !typeof(UnityEngine.Object).IsAssignableFrom(fieldType) && fieldType.GetConstructor(Type.EmptyTypes) != null)
                    {
                        value = Activator.CreateInstance(fieldType);
                        Fill(value, depth - 1);
                    }
                    // A field stays untouched when no value was produced.
                    if (value != null) field.SetValue(target, value);
                }
            }
        }

        /// <summary>Points a pool at a template object holding the component its users spawn.</summary>
        internal static void Pool(ObjectPool pool, Type spawned)
        {
            // The template is a child of the pool, and Set throws MissingFieldException if the
            // pool has no "prefab" field.
            Component template = Build(spawned, pool.transform);
            Set(pool, "prefab", template.gameObject);
        }

        internal void PopulateRun()
        {
            // Building the controller fills its whole reference tree, so the HUD, menus and relic
            // lists below exist before their pools are wired.
            run = Build<RunController>();
            var hud = Get<PlayerHudView>(run.ui, "playerHud");
            Pool(hud.weaponPartPool, typeof(BeastBreaker.Player.Abilities.WeaponPartView));
            Pool(hud.consumableSlotPool, typeof(BeastBreaker.Battle.Consumables.ConsumableSlotView));
            Pool(Get<ObjectPool>(run.ui.nettleDeckMenu, "cardPool"), typeof(NettleDeckCardView));
            // Includes inactive relic lists, so hidden ones also get a template.
            foreach (RelicListView relics in run.GetComponentsInChildren<RelicListView>(true))
                Pool(Get<ObjectPool>(relics, "viewPool"), typeof(RelicView));
            Get<BeastBreaker.Resources.ResourceLabelView>(Get<CommonInfoView>(run.ui, "commonInfo"), "sparks").gameObject.AddComponent<CanvasPopper>();
            PopulateRunBattleViews(run.gameObject);
        }

        /// <summary>The battle's views that sit in the Run scene (RunWorld.Battle.cs).</summary>
        partial void PopulateRunBattleViews(GameObject root);

        /// <summary>The activity states of the map scene, with their views and pools (RunWorld.Activities.cs).</summary>
        partial void PopulateActivities(GameObject root);

        /// <summary>The map's PostBattleState, with its view and pool (RunWorld.Battle.cs).</summary>
        partial void PopulatePostBattle(GameObject root);

        /// <summary>The scenes the map hands over to besides the pre-run menu (RunWorld.Battle.cs).</summary>
        partial void RegisterScenes();

        /// <summary>What a test's run starts with, set before the run's state is built (as the pre-run menu's choices are).</summary>
        protected Action<PrototypeStateInitializer> startingItems;

        static readonly Type[] mapStates =
        {
            typeof(IntroState), typeof(SpreadSandState), typeof(ChooseLocationState), typeof(PerformActivityState), typeof(PostActivityState),
            typeof(PauseState), typeof(PlayerDefeatedState), typeof(PlayerVictoryState), typeof(RubbleState),
        };

        internal void PopulateMap(TierData[] tiers)
        {
            // The map states are built as children of this root before the PrototypeController
            // component is added to it.
            var root = new GameObject("PrototypeController");
            foreach (Type state in mapStates) Build(state, root.transform);
            // The rubble view is searched among the root's children, including inactive ones.
            var rubbleView = root.GetComponentInChildren<RubbleActivityView>(true);
            Pool(Get<ObjectPool>(rubbleView, "logPool"), typeof(RubbleActivityLogMessageView));
            // StartRun's wait ends once this field is set and the state machine has a top state.
            map = root.AddComponent<PrototypeController>();
            map.tierData = tiers;
            map.stepSound = "event:/Map/Step";
            map.sandWarnSound = "event:/Map/SandWarn";
            map.sandFillSound = "event:/Map/SandFill";
            map.mainCanvas = Build<Canvas>(root.transform);
            map.postBattleView = Build<PostBattleView>(root.transform);
            map.popupView = Build<PopupView>(root.transform);
            map.gridView = Build<GridView>(root.transform);
            Pool(map.gridView.cellPool, typeof(CellView));
            // the cell's collider for pointer events, over its tile (the view sits at the tile's corner)
            Child(Get<GameObject>(map.gridView.cellPool, "prefab").transform, "Collider", typeof(BoxCollider2D)).transform.localPosition = new Vector3(0.5f, 0.5f);
            var sandTiles = ScriptableObject.CreateInstance<AutoTileDefinition>();
            // Sixteen entries, one for each value 0 to 15 cast to TileAdjacencyMatrix, with no
            // sprites assigned.
            sandTiles.sprites = Enumerable.Range(0, 16).Select(i => new AutoTileDefinition.SpriteInfo { matrix = (TileAdjacencyMatrix)i }).ToArray();
            // The AutoTileSpriteView is looked up inside the grid view, including inactive
            // children.
            Set(map.gridView.GetComponentInChildren<AutoTileSpriteView>(true), "tile", sandTiles);
            map.avatarView = Build<GridAvatarView>(root.transform);
            map.cameraControls = Build<CameraControls>(root.transform);
            // the map's camera moves with the controls and finds the cells under the pointer
            map.cameraControls.gameObject.AddComponent<Camera>().tag = "MainCamera";
            // With the collider added to the cell template, this raycaster lets the event system
            // hit cells under the pointer.
            map.cameraControls.gameObject.AddComponent<Physics2DRaycaster>();
            Build<EventSystem>(root.transform);
            map.shaker = Build<ShakeController>(root.transform);
            map.damageShake = ScriptableObject.CreateInstance<Galnefen.FX.ShakeDefinition>();
            // The curve starts and ends at 0 and runs from time 0 to 1.
            map.damageShake.curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 0f);
            PopulateActivities(root);
            PopulatePostBattle(root);
        }

        /// <summary>
        /// The start, then the run scene as the pre-run menu opens it: the run shell opens the map additively with the seed.
        /// </summary>
        protected void StartRun(string seed, params TierData[] tiers)
        {
            // The game's data goes to this test's fresh temporary folder.
            toolbox = Host.Boot.Start(folder);
            // With no tiers given, the default activities and tier are made. A caller passing
            // tiers must have set the activity fields itself, since CellOf and WalkOnto compare
            // against them.
            if (tiers.Length == 0)
            {
                MakeActivities();
                tiers = new[] { Tier("tier1") };
            }
            AddressablesCatalog.RegisterScene("Scenes/Run", PopulateRun);
            // The lambda captures tiers, so the map is built from them only when the scene loads.
            AddressablesCatalog.RegisterScene("Scenes/RogueMovement", () => PopulateMap(tiers));
            AddressablesCatalog.RegisterScene("Scenes/PreRunMenu", () => new GameObject("PreRunMenu").AddComponent<SceneReached>());
            RegisterScenes();
            RegisterNarrative();
            // Cleared so a value left by an earlier test cannot satisfy AssertReached.
            SceneReached.received = null;
            Host.Boot.RunUntilSceneSetUp(600);
            // Applied and initialised before the transition, so the run's state is built from the
            // test's starting items.
            if (startingItems != null)
            {
                startingItems(toolbox.stateInitializer);
                toolbox.stateInitializer.Init();
            }
            toolbox.sceneTransitioner.TransitionToScene(SceneID.Run, new SceneData(new LoadOptions { randomSeed = seed }));
            // Waits until the controller is assigned and its state machine has a top state; the
            // failure message carries the logged errors.
            Assert.True(PlayerLoopRunner.RunUntil(() => map != null && Top() != null, 600), "the map scene did not start: " + string.Join("\n", Host.Boot.errors));
        }

        /// <summary>
        /// Throws a NullReferenceException before StartRun, since toolbox is still null.
        /// </summary>
        protected RunState runState => toolbox.gameState.runState;

        protected Fsm<PrototypeController> Fsm => Get<Fsm<PrototypeController>>(map, "fsm");

        /// <summary>The state the map's state machine is in (the top of its stack).</summary>
        protected object Top()
        {
            // Null while the controller has not yet created its state machine.
            var fsm = Fsm;
            if (fsm == null) return null;
            var states = Get<IEnumerable>(fsm, "states");
            // FirstOrDefault yields null for an empty state collection.
            return states.Cast<object>().FirstOrDefault();
        }

        /// <summary>
        /// Polls up to maxFrames and names the state the map is in when it fails.
        /// </summary>
        protected void RunUntilState<T>(int maxFrames = 900)
            => Assert.True(PlayerLoopRunner.RunUntil(() => Top() is T, maxFrames), $"map stayed in {Top()?.GetType().Name}, expected {typeof(T).Name}: " + string.Join("\n", Host.Boot.errors));

        /// <summary>Through the intro: the camera pans, then the first sand turn runs and the player may choose.</summary>
        protected void RunIntro()
        {
            RunUntilState<ChooseLocationState>();
            // One more frame runs after the state is entered before the caller gives input.
            PlayerLoopRunner.RunFrame();
        }

        protected void Step(Vector2 direction)
        {
            // Two frames follow so the Navigate value is read before the caller continues.
            GalnefenInput.I.GetAction("UI/Navigate").SetValue(direction);
            PlayerLoopRunner.RunFrames(2);
        }

        /// <summary>
        /// First throws when no cell holds the activity; the match is by reference.
        /// </summary>
        protected Cell CellOf(ActivityData a) => runState.grid.cells.First(c => c.activity == a);

        /// <summary>
        /// Walks the avatar onto the cell with the input's steps, as the player would: a turn a step, over open cells (nothing on them,
        /// no warning), the shortest route as the map stands at each step.
        /// </summary>
        protected void WalkOnto(Cell target)
        {
            // The route is recomputed before every step, because the map can change between turns.
            while (true)
            {
                // the steps from each cell to the target over open cells
                var steps = new Dictionary<Vector2Int, int> { [target.coords] = 0 };
                var next = new Queue<Vector2Int>(new[] { target.coords });
                while (next.Count > 0)
                {
                    Vector2Int at = next.Dequeue();
                    // A breadth-first search outward from the target. A neighbour is usable if it
                    // is the avatar's cell, or if it has no activity or only a spawn, and is not
                    // warned. && binds tighter than ||, so the avatar's cell is accepted even when
                    // warned.
                    foreach (Vector2Int d in VoHelp2D.orthDirs)
                        if (runState.grid.GetCell(at + d) is Cell c && !steps.ContainsKey(c.coords) && (c.coords == runState.avatarCoords || (c.activity == null || c.activityType == ActivityType.Spawn) && !c.isWarning))
                        {
                            steps[c.coords] = steps[at] + 1;
                            next.Enqueue(c.coords);
                        }
                }
                Assert.True(steps.ContainsKey(runState.avatarCoords), $"no open route from {runState.avatarCoords} to {target.coords} past " + string.Join(", ", runState.grid.cells.Where(c => c.activity != null || c.isWarning).Select(c => $"{(c.isWarning ? "warning" : c.activityType.ToString())} {c.coords}")));
                // The neighbour with the fewest steps to the target is chosen, ties going to the
                // first in orthDirs order. For example, with the avatar at (0,1), an open (1,1)
                // and the target at (2,1), (1,1) has 1 step, so the avatar steps right.
                Vector2Int to = VoHelp2D.orthDirs.Select(d => runState.avatarCoords + d).Where(steps.ContainsKey).OrderBy(c => steps[c]).First();
                Step(to - runState.avatarCoords);
                // The final step returns at once, without checking the avatar's position or the
                // state.
                if (to == target.coords) return;
                // An intermediate step must land on the chosen cell, then the choose-location
                // state must return before the next step.
                Assert.Equal(to, runState.avatarCoords);
                RunUntilState<ChooseLocationState>();
            }
        }

        /// <summary>A click of the mouse (press, then release) at the screen point.</summary>
        protected static void Click(Vector2 screenPoint)
        {
            Mouse.current.position.SetValue(screenPoint);
            // Two frames separate the press and the release, so pointer handling sees a distinct
            // down and up.
            Mouse.current.leftButton.Press();
            PlayerLoopRunner.RunFrames(2);
            Mouse.current.leftButton.Release();
            PlayerLoopRunner.RunFrames(2);
        }

        protected void ConfirmPopup()
        {
            // The button is read before the wait, and the popup has 300 frames to become active.
            var button = Get<ToggleButton>(map.popupView, "continueButton");
            Assert.True(PlayerLoopRunner.RunUntil(() => map.popupView.gameObject.activeSelf, 300), "no popup shown");
            button.Confirm();
        }

        protected static void AssertReached(string scene)
        {
            // Any SceneReached scene sets received, so the name check over the loaded scenes tells
            // which one was reached.
            Assert.True(PlayerLoopRunner.RunUntil(() => SceneReached.received != null, 600), "did not go to " + scene + ": " + string.Join("\n", Host.Boot.errors));
            Assert.Contains(scene, Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name));
        }

        protected void AssertLeftForPreRunMenu()
        {
            AssertReached("PreRunMenu");
            Assert.Equal("PreRunMenu", SceneManager.GetActiveScene().name);
            // The toolbox must also report the run as ended.
            Assert.False(toolbox.isInRun);
        }

        /// <summary>
        /// Lists every file under the folder recursively, or an empty array when the folder does
        /// not exist.
        /// </summary>
        protected string[] SaveFiles() => Directory.Exists(folder) ? Directory.GetFiles(folder, "*", SearchOption.AllDirectories) : new string[0];
    }
}
