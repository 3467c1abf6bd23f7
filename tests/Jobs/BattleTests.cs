using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker;
using BeastBreaker.Battle.Companions;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using BeastBreaker.Roguelike.Prototype.Abilities;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Roguelike.Prototype.Controllers;
using BeastBreaker.Roguelike.RogueMovement;
using DefaultNamespace.Testing;
using Data.Nettle;
using Galnefen;
using Host;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using Xunit;
using Avatar = BeastBreaker.Player.Avatar;

namespace Tests.Jobs
{
    /// <summary>
    /// The battle: its job tests step onto a battle cell of the run's map and come back to it; the rule tests enter the same
    /// Battle scene (RunWorld.Battle.cs) from a small rig, with the fight data the map would hand on.
    /// </summary>
    public class BattleTests : RunWorld
    {
        /// <summary>
        /// The rig's own tier and beast, made in StartRig and handed on by FightSceneData; the
        /// map-walking tests use the map's tier data instead.
        /// </summary>
        TierData tier;
        BeastIdentity identity;

        /// <summary>The rig: the game started, a run's state, the Run scene, and a beast and tier of the rig's own.</summary>
        void StartRig()
        {
            // The returned toolbox is what every later step reads; Init comes before anything
            // reads toolbox.runState, which FightSceneData and the health tests do.
            toolbox = StartGame();
            toolbox.stateInitializer.Init();
            // the map loads the narrative before any battle
            RegisterNarrative();
            // Loading runs as a task, so the frame loop is stepped until it completes, bounded by
            // 60.
            Task loading = toolbox.narrative.LoadNarrativeBuckets();
            PlayerLoopRunner.RunUntil(() => loading.IsCompleted, 60);
            var table = ScriptableObject.CreateInstance<BeastStatsTable>();
            // Columns are per level: the tests read level 1 as aggro 2, level 2 as strength 3 and
            // aggro 3, and level 3 as aggro 3, matching the entry at each level's index.
            table.SetRows(new[] { new BeastStatProgression { id = "Test", str = new[] { 1, 2, 3, 4 }, grw = new[] { 1, 1, 2, 2 }, ram = new[] { 2, 2, 3, 3 } } });
            identity = ScriptableObject.CreateInstance<BeastIdentity>();
            identity.name = identity.displayName = "Testbeast";
            identity.statTable = new global::Data.DataTableRef { table = table, id = "Test" };
            ArmBeast(identity);
            tier = ScriptableObject.CreateInstance<TierData>();
            tier.name = "Tier";
            ArmTier(tier);
            RegisterBattle();
            // Single mode replaces any open scene with Run, which PopulateRun fills.
            SceneManager.OpenScene("Run", LoadSceneMode.Single, PopulateRun);
            // The map's scene key yields a bare object carrying SceneReached, so a battle's return
            // lands there; clearing received makes a later non-null value the sign that the return
            // happened.
            AddressablesCatalog.RegisterScene("Scenes/RogueMovement", () => new GameObject("Map").AddComponent<SceneReached>());
            SceneReached.received = null;
        }

        /// <summary>What the map hands on when the player walks into a battle cell (PrototypeController.GoToBattle).</summary>
        SceneData FightSceneData(int level)
        {
            RunState run = toolbox.runState;
            var data = new SceneData();
            // Filled from the run's inventory as the map would fill it, with no stat data;
            // consumables go in as a fresh array, and relics equipped in the run reach the fight
            // through the relics list.
            data.AddData(new FightData
            {
                tierData = tier,
                beastIdentity = identity,
                beastClass = BeastClass.Normal,
                beastStats = new BeastStats(identity, level),
                consumables = run.inventory.consumables.ToArray(),
                stats = new StatData[0],
                weaponParts = run.inventory.equippedWeapons,
                relics = run.inventory.relics,
            });
            return data;
        }

        void EnterBattle(int level = 1)
        {
            // Installed before any transition is started; the missing-prefab test does the same
            // before its own TransitionToScene.
            PlayerLoopRunner.InstallSynchronizationContext();
            // After an earlier fight has returned to the map (see the second-battle test), the map
            // scene is unloaded before the next fight loads additively beside Run.
            if (SceneLoaded("RogueMovement"))
                toolbox.sceneTransitioner.UnloadScene(SceneID.Map);
            toolbox.sceneTransitioner.TransitionToScene(SceneID.Battle, FightSceneData(level), false, LoadSceneMode.Additive);
            WaitForFight();
        }

