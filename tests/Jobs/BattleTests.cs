using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Battle;
using BeastBreaker;
using BeastBreaker.AssetManagement;
using BeastBreaker.Arenas.Interactables;
using BeastBreaker.Battle;
using BeastBreaker.Battle.Companions;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Brains;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using BeastBreaker.Player.Weapons;
using BeastBreaker.Roguelike.Prototype.Abilities;
using BeastBreaker.Player.Abilities;
using BeastBreaker.Battle.Consumables;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Roguelike.Prototype.Controllers;
using BeastBreaker.Roguelike.Prototype.Views;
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
    /// The battle: the run scene, the battle scene and the prefabs it loads are built as their scene and prefab files would
    /// hold them; the fight then runs through the game's own setup, loop and ending.
    /// </summary>
    public class BattleTests : TestWorld
    {
        readonly RoguelikeToolbox toolbox;
        TierData tier;
        BeastIdentity identity;
        BattleConfig battleConfig;
        string avatarKey;

        public BattleTests()
        {
            toolbox = StartGame();
            toolbox.stateInitializer.Init();
            // the map loads the narrative before any battle
            RegisterNarrative();
            Task loading = toolbox.narrative.LoadNarrativeBuckets();
            PlayerLoopRunner.RunUntil(() => loading.IsCompleted, 60);
            BuildAssets();
            SceneManager.OpenScene("Run", LoadSceneMode.Single, PopulateRun);
            AddressablesCatalog.RegisterScene("Scenes/Battle", PopulateBattle);
            AddressablesCatalog.RegisterScene("Scenes/RogueMovement", () => new GameObject("Map").AddComponent<SceneReached>());
            SceneReached.received = null;
        }

        // ---- what the scenes, prefabs and assets hold ----

        static string Key(UnityEngine.Object asset)
        {
            string key = Guid.NewGuid().ToString("N");
            AddressablesCatalog.Register(key, asset);
            return key;
        }

        void BuildAssets()
        {
            var table = ScriptableObject.CreateInstance<BeastStatsTable>();
            table.SetRows(new[] { new BeastStatProgression { id = "Test", str = new[] { 1, 2, 3, 4 }, grw = new[] { 1, 1, 2, 2 }, ram = new[] { 2, 2, 3, 3 } } });
            identity = ScriptableObject.CreateInstance<BeastIdentity>();
            identity.name = identity.displayName = "Testbeast";
            identity.statTable = new global::Data.DataTableRef { table = table, id = "Test" };
            tier = ScriptableObject.CreateInstance<TierData>();
            tier.name = "Tier";
            tier.sparkDrops = new List<SparkDropData> { new SparkDropData { beastClass = BeastClass.Normal } };
            battleConfig = ScriptableObject.CreateInstance<BattleConfig>();
            battleConfig.companions = new CompanionData[0];

            identity.battlePrefab = new AssetReferenceGameObject(Key(Prefab(BuildBeast).gameObject));
            tier.arenaBackground = new AssetReferenceGameObject(Key(Prefab(() => new GameObject("Arena"))));
            avatarKey = Key(Prefab(BuildAvatar).gameObject);
        }

        Beast BuildBeast() => BuildBeast(false);

        Beast BuildBeast(bool bites)
        {
            var beast = new GameObject("Testbeast").AddComponent<Beast>();
            beast.gameObject.AddComponent<StarterBrain>();
            beast.gameObject.AddComponent<ClipEvents>();
            beast.identity = identity;
            var vital = new GameObject("Heart").AddComponent<TileData>();
            vital.gameObject.AddComponent<Entity>();
            vital.transform.SetParent(beast.transform);
            beast.vitals = new List<TileData> { vital };
            new GameObject("Spawn").AddComponent<AvatarSpawnZone>().transform.SetParent(beast.transform);
            if (bites)
            {
                // an attack reaching over the whole arena, which its resolve clip triggers
                var bite = new GameObject("Bite");
                bite.transform.SetParent(beast.transform);
                bite.AddComponent<CircleCollider2D>().radius = 1e6f;
                bite.AddComponent<TileShape_Circle>();
                bite.AddComponent<BeastAttack>().attackingTiles = new List<TileData>();
                beast.soundEvents = new[] { new Beast.SoundEvent { name = "Attack", eventId = "event:/Beast/Bite" } };
            }
            Fill(beast, 2);
            UnityEngine.Object.DestroyImmediate(beast.tileTransitioner);
            return beast;
        }

        static Avatar BuildAvatar()
        {
            var avatar = (Avatar)Make(typeof(Avatar), null);
            avatar.gameObject.AddComponent<BeastBreaker.Pickups.PickupCollector>();
            avatar.indicatorView.gameObject.AddComponent<SpriteRenderer>();
            return avatar;
        }

        void PopulateBattle()
        {
            Make<GameManager>();
            // the scoring screen's view sits on its controller's object
            var fight = new GameObject("FightManager").AddComponent<FightManager>();
            var scoring = new GameObject("Scoring");
            scoring.transform.SetParent(fight.transform);
            AddTo(scoring, typeof(BeastBreaker.Scoring.ScoringScreenView));
            fight.scoringController = (BeastBreaker.Scoring.ScoringScreenController)AddTo(scoring, typeof(BeastBreaker.Scoring.ScoringScreenController));
            Fill(fight, 2);
            var setup = new GameObject("BattleSetup").AddComponent<BattleSetup>();
            Set(setup, "avatarPrefab", new AssetReferenceAvatar(avatarKey));
            Set(setup, "tempConfig", battleConfig);
            Make<SwordViewController>();
            new GameObject("Sync").AddComponent<RoguelikeProtoStateSync>();
            new GameObject("Pause").AddComponent<BattlePauseController>();
        }

        /// <summary>What the map hands on when the player walks into a battle cell (PrototypeController.GoToBattle).</summary>
        SceneData FightSceneData(int level)
        {
            RunState run = toolbox.runState;
            var data = new SceneData();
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
            PlayerLoopRunner.InstallSynchronizationContext();
            if (SceneLoaded("RogueMovement"))
                toolbox.sceneTransitioner.UnloadScene(SceneID.Map);
            toolbox.sceneTransitioner.TransitionToScene(SceneID.Battle, FightSceneData(level), false, LoadSceneMode.Additive);
            RunUntil(() => FightManager.I != null && FightManager.I.avatar != null && toolbox.sceneTransitioner.sceneIsSetUp, "the battle set up");
        }

        /// <summary>The run scene: its pools spawn the views their owners ask for.</summary>
        internal static void PopulateRun()
        {
            var run = Make<RunController>();
            var hud = run.GetComponentInChildren<PlayerHudView>(true);
            Pool(hud, "weaponPartPool", typeof(WeaponPartView));
            Pool(hud, "consumableSlotPool", typeof(ConsumableSlotView));
            Pool(run.ui.nettleDeckMenu, "cardPool", typeof(NettleDeckCardView));
            foreach (RelicListView relics in run.GetComponentsInChildren<RelicListView>(true))
                Pool(relics, "viewPool", typeof(RelicView));
        }

        static void Pool(Component owner, string field, Type view)
        {
            AddTo(Get<GameObject>(Get<ObjectPool>(owner, field), "prefab"), view);
        }

        static T Make<T>(Transform parent = null) where T : Component => (T)Make(typeof(T), parent);

        static Component Make(Type type, Transform parent)
        {
            var go = new GameObject(type.Name);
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
            Component component = go.GetComponent(type) ?? go.AddComponent(type);
            if (type.Assembly == typeof(FightManager).Assembly && go.GetComponent<CanvasGroup>() == null) go.AddComponent<CanvasGroup>();
            if (component is Renderer renderer) renderer.sharedMaterial = new Material((Shader)null);
            Fill(component, 2);
            return component;
        }

        /// <summary>
        /// What a scene or prefab holds in the game's own components: a serialized reference left empty points at the object of
        /// that type above it, else gets an object of its own below the component; a [Cached] one is found
        /// where the game looks, else put on the component's object. Lists, arrays, strings and serializable classes (depth levels
        /// down) are never null, as Unity's serializer makes them.
        /// </summary>
        static void Fill(object target, int depth)
        {
            var owner = target as Component;
            for (Type type = target.GetType(); type != null && type.Assembly == typeof(FightManager).Assembly; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool cached = field.IsDefined(typeof(Galnefen.Attributes.CachedAttribute));
                    if (field.IsInitOnly || field.IsNotSerialized || !(field.IsPublic || cached || field.IsDefined(typeof(SerializeField))) || field.GetValue(target) != null)
                        continue;
                    Type fieldType = field.FieldType;
                    object value = null;
                    if (typeof(Component).IsAssignableFrom(fieldType) || fieldType == typeof(GameObject))
                    {
                        if (owner == null) continue;
                        if (cached)
                            value = owner.GetComponentInChildren(fieldType, true) ?? owner.GetComponentInParent(fieldType) ?? AddTo(owner.gameObject, fieldType);
                        else if (fieldType.Assembly == typeof(FightManager).Assembly)
                            value = owner.GetComponentInParent(fieldType);
                        if (value == null)
                        {
                            if (typeof(Transform).IsAssignableFrom(fieldType) || fieldType == typeof(GameObject))
                            {
                                var go = new GameObject(field.Name);
                                go.transform.SetParent(owner.transform, false);
                                value = fieldType == typeof(GameObject) ? go : fieldType == typeof(RectTransform) ? go.AddComponent<RectTransform>() : go.transform;
                            }
                            else value = Make(fieldType, owner.transform);
                        }
                    }
                    else if (depth <= 0) continue;
                    else if (typeof(ScriptableObject).IsAssignableFrom(fieldType))
                    {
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
                    if (value != null) field.SetValue(target, value);
                }
            }
        }

        void FightUntilMap() => RunUntil(() => SceneReached.received != null && toolbox.sceneTransitioner.sceneIsSetUp, "back on the map", 20000);

        static bool SceneLoaded(string name) => Enumerable.Range(0, SceneManager.sceneCount).Any(i => SceneManager.GetSceneAt(i).name == name);

        /// <summary>
        /// The beast's animation clips: the clip the beast waits on (set-up, resolve, stun or rampage) sends its signal event once.
        /// </summary>
        public class ClipEvents : MonoBehaviour
        {
            static readonly FieldInfo waiting = typeof(Beast).GetField("waitingForSignal", BindingFlags.Instance | BindingFlags.NonPublic);
            string sent;

            void Update()
            {
                Beast beast = GetComponent<Beast>();
                string signal = waiting.GetValue(beast).ToString();
                if (signal == sent) return;
                sent = signal;
                string method = signal == "Setup" ? "Signal_TurnSetUp" : signal == "Resolve" ? "Signal_TurnResolved" : signal == "Stun" ? "Signal_StunnedSetup" : signal == "Rampage" ? "Signal_RampageFinished" : null;
                if (method == null) return;
                if (signal == "Resolve")
                    foreach (BeastAttack attack in GetComponentsInChildren<BeastAttack>())
                        Send(beast, "Signal_TriggerAttack", attack.name);
                Send(beast, method, null);
            }

            static void Send(Beast beast, string method, string parameter)
            {
                MethodInfo info = typeof(Beast).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic);
                info.Invoke(beast, info.GetParameters().Length == 1 ? new object[] { new AnimationEvent { stringParameter = parameter } } : new object[0]);
            }
        }

        // ---- J20 enter battle ----

        [Fact]
        public void EnteringBattleLoadsTheFightWithTheBeastsTableStats()
        {
            EnterBattle(level: 2);

            FightManager fight = FightManager.I;
            Assert.True(fight.beast.identity == identity);
            Assert.Equal(3, (int)fight.beast.stats.strength);
            Assert.Equal(2, (int)fight.beast.stats.defense);
            Assert.Equal(3, (int)fight.flee);
            Assert.Equal(20, (int)fight.avatar.entity.health);
            Assert.True(fight.avatar.weapon.avatar == fight.avatar);
            NoErrors();
        }

        // ---- J21 battle loop, J31 battle end → map ----

        [Fact]
        public void ACalmBeastCountsDownItsRampageEachRoundAndFleesBackToTheMap()
        {
            EnterBattle(level: 2);
            FightManager fight = FightManager.I;
            Beast beast = fight.beast;
            Assert.Equal(Beast.State.SettingUp, beast.state);

            RunUntil(() => fight.fullTurnCount == 1, "one round");
            Assert.Equal(2, (int)fight.flee);
            Assert.False(fight.isFightOver);

            FightUntilMap();
            // aggro 3: the counter drops to 0 over three rounds; the fourth rampage pushes it past zero and the beast flees
            Assert.Equal(EndCondition.BeastFlee, fight.endCondition);
            Assert.Equal(3, fight.fullTurnCount);
            Assert.Equal(SceneID.Battle, SceneReached.received.previousScene);
            Assert.Equal(EndCondition.BeastFlee, SceneReached.received.GetData<BattleEndData>().endCondition);
            Assert.False(SceneLoaded("Battle"));
            Assert.Equal(SimulationMode2D.FixedUpdate, Physics2D.simulationMode);
            NoErrors();
        }

        [Fact]
        public void ASecondBattleOfTheRunStartsAfreshAfterTheFirstReturnedToTheMap()
        {
            EnterBattle(level: 1);
            FightManager first = FightManager.I;
            FightUntilMap();
            Assert.False(toolbox.run.ui.isInBattle);

            SceneReached.received = null;
            EnterBattle(level: 2);
            FightManager second = FightManager.I;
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
            string key = Guid.NewGuid().ToString("N");
            identity.battlePrefab = new AssetReferenceGameObject(key);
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
            identity.battlePrefab = new AssetReferenceGameObject(Key(Prefab(() => BuildBeast(bites: true)).gameObject));
            EnterBattle(level: 2); // strength 3
            FightManager fight = FightManager.I;
            RunUntil(() => fight.fullTurnCount == 1, "one round");
            Assert.Equal(17, (int)fight.avatar.entity.health);
            Assert.Equal(17, (int)toolbox.runState.avatar.health);
            NoErrors();
        }

        [Fact]
        public void RunAndFightHealthFollowEachOtherOnlyWhileTheFightLasts()
        {
            AvatarState run = toolbox.runState.avatar;
            run.health.SetAmount(12);
            EnterBattle();
            Avatar avatar = FightManager.I.avatar;
            Assert.Equal(12, (int)avatar.entity.health);
            Assert.Equal(20, avatar.entity.health.max);

            avatar.entity.health.Lose(5);
            Assert.Equal(7, (int)run.health);
            run.health.Gain(3);
            Assert.Equal(10, (int)avatar.entity.health);

            FightUntilMap();
            run.health.SetAmount(20);
            avatar.entity.health.SetAmount(1);
            Assert.Equal(20, (int)run.health);
            NoErrors();
        }

        [Fact]
        public void ABeastWithoutAnyLivingVitalIsDefeatedAndTheWinPinShows()
        {
            EnterBattle();
            FightManager fight = FightManager.I;
            TileData heart = fight.beast.vitals[0];
            heart.entity.health.SetAmount(1);
            RunUntil(() => fight.isIntroComplete, "the player's turn");
            heart.entity.AttackAndDamage(5, fight.avatar.entity);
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
            EnterBattle(level: 3); // stun buildup max 3, aggro 3
            FightManager fight = FightManager.I;
            Beast beast = fight.beast;
            int plans = 0;
            beast.onPlanTurn += () => plans++;
            RunUntil(() => fight.avatar.isResolvingTurn, "the player's turn");
            beast.AddConditionBuildup(BeastConditionType.Stun, 3);
            RunUntil(() => beast.isStunned, "the stun");
            Assert.True(beast.isFirstStunTurn);

            RunUntil(() => fight.fullTurnCount == 2, "two rounds");
            Assert.Equal(1, plans);
            Assert.False(beast.isStunned);
            Assert.Null(beast.GetComponent<BeastBreaker.Beasts.Conditions.StunCondition>());
            RunUntil(() => fight.fullTurnCount == 3, "the next round");
            Assert.Equal(2, plans);
            NoErrors();
        }

        // ---- J26 relic passives ----

        [Fact]
        public void RelicPassivesHealAtBattleStartAndEachTurnAndLetGoAtTheEnd()
        {
            var definition = ScriptableObject.CreateInstance<RelicDefinition>();
            definition.passivePrefab = Prefab(() =>
            {
                var passive = new GameObject("Passive").AddComponent<Passive>();
                Heal(passive, RecurringPassiveEffect.Trigger.StartBattle, 3);
                Heal(passive, RecurringPassiveEffect.Trigger.StartTurn, 2);
                new GameObject("Charge").AddComponent<IncreaseMaxChargeEffect>().transform.SetParent(passive.transform);
                new GameObject("LowHealth").AddComponent<LowHealthDamageMultiplierEffect>().transform.SetParent(passive.transform);
                return passive;
            });
            toolbox.runState.inventory.relics.Add(new Relic(definition));
            toolbox.runState.inventory.relics.Last().Equip();
            AvatarState run = toolbox.runState.avatar;
            run.health.SetAmount(10);

            EnterBattle();
            FightManager fight = FightManager.I;
            Assert.Equal(13, (int)run.health);
            Assert.Equal(fight.avatar.startMaxCharge + 5, fight.avatar.charge.max);
            RunUntil(() => fight.fullTurnCount == 1, "one round");
            Assert.Equal(15, (int)run.health);
            // Under a quarter of max health the damage bonus holds, however far health falls.
            fight.avatar.entity.health.SetAmount(4);
            fight.avatar.entity.health.SetAmount(3);
            Assert.Single(run.damageModifiers.GetActiveModifiers());
            fight.avatar.entity.health.SetAmount(15);

            FightUntilMap();
            int health = run.health;
            fight.onPlayerTurnStart.Invoke();
            Assert.Equal(health, (int)run.health);
            NoErrors();
        }

        static void Heal(Passive passive, RecurringPassiveEffect.Trigger trigger, int amount)
        {
            var heal = new GameObject(trigger.ToString()).AddComponent<HealEffect>();
            heal.transform.SetParent(passive.transform);
            heal.trigger = trigger;
            Set(heal, "amount", amount);
        }

        // ---- J29 companions ----

        void ConfigureNettle()
        {
            var companion = ScriptableObject.CreateInstance<CompanionData>();
            companion.name = "Nettle";
            companion.battlePrefab = new AssetReferenceGameObject(Key(Prefab(() => new GameObject("Nettle").AddComponent<NettleBattleCompanion>()).gameObject));
            battleConfig.companions = new[] { companion };
        }

        [Fact]
        public void AnEmptyRampageCountIsInterruptedByANettleCardThatIsUsedUpAndRefillsTheCount()
        {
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
            RunUntil(() => menu.isOpen, "the nettle pick");
            NettleDeckCardView card = menu.GetComponentsInChildren<NettleDeckCardView>().Single();
            Assert.Equal(2, fight.fullTurnCount);
            Assert.True(fight.flee.isEmpty);
            card.toggleButton.Confirm();

            RunUntil(() => fight.fullTurnCount == 3, "the interrupted round");
            Assert.Empty(deck);
            Assert.Same(Assert.IsType<NettleBattleCompanion>(Assert.Single(fight.avatar.companions)), Assert.Single(activated));
            Assert.Equal(2, (int)fight.flee);
            Assert.False(fight.isFightOver);
            NoErrors();
        }

        // ---- J33 pause and abandon in battle ----

        [Fact]
        public void AbandoningFromThePauseMenuDuringTheTurnEndsTheFightAsAQuit()
        {
            EnterBattle();
            FightManager fight = FightManager.I;
            fight.avatar.weapon.requireManualEndTurn = true;
            RunUntil(() => fight.avatar.isResolvingTurn, "the player's turn");

            GalnefenInput.I.GetAction("UI/Menu").Press();
            GalnefenInput.I.GetAction("UI/Menu").Release();
            RunUntil(() => PauseMenuController.isActive, "the pause menu");
            Assert.Equal(0f, Time.timeScale);
            toolbox.GetPauseMenu().Result.customButtons.Single(b => b.customType == "Abandon").button.Confirm();

            FightUntilMap();
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(EndCondition.PlayerQuit, SceneReached.received.GetData<BattleEndData>().endCondition);
            Assert.Equal(0, fight.fullTurnCount);
            NoErrors();
        }

        [Fact]
        public void TheAvatarFallingEndsTheFightAndEmptiesTheRunsHealth()
        {
            EnterBattle();
            FightManager fight = FightManager.I;
            RunUntil(() => fight.isIntroComplete, "the player's turn");
            fight.avatar.entity.AttackAndDamage(99, fight.beast.vitals[0].entity);
            FightUntilMap();
            Assert.Equal(EndCondition.AvatarDied, SceneReached.received.GetData<BattleEndData>().endCondition);
            Assert.True(toolbox.runState.avatar.health.isEmpty);
            NoErrors();
        }

        // ---- J31 on the map: PostBattleState ----

        PrototypeController OpenMapAfterBattle(EndCondition endCondition)
        {
            PrototypeController map = null;
            SceneManager.OpenScene("RogueMovement", LoadSceneMode.Additive, () =>
            {
                var root = new GameObject("PrototypeController");
                foreach (Type state in new[] { typeof(PostBattleState), typeof(PlayerDefeatedState), typeof(PerformActivityState) })
                    Make(state, root.transform);
                Pool(root.GetComponentInChildren<PostBattleView>(true), "weaponPool", typeof(WeaponPartView));
                map = root.AddComponent<PrototypeController>();
                map.popupView = Make<PopupView>(root.transform);
                map.postBattleView = root.GetComponentInChildren<PostBattleView>(true);
            });
            PlayerLoopRunner.InstallSynchronizationContext();
            // as PrototypeController.OnReceivedData does when the previous scene is the battle
            map.postBattleView.Hide();
            Set(map, "fsm", new Fsm<PrototypeController>(map));
            map.GoToState<PostBattleState>().Init(endCondition);
            PlayerLoopRunner.RunFrames(2);
            return map;
        }

        static object MapState(PrototypeController map) => Get<System.Collections.IEnumerable>(Get<object>(map, "fsm"), "states").Cast<object>().First();

        WeaponPart[] EquipWeapons()
        {
            WeaponPart[] parts = { Sword(false), Sword(true) };
            var equipped = toolbox.runState.inventory.equippedWeapons;
            equipped[0] = parts[0];
            equipped[1] = parts[1];
            return parts;
        }

        static WeaponPart Sword(bool indestructible)
        {
            var definition = ScriptableObject.CreateInstance<SwordPartDefinition>();
            definition.isIndestructible = indestructible;
            definition.abilityPrefab = Prefab(() => Make<SwordAbility>());
            return new SwordPart(definition);
        }

        [Fact]
        public void AfterAWonBattleEachDestructibleEquippedWeaponLosesOneDurability()
        {
            WeaponPart[] parts = EquipWeapons();
            PrototypeController map = OpenMapAfterBattle(EndCondition.BeastDefeated);
            Assert.IsType<PostBattleState>(MapState(map));
            Assert.Equal(2, (int)parts[0].durability);
            Assert.Equal(3, (int)parts[1].durability);
            Assert.True(map.GetComponentInChildren<PostBattleView>(true).gameObject.activeSelf);
            NoErrors();
        }

        [Fact]
        public void AFleeingBeastCountsAsADefeatAndSparesTheWeapons()
        {
            WeaponPart[] parts = EquipWeapons();
            PrototypeController map = OpenMapAfterBattle(EndCondition.BeastFlee);
            Assert.IsType<PlayerDefeatedState>(MapState(map));
            Assert.Equal(3, (int)parts[0].durability);
            NoErrors();
        }
    }
}
