/*
 * Sets up and runs a single turn-based fight between the player's avatar and a beast, then hands
 * the result back to the map scene. StartFight builds the beast, avatar, gear, arena and tutorial
 * from a BattleSetupData, waits for battle assets and start-of-battle effects, and then starts
 * RunFightLoop unless a tutorial controller is present. The loop steps through fixed phases each
 * round until endCondition leaves None. Beast and flee-counter event handlers call EndFight to set
 * that condition. OnFightEnded then unhooks those handlers, runs end-of-battle effects, stores a
 * BattleEndData and switches scenes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.Arenas;
using BeastBreaker.AssetManagement;
using BeastBreaker.Battle;
using BeastBreaker.Battle.Companions;
using BeastBreaker.Battle.Essences;
using BeastBreaker.Battle.StatusFields;
using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Appearance;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Data;
using BeastBreaker.Records;
using BeastBreaker.Resources;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Scoring;
using BeastBreaker.Shared;
using BeastBreaker.Shared.Tutorial;
using BeastBreaker.UI;
using UnityAsync;
using UnityEngine;
using UnityEngine.SceneManagement;
using Galnefen;

namespace BeastBreaker
{
    /// <summary>
    /// Single battle-scene instance reached through the VoSingleton base. Most state is rebuilt on
    /// each StartFight call, and the loop, intro and rampage steps all read and write it.
    /// </summary>
    public class FightManager : VoSingleton<FightManager>
    {
        public Arena arena;
        public BattleStatTracker battleStatTracker;
        public ScoringScreenController scoringController;
        public WorldCamera worldCamera;
        public BattleEffects effects;
        public BeastShadow beastShadow;
        public LinearTable renownLevelRequirementsTable;
        public LinearTable renownLevelRequirementsTableNGP;
        public GameObject sparkPrefab;
        public TileModifier lootModifier;
        public MoteDataLookup moteData;
        public BiomeData biome;

        /// <summary>
        /// Comes from the setup data; at the end of the fight it receives the BattleEndData.
        /// </summary>
        private SceneData sceneData;
        /// <summary>
        /// Holds every added field, previews included. It is rebuilt empty on each StartFight, so
        /// Add or Remove before that call finds no list.
        /// </summary>
        private List<StatusField> statusFields;
        private TutorialController tutorialController;
        /// <summary>
        /// Guards WakeUpBeast so onBeastWakeUp fires at most once.
        /// </summary>
        private bool didBeastWakeUp;

        public event System.Action<StatusField> onStatusFieldAdded;
        public event System.Action<StatusField> onStatusFieldRemoved;

        /// <summary>
        /// Hooks that the fight awaits at fixed points in the round. Subscribers can therefore
        /// delay the next phase until they finish.
        /// </summary>
        public AsyncCallback onFightStart = new AsyncCallback();
        public AsyncCallback onBeastWakeUp = new AsyncCallback();
        public AsyncCallback onBeastAboutToDie = new AsyncCallback();
        public AsyncCallback<BattleCompanion> onCompanionActivated = new AsyncCallback<BattleCompanion>();
        public AsyncCallback<BattleCompanion> onCompanionCompleted = new AsyncCallback<BattleCompanion>();
        public AsyncCallback<EndCondition> onFightEnd = new AsyncCallback<EndCondition>();
        public AsyncCallback onRoundStart = new AsyncCallback();
        public AsyncCallback onPlayerTurnStart = new AsyncCallback();
        public AsyncCallback onPlayerTurnEnd = new AsyncCallback();
        public AsyncCallback onRoundEnd = new AsyncCallback();

        /// <summary>
        /// Counts completed rounds. It only advances after EndRound, so it stays 0 for the whole
        /// first round, and isFirstTurn and the intro branches key off that.
        /// </summary>
        public int fullTurnCount { get; private set; }

        public Player.Avatar avatar { get; private set; }

        public Beast beast { get; private set; }

        /// <summary>
        /// The rampage counter. It starts at the beast's aggro and drops by one each calm round.
        /// When it is pushed to zero, OnFlee runs.
        /// </summary>
        public Resource flee { get; private set; }

        public IList<Relic> relics { get; private set; }

        public bool isFightOver
        {
            // Any value other than None stops the loop at its next check.
            get { return endCondition != EndCondition.None; }
        }

        public bool didWinFight
        {
            get { return endCondition == EndCondition.BeastDefeated; }
        }

        public int statusFieldCount
        {
            // Preview fields are left out; for example, two real fields and one preview give 2.
            get { return statusFields.Count(x => !x.isPreview); }
        }

        public bool isTutorial
        {
            get { return tutorialController != null; }
        }

        public bool canLoseFight
        {
            // Outside a tutorial this and the two flags below are always true. Inside one, the
            // tutorial controller decides them.
            get { return tutorialController == null || tutorialController.canLoseFight; }
        }

        public bool allowAbandonExpedition
        {
            get { return !isTutorial || tutorialController.allowAbandonExpedition; }
        }

        public bool allowBeastRampage
        {
            get { return !isTutorial || tutorialController.allowBeastRampage; }
        }

        public bool isFirstTurn
        {
            get { return fullTurnCount == 0; }
        }

        public RunState runState
        {
            get { return RoguelikeToolbox.I.runState; }
        }

        public TierData tierData { get; private set; }

        public EndCondition endCondition { get; private set; }

        public Dictionary<SparkData, int> collectedMotes { get; private set; }

        public Dictionary<Mote, GameObject> motePrefabs { get; private set; }

        public BattleUIView battleView { get; private set; }

        public bool isIntroComplete { get; private set; }

        /// <summary>
        /// Returns false, so OnFightEnded never takes the full scoring path and shows only the pin
        /// screen, and only when the beast was defeated.
        /// </summary>
        public bool doShowScoreScreen
        {
            get { return false; }
        }

        private float pauseMultiplier
        {
            get { return VoSingleton<GameManager>.I.pauseMultiplier; }
        }

        /// <summary>
        /// Keeps the score screen hidden until OnFightEnded uses it.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            scoringController.gameObject.SetActive(false);
        }

        public void SetupView(BattleUIView battleView)
        {
            this.battleView = battleView;
        }

        /// <summary>
        /// Physics2D is switched to script mode, so 2D physics no longer steps on its own.
        /// OnFightEnded restores FixedUpdate. Steps run in order: state reset, beast, avatar and
        /// companions, awaited weapon equip, essence and armor, arena, tutorial, asset wait,
        /// onFightStart, then relic effects one after another.
        /// </summary>
        public async Task StartFight(BattleSetupData data)
        {
            Log("Phase: BEGIN");
            Physics2D.simulationMode = SimulationMode2D.Script;
            Debug.Log("Starting fight");

            relics = data.relics;
            tierData = data.tierData;
            endCondition = EndCondition.None;
            collectedMotes = new Dictionary<SparkData, int>();
            motePrefabs = data.motePrefabs;
            // Amount and maximum both start at the beast's aggro.
            flee = new Resource((int)data.stats.aggro, (int)data.stats.aggro, true);
            flee.onPushedZero += OnFlee;
            sceneData = data.sceneData;
            // Tooltips stay off until the first player turn starts.
            TooltipData.disableTooltips = true;
            isIntroComplete = false;
            statusFields = new List<StatusField>();

            beast = Instantiate(data.beastPrefab).GetComponent<Beast>();
            beast.stats = data.stats;
            beast.transform.SetParent(arena.transform);
            beast.transform.localPosition = Vector3.zero;
            beast.transform.localRotation = Quaternion.identity;
            beast.onDie += OnBeastDie;
            beast.onCoreDie += OnBeastCoreDie;
            beast.Setup(data.beastClass);

            BeastAppearance appearance = beast.GetComponent<BeastAppearance>();
            appearance.data = data.beastAppearance;
            appearance.PropagateAllMaterials();

            avatar = Instantiate(data.avatarPrefab, arena.transform);
            avatar.JoinFight();
            avatar.entity.onAttacked += OnAvatarAttacked;

            foreach (GameObject companionPrefab in data.companionPrefabs)
            {
                avatar.AddCompanion(Instantiate(companionPrefab).GetComponent<BattleCompanion>());
            }

            Debug.Log("Equipping weapon");
            // Awaited, so the essence and armor below are equipped only once the weapon is on.
            await data.weaponViewController.EquipTo(avatar);

            // A missing essence prefab passes null, which leaves the avatar with no essence.
            avatar.SetEssence(data.essencePrefab != null ? Instantiate(data.essencePrefab).GetComponent<Essence>() : null);

            if (data.armorPrefab != null)
            {
                Player.Armor.ArmorSet armorSet = Instantiate(data.armorPrefab).GetComponent<Player.Armor.ArmorSet>();
                // Snail charms are attached only when there is an armor set to hold them.
                foreach (GameObject snailCharmPrefab in data.snailCharmPrefabs)
                {
                    armorSet.AddSnail(Instantiate(snailCharmPrefab).GetComponent<Player.Armor.SnailCharm>());
                }
                armorSet.EquipTo(avatar);
            }

            Instantiate(data.arenaPrefab, arena.transform, false);
            arena.SetArenaSize(beast.arenaSize);
            beastShadow.color = tierData.shadowColor;
            RoguelikeToolbox.I.run.ui.AlignCameraToArena();

            if (data.tutorialControllerPrefab != null)
            {
                tutorialController = Instantiate(data.tutorialControllerPrefab);
            }

            Debug.Log("Waiting for battle assets to load while starting fight...");
            // Waits here, after every prefab is instantiated and before any start-of-fight hook
            // runs.
            int loadedCount = await BBAssetManager.I.WaitUntilLoaded(BBAssetGroup.Battle);
            Debug.Log(string.Format("Loaded {0} battle {1} while starting fight", loadedCount, loadedCount == 1 ? "asset" : "assets"));

            foreach (WeaponPart weaponPart in avatar.weapon.weaponParts)
            {
                if (weaponPart != null)
                {
                    Debug.Log("Starting battle with weapon: " + weaponPart.displayName);
                }
            }

            Debug.Log("Invoking onFightStart");
            await onFightStart.Invoke();
            Debug.Log("Done invoking onFightStart");

            foreach (Relic relic in relics)
            {
                await relic.TriggerStartOfBattleEffects();
            }

            // With a tutorial controller, StartFight calls neither SetupAvatar nor RunFightLoop
            // itself.
            if (tutorialController == null)
            {
                SetupAvatar(data.introMode);
                RunFightLoop(data.introMode, false);
            }

            Debug.Log("Marking Battle scene as set up");
            // Not awaited. StartFight returns while the marking waits for the next update, and it
            // also returns before the async void fight loop ends.
            MarkSceneAsSetUp();
        }

        private async void MarkSceneAsSetUp()
        {
            await Await.NextUpdate();
            await BBToolbox.I.sceneTransitioner.MarkSceneAsSetUp(true);
        }

        /// <summary>
        /// Only records the condition; the loop notices it at its next isFightOver check.
        /// </summary>
        public void EndFight(EndCondition endCondition)
        {
            this.endCondition = endCondition;
        }

        public void AddStatusField(StatusField statusField)
        {
            statusFields.Add(statusField);
            onStatusFieldAdded?.Invoke(statusField);
        }

        public void RemoveStatusField(StatusField statusField)
        {
            statusFields.Remove(statusField);
            onStatusFieldRemoved?.Invoke(statusField);
        }

        /// <summary>
        /// Runs one round per pass, checking isFightOver after each phase that can end the fight.
        /// The order inside a round is: round start, beast start and plan, intro or setup
        /// animation, regrowth, condition tick-down, first-round banner, player turn, beast
        /// resolve, beast end, rampage, round end. The isTutorial parameter, not the property of
        /// the same name, decides whether round 0 plays the intro.
        /// </summary>
        public async void RunFightLoop(IntroMode introMode, bool isTutorial = false)
        {
            while (!isFightOver)
            {
                try
                {
                    await StartRound();
                    await StartBeastTurn();
                    await PlanBeastTurn();
                    // Planning can end the fight, and a round that ends here skips everything
                    // after it.
                    if (isFightOver)
                    {
                        break;
                    }

                    // The first-round plan names are written after PlanBeastTurn, so they replace
                    // whatever plan it chose.
                    if (fullTurnCount == 0)
                    {
                        if (introMode == IntroMode.AmbushIntro)
                        {
                            beast.brain.plan = "IntroAmbush";
                        }
                        else if (introMode == IntroMode.UnawareIntro)
                        {
                            beast.brain.plan = "IntroUnaware";
                        }
                    }

                    if (fullTurnCount == 0 && !isTutorial)
                    {
                        await PlayIntro(introMode);
                        await RoguelikeToolbox.I.narrative.PlayBeastStart(beast.beastClass);
                    }
                    else
                    {
                        await PlayBeastSetupAnimation();
                    }

                    // Delays are multiplied by the game's pause multiplier. For example, a
                    // multiplier of 2 turns this 0.25 s into 0.5 s.
                    await Await.Seconds(0.25f * pauseMultiplier);
                    await RegrowBeastParts();
                    await TickDownBeastConditions();
                    if (isFightOver)
                    {
                        break;
                    }

                    if (fullTurnCount == 0)
                    {
                        await ShowIntroBanner(introMode);
                    }

                    // Colliders are repositioned and Physics2D.SyncTransforms pushes the transform
                    // changes into the physics scene before the player acts. This way, physics
                    // queries during the turn see where the beast now stands.
                    beast.PositionColliders();
                    Physics2D.SyncTransforms();
                    await Await.Seconds(0.12f * pauseMultiplier);

                    await StartPlayerTurn();
                    await ResolveAvatarTurn();
                    await EndPlayerTurn();
                    await Await.Seconds(0.25f * pauseMultiplier);

                    // On a quit, the rampage runs at once and the isFightOver check just below
                    // then leaves the loop.
                    if (endCondition == EndCondition.PlayerQuit)
                    {
                        await BeastRampage();
                    }
                    if (isFightOver)
                    {
                        break;
                    }

                    await PlayBeastResolveAnimations();
                    if (isFightOver)
                    {
                        break;
                    }

                    await EndBeastTurn();
                    await Await.Seconds(0.12f * pauseMultiplier);
                    await BeastRampage();
                    if (isFightOver)
                    {
                        break;
                    }

                    await EndRound();
                    fullTurnCount++;
                }
                catch (System.Exception exception)
                {
                    Debug.LogException(exception);
                }
            }

            if (didWinFight)
            {
                await RoguelikeToolbox.I.narrative.PlayBeastEnd(beast.beastClass);
            }

            // Runs for every end condition once the loop exits; the narrative ending above plays
            // only on a win.
            await OnFightEnded();
        }

        private async Task StartRound()
        {
            await onRoundStart.Invoke();
        }

        private async Task RegrowBeastParts()
        {
            await beast.RegrowParts();
        }

        private async Task TickDownBeastConditions()
        {
            await beast.TickDownConditions();
        }

        /// <summary>
        /// The beast's own start of turn finishes before its team's entities begin theirs.
        /// </summary>
        private async Task StartBeastTurn()
        {
            await beast.StartTurn();
            await Entity.StartTurnForTeam(EntityTeam.BEAST_1);
        }

        private async Task PlanBeastTurn()
        {
            Log("Phase: Plan Beast Turn");
            await beast.PlanTurn();
        }

        private async Task PlayBeastSetupAnimation()
        {
            Log("Phase: Play Beast Setup Animation");
            await beast.PlaySetupAnimation();
        }

        private async Task StartPlayerTurn()
        {
            Log("Phase: Start Player Turn");
            await onPlayerTurnStart.Invoke();
            // Tooltips are turned on only after the start hook and LeaveOverlap finish.
            await avatar.LeaveOverlap();
            TooltipData.disableTooltips = false;
        }

        private async Task ResolveAvatarTurn()
        {
            Log("Phase: Resolve Avatar Turn");
            await Entity.StartTurnForTeam(EntityTeam.PLAYERS);
            // Set when the first player turn starts resolving, and never cleared within the fight.
            isIntroComplete = true;
            await avatar.ResolveTurn();
            await Entity.EndTurnForTeam(EntityTeam.PLAYERS);
        }

        private async Task EndPlayerTurn()
        {
            TooltipData.disableTooltips = true;
            beast.ClearBonusTiles();
            await onPlayerTurnEnd.Invoke();
        }

        private async Task OnAvatarAttacked(AttackRecord record)
        {
        }

        private async Task PlayBeastResolveAnimations()
        {
            Log("Phase: Resolve Beast Attack");
            await beast.PlayResolveAnimation();
        }

        private async Task EndBeastTurn()
        {
            await beast.EndTurn();
            await Entity.EndTurnForTeam(EntityTeam.BEAST_1);
            // The beast wakes at the end of its first turn at the latest; NoIntro and other
            // callers may already have woken it.
            if (!didBeastWakeUp)
            {
                WakeUpBeast();
            }
        }

        private async Task EndRound()
        {
            await onRoundEnd.Invoke();
        }

        /// <summary>
        /// Any other intro mode leaves the avatar where it was spawned.
        /// </summary>
        public void SetupAvatar(IntroMode introMode)
        {
            switch (introMode)
            {
                case IntroMode.AmbushIntro:
                case IntroMode.NoIntro:
                    avatar.transform.position = beast.avatarSpawnZone.GetRandomLocation();
                    break;
                case IntroMode.UnawareIntro:
                    Vector2 spawnLocation = beast.avatarSpawnZone.GetRandomLocation();
                    // Places the avatar two arena sizes to the left of a random spawn point. For
                    // example, arenaSize 5 and point (3, 1) give (-7, 1).
                    avatar.transform.position = new Vector2(spawnLocation.x - beast.arenaSize * 2f, spawnLocation.y);
                    break;
            }
        }

        /// <summary>
        /// Any other mode does nothing here.
        /// </summary>
        public async Task PlayIntro(IntroMode introMode)
        {
            switch (introMode)
            {
                case IntroMode.UnawareIntro:
                    SetAttackVisibility(false);
                    // Setup animation and zoom start without being awaited, so they run while the
                    // avatar intro is awaited.
                    AsyncUtils.FireAndForget(() => PlayBeastSetupAnimation());
                    AsyncUtils.FireAndForget(() => battleView.PlayIntroZoom());
                    await avatar.PlayAdvantageIntro(beast.avatarSpawnZone.GetRandomLocation());
                    break;
                case IntroMode.AmbushIntro:
                    // Moves the beast far off to keep it out of view while the ambush plays;
                    // UnHideBeast brings it back to the origin.
                    beast.transform.position = Vector3.one * 1e+07f;
                    SetAttackVisibility(false);
                    await avatar.PlayAmbushedIntro(beast.avatarSpawnZone.GetRandomLocation());
                    await battleView.PlayIntroZoomFast();
                    // Not awaited. The beast returns to the origin one update later, after the
                    // setup animation below has already started.
                    UnHideBeast();
                    await PlayBeastSetupAnimation();
                    break;
                case IntroMode.NoIntro:
                    await PlayBeastSetupAnimation();
                    // Zoom 0 and an instant open let the fight start with no intro and the beast
                    // awake at once.
                    battleView.zoom = 0f;
                    battleView.OpenInstantly();
                    WakeUpBeast();
                    break;
            }
        }

        private async void UnHideBeast()
        {
            await Await.NextUpdate();
            beast.transform.position = Vector3.zero;
        }

        public async Task ShowIntroBanner(IntroMode introMode)
        {
            // NoIntro shows no banner, so attack visuals stay as they were.
            if (introMode == IntroMode.AmbushIntro)
            {
                await BannerOverlay.ShowBanner("AMBUSHED", "by a " + beast.identity.element.displayName + " " + beast.identity.displayName, 2f);
                await battleView.Open();
                SetAttackVisibility(true);
            }
            else if (introMode == IntroMode.UnawareIntro)
            {
                await BannerOverlay.ShowBanner("SNEAK ATTACK", beast.identity.element.displayName + " " + beast.identity.displayName, 2f);
                await battleView.Open();
                SetAttackVisibility(true);
            }
        }

        public void WakeUpBeast()
        {
            if (didBeastWakeUp)
            {
                return;
            }

            // The hook is not awaited. The flag is set only after the call returns.
            onBeastWakeUp?.Invoke();
            didBeastWakeUp = true;
        }

        public void SetAttackVisibility(bool flag)
        {
            // GetMask with no names gives 0, so its inverse has every layer bit set.
            LayerMask allLayers = ~LayerMask.GetMask();
            // Hiding leaves out only the DamageZone and PickupRadius layers, so the world camera
            // stops drawing attack areas and pickup ranges.
            LayerMask layersWithoutAttacks = ~LayerMask.GetMask("DamageZone", "PickupRadius");
            worldCamera.camera.cullingMask = flag ? allLayers : layersWithoutAttacks;
        }

        public bool AreAnyCompanionsUsable()
        {
            // True when at least one companion is not yet used; an empty companion list gives
            // false.
            return avatar.companions.Any(x => !x.isUsed);
        }

        private async Task BeastRampage()
        {
            bool didCompanionActivate = false;

            // Both a fallen avatar and a quit end in a rampage animation, since the player-quit
            // branch of the loop also routes here, but the flee counter is decremented
            // afterwards only while the fight is on and the beast is alive and calm.
            if (endCondition == EndCondition.AvatarDied || endCondition == EndCondition.PlayerQuit)
            {
                await beast.PlayRampageAnimation();
            }
            else if (beast.isAlive && flee.isEmpty && !beast.isAngry)
            {
                // With cards in the nettle deck, the rampage is interrupted: a card is played and
                // the counter refilled. The flag set here skips the decrement below on that round.
                if (runState.avatar.nettleDeck.Count > 0)
                {
                    didCompanionActivate = true;
                    await beast.PlayRampageAnimation();
                    await ExecuteNettleInterrupt();
                    await ResetRampageCount();
                }
                else
                {
                    await beast.PlayRampageAnimation();
                }
            }

            // The counter drops by one each round while the fight is on and the beast is alive and calm, except on a
            // round where a nettle interrupt already reset it. Starting from aggro 3, this gives
            // rounds of 2, 1, 0, and pushing it to zero raises onPushedZero.
            if (!isFightOver && beast.isAlive && !beast.isAngry && !didCompanionActivate)
            {
                await flee.Lose(1);
            }
        }

        private async Task ExecuteNettleInterrupt()
        {
            beast.PositionColliders();
            Physics2D.SyncTransforms();

            // The chosen card leaves the deck before its ability runs, so each card can be played
            // only once.
            NettleDeckMenuView.Result result = await RoguelikeToolbox.I.run.ui.nettleDeckMenu.PickCard(runState.avatar.nettleDeck);
            runState.avatar.nettleDeck.Remove(result.pickedCard);

            // The first companion is reported as the activated one, so at least one companion is
            // required.
            BattleCompanion companion = avatar.companions[0];
            await onCompanionActivated.Invoke(companion);
            await result.pickedCard.ability.Execute();
            await onCompanionCompleted.Invoke(companion);
        }

        private async Task OnFightEnded()
        {
            Log("Phase: END");
            // Handlers are unhooked first, so a late beast death or counter change cannot call
            // EndFight again.
            flee.onPushedZero -= OnFlee;
            beast.onDie -= OnBeastDie;
            beast.onCoreDie -= OnBeastCoreDie;

            if (tutorialController != null)
            {
                tutorialController.Hide();
            }

            await onFightEnd.Invoke(endCondition);

            foreach (Relic relic in relics)
            {
                // End-of-battle effects are called without awaiting them.
                relic.TriggerEndOfBattleEffects();
            }

            foreach (WeaponPart weaponPart in avatar.weapon.weaponParts)
            {
                if (weaponPart != null)
                {
                    weaponPart.ClearBattleModifiers();
                }
            }

            await Await.Seconds(0.5f);

            sceneData.GetData<FightData>();
            // The battle scene data gets the full stats and motes. The map scene data built below
            // carries only the end condition.
            BattleEndData battleEndData = new BattleEndData();
            battleEndData.stats = battleStatTracker.allStats.ToArray();
            battleEndData.motes = collectedMotes;
            battleEndData.endCondition = endCondition;
            sceneData.AddData(battleEndData);

            if (doShowScoreScreen)
            {
                await scoringController.Resolve(sceneData);
            }
            else if (endCondition == EndCondition.BeastDefeated)
            {
                await scoringController.ResolvePinOnly();
            }

            await Await.Seconds(0.5f);

            // Restores the physics stepping mode that StartFight switched to script.
            Physics2D.simulationMode = SimulationMode2D.FixedUpdate;
            SceneData mapSceneData = new SceneData() { previousScene = SceneID.Battle };
            mapSceneData.AddData(new BattleEndData() { endCondition = endCondition });
            BBToolbox.I.sceneTransitioner.UnloadScene(SceneID.Battle);
            BBToolbox.I.sceneTransitioner.TransitionToScene(SceneID.Map, mapSceneData, false, LoadSceneMode.Additive);
        }

        /// <summary>
        /// Ignored once the beast is dead. Otherwise defense drops by one but never below 1:
        /// defense 3 goes to 2, defense 1 stays 1. The rampage counter is refilled either way.
        /// </summary>
        private async Task OnBeastCoreDie(BeastCore core)
        {
            if (!beast.isAlive)
            {
                return;
            }

            if ((int)beast.stats.defense > 1)
            {
                await beast.stats.defense.Lose(1);
            }

            await ResetRampageCount();
            await Await.Seconds(1f);
        }

        public async Task OnBeastAboutToDie()
        {
            await beast.OnAboutToDie();
            // This callback is awaited only after the beast's own about-to-die step.
            await onBeastAboutToDie?.Invoke();
        }

        private async Task ResetRampageCount()
        {
            // The reset alert appears only when the counter view is active; the refill itself
            // always happens.
            if (battleView.ramCountView.gameObject.activeSelf)
            {
                await RoguelikeToolbox.I.run.ui.alerts.ShowRampageReset();
            }

            // Refills the counter to the beast's current aggro.
            await flee.SetAmount((int)beast.stats.aggro);
        }

        private async Task OnBeastDie(BeastDeathRecord deathRecord)
        {
            EndFight(EndCondition.BeastDefeated);
        }

        private void OnFlee(ResourceChangeRecord record)
        {
            // In a tutorial that forbids rampage, an empty counter does not end the fight.
            // BeastRampage then keeps playing the rampage branch on later calm rounds.
            if (allowBeastRampage)
            {
                EndFight(EndCondition.BeastFlee);
            }
        }

        public void Log(string log)
        {
            Logger.Log(log, LogFilter.Game, null);
        }
    }
}
