/*
 * Drives the map scene of a run. OnReceivedData seeds the random generator, builds or rebuilds the
 * map, loads narrative data, creates the state machine and picks the first state from how the
 * scene was entered. The child state components collected in Awake are then looked up by type
 * through GetState, GoToState and PushState. Movement, cell visits, tier changes, sand damage and
 * battle launches are methods here that states call. All of them read and write the one RunState
 * held by RoguelikeToolbox.
 */
using System;
using BeastBreaker.Shared;
using Debug = UnityEngine.Debug;
using UnityEngine;
using System.Linq;
using GridMovement2D;
using VoDebug = Galnefen.VoDebug;
using BeastBreaker.Data;
using Galnefen.FX;

namespace BeastBreaker.Roguelike.Prototype.Controllers
{
    public class PrototypeController : MonoBehaviour, ISceneDataReceiver
    {
        public int playerGainHpPerTier = 5;
        /// <summary>
        /// Health lost per step onto sand in OnPlayerBuried, also shown on the damage stamp.
        /// </summary>
        public int damagePerSand = 5;

        [Header("Config")]
        public TierData[] tierData;
        /// <summary>
        /// Tiers count from 1, so tier 1 reads tierData[0]; a tier past the array's length would
        /// throw, which is why AdvanceTier checks for victory before anything reads this.
        /// </summary>
        public TierData currentTierData => tierData[this.runState.tier - 1];

        public BattleRewardsTable battleRewardsTable;
        public Galnefen.FX.ShakeDefinition damageShake;

        [Header("UI")]
        public Canvas mainCanvas;
        public BeastBreaker.Roguelike.Prototype.Views.PostBattleView postBattleView;
        public InventoryMenuController inventory;
        public ConsumablesMenuController consumablesMenu;
        public Dialogue.DialogueOverlayController dialogueController;
        public Views.PopupView popupView;

        [Header("Sound")]
        [FMODUnity.EventRef]
        public string stepSound;
        [FMODUnity.EventRef]
        public string sandWarnSound;
        [FMODUnity.EventRef]
        public string sandFillSound;

        [Header("Misc View")]
        public RogueMovement.GridView gridView;
        public RogueMovement.GridAvatarView avatarView;
        public StsMapPrototype.CameraControls cameraControls;
        public ShakeController shaker;

        /// <summary>
        /// Not stored: each access goes through the toolbox, so this controller and every state
        /// share one RunState.
        /// </summary>
        public RunState runState => RoguelikeToolbox.I.gameState.runState;
        
        private Fsm<PrototypeController> fsm;
        /// <summary>
        /// Filled once in Awake with one entry per state type found among the children; the same
        /// state instances are reused on every transition.
        /// </summary>
        private System.Collections.Generic.Dictionary<Type, MonoBehaviourFsmState<PrototypeController>> fsmStates;

        public async void OnReceivedData(SceneData data)
        {
            RoguelikeToolbox.I.gameState.scene = SceneID.Map;
            // A seed from LoadOptions is used if present; a null or empty one is replaced by a
            // fresh random seed, and the chosen seed is stored on the run state.
            string seed = null;
            if (data.GetData<LoadOptions>() is LoadOptions loadOptions)
                seed = loadOptions.randomSeed;
            if (string.IsNullOrEmpty(seed))
                seed = LoadOptions.GetRandomSeed();
            this.runState.seed = seed;
            // A hash of the seed's characters, the same in every run (string.GetHashCode changes
            // from one run of the program to the next on .NET).
            UnityEngine.Random.InitState(seed.Aggregate(17, (int hash, char c) => hash * 31 + c));
            RoguelikeToolbox.I.errorManager.AddDebugInfo("Seed", seed);

            // A null grid means this run has no map yet, so one is generated and the intro plays;
            // otherwise the saved map is rebuilt on screen.
            bool isFreshMap = this.runState.grid == null;
            this.InitMap(isFreshMap);

            this.postBattleView.Hide();
            this.popupView.Hide();
            this.SetHudInteractable(false);

            // The state machine is created only after this await; until then fsm is null, which
            // the null check in Update tolerates.
            await RoguelikeToolbox.I.narrative.LoadNarrativeBuckets();

            this.fsm = new Fsm<PrototypeController>(this);
            // we are no longer ready to perform any other scene transitions, since we are handling our own scene logic
            RoguelikeToolbox.I.sceneTransitioner.MarkSceneAsSetUp();

            this.mainCanvas.worldCamera = RoguelikeToolbox.I.run.camera;

            // A return from battle is checked before the fresh-map case.
            if (data.previousScene == SceneID.Battle)
            {
                // came from battle, go to post battle state
                var battleEndData = data.GetData<BattleEndData>();
                this.cameraControls.MoveTo(new Vector2(this.runState.avatarCoords.x, 2.5f));
                this.GoToState<PostBattleState>().Init(battleEndData.endCondition);
            }
            else if (isFreshMap)
            {
                this.GoToState<IntroState>();
            }
            else
            {
                // default to the map
                this.GoToState<ChooseLocationState>();
            }
        }

