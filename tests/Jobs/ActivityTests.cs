using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BeastBreaker;
using BeastBreaker.Player.Abilities;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Roguelike.Prototype.Abilities;
using BeastBreaker.Roguelike.Prototype.Controllers;
using BeastBreaker.Roguelike.Prototype.Data;
using BeastBreaker.Roguelike.RogueMovement;
using Data.Nettle;
using Galnefen;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.Jobs
{
    /// <summary>
    /// The map activities (J11-J17, J19): each state is entered as PerformActivityState does it, on the
    /// map controller of a booted game, and the player's choice is made by confirming the view's buttons.
    /// </summary>
    public class ActivityTests : TestWorld
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        RoguelikeToolbox toolbox;
        PrototypeController map;
        int done;
        RunState run => toolbox.gameState.runState;
        AvatarState avatar => run.avatar;

        // ---- the game and its map scene ----

        /// <summary>Boots the game (its toolbox starts a run's state), then builds the map scene's controller with its states.</summary>
        void Boot(Action<PrototypeStateInitializer> startingItems = null)
        {
            toolbox = Host.Boot.Start(folder);
            RegisterNarrative();
            Host.Boot.RunUntilSceneSetUp(600);
            if (startingItems != null)
            {
                startingItems(toolbox.stateInitializer);
                toolbox.stateInitializer.Init();
            }
            // The run's menus are screen-space canvases: screen points are canvas points.
            toolbox.run = Prefab<BeastBreaker.RunController>();
            var prefab = Prefab<PrototypeController>(MapScene, fill: false);
            UnityEngine.SceneManagement.SceneManager.OpenScene("Scenes/RogueMovement", UnityEngine.SceneManagement.LoadSceneMode.Additive, () => map = Object.Instantiate(prefab));
            // What OnReceivedData does once the map is built: the controller's state machine starts.
            Set(map, "fsm", new BeastBreaker.Roguelike.Prototype.Fsm<PrototypeController>(map));
        }

        void MapScene(PrototypeController controller)
        {
            foreach (var state in new[] { typeof(RestState), typeof(ShopState), typeof(SmithState), typeof(RubbleState), typeof(NewRelicState),
                typeof(NewAbilityState), typeof(NewEnhancementState), typeof(OpenInventoryState), typeof(OpenConsumablesState), typeof(SpreadSandState) })
            {
                var go = new GameObject(state.Name);
                go.transform.SetParent(controller.transform);
                Fill(go.AddComponent(state), 0);
            }
            controller.avatarView = Child<GridAvatarView>(controller, "Avatar");
            controller.inventory = Child<InventoryMenuController>(controller, "Inventory");
            controller.inventory.view = Child<InventoryMenuView>(controller.inventory, "InventoryView");
            Fill(controller.inventory.view, 0);
            var view = controller.inventory.view;
            view.gameObject.SetActive(false);
            // Laid out apart: loadout left, new parts in the middle, sideboard right, trash below.
            view.strikeSlot = Target(view, DragTargetType.Loadout);
            view.strikeSlot.transform.localPosition = new Vector3(-2000, 0);
            view.loadoutPool = PrefabPool(view, Target(null, DragTargetType.Loadout).gameObject, new Vector3(-1000, 0));
            view.sidePool = PrefabPool(view, Target(null, DragTargetType.Sideboard).gameObject, new Vector3(1000, 0));
            view.newPartPool = PrefabPool(view, Target(null, DragTargetType.NewAbility).gameObject, Vector3.zero);
            // Trash targets are of a fourth kind, which the code names nowhere.
            view.trashPool = PrefabPool(view, Target(null, (DragTargetType)3).gameObject, new Vector3(0, -1000));
            view.weaponPool = PrefabPool(view, Prefab<WeaponPartView>(w => Size(w.gameObject.AddComponent<Draggable>())).gameObject, Vector3.zero);

            controller.consumablesMenu = Child<ConsumablesMenuController>(controller, "Consumables");
            var menu = controller.consumablesMenu.view = Child<ConsumablesMenuView>(controller.consumablesMenu, "ConsumablesView");
            Fill(menu, 0);
            menu.gameObject.SetActive(false);
            menu.inventoryPool = PrefabPool(menu, Prefab<ConsumableDragTarget>(t => t.targetType = ConsumableDragTarget.DragTargetType.Inventory).gameObject);
            menu.newConsumablePool = PrefabPool(menu, Prefab<ConsumableDragTarget>(t => t.targetType = ConsumableDragTarget.DragTargetType.NewConsumable).gameObject);
            menu.trashPool = PrefabPool(menu, Prefab<ConsumableDragTarget>(t => t.targetType = ConsumableDragTarget.DragTargetType.Trash).gameObject);
            menu.consumablePool = PrefabPool(menu, Prefab<ConsumableView>().gameObject);

            // The views of the activity states, closed until their state opens them; list items come from their pools.
            var shop = State<ShopState, ShopActivityView>(controller);
            Set(shop, "purchasePanelPool", ObjectPool(shop, Prefab<PurchasePanelView>().gameObject));
            var smith = State<SmithState, SmithActivityView>(controller);
            Set(smith, "smithPanelPool", ObjectPool(smith, Prefab<SmithPanelView>().gameObject));
            var rubble = State<RubbleState, RubbleActivityView>(controller);
            Set(rubble, "logPool", ObjectPool(rubble, Prefab<RubbleActivityLogMessageView>().gameObject));
            var relic = State<NewRelicState, RelicActivityView>(controller);
            Set(relic, "chooseRelicViewPool", ObjectPool(relic, Prefab<ChooseRelicView>().gameObject));
            Set(relic, "minorRelicActivity", Activity(ActivityType.MinorRelic));
            Set(relic, "majorRelicActivity", Activity(ActivityType.MajorRelic));
            State<RestState, RestActivityView>(controller);
            State<NewAbilityState, NewAbilityActivityView>(controller);
            State<NewEnhancementState, NewEnhancementActivityView>(controller);
        }

        static TView State<TState, TView>(PrototypeController controller) where TView : OpenCloseView
        {
            var view = Get<TView>(controller.GetComponentInChildren<TState>(), "view");
            view.gameObject.SetActive(false);
            return view;
        }

        static DraggableTarget Target(Component parent, DragTargetType type)
        {
            var target = parent == null ? Prefab<DraggableTarget>() : Child<DraggableTarget>(parent, "StrikeSlot");
            target.targetType = type;
            target.slotLookup = new DraggableTarget.SlotNameSprite[0];
            return Size(target);
        }

        static T Size<T>(T component) where T : Component
        {
            ((RectTransform)component.transform).sizeDelta = new Vector2(100, 100);
            return component;
        }

        static global::PrefabPool PrefabPool(Component parent, GameObject prefab, Vector3 position = default)
        {
            var pool = Child<global::PrefabPool>(parent, prefab.name + "Pool");
            pool.transform.localPosition = position;
            pool.prefab = prefab;
            return pool;
        }

        static ObjectPool ObjectPool(Component parent, GameObject prefab)
        {
            var pool = Child<ObjectPool>(parent, prefab.name + "Pool");
            Set(pool, "prefab", prefab);
            Set(pool, "isSceneObject", false);
            return pool;
        }

        /// <summary>Builds as a prefab asset holds it: T on a root, each empty object field of the game's components filled with a child holding that component.</summary>
        static T Prefab<T>(Action<T> setup = null, bool fill = true) where T : Component
        {
            bool building = PlayerLoopRunner.buildingPrefabs;
            PlayerLoopRunner.buildingPrefabs = true;
            try
            {
                var component = new GameObject(typeof(T).Name, typeof(RectTransform)).AddComponent<T>();
                if (fill) Fill(component, 0);
                setup?.Invoke(component);
                // The editor fills [Cached] fields when the prefab is saved.
                foreach (var behaviour in component.GetComponentsInChildren<MonoBehaviour>(true))
                    Galnefen.Attributes.CachedAttribute.Fill(behaviour);
                return component;
            }
            finally
            {
                PlayerLoopRunner.buildingPrefabs = building;
            }
        }

        static T Child<T>(Component parent, string name) where T : Component
        {
            var child = new GameObject(name, typeof(RectTransform)).AddComponent<T>();
            child.transform.SetParent(parent.transform);
            return child;
        }

        static void Fill(Component component, int depth)
        {
            if (component.GetType().Assembly != typeof(RoguelikeToolbox).Assembly || depth > 4) return;
            for (var type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                foreach (var field in type.GetFields(All | BindingFlags.DeclaredOnly))
                {
                    var fieldType = field.FieldType;
                    if (fieldType == typeof(BeastBreaker.Resources.ResourceView))
                        fieldType = typeof(BeastBreaker.Resources.ResourceTextView);
                    if (fieldType.IsAbstract)
                        fieldType = fieldType.Assembly.GetTypes().Concat(component.GetType().Assembly.GetTypes()).FirstOrDefault(t => field.FieldType.IsAssignableFrom(t) && !t.IsAbstract) ?? fieldType;
                    if (!(field.IsPublic || field.IsDefined(typeof(SerializeField))) || field.Name.ToLower().Contains("prefab") || field.GetValue(component) as Object != null
                        || fieldType.IsAbstract || fieldType == typeof(ToggleButtonGroup) || fieldType == typeof(ObjectPool) || fieldType == typeof(global::PrefabPool) || fieldType == typeof(Camera) || fieldType == typeof(RectTransform))
                        continue;
                    if (fieldType == typeof(Canvas) && field.IsDefined(typeof(Galnefen.Attributes.CachedAttribute)))
                        field.SetValue(component, component.gameObject.AddComponent<Canvas>());
                    else if (fieldType == typeof(GameObject) || fieldType == typeof(Transform))
                    {
                        var go = new GameObject(field.Name, typeof(RectTransform));
                        go.transform.SetParent(component.transform);
                        field.SetValue(component, fieldType == typeof(GameObject) ? go : go.transform);
                    }
                    else if (typeof(Component).IsAssignableFrom(fieldType))
                    {
                        var go = new GameObject(field.Name, typeof(RectTransform));
                        go.transform.SetParent(component.transform);
                        var child = go.AddComponent(fieldType);
                        field.SetValue(component, child);
                        Fill(child, depth + 1);
                    }
                }
        }

        // ---- data, as the game's assets hold it ----

        static ActivityData Activity(ActivityType type)
        {
            var activity = ScriptableObject.CreateInstance<ActivityData>();
            activity.type = type;
            activity.name = type.ToString();
            return activity;
        }

        static NettleCardDefinition Card(string name)
        {
            var card = ScriptableObject.CreateInstance<NettleCardDefinition>();
            card.name = card.displayName = name;
            card.rarity = NettleCardRarity.Common;
            card.icon = Icon();
            return card;
        }

        static RelicDefinition Relic(string name, RelicRarity rarity, int cost = 5)
        {
            var relic = ScriptableObject.CreateInstance<RelicDefinition>();
            relic.name = relic.displayName = name;
            relic.rarity = rarity;
            relic.shopCost = cost;
            relic.icon = Icon();
            return relic;
        }

        static ConsumableDefinition Consumable(string name, int cost, int heal = 0)
        {
            var consumable = ScriptableObject.CreateInstance<ConsumableDefinition>();
            consumable.name = consumable.displayName = name;
            consumable.shopCost = cost;
            consumable.icon = Icon();
            consumable.ability = Prefab<ConsumableAbility>(ability =>
            {
                ability.gameObject.AddComponent<MapAbilityRunner>();
                var effect = new GameObject("Heal").AddComponent<RestoreHealthEffect>();
                effect.transform.SetParent(ability.transform);
                effect.amount = new AbilityVariableReference(heal);
                var resets = new GameObject("Resets").AddComponent<RestoreResetsEffect>();
                resets.transform.SetParent(ability.transform);
                resets.fullRestore = true;
            });
            return consumable;
        }

        /// <summary>A sword part; the hilt sits in the first slot, every other part in a further slot.</summary>
        static SwordPartDefinition Part(string name, bool hilt = false)
        {
            var part = ScriptableObject.CreateInstance<SwordPartDefinition>();
            part.name = part.displayName = name;
            part.slot = hilt ? SwordPartSlot.Hilt : (SwordPartSlot)2;
            part.icon = Icon();
            part.abilityPrefab = Prefab<SwordAbility>();
            return part;
        }

        static EnhancementDefinition Enhancement(string name)
        {
            var enhancement = ScriptableObject.CreateInstance<EnhancementDefinition>();
            enhancement.name = enhancement.displayName = name;
            enhancement.icon = Icon();
            enhancement.behaviorPrefab = Prefab<EnhancementBehavior>();
            return enhancement;
        }

        // ---- driving ----

        void Done() => done++;

        /// <summary>The hand-over PerformActivityState makes; the test then calls Init as it does.</summary>
        TState Enter<TState>() where TState : MonoBehaviourFsmState<PrototypeController> => map.GoToState<TState>();

        /// <summary>Runs frames until the state's view is open (its intro narrative and loads finished).</summary>
        static TView Open<TView>(object state) where TView : OpenCloseView
        {
            var view = Get<TView>(state, "view");
            RunUntil(() => view.isOpen, typeof(TView).Name + " open", 120);
            PlayerLoopRunner.RunFrames(3);
            return view;
        }

        /// <summary>The player's drag of an item with the pointer, dropped at a canvas point.</summary>
        static void Drag(Draggable draggable, Vector2 to)
        {
            var pointer = new UnityEngine.EventSystems.PointerEventData(null) { position = draggable.transform.position };
            draggable.OnPointerDown(pointer);
            pointer.position = to;
            draggable.OnDrag(pointer);
            draggable.OnPointerUp(pointer);
        }

        /// <summary>The player's click on a button.</summary>
        static void Click(object owner, string button) => Get<ToggleButton>(owner, button).Confirm();

        static string Text(object owner, string field) => Get<TMP_Text>(owner, field).text;

        // ---- J11 rest ----

        [Fact]
        public void RestHealsAThirdOfMaxRoundedUpThenContinues()
        {
            Boot();
            toolbox.cardPool.Add(Card("Arrows"));
            toolbox.cardPool.Add(Card("Heal"));
            avatar.Damage(12);
            Enter<RestState>().Init(Done);
            var view = Open<RestActivityView>(map.GetComponentInChildren<RestState>());

            Assert.Equal("Restore 33% of max health", Text(view, "restoreHealthExplanationText"));
            Assert.Equal("(8 health -> 15 health)", Text(view, "restoreHealthEffectText"));
            Assert.False(Get<ToggleButton>(view, "continueButton").interactable);
            Click(view, "restoreHealthButton");

            Assert.Equal(15, avatar.health.amount);
            Click(view, "restoreHealthButton");
            Assert.Equal(15, avatar.health.amount);
            Click(view, "continueButton");
            Assert.Equal(1, done);
            NoErrors();
        }

        [Fact]
        public void RestAtFullHealthOffersFiveMaxHealthAndHealCapsAtMax()
        {
            Boot();
            toolbox.cardPool.Add(Card("Arrows"));
            toolbox.cardPool.Add(Card("Heal"));
            Enter<RestState>().Init(Done);
            var view = Open<RestActivityView>(map.GetComponentInChildren<RestState>());
            Assert.False(Get<Transform>(view, "restoreHealthChoice").gameObject.activeSelf);
            Assert.Equal("(20 max health -> 25 max health)", Text(view, "gainMaxHealthEffectText"));
            Click(view, "gainMaxHealthButton");
            Assert.Equal((25, 25), (avatar.health.amount, avatar.health.max));

            // One short of max: the preview and the heal stop at max.
            avatar.Damage(1);
            Enter<RestState>().Init(Done);
            view = Open<RestActivityView>(map.GetComponentInChildren<RestState>());
            Assert.Equal("(24 health -> 25 health)", Text(view, "restoreHealthEffectText"));
            Click(view, "restoreHealthButton");
            Assert.Equal(25, avatar.health.amount);
            NoErrors();
        }

        [Fact]
        public void RestCardChoiceAddsThePickedCommonCardOnly()
        {
            Boot();
            toolbox.cardPool.Add(Card("Arrows"));
            toolbox.cardPool.Add(Card("Heal"));
            Enter<RestState>().Init(Done);
            var view = Open<RestActivityView>(map.GetComponentInChildren<RestState>());
            var cardB = Get<NettleDeckCardView>(view, "nettleCardB");
            cardB.toggleButton.Confirm();

            Assert.Single(avatar.nettleDeck);
            Assert.Same(Get<NettleCard>(cardB, "card"), avatar.nettleDeck[0]);
            Assert.False(Get<ToggleButton>(view, "restoreHealthButton").interactable);
            Assert.Equal(20, avatar.health.max);
            NoErrors();
        }

        [Fact]
        public void RestChoiceStaysMadeAfterTheMapInventoryIsViewed()
        {
            Boot(init => init.startingWeapons = new List<SwordPartDefinition> { Part("Hilt", hilt: true), Part("Blade") });
            toolbox.cardPool.Add(Card("Arrows"));
            toolbox.cardPool.Add(Card("Heal"));
            avatar.Damage(5);
            Enter<RestState>().Init(Done);
            var view = Open<RestActivityView>(map.GetComponentInChildren<RestState>());
            Get<NettleDeckCardView>(view, "nettleCardA").toggleButton.Confirm();

            // The map HUD's inventory button shows the loadout; the menu's continue: the rest site opens again.
            map.OpenInventory();
            var menu = map.inventory.view;
            RunUntil(() => menu.isOpen, "menu open", 120);
            Assert.Same(run.inventory.equippedWeapons[0], menu.strikeSlot.currentDraggable.GetComponent<WeaponPartView>().weaponPart);
            var slots = menu.loadoutPool.GetAll<DraggableTarget>();
            Assert.Equal(4, slots.Count);
            Assert.Same(run.inventory.equippedWeapons[1], slots[0].currentDraggable.GetComponent<WeaponPartView>().weaponPart);
            Assert.False(menu.cancelButton.gameObject.activeSelf);
            menu.continueButton.Confirm();
            RunUntil(() => menu.isClosed && view.isOpen, "back to the rest site", 120);
            Click(view, "restoreHealthButton");
            Get<NettleDeckCardView>(view, "nettleCardB").toggleButton.Confirm();
            Assert.Equal((15, 1), (avatar.health.amount, avatar.nettleDeck.Count));
            Click(view, "continueButton");
            Assert.Equal(1, done);
            NoErrors();
        }

        // ---- J12 shop ----

        [Fact]
        public void ShopSellsARelicForCoinsAndEquipsIt()
        {
            Boot();
            var cheap = Relic("Cheap", RelicRarity.Minor, 4);
            toolbox.relicPool.Add(cheap);
            toolbox.relicPool.Add(Relic("Dear", RelicRarity.Minor, 15));
            toolbox.relicPool.Add(Relic("Major", RelicRarity.Major, 1));
            Enter<ShopState>().Init(null, Done);
            var view = Open<ShopActivityView>(map.GetComponentInChildren<ShopState>());
            var panels = Get<List<PurchasePanelView>>(view, "relicPanels");

            Assert.Equal(new[] { "Cheap", "Dear" }, panels.Select(p => p.relic.displayName).OrderBy(n => n));
            var dear = panels.Single(p => p.relic.displayName == "Dear");
            Assert.Equal("$15", Text(dear, "costText"));
            Click(dear, "purchaseButton");
            Assert.Equal(10, (int)avatar.coins);

            Click(panels.Single(p => p.relic.displayName == "Cheap"), "purchaseButton");
            Assert.Equal(6, (int)avatar.coins);
            Assert.Equal("Cheap", Assert.Single(run.inventory.relics).displayName);
            Assert.DoesNotContain(cheap, toolbox.relicPool.allItems);
            Assert.Single(panels);
            Click(view, "continueButton");
            Assert.Equal(1, done);
            NoErrors();
        }

        [Fact]
        public void ShopConsumableNeedsCoinsAndAFreeSlot()
        {
            Boot();
            toolbox.consumablePool.Add(Consumable("Potion", 4));
            toolbox.consumablePool.Add(Consumable("Elixir", 11));
            Enter<ShopState>().Init(null, Done);
            var view = Open<ShopActivityView>(map.GetComponentInChildren<ShopState>());
            var panels = Get<List<PurchasePanelView>>(view, "consumablePanels");
            PurchasePanelView Panel(string name) => panels.Single(p => p.consumable.displayName == name);

            Click(Panel("Elixir"), "purchaseButton");
            Assert.Equal(10, (int)avatar.coins);
            var potion = Panel("Potion");
            Click(potion, "purchaseButton");
            Assert.Equal(6, (int)avatar.coins);
            Assert.Equal("Potion", run.inventory.consumables[0].displayName);

            // With every consumable slot taken the offer stays shut, whatever the coins.
            avatar.coins.Gain(20);
            run.inventory.consumables[1] = new Consumable(Consumable("A", 1));
            run.inventory.consumables[2] = new Consumable(Consumable("B", 1));
            avatar.coins.Gain(1);
            Click(Panel("Elixir"), "purchaseButton");
            Assert.Equal(27, (int)avatar.coins);
            NoErrors();
        }

        // ---- J13 smith ----

        [Fact]
        public void SmithRepairsAndUpgradesForSparks()
        {
            Boot(init => init.startingWeapons = new List<SwordPartDefinition> { Part("Hilt", hilt: true), Part("Blade") });
            var part = run.inventory.equippedWeapons[1];
            part.LoseDurability(2);
            Enter<SmithState>().Init(Done);
            var view = Open<SmithActivityView>(map.GetComponentInChildren<SmithState>());
            var panel = Assert.Single(Get<List<SmithPanelView>>(view, "panels"));

            Assert.Same(part, panel.weaponPart);
            Assert.Equal("Repair (1 spark)", Text(panel, "repairText"));
            Click(panel, "repairButton");
            Assert.Equal((2, 5), (part.durability.amount, (int)avatar.sparks));
            Click(panel, "upgradeButton");
            Assert.Equal((3, 4, true, 0), (part.durability.amount, part.durability.max, part.isUpgraded, (int)avatar.sparks));
            Click(view, "continueButton");
            Assert.Equal(1, done);
            NoErrors();
        }

        [Fact]
        public void SmithRefusesWithoutSparksAtFullDurabilityOrOnceUpgraded()
        {
            Boot(init => init.startingWeapons = new List<SwordPartDefinition> { Part("Hilt", hilt: true), Part("Blade") });
            var part = run.inventory.equippedWeapons[1];
            avatar.sparks.Lose(2);
            Enter<SmithState>().Init(Done);
            var panel = Get<List<SmithPanelView>>(Open<SmithActivityView>(map.GetComponentInChildren<SmithState>()), "panels")[0];

            Click(panel, "upgradeButton");
            Click(panel, "repairButton");
            Assert.Equal((3, false, 4), (part.durability.amount, part.isUpgraded, (int)avatar.sparks));

            avatar.sparks.Gain(6);
            Click(panel, "upgradeButton");
            Click(panel, "upgradeButton");
            Assert.Equal((4, 5), (part.durability.max, (int)avatar.sparks));
            NoErrors();
        }

        // ---- J14 rubble ----

        [Fact]
        public void RubbleGivesFiveCoinsThenClearsAtFourteen()
        {
            Boot();
            var cell = new Cell { coords = Vector2Int.zero, activity = Activity(ActivityType.Rubble) };
            run.grid = new CityMap { width = 1, height = 1, cells = new List<Cell> { cell } };
            run.sandController = new SandController { numTurnsToWait = 100, sandChanceDeck = new Deck<float>(1) };
            Set(map.GetComponentInChildren<RubbleState>(), "techAmountDeck", new[] { 9 });

            Enter<RubbleState>().Init(Done);
            PlayerLoopRunner.RunFrames(2);
            Assert.Equal((1, 15, 5), (done, (int)avatar.coins, cell.GetActivityState<RubbleActivityState>().techCollected));
            Assert.NotNull(cell.activity);

            Enter<RubbleState>().Init(Done);
            PlayerLoopRunner.RunFrames(2);
            Assert.Equal((2, 24), (done, (int)avatar.coins));
            Assert.Null(cell.activity);
            PlayerLoopRunner.RunFrames(60);
            NoErrors();
        }

        // ---- J15 relic reward ----

        [Fact]
        public void RelicRewardOffersOneRarityAndEquipsTheChoice()
        {
            Boot();
            toolbox.relicPool.Add(Relic("Minor", RelicRarity.Minor));
            toolbox.relicPool.Add(Relic("MajorA", RelicRarity.Major));
            toolbox.relicPool.Add(Relic("MajorB", RelicRarity.Major));
            toolbox.relicPool.Add(Relic("MajorC", RelicRarity.Major));
            Enter<NewRelicState>().Init(RelicRarity.Major, Done);
            var view = Open<RelicActivityView>(map.GetComponentInChildren<NewRelicState>());
            var choices = Get<List<ChooseRelicView>>(view, "views");

            Assert.Equal(2, choices.Count);
            Assert.All(choices, c => Assert.Equal(RelicRarity.Major, c.relic.rarity));
            var chosen = choices[1].relic;
            Click(choices[1], "chooseButton");
            Assert.Same(chosen, Assert.Single(run.inventory.relics));
            Assert.DoesNotContain(chosen.definition, toolbox.relicPool.allItems);
            Assert.Equal(1, done);
            NoErrors();
        }

        [Fact]
        public void RelicRewardSkipAddsNothing()
        {
            Boot();
            toolbox.relicPool.Add(Relic("Minor", RelicRarity.Minor));
            Enter<NewRelicState>().Init(RelicRarity.Minor, Done);
            var view = Open<RelicActivityView>(map.GetComponentInChildren<NewRelicState>());

            view.skipButton.Confirm();
            Assert.Empty(run.inventory.relics);
            Assert.Single(toolbox.relicPool.allItems);
            Assert.Equal(1, done);
            NoErrors();
        }

        // ---- J16 new ability ----

        [Fact]
        public void NewAbilityGoesIntoTheFirstFreeSlot()
        {
            Boot(init => init.startingWeapons = new List<SwordPartDefinition> { Part("Hilt", hilt: true) });
            toolbox.weaponPool.Add(Part("Blade"));
            toolbox.weaponPool.Add(Part("Edge"));
            Enter<NewAbilityState>().Init(BeastBreaker.Data.WeaponRarity.Common, null, Done);
            var view = Open<NewAbilityActivityView>(map.GetComponentInChildren<NewAbilityState>());

            var offered = view.view2.weaponPart;
            view.chooseButton2.Confirm();
            Assert.Same(offered, run.inventory.equippedWeapons[1]);
            Assert.Equal(1, done);
            NoErrors();
        }

        [Fact]
        public void NewAbilityWithFullSlotsResolvesThroughTheInventory()
        {
            Boot(init => init.startingWeapons = new List<SwordPartDefinition> { Part("Hilt", hilt: true), Part("A"), Part("B"), Part("C"), Part("D") });
            var before = run.inventory.equippedWeapons.ToList();
            foreach (var part in before.Skip(1))
                toolbox.weaponPool.Add((SwordPartDefinition)part.definition);
            toolbox.weaponPool.Add(Part("New"));
            toolbox.weaponPool.Add(Part("Other"));
            var state = Enter<NewAbilityState>();
            state.Init(BeastBreaker.Data.WeaponRarity.Common, null, Done);
            var view = Open<NewAbilityActivityView>(state);
            // Parts not owned come first.
            Assert.DoesNotContain(new[] { view.view1.weaponPart, view.view2.weaponPart }, p => run.DoesOwnWeapon(p.definition));

            view.chooseButton1.Confirm();
            var menu = map.inventory.view;
            RunUntil(() => menu.isOpen, "menu open", 120);
            var newPart = menu.newPartPool.GetAll<DraggableTarget>().Single().currentDraggable.GetComponent<WeaponPartView>().weaponPart;
            Assert.Same(view.view1.weaponPart, newPart);
            Assert.Equal(4, menu.loadoutPool.GetAll<DraggableTarget>().Count);
            // The new part must be placed or trashed before the menu can be continued.
            Assert.False(menu.continueButton.interactable);
            // Cancel restores the run's own list, so its listeners (the HUD) hear it.
            int heard = 0;
            run.inventory.equippedWeapons.onListChanged += () => heard++;
            menu.cancelButton.Confirm();
            RunUntil(() => menu.isClosed && view.isOpen, "back to the choice", 120);
            Assert.Equal(before, run.inventory.equippedWeapons.ToList());
            Assert.True(heard > 0);
            Assert.Equal(0, done);

            // Again, placing the new part on the sideboard.
            view.chooseButton1.Confirm();
            RunUntil(() => menu.isOpen, "menu open again", 120);
            Drag(menu.newPartPool.GetAll<DraggableTarget>().Single().currentDraggable, menu.sidePool.transform.position);
            Assert.True(menu.continueButton.interactable);
            menu.continueButton.Confirm();
            RunUntil(() => done == 1, "done", 120);
            Assert.Same(newPart, run.inventory.sideWeapons[0]);
            Assert.Equal(before, run.inventory.equippedWeapons.ToList());
            Assert.Null(view.view2.weaponPart.baseAbility);
            NoErrors();
        }

        // ---- J17 enhancement ----

        [Fact]
        public void EnhancementPrefersUnownedAndEquipsOnTheHilt()
        {
            Boot(init => init.startingWeapons = new List<SwordPartDefinition> { Part("Hilt", hilt: true) });
            var hilt = run.inventory.equippedWeapons[0];
            foreach (var name in new[] { "A", "B", "C" })
            {
                var owned = Enhancement(name);
                run.inventory.enhancements.Add(new BeastBreaker.Roguelike.Prototype.Enhancement(owned));
                toolbox.enhancementPool.Add(owned);
            }
            toolbox.enhancementPool.Add(Enhancement("New"));
            toolbox.enhancementPool.Add(Enhancement("Other"));
            Enter<NewEnhancementState>().Init(null, Done);
            var view = Open<NewEnhancementActivityView>(map.GetComponentInChildren<NewEnhancementState>());

            Assert.Equal(new[] { "New", "Other" }, new[] { view.view1.nameText.text, view.view2.nameText.text }.OrderBy(n => n));
            view.chooseButton2.Confirm();
            var chosen = run.inventory.enhancements.Last();
            Assert.Equal(view.view2.nameText.text, chosen.displayName);
            Assert.Same(hilt, chosen.weaponPart);
            Assert.Contains(chosen, hilt.enhancements);
            Assert.Same(chosen, chosen.behavior.enhancement);
            Assert.Equal(1, done);
            NoErrors();
        }

        // ---- J19 map inventory and consumables ----

        [Fact]
        public void MapConsumableUseRunsItsMapAbility()
        {
            Boot();
            avatar.Damage(10);
            run.avatar.resets.Lose(2);
            var potion = new Consumable(Consumable("Potion", 4, heal: 6));
            run.inventory.consumables[0] = potion;
            map.OpenConsumables();
            var menu = map.consumablesMenu.view;
            RunUntil(() => menu.isOpen, "menu open", 120);
            var potionView = menu.consumablePool.GetAll<ConsumableView>().Single();
            Assert.Same(potion, potionView.consumable);

            // The view's use button.
            typeof(ConsumableView).GetMethod("OnUse", All).Invoke(potionView, null);
            Assert.Equal(16, avatar.health.amount);
            Assert.Equal(run.avatar.resets.max, run.avatar.resets.amount);
            // Its slot is left empty, as a used-up consumable leaves it: the run keeps three slots.
            Assert.Equal(new Consumable[3], run.inventory.consumables);
            menu.continueButton.Confirm();
            RunUntil(() => menu.isClosed, "menu closed", 120);
            NoErrors();
        }
    }
}