        void FightUntilMap() => RunUntil(() => SceneReached.received != null && toolbox.sceneTransitioner.sceneIsSetUp, "back on the map", 20000);

        /// <summary>
        /// Looks through every loaded scene by name, since Additive loads keep several open at
        /// once.
        /// </summary>
        static bool SceneLoaded(string name) => Enumerable.Range(0, SceneManager.sceneCount).Any(i => SceneManager.GetSceneAt(i).name == name);

        // ---- Enter battle ----

        [Fact]
        public void SteppingOntoABattleCellLoadsTheFightWithTheCellsBeastAtItsColumnsLevel()
        {
            StartRunOnMap("battle");
            // Takes the battle cell with the largest x, so the level formula below is checked at
            // the furthest battle column.
            Cell cell = runState.grid.cells.Where(c => c.activity == battleActivity).OrderBy(c => c.coords.x).Last();
            // The beast is drawn when the map is made and kept on the cell's state; the fight must
            // use that same identity.
            BeastIdentity drawn = cell.GetActivityState<BattleActivityState>().beast;
            WalkOnto(cell);
            WaitForFight();

            FightManager fight = FightManager.I;
            Assert.True(fight.beast.identity == drawn);
            TierData tier1 = map.tierData[0];
            // Level is the tier's base plus its per-column step times the cell's x; for instance
            // base 1 and step 1 at x 3 give level 4.
            Assert.Equal(tier1.baseBeastLevel + tier1.beastLevelModPerX * cell.coords.x, (int)fight.beast.stats.level);
            Assert.Equal(3, (int)fight.beast.stats.strength);
            Assert.Equal(2, (int)fight.beast.stats.defense);
            Assert.Equal(1, (int)fight.flee);
            Assert.Equal(20, (int)fight.avatar.entity.health);
            Assert.True(fight.avatar.weapon.avatar == fight.avatar);
            Assert.True(run.ui.isInBattle);
            // The map scene is gone while the fight runs.
            Assert.False(SceneLoaded("RogueMovement"));

            // aggro 1: the beast flees after its second round, which the map counts as a defeat
            RunUntilState<PlayerDefeatedState>(20000);
            Assert.Equal(EndCondition.BeastFlee, fight.endCondition);
            // Once the map takes over, the Battle scene is unloaded and the run UI leaves battle
            // mode.
            Assert.False(SceneLoaded("Battle"));
            Assert.False(run.ui.isInBattle);
            NoErrors();
        }

        // ---- Battle loop, battle end → map ----

        [Fact]
        public void ACalmBeastCountsDownItsRampageEachRoundAndFleesBackToTheMap()
        {
            StartRig();
            EnterBattle(level: 2);
            FightManager fight = FightManager.I;
            Beast beast = fight.beast;
            // Read straight after EnterBattle, while the beast is still setting up.
            Assert.Equal(BeastBreaker.Beasts.Beast.State.SettingUp, beast.state);

            RunUntil(() => fight.fullTurnCount == 1, "one round");
            // One round takes the counter from aggro 3 to 2, and the fight goes on.
            Assert.Equal(2, (int)fight.flee);
            Assert.False(fight.isFightOver);

            FightUntilMap();
            // aggro 3: the counter drops to 0 over three rounds; the fourth rampage pushes it past zero and the beast flees
            Assert.Equal(EndCondition.BeastFlee, fight.endCondition);
            Assert.Equal(3, fight.fullTurnCount);
            Assert.Equal(SceneID.Battle, SceneReached.received.previousScene);
            Assert.Equal(EndCondition.BeastFlee, SceneReached.received.GetData<BattleEndData>().endCondition);
            Assert.False(SceneLoaded("Battle"));
            // Back on the map, Physics2D's simulation mode must read FixedUpdate.
            Assert.Equal(SimulationMode2D.FixedUpdate, Physics2D.simulationMode);
            NoErrors();
        }