        private void Awake()
        {
            // ToDictionary throws on a duplicate key, so each state class may appear only once
            // under this object.
            this.fsmStates = this.GetComponentsInChildren<MonoBehaviourFsmState<PrototypeController>>().ToDictionary((MonoBehaviourFsmState<PrototypeController> key) => key.GetType(), (MonoBehaviourFsmState<PrototypeController> value) => value);
        }

        private async void Update()
        {
            this.fsm?.Update();
            // The menu opens only while time runs and input is enabled, so an open pause menu
            // isn't opened again.
            if (Galnefen.GalnefenInput.I.IsActionTriggered("UI/Menu") &&
                Time.timeScale > 0 &&
                Galnefen.GalnefenInput.I.isDisabled == false)
            {
                OnPause();
            }
        }

        private void InitMap(bool isNewTier)
        {
            if (isNewTier)
            {
                // New tier: build the map and sand controller from the tier's generator, put the
                // avatar on the Spawn cell (Single throws if there is none or more than one), then
                // assign a beast to each battle cell.
                this.runState.grid = new RogueMovement.CityMap(this.currentTierData.mapGenerator);
                this.runState.sandController = new SandController(this.currentTierData.mapGenerator.sandControllerConfig);
                RogueMovement.Cell spawnCell = this.runState.grid.cells.Single((RogueMovement.Cell c) => c.activityType == ActivityType.Spawn);
                this.runState.avatarCoords = spawnCell.coords;
                // Each beast class has its own deck built from that tier's list, so normal, elite
                // and boss cells draw from separate lists.
                Deck<BeastIdentity> beastsDeck = new Deck<BeastIdentity>(this.currentTierData.beasts, 1);
                Deck<BeastIdentity> elitesDeck = new Deck<BeastIdentity>(this.currentTierData.elites, 1);
                Deck<BeastIdentity> bossesDeck = new Deck<BeastIdentity>(this.currentTierData.bosses, 1);
                foreach (RogueMovement.Cell cell in this.runState.grid.cells.Where((RogueMovement.Cell c) => c.activity != null && c.activity.isBattle))
                {
                    BattleActivityState activityState = new BattleActivityState();
                    activityState.beastClass = cell.activity.beastClass;
                    switch (cell.activity.beastClass)
                    {
                        case BeastClass.Normal:
                            activityState.beast = beastsDeck.Draw();
                            break;
                        case BeastClass.Elite:
                            activityState.beast = elitesDeck.Draw();
                            break;
                        case BeastClass.Boss:
                            activityState.beast = bossesDeck.Draw();
                            break;
                        default:
                            // A battle cell of any other class stops map setup with an exception.
                            throw new System.ArgumentOutOfRangeException();
                    }
                    cell.activityState = activityState;
                }
            }
            // Runs for fresh and loaded maps alike: tiles and view are rebuilt from the grid and
            // the avatar is placed at its stored coords.
            RogueMovement.GridTileMapper tileMapper = new RogueMovement.GridTileMapper(this.runState.grid, this.currentTierData.tileset);
            tileMapper.Execute();
            this.gridView.SetGrid(this.runState.grid);
            TeleportAvatar(this.runState.avatarCoords);
            this.avatarView.ClearArrows();
        }

        /// <summary>
        /// Checks in order: an exit advances the tier, sand buries the avatar, a cell without a
        /// battle (including one with no activity) goes to PerformActivityState, and a battle cell
        /// launches the battle.
        /// </summary>
        public void VisitLocation(RogueMovement.Cell cell)
        {
            if (this.runState == null)
            {
                Debug.LogError("VisitLocation: gameState is null!");
                return;
            }
            if (cell == null)
            {
                Debug.LogError("VisitLocation: Cell is null!");
                Debug.LogError($"avatarCoords: {this.runState.avatarCoords}");
                return;
            }

            // The exit check comes first, so a cell that is both exit and sand never deals damage.
            if (cell.isExit)
            {
                AdvanceTier();
                return;
            }
            if (cell.isSand)
            {
                OnPlayerBuried();
                return;
            }

            if (cell.activity == null || !cell.activity.isBattle)
            {
                IFsmState<PrototypeController> activityState = null;
                if (activityState == null)
                    activityState = this.GetState<PerformActivityState>();

                this.fsm.GoTo(activityState);
                return;
            }

            if (cell.activity != null && cell.activity.isBattle)
            {
                GoToBattle(cell);
                return;
            }
        }