        [Fact]
        public void ASecondBattleOfTheRunStartsAfreshAfterTheFirstReturnedToTheMap()
        {
            StartRig();
            EnterBattle(level: 1);
            FightManager first = FightManager.I;
            FightUntilMap();
            Assert.False(toolbox.run.ui.isInBattle);

            // Cleared so that FightUntilMap waits for the second return instead of seeing the
            // first.
            SceneReached.received = null;
            EnterBattle(level: 2);
            FightManager second = FightManager.I;
            // FightManager.I now names a new manager with its own beast; flee 3 is level 2's
            // aggro, and the round count starts again at 0.
            Assert.True(second != first && second.beast != null);
            Assert.True(toolbox.run.ui.isInBattle);
            Assert.Equal(3, (int)second.flee);
            Assert.Equal(0, second.fullTurnCount);
            FightUntilMap();
            Assert.Equal(EndCondition.BeastFlee, SceneReached.received.GetData<BattleEndData>().endCondition);
            NoErrors();
        }

        [Fact]
        public void ABeastWhosePrefabIsNotInTheCatalogueStopsTheSetupWithItsKeyLogged()
        {
            StartRig();
            // A fresh random key cannot be in the catalogue, and it is easy to find in the logged
            // errors.
            string key = Guid.NewGuid().ToString("N");
            identity.battlePrefab = new AssetReferenceGameObject(key);
            // EnterBattle is not used, so nothing waits for a fight; 120 frames are stepped and
            // the outcome is read afterwards.
            PlayerLoopRunner.InstallSynchronizationContext();
            toolbox.sceneTransitioner.TransitionToScene(SceneID.Battle, FightSceneData(1), false, LoadSceneMode.Additive);
            PlayerLoopRunner.RunFrames(120);
            Assert.Contains(Boot.errors, e => e.Contains(key));
            Assert.False(toolbox.sceneTransitioner.sceneIsSetUp);
            Assert.Null(FightManager.I.beast);
        }

        [Fact]
        public void TheBeastsAttackHitsTheAvatarForItsStrengthAndTheRunFeelsIt()
        {
            StartRig();
            // Armed again on the same identity with bites on, before EnterBattle builds the fight
            // data from it.
            ArmBeast(identity, bites: true);
            EnterBattle(level: 2); // strength 3
            FightManager fight = FightManager.I;
            RunUntil(() => fight.fullTurnCount == 1, "one round");
            // 20 less strength 3 leaves 17, and the run's avatar shows the same 17 because the
            // fight's health feeds the run.
            Assert.Equal(17, (int)fight.avatar.entity.health);
            Assert.Equal(17, (int)toolbox.runState.avatar.health);
            NoErrors();
        }

        [Fact]
        public void RunAndFightHealthFollowEachOtherOnlyWhileTheFightLasts()
        {
            StartRig();
            AvatarState run = toolbox.runState.avatar;
            // Set before entering, so the fight's avatar starts at the run's 12 out of a max of
            // 20.
            run.health.SetAmount(12);
            EnterBattle();
            Avatar avatar = FightManager.I.avatar;
            Assert.Equal(12, (int)avatar.entity.health);
            Assert.Equal(20, avatar.entity.health.max);

            // While the fight lasts, changes go both ways: 12 − 5 = 7 on the run, then 7 + 3 = 10
            // in the fight.
            avatar.entity.health.Lose(5);
            Assert.Equal(7, (int)run.health);
            run.health.Gain(3);
            Assert.Equal(10, (int)avatar.entity.health);

            // After the return the link is gone: setting the old fight's avatar to 1 leaves the
            // run at 20.
            FightUntilMap();
            run.health.SetAmount(20);
            avatar.entity.health.SetAmount(1);
            Assert.Equal(20, (int)run.health);
            NoErrors();
        }

        [Fact]
        public void ABeastWithoutAnyLivingVitalIsDefeatedAndTheWinPinShows()
        {
            StartRig();
            EnterBattle();
            FightManager fight = FightManager.I;
            // The first vital is put at 1 health so that one hit of 5 kills it, leaving the beast
            // with no living vital.
            TileData heart = fight.beast.vitals[0];
            heart.entity.health.SetAmount(1);
            // The hit waits for the intro so that it lands on the player's turn.
            RunUntil(() => fight.isIntroComplete, "the player's turn");
            heart.entity.AttackAndDamage(5, fight.avatar.entity);
            // true includes inactive children, since the pin is looked up before it shows.
            var pin = fight.scoringController.GetComponentInChildren<BeastBreaker.Scoring.ScoringPinView>(true);
            RunUntil(() => pin.isPlaying, "the win pin");
            pin.Signal_OnAnimationComplete(); // the pin clip's last event
            FightUntilMap();
            Assert.Equal(EndCondition.BeastDefeated, fight.endCondition);
            Assert.Equal(EndCondition.BeastDefeated, SceneReached.received.GetData<BattleEndData>().endCondition);
            NoErrors();
        }