        public void SetHudInteractable(bool interactable)
        {
        }

        /// <summary>
        /// With three tierData entries, leaving tier 3 makes tier 4, past the length, so the run is
        /// won and no map is built; otherwise the avatar heals fully and a new map is generated
        /// before the intro.
        /// </summary>
        public void AdvanceTier()
        {
            this.runState.tier++;
            if (this.runState.tier > this.tierData.Length)
            {
                this.GoToState<PlayerVictoryState>();
                return;
            }
            this.runState.avatar.HealFully();
            this.runState.grid = null;
            this.InitMap(isNewTier: true);
            this.GoToState<IntroState>();
        }

        public void OnPlayerDefeated()
        {
            // Pushed rather than switched to, through the machine's Push instead of GoTo.
            this.PushState<PlayerDefeatedState>().Init("Game Over", "You lock eyes with your sister as the Beast strikes her down -\nBut that’s not how she died!\nIs it?", "Replay the Memory");
        }

        public void OnPlayerTrapped()
        {
            this.PushState<PlayerDefeatedState>().Init("Game Over", "The howling sandstorm swallows the city...\nWas this really how it ended?", "Replay the Memory");
        }

        /// <summary>
        /// Stamps and applies damagePerSand, shakes, then pushes PauseState with 0.5f; its callback
        /// ends the run when health is at or below zero, or else pushes location choice.
        /// </summary>
        public void OnPlayerBuried()
        {
            BBToolbox.I.stamps.Stamp($"-{damagePerSand}", UnityEngine.Color.red, this.avatarView.transform.position, BBToolbox.I.visualSettings.damageStamp);
            runState.avatar.Damage(damagePerSand);
            shaker.Shake(damageShake, 1f);

            this.PushState<PauseState>().Init(0.5f, ()=>
            {
                if(this.runState.avatar.health <= 0)
                    this.PushState<PlayerDefeatedState>().Init("Game Over", "The howling sandstorm swallows the city...\nWas this really how it ended?", "Replay the Memory");
                else
                    this.PushState<ChooseLocationState>();
            });
        }

        /// <summary>
        /// The end of each turn, reached through the sand spread in PostActivityState; the autosave
        /// finishes before the next location can be chosen.
        /// </summary>
        public async void OnNextTurn()
        {
            await BeastBreaker.Save.SaveSystem.I.Autosave();
            this.GoToState<ChooseLocationState>();
        }  

        /// <summary>
        /// Returns false without moving when the target is off the grid or a wall; e.g. from (2,3)
        /// the direction (1,0) targets (3,3).
        /// </summary>
        public bool MoveAvatar(Vector2Int direction)
        {
            Vector2Int targetCoords = this.runState.avatarCoords + direction;
            if (!this.runState.grid.IsInBounds(targetCoords))
                return false;
            if (this.runState.grid.GetCell(targetCoords).isWall)
                return false;
            TeleportAvatar(targetCoords);
            BumpCamera();
            return true;
        }

        /// <summary>
        /// Like MoveAvatar, but any blocking cell stops it rather than only walls, and it makes no
        /// extra camera call of its own.
        /// </summary>
        public bool PushAvatar(Vector2Int direction)
        {
            Vector2Int targetCoords = this.runState.avatarCoords + direction;
            if (!this.runState.grid.IsInBounds(targetCoords))
                return false;
            if (this.runState.grid.GetCell(targetCoords).isBlocking)
                return false;
            TeleportAvatar(targetCoords);
            return true;
        }

        private void TeleportAvatar(Vector2Int coords)
        {
            this.runState.avatarCoords = coords;
            // A cell is drawn at its centre in the parent's local space, so (3,3) sits at (3.5,
            // 3.5).
            this.avatarView.transform.localPosition = new Vector3((float)coords.x + 0.5f, (float)coords.y + 0.5f, 0f);
            this.avatarView.ShowArrow(Vector2Int.zero);
            BumpCamera();
        }

        private void BumpCamera()
        {
            // Only the camera's x follows the avatar; its current y is kept.
            this.cameraControls.MoveTo(new Vector2(this.avatarView.transform.position.x, this.cameraControls.transform.position.y));
        }