        [Fact]
        public void AStunnedBeastSkipsItsPlanAndAttackUntilTheStunFadesOverTwoTurnEnds()
        {
            StartRig();
            EnterBattle(level: 3); // stun buildup max 3, aggro 3
            FightManager fight = FightManager.I;
            Beast beast = fight.beast;
            // Counts the beast's turn plans through its onPlanTurn event.
            int plans = 0;
            beast.onPlanTurn += () => plans++;
            RunUntil(() => fight.avatar.isResolvingTurn, "the player's turn");
            // 3 meets the stun buildup max, so the stun takes hold.
            beast.AddConditionBuildup(BeastConditionType.Stun, 3);
            RunUntil(() => beast.isStunned, "the stun");
            Assert.True(beast.isFirstStunTurn);

            // Across two rounds only round one's plan ran, before the stun; by the second turn end
            // the stun has faded and its component is removed.
            RunUntil(() => fight.fullTurnCount == 2, "two rounds");
            Assert.Equal(1, plans);
            Assert.False(beast.isStunned);
            Assert.Null(beast.GetComponent<BeastBreaker.Beasts.Conditions.StunCondition>());
            // The next round plans again, bringing the count to 2.
            RunUntil(() => fight.fullTurnCount == 3, "the next round");
            Assert.Equal(2, plans);
            NoErrors();
        }

        [Fact]
        public void TheRampageTakesAwayTheStunTheBeastHadBeforeIt()
        {
            StartRig();
            EnterBattle(level: 1); // aggro 2: the rampage comes at the end of the third round
            FightManager fight = FightManager.I;
            Beast beast = fight.beast;
            // Two full rounds are done and the avatar is on turn in the third, so the stun lands
            // before that round's closing rampage.
            RunUntil(() => fight.fullTurnCount == 2 && fight.avatar.isResolvingTurn, "the third round's turn");
            // 99 is far over the buildup max.
            beast.AddConditionBuildup(BeastConditionType.Stun, 99);
            RunUntil(() => beast.isStunned, "the stun");

            RunUntil(() => fight.isFightOver, "the rampage");
            // The fight ends in a flee, and the rampage leaves neither the stun nor a
            // StunCondition behind.
            Assert.Equal(EndCondition.BeastFlee, fight.endCondition);
            Assert.False(beast.isStunned);
            Assert.Null(beast.GetComponent<BeastBreaker.Beasts.Conditions.StunCondition>());
            NoErrors();
        }

        // ---- Relic passives ----

        [Fact]
        public void RelicPassivesHealAtBattleStartAndEachTurnAndLetGoAtTheEnd()
        {
            StartRig();
            var definition = ScriptableObject.CreateInstance<RelicDefinition>();
            // The passive holds four effects as children: heal 3 at battle start, heal 2 at each
            // turn start, a max-charge increase and a low-health damage multiplier.
            definition.passivePrefab = Prefab(() =>
            {
                var passive = new GameObject("Passive").AddComponent<Passive>();
                Heal(passive, RecurringPassiveEffect.Trigger.StartBattle, 3);
                Heal(passive, RecurringPassiveEffect.Trigger.StartTurn, 2);
                new GameObject("Charge").AddComponent<IncreaseMaxChargeEffect>().transform.SetParent(passive.transform);
                new GameObject("LowHealth").AddComponent<LowHealthDamageMultiplierEffect>().transform.SetParent(passive.transform);
                return passive;
            });
            // Added and equipped before the fight, so FightSceneData hands the relic on through
            // the inventory's relics.
            toolbox.runState.inventory.relics.Add(new Relic(definition));
            toolbox.runState.inventory.relics.Last().Equip();
            AvatarState run = toolbox.runState.avatar;
            run.health.SetAmount(10);

            EnterBattle();
            FightManager fight = FightManager.I;
            // 10 plus the battle-start heal of 3 gives 13.
            Assert.Equal(13, (int)run.health);
            // The charge effect raises max charge by 5 over the avatar's start value.
            Assert.Equal(fight.avatar.startMaxCharge + 5, fight.avatar.charge.max);
            RunUntil(() => fight.fullTurnCount == 1, "one round");
            // 13 plus one turn-start heal of 2 gives 15.
            Assert.Equal(15, (int)run.health);
            // Under a quarter of max health the damage bonus holds, however far health falls.
            fight.avatar.entity.health.SetAmount(4);
            fight.avatar.entity.health.SetAmount(3);
            // Max health is 20, so a quarter is 5; both 4 and 3 lie under it, and still only one
            // modifier is active.
            Assert.Single(run.damageModifiers.GetActiveModifiers());
            fight.avatar.entity.health.SetAmount(15);

            FightUntilMap();
            int health = run.health;
            // Firing the old fight's turn-start event once back on the map heals nothing, because
            // the passive has let go.
            fight.onPlayerTurnStart.Invoke();
            Assert.Equal(health, (int)run.health);
            NoErrors();
        }

        static void Heal(Passive passive, RecurringPassiveEffect.Trigger trigger, int amount)
        {
            // Each effect is a child object under the passive, named after its trigger; amount is
            // set by its field name through Set.
            var heal = new GameObject(trigger.ToString()).AddComponent<HealEffect>();
            heal.transform.SetParent(passive.transform);
            heal.trigger = trigger;
            Set(heal, "amount", amount);
        }

        // ---- Companions ----

        void ConfigureNettle()
        {
            var companion = ScriptableObject.CreateInstance<CompanionData>();
            companion.name = "Nettle";
            // The companion's battle prefab key comes from Key of a prefab holding
            // NettleBattleCompanion.
            companion.battlePrefab = new AssetReferenceGameObject(Key(Prefab(() => new GameObject("Nettle").AddComponent<NettleBattleCompanion>()).gameObject));
            // Replaces the configured companions with Nettle alone.
            battleConfig.companions = new[] { companion };
        }

        [Fact]
        public void AnEmptyRampageCountIsInterruptedByANettleCardThatIsUsedUpAndRefillsTheCount()
        {
            StartRig();
            ConfigureNettle();
            var definition = ScriptableObject.CreateInstance<NettleCardDefinition>();
            definition.displayName = "Arrows";
            definition.ability = Prefab(() => new GameObject("Arrows").AddComponent<NettleCardAbility>());
            var deck = toolbox.runState.avatar.nettleDeck;
            deck.Add(new NettleCard(definition));

            EnterBattle(level: 1); // aggro 2
            FightManager fight = FightManager.I;
            var activated = new List<BattleCompanion>();
            fight.onCompanionActivated += companion => activated.Add(companion);
            NettleDeckMenuView menu = toolbox.run.ui.nettleDeckMenu;
            // The pick menu opens once the rampage count has run out, here after two rounds at
            // aggro 2.
            RunUntil(() => menu.isOpen, "the nettle pick");
            NettleDeckCardView card = menu.GetComponentsInChildren<NettleDeckCardView>().Single();
            Assert.Equal(2, fight.fullTurnCount);
            Assert.True(fight.flee.isEmpty);
            // Confirming the only card plays it.
            card.toggleButton.Confirm();

            // In the interrupted round the card is used up and Nettle joins the avatar as the
            // single activation; the count refills to aggro 2 and the fight goes on.
            RunUntil(() => fight.fullTurnCount == 3, "the interrupted round");
            Assert.Empty(deck);
            Assert.Same(Assert.IsType<NettleBattleCompanion>(Assert.Single(fight.avatar.companions)), Assert.Single(activated));
            Assert.Equal(2, (int)fight.flee);
            Assert.False(fight.isFightOver);
            NoErrors();
        }

        [Fact]
        public void TheAvatarFallingEndsTheFightAndEmptiesTheRunsHealth()
        {
            StartRig();
            EnterBattle();
            FightManager fight = FightManager.I;
            RunUntil(() => fight.isIntroComplete, "the player's turn");
            // The avatar takes 99, above its 20 health, with the beast's vital as the attacker.
            fight.avatar.entity.AttackAndDamage(99, fight.beast.vitals[0].entity);
            FightUntilMap();
            Assert.Equal(EndCondition.AvatarDied, SceneReached.received.GetData<BattleEndData>().endCondition);
            // The run's health empties as well, because the fight's health feeds the run.
            Assert.True(toolbox.runState.avatar.health.isEmpty);
            NoErrors();
        }

        // ---- Battle end → map, abandon in battle ----