        private async void GoToBattle(RogueMovement.Cell cell)
        {
            BattleActivityState battleActivityState = this.runState.curCell.GetActivityState<BattleActivityState>();
            // calculate beast level
            int beastLevel = this.currentTierData.baseBeastLevel;
            // Level is baseBeastLevel plus beastLevelModPerX times the cell's x, e.g. base 2, mod
            // 1, x 4 gives 6; an elite adds beastLevelModElite to that, while a boss uses the
            // tier's fixed bossLevel instead.
            beastLevel = beastLevel + this.currentTierData.beastLevelModPerX * cell.coords.x;

            if (battleActivityState.beastClass == BeastClass.Boss)
            {
                beastLevel = this.currentTierData.bossLevel;
            }
            else if (battleActivityState.beastClass == BeastClass.Elite)
            {
                beastLevel = beastLevel + this.currentTierData.beastLevelModElite;
            }

            Debug.Log($"Determining Beast Level: {beastLevel} (X: {cell.coords.x}) (class: {battleActivityState.beastClass})");

            FightData fightData = new FightData()
            {
                tierData = this.currentTierData,
                beastIdentity = battleActivityState.beast,
                beastClass = battleActivityState.beastClass,
                beastStats = new Beasts.BeastStats(battleActivityState.beast, beastLevel),
                consumables = this.runState.inventory.consumables.ToArray(),
                didPlayerStartFight = false,
                essenceData = null,
                stats = new StatData[0],
                weaponParts = this.runState.inventory.equippedWeapons,
                relics = this.runState.inventory.relics,
            };
            var data = new SceneData();
            data.AddData(fightData);
            // The map scene is unloaded and the battle loaded additively with the fight data;
            // OnReceivedData treats a previousScene of Battle by entering PostBattleState.
            RoguelikeToolbox.I.sceneTransitioner.UnloadScene(SceneID.Map);
            RoguelikeToolbox.I.sceneTransitioner.TransitionToScene(SceneID.Battle, data, false, UnityEngine.SceneManagement.LoadSceneMode.Additive);
        }

        private T GetState<T>() where T : MonoBehaviourFsmState<PrototypeController>
        {
            // A type not registered in Awake logs an error and returns null, which GoToState and
            // PushState pass on to the machine.
            if (this.fsmStates.TryGetValue(typeof(T), out MonoBehaviourFsmState<PrototypeController> value))
            {
                return value as T;
            }
            Debug.LogError($"Cannot get state of type {typeof(T)}!");
            return default(T);
        }

        public T GoToState<T>() where T : MonoBehaviourFsmState<PrototypeController>
        {
            T state = this.GetState<T>();
            this.fsm.GoTo(state);
            return state;
        }

        public T PushState<T>() where T : MonoBehaviourFsmState<PrototypeController>
        {
            // Uses the machine's Push instead of GoTo and pairs with PopState, as RubbleState does
            // around the sand spread.
            T state = this.GetState<T>();
            this.fsm.Push(state);
            return state;
        }

        public MonoBehaviourFsmState<PrototypeController> PopState()
        {
            return this.fsm.Pop() as MonoBehaviourFsmState<PrototypeController>;
        }

        public void OpenInventory()
        {
            this.PushState<OpenInventoryState>().Init(InventoryBehavior.Default, null, null);
        }

        public void OpenConsumables()
        {
            this.PushState<OpenConsumablesState>().Init(ConsumablesMenuController.Behavior.Default, null, null);
        }

        private async void OnPause()
        {
            // Time stops while the menu is open and restarts once it resolves, before the result
            // is checked.
            Time.timeScale = 0f;
            var pauseMenu = await BBToolbox.I.GetPauseMenu();
            pauseMenu.GetComponent<BBPauseMenuController>().ToggleAbandonButton(true);
            var req = await pauseMenu.ResolvePause(true);
            Time.timeScale = 1f;

            // Only the custom Abandon request leaves the run, going to the pre-run menu.
            if (req.type == Galnefen.UnpauseType.Custom && req.customType == "Abandon")
            {
                await RoguelikeToolbox.I.narrative.HideNettle();
                BBToolbox.I.sceneTransitioner.TransitionToScene(SceneID.PreRunMenu);
            }
        }

        public void UpdateSandChance(float increment)
        {
            // The new chance is kept only if it lies in (0, 1]: 0.9 + 0.2 = 1.1 is dropped and the
            // chance stays 0.9 rather than being clamped; a result of exactly 0 is dropped too.
            var currentChance = runState.sandController.sandChance + increment;
            if (currentChance <= 1f && currentChance > 0f)
            {
                runState.sandController.sandChance = currentChance;
                Debug.Log($"sandChance: {runState.sandController.sandChance}");
            }
        }
    }

}