        /// <summary>The run starts with two swords, one of them indestructible; the player walks onto a battle cell.</summary>
        (WeaponPart[] swords, Cell cell, FightManager fight) WalkIntoBattleWithSwords(string seed)
        {
            // Set before StartRunOnMap so that the run begins with these two swords.
            startingItems = initializer => initializer.startingWeapons = new List<SwordPartDefinition> { Sword(false), Sword(true) };
            StartRunOnMap(seed);
            WeaponPart[] swords = runState.inventory.equippedWeapons.Take(2).ToArray();
            Cell cell = CellOf(battleActivity);
            WalkOnto(cell);
            WaitForFight();
            FightManager fight = FightManager.I;
            RunUntil(() => fight.avatar.isResolvingTurn, "the player's turn");
            return (swords, cell, fight);
        }

        /// <summary>
        /// Each sword has durability 3; the flag decides whether it wears in battle.
        /// </summary>
        static SwordPartDefinition Sword(bool indestructible)
        {
            var definition = ScriptableObject.CreateInstance<SwordPartDefinition>();
            definition.isIndestructible = indestructible;
            definition.durability = 3;
            definition.abilityPrefab = Prefab(() =>
            {
                // Each sword's ability gets a BattleAbilityRunner beside it.
                var ability = Build<SwordAbility>();
                ability.gameObject.AddComponent<BattleAbilityRunner>();
                return ability;
            });
            return definition;
        }

        [Fact]
        public void AfterAWonBattleTheMapShowsTheRewardWearsTheSwordsAndClearsTheCell()
        {
            var (swords, cell, fight) = WalkIntoBattleWithSwords("won-2");
            TileData heart = fight.beast.vitals[0];
            // One hit of 5 on a vital at 1 kills it, as in the rig test.
            heart.entity.health.SetAmount(1);
            heart.entity.AttackAndDamage(5, fight.avatar.entity);
            // Pressing and releasing End Turn, as the player would, lets the turn resolve.
            GalnefenInput.I.GetAction("Battle/End Turn").Press();
            GalnefenInput.I.GetAction("Battle/End Turn").Release();
            var pin = fight.scoringController.GetComponentInChildren<BeastBreaker.Scoring.ScoringPinView>(true);
            RunUntil(() => pin.isPlaying, "the win pin");
            pin.Signal_OnAnimationComplete(); // the pin clip's last event

            RunUntilState<PostBattleState>(20000);
            Assert.Equal(EndCondition.BeastDefeated, fight.endCondition);
            // Over the battle the plain sword drops from 3 to 2, while the indestructible one
            // stays at 3.
            Assert.Equal(2, (int)swords[0].durability);
            Assert.Equal(3, (int)swords[1].durability);
            Assert.True(map.postBattleView.gameObject.activeSelf);
            // The cell keeps its battle until the reward view is dismissed.
            Assert.Same(battleActivity, cell.activity);

            Get<ToggleButton>(map.postBattleView, "continueButton").Confirm();
            RunUntilState<ChooseLocationState>();
            Assert.False(map.postBattleView.gameObject.activeSelf);
            // Continuing clears the cell and records Battle as the last activity performed.
            Assert.Null(cell.activity);
            Assert.Equal(ActivityType.Battle, runState.activitiesPerformed.Last());
            NoErrors();
        }

        [Fact]
        public void AbandoningFromThePauseMenuLosesTheFightAndTheMapCountsItAsADefeat()
        {
            var (swords, cell, fight) = WalkIntoBattleWithSwords("abandon-2");
            GalnefenInput.I.GetAction("UI/Menu").Press();
            GalnefenInput.I.GetAction("UI/Menu").Release();
            RunUntil(() => PauseMenuController.isActive, "the pause menu");
            // The pause menu stops time.
            Assert.Equal(0f, Time.timeScale);
            // The Abandon entry is the custom button whose customType is "Abandon".
            toolbox.GetPauseMenu().Result.customButtons.Single(b => b.customType == "Abandon").button.Confirm();

            RunUntilState<PlayerDefeatedState>(20000);
            // Time runs again, and the fight is lost by PlayerQuit with no round finished.
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(EndCondition.PlayerQuit, fight.endCondition);
            Assert.Equal(0, fight.fullTurnCount);
            // The sword keeps all 3 durability, no reward shows and the cell keeps its battle.
            Assert.Equal(3, (int)swords[0].durability);
            Assert.False(map.postBattleView.gameObject.activeSelf);
            Assert.Same(battleActivity, cell.activity);
            NoErrors();
        }
    }
}
