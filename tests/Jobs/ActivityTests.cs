/*
 * Drives each map activity end to end inside a real run: rest, shop, smith, rubble, relic reward,
 * new ability, enhancement, and the map's inventory and consumables menus. StartAt builds a tier
 * that holds only the spawn, the exit and the requested activities, then starts the run. Each test
 * seeds the toolbox pools with data made by the Card, Relic, Consumable, Part and Enhancement
 * builders, calls Visit to walk onto the activity's cell, and acts through the view's buttons the
 * same way the player would. The test then waits for ChooseLocationState to confirm that control
 * went back to the map, and ends with NoErrors. Private fields of the views and states are reached
 * by name through Get, Set and reflection.
 */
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

namespace Tests.Jobs
{
    /// <summary>
    /// The map activities: the run starts on a tier holding the activity, the player steps onto its cell
    /// so PerformActivityState dispatches it, makes the choices by confirming the view's buttons, and the state hands
    /// back to the map.
    /// </summary>
    public class ActivityTests : RunWorld
    {
        /// <summary>
        /// Reflection flags that reach non-public instance members, such as the view's private
        /// OnUse handler that the consumables test invokes.
        /// </summary>
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        /// <summary>
        /// Shortcut to the run's avatar, whose health, coins, sparks and resets the tests read and
        /// change directly.
        /// </summary>
        AvatarState avatar => runState.avatar;

        // ---- the run and its map ----

        /// <summary>
        /// Starts a run on a tier of the spawn, the exit and the given activities between them (one cell each; an activity
        /// named twice gets two cells), with no sand for the turns a test takes; then runs the intro.
        /// </summary>
        void StartAt(string seed, params ActivityData[] activities)
        {
            MakeActivities();
            TierData tier = Tier("tier1");
            // Only the first two spawn rules of the tier are kept, and one rule is appended for
            // each distinct activity, with the count of times it was passed. For example,
            // StartAt("shop", shop, shop) gives a single shop rule with count 2, so the map gets
            // two shop cells. With no activities passed, only the first two rules remain.
            tier.mapGenerator.spawnRules = tier.mapGenerator.spawnRules.Take(2).Concat(activities.GroupBy(a => a).Select(g => Rule(g.Key, g.Count(), 1, 4, 0, 2))).ToList();
            tier.mapGenerator.sandControllerConfig.numTurnsToWait = 100;
            StartRun(seed, tier);
            RunIntro();
        }

        // ---- data, as the game's assets hold it ----

        static NettleCardDefinition Card(string name)
        {
            // The asset name and the display name are set to the same string, because the tests
            // later find items by displayName.
            var card = ScriptableObject.CreateInstance<NettleCardDefinition>();
            card.name = card.displayName = name;
            card.rarity = NettleCardRarity.Common;
            card.icon = Icon();
            return card;
        }

        static RelicDefinition Relic(string name, RelicRarity rarity, int cost = 5)
        {
            // The shop cost defaults to 5 when no cost is given; the shop tests pass explicit
            // costs so that coin totals can be traced.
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
            // The ability prefab carries a MapAbilityRunner plus two child effects, so using the
            // consumable on the map heals by `heal` (0 by default) and restores resets in full, as
            // the consumables test checks.
            consumable.ability = UiPrefab<ConsumableAbility>(ability =>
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
            part.abilityPrefab = UiPrefab<SwordAbility>();
            return part;
        }

        static EnhancementDefinition Enhancement(string name)
        {
            var enhancement = ScriptableObject.CreateInstance<EnhancementDefinition>();
            enhancement.name = enhancement.displayName = name;
            enhancement.icon = Icon();
            enhancement.behaviorPrefab = UiPrefab<EnhancementBehavior>();
            return enhancement;
        }

        // ---- driving ----

        /// <summary>Steps onto the activity's cell; PerformActivityState hands over to the state, whose view opens.</summary>
        TView Visit<TState, TView>(ActivityData activity) where TView : OpenCloseView
        {
            // Walking onto the cell makes PerformActivityState hand control to the activity's
            // state. The state component is then looked up under the map, and Open waits until its
            // private "view" field reports isOpen.
            WalkOnto(CellOf(activity));
            return Open<TView>(map.GetComponentInChildren<TState>());
        }

        /// <summary>Runs frames until the state's view is open (its intro narrative and loads finished).</summary>
        static TView Open<TView>(object state) where TView : OpenCloseView
        {
            // The view is read from the state's non-public field named "view", so the state type
            // must keep a field with that name.
            var view = Get<TView>(state, "view");
            // Fails with the view's type name in the message if the view is not open within the
            // limit of 120.
            RunUntil(() => view.isOpen, typeof(TView).Name + " open", 120);
            PlayerLoopRunner.RunFrames(3);
            return view;
        }

        /// <summary>The player's drag of an item with the pointer, dropped on a point of the menu; the pointer is on the run's camera screen.</summary>
        void Drag(Draggable draggable, Vector3 to)
        {
            // The event has no EventSystem. Its position starts at the draggable's current screen
            // point, found through the run's camera, so the press lands on the item itself.
            var pointer = new UnityEngine.EventSystems.PointerEventData(null) { position = run.camera.WorldToScreenPoint(draggable.transform.position) };
            draggable.OnPointerDown(pointer);
            // The same event object is moved to the target's screen point before OnDrag and
            // OnPointerUp, so the drop happens at `to`.
            pointer.position = run.camera.WorldToScreenPoint(to);
            draggable.OnDrag(pointer);
            draggable.OnPointerUp(pointer);
        }

        /// <summary>The player's click on a button.</summary>
        static void Click(object owner, string button) => Get<ToggleButton>(owner, button).Confirm();

        /// <summary>
        /// Reads the text of a non-public TMP_Text field on any view, such as "costText" or
        /// "repairText".
        /// </summary>
        static string Text(object owner, string field) => Get<TMP_Text>(owner, field).text;

        /// <summary>The map HUD's buttons (in the Run scene) open the map's inventory and consumables menus.</summary>
        MapHudView hud => Get<MapHudView>(run.ui, "mapHudView");

        // ---- Rest ----

        [Fact]
        public void RestHealsAThirdOfMaxRoundedUpThenContinues()
        {
            var rest = Activity(ActivityType.Rest);
            StartAt("rest", rest);
            toolbox.cardPool.Add(Card("Arrows"));
            toolbox.cardPool.Add(Card("Heal"));
            // Damaging by 12 leaves 8 of 20. A third of 20 is 6.67, rounded up to 7, so the
            // preview reads 8 -> 15.
            avatar.Damage(12);
            var view = Visit<RestState, RestActivityView>(rest);

            Assert.Equal("Restore 33% of max health", Text(view, "restoreHealthExplanationText"));
            Assert.Equal("(8 health -> 15 health)", Text(view, "restoreHealthEffectText"));
            // Continue stays disabled until a choice is made.
            Assert.False(Get<ToggleButton>(view, "continueButton").interactable);
            Click(view, "restoreHealthButton");

            Assert.Equal(15, avatar.health.amount);
            // A second click on the heal changes nothing: only one choice can be made at the site.
            Click(view, "restoreHealthButton");
            Assert.Equal(15, avatar.health.amount);
            Click(view, "continueButton");
            RunUntilState<ChooseLocationState>();
            // Once the activity is finished, no grid cell still holds it.
            Assert.DoesNotContain(runState.grid.cells, c => c.activity == rest);
            NoErrors();
        }

        [Fact]
        public void RestAtFullHealthOffersFiveMaxHealthAndHealCapsAtMax()
        {
            var rest = Activity(ActivityType.Rest);
            // Passing the same rest twice gives two rest cells, so the second visit below reaches
            // a fresh site.
            StartAt("rest-max", rest, rest);
            toolbox.cardPool.Add(Card("Arrows"));
            toolbox.cardPool.Add(Card("Heal"));
            var view = Visit<RestState, RestActivityView>(rest);
            // At full health the restore-health choice is hidden, and gaining 5 max health is
            // offered instead.
            Assert.False(Get<Transform>(view, "restoreHealthChoice").gameObject.activeSelf);
            Assert.Equal("(20 max health -> 25 max health)", Text(view, "gainMaxHealthEffectText"));
            Click(view, "gainMaxHealthButton");
            // Gaining max health also raises current health by the same 5, giving 25 of 25.
            Assert.Equal((25, 25), (avatar.health.amount, avatar.health.max));
            Click(view, "continueButton");
            RunUntilState<ChooseLocationState>();

            // One short of max, at the second rest site: the preview and the heal stop at max.
            avatar.Damage(1);
            // At 24 of 25, a third of 25 rounds up to 9, but the preview and the heal both stop at
            // the max of 25.
            view = Visit<RestState, RestActivityView>(rest);
            Assert.Equal("(24 health -> 25 health)", Text(view, "restoreHealthEffectText"));
            Click(view, "restoreHealthButton");
            Assert.Equal(25, avatar.health.amount);
            NoErrors();
        }

        [Fact]
        public void RestCardChoiceAddsThePickedCommonCardOnly()
        {
            var rest = Activity(ActivityType.Rest);
            StartAt("rest-card", rest);
            toolbox.cardPool.Add(Card("Arrows"));
            toolbox.cardPool.Add(Card("Heal"));
            var view = Visit<RestState, RestActivityView>(rest);
            var cardB = Get<NettleDeckCardView>(view, "nettleCardB");
            // The second of the two offered cards is picked. The assertions below check that only
            // this card joins the deck and that the heal and max-health choices are now closed.
            cardB.toggleButton.Confirm();

            Assert.Single(avatar.nettleDeck);
            Assert.Same(Get<NettleCard>(cardB, "card"), avatar.nettleDeck[0]);
            // Taking a card uses up the site's one choice, so the heal button is no longer
            // interactable and max health stays at 20.
            Assert.False(Get<ToggleButton>(view, "restoreHealthButton").interactable);
            Assert.Equal(20, avatar.health.max);
            NoErrors();
        }

        [Fact]
        public void RestChoiceStaysMadeAfterTheMapInventoryIsViewed()
        {
            var rest = Activity(ActivityType.Rest);
            // The starting loadout is a hilt plus one blade, so the inventory menu has a part in
            // the strike slot and one in the loadout.
            startingItems = init => init.startingWeapons = new List<SwordPartDefinition> { Part("Hilt", hilt: true), Part("Blade") };
            StartAt("rest-inventory", rest);
            toolbox.cardPool.Add(Card("Arrows"));
            toolbox.cardPool.Add(Card("Heal"));
            avatar.Damage(5);
            var view = Visit<RestState, RestActivityView>(rest);
            // Card A is chosen before the inventory is opened, which uses up the site's choice.
            Get<NettleDeckCardView>(view, "nettleCardA").toggleButton.Confirm();

            // The map HUD's inventory button shows the loadout; the menu's continue: the rest site opens again.
            Click(hud, "inventoryButton");
            var menu = map.inventory.view;
            RunUntil(() => menu.isOpen, "menu open", 120);
            // The strike slot shows the hilt, which is equipped weapon 0.
            Assert.Same(runState.inventory.equippedWeapons[0], menu.strikeSlot.currentDraggable.GetComponent<WeaponPartView>().weaponPart);
            var slots = menu.loadoutPool.GetAll<DraggableTarget>();
            // The loadout pool has four targets, and the blade, equipped weapon 1, sits in the
            // first of them.
            Assert.Equal(4, slots.Count);
            Assert.Same(runState.inventory.equippedWeapons[1], slots[0].currentDraggable.GetComponent<WeaponPartView>().weaponPart);
            // When the menu is opened from the HUD it has no cancel button, only continue.
            Assert.False(menu.cancelButton.gameObject.activeSelf);
            menu.continueButton.Confirm();
            RunUntil(() => menu.isClosed && view.isOpen, "back to the rest site", 120);
            // Health was 15 after Damage(5). A heal here would have raised it, and card B would
            // have made the deck two cards, so (15, 1) shows the choice made before the inventory
            // still holds.
            Click(view, "restoreHealthButton");
            Get<NettleDeckCardView>(view, "nettleCardB").toggleButton.Confirm();
            Assert.Equal((15, 1), (avatar.health.amount, avatar.nettleDeck.Count));
            Click(view, "continueButton");
            RunUntilState<ChooseLocationState>();
            NoErrors();
        }

        // ---- Shop ----

        [Fact]
        public void ShopSellsARelicForCoinsAndTheNextShopShowsItsOwnItems()
        {
            var shop = Activity(ActivityType.Shop);
            StartAt("shop", shop, shop);
            // The run starts with 10 coins, as the first dig in the rubble tests (10 -> 15) also
            // shows. "Cheap" at 4 is affordable and "Dear" at 15 is not.
            var cheap = Relic("Cheap", RelicRarity.Minor, 4);
            toolbox.relicPool.Add(cheap);
            toolbox.relicPool.Add(Relic("Dear", RelicRarity.Minor, 15));
            // A Major relic is in the pool but the shop offers only the two Minor ones, as the
            // next assertion checks.
            toolbox.relicPool.Add(Relic("Major", RelicRarity.Major, 1));
            var view = Visit<ShopState, ShopActivityView>(shop);
            var panels = Get<List<PurchasePanelView>>(view, "relicPanels");

            Assert.Equal(new[] { "Cheap", "Dear" }, panels.Select(p => p.relic.displayName).OrderBy(n => n));
            var dear = panels.Single(p => p.relic.displayName == "Dear");
            Assert.Equal("$15", Text(dear, "costText"));
            // The purchase is refused because 15 is more than 10, and the coins stay at 10.
            Click(dear, "purchaseButton");
            Assert.Equal(10, (int)avatar.coins);

            // 10 - 4 = 6. The relic goes to the inventory and leaves the pool, and its panel is
            // removed, leaving one panel.
            Click(panels.Single(p => p.relic.displayName == "Cheap"), "purchaseButton");
            Assert.Equal(6, (int)avatar.coins);
            Assert.Equal("Cheap", Assert.Single(runState.inventory.relics).displayName);
            Assert.DoesNotContain(cheap, toolbox.relicPool.allItems);
            Assert.Single(panels);
            Click(view, "continueButton");
            RunUntilState<ChooseLocationState>();

            // The next shop's consumable comes on the panel the sold relic left: it shows the consumable and its price.
            toolbox.consumablePool.Add(Consumable("Potion", 3));
            view = Visit<ShopState, ShopActivityView>(shop);
            var potion = Assert.Single(Get<List<PurchasePanelView>>(view, "consumablePanels"));
            // The consumable's panel shows the name and price, and its relic view is hidden.
            Assert.Equal(("Potion", "$3", false), (potion.consumable.displayName, Text(potion, "costText"), Get<RelicView>(potion, "relicView").gameObject.activeSelf));
            Click(potion, "purchaseButton");
            // 6 - 3 = 3 coins after the potion.
            Assert.Equal(3, (int)avatar.coins);
            Assert.Equal("Potion", runState.inventory.consumables[0].displayName);
            Click(view, "continueButton");
            RunUntilState<ChooseLocationState>();
            NoErrors();
        }

        [Fact]
        public void ShopConsumableNeedsCoinsAndAFreeSlot()
        {
            var shop = Activity(ActivityType.Shop);
            StartAt("shop-slots", shop);
            toolbox.consumablePool.Add(Consumable("Potion", 4));
            toolbox.consumablePool.Add(Consumable("Elixir", 11));
            var view = Visit<ShopState, ShopActivityView>(shop);
            var panels = Get<List<PurchasePanelView>>(view, "consumablePanels");
            PurchasePanelView Panel(string name) => panels.Single(p => p.consumable.displayName == name);

            // The Elixir at 11 is refused with 10 coins; the Potion at 4 then leaves 6 and takes
            // consumable slot 0.
            Click(Panel("Elixir"), "purchaseButton");
            Assert.Equal(10, (int)avatar.coins);
            Click(Panel("Potion"), "purchaseButton");
            Assert.Equal(6, (int)avatar.coins);
            Assert.Equal("Potion", runState.inventory.consumables[0].displayName);

            // With every consumable slot taken the offer stays shut, whatever the coins.
            avatar.coins.Gain(20);
            // Slots 1 and 2 are filled here, so together with the Potion in slot 0 all three slots
            // are taken. Coins go 6 + 20 + 1 = 27.
            runState.inventory.consumables[1] = new Consumable(Consumable("A", 1));
            runState.inventory.consumables[2] = new Consumable(Consumable("B", 1));
            avatar.coins.Gain(1);
            Click(Panel("Elixir"), "purchaseButton");
            // With 27 coins the Elixir at 11 is affordable, but with no free slot the purchase is
            // refused and the coins stay at 27.
            Assert.Equal(27, (int)avatar.coins);
            NoErrors();
        }

        // ---- Smith ----

        [Fact]
        public void SmithRepairsAndUpgradesForSparks()
        {
            var smith = Activity(ActivityType.Smith);
            startingItems = init => init.startingWeapons = new List<SwordPartDefinition> { Part("Hilt", hilt: true), Part("Blade") };
            StartAt("smith", smith);
            // Equipped weapon 1 is the blade; the hilt at index 0 gets no smith panel, so there is
            // a single panel.
            var part = runState.inventory.equippedWeapons[1];
            // Durability goes from 3 to 1, so one repair is possible.
            part.LoseDurability(2);
            var view = Visit<SmithState, SmithActivityView>(smith);
            var panel = Assert.Single(Get<List<SmithPanelView>>(view, "panels"));

            Assert.Same(part, panel.weaponPart);
            Assert.Equal("Repair (1 spark)", Text(panel, "repairText"));
            Click(panel, "repairButton");
            // One repair adds 1 durability (1 -> 2) for 1 spark (6 -> 5).
            Assert.Equal((2, 5), (part.durability.amount, (int)avatar.sparks));
            Click(panel, "upgradeButton");
            // The upgrade costs 5 sparks (5 -> 0) and raises both max durability (3 -> 4) and
            // current durability (2 -> 3).
            Assert.Equal((3, 4, true, 0), (part.durability.amount, part.durability.max, part.isUpgraded, (int)avatar.sparks));
            Click(view, "continueButton");
            RunUntilState<ChooseLocationState>();
            NoErrors();
        }

        [Fact]
        public void SmithRefusesWithoutSparksAtFullDurabilityOrOnceUpgraded()
        {
            var smith = Activity(ActivityType.Smith);
            startingItems = init => init.startingWeapons = new List<SwordPartDefinition> { Part("Hilt", hilt: true), Part("Blade") };
            StartAt("smith-refuse", smith);
            var part = runState.inventory.equippedWeapons[1];
            // Sparks go from 6 to 4, which is below the upgrade's cost of 5.
            avatar.sparks.Lose(2);
            var panel = Get<List<SmithPanelView>>(Visit<SmithState, SmithActivityView>(smith), "panels")[0];

            Click(panel, "upgradeButton");
            Click(panel, "repairButton");
            // The upgrade is refused for lack of sparks, and the repair is refused because
            // durability is already full at 3, so nothing changes.
            Assert.Equal((3, false, 4), (part.durability.amount, part.isUpgraded, (int)avatar.sparks));

            avatar.sparks.Gain(6);
            Click(panel, "upgradeButton");
            // After one upgrade (10 -> 5 sparks, max 4), the second click is refused because the
            // part is already upgraded, and the sparks stay at 5.
            Click(panel, "upgradeButton");
            Assert.Equal((4, 5), (part.durability.max, (int)avatar.sparks));
            NoErrors();
        }

        // ---- Rubble ----

        [Fact]
        public void RubbleGivesFiveCoinsThenClearsAtFourteenAndEachDigIsRecorded()
        {
            var rubble = Activity(ActivityType.Rubble, clearOnComplete: false);
            StartAt("rubble", rubble);
            // The rubble state's private deck is replaced with a single 9, so the second dig's
            // amount is known.
            Set(map.GetComponentInChildren<RubbleState>(), "techAmountDeck", new[] { 9 });
            var cell = CellOf(rubble);

            WalkOnto(cell);
            // The first dig gives 5 coins (10 -> 15), and the heap stays on its cell because the
            // activity is created with clearOnComplete false.
            RunUntil(() => avatar.coins == 15, "the first dig", 300);
            RunUntilState<ChooseLocationState>();
            Assert.Equal(5, cell.GetActivityState<RubbleActivityState>().techCollected);
            Assert.Same(rubble, cell.activity);

            // Off the heap, then onto it again.
            Step(VoHelp2D.orthDirs.First(d => runState.grid.GetCell(cell.coords + d) is Cell c && c.activity == null));
            // The step goes to the first orthogonal neighbour that exists and holds no activity,
            // so leaving the heap triggers nothing else.
            RunUntil(() => runState.avatarCoords != cell.coords, "off the heap", 300);
            RunUntilState<ChooseLocationState>();
            WalkOnto(cell);
            RunUntil(() => avatar.coins == 24, "the second dig", 300);
            RunUntilState<ChooseLocationState>();
            Assert.Null(cell.activity);
            Assert.Equal(new[] { ActivityType.Rubble, ActivityType.Rubble }, runState.activitiesPerformed);
            NoErrors();
        }

        [Fact]
        public void RubbleWithNoDeckSetInTheInspectorGivesOneToFourOnALaterDig()
        {
            var rubble = Activity(ActivityType.Rubble, clearOnComplete: false);
            StartAt("rubble-no-deck", rubble);
            var cell = CellOf(rubble);

            WalkOnto(cell);
            RunUntil(() => avatar.coins == 15, "the first dig", 300);
            RunUntilState<ChooseLocationState>();
            // The avatar steps off onto a neighbour with no activity, so the walk back onto the
            // heap counts as a new visit.
            Step(VoHelp2D.orthDirs.First(d => runState.grid.GetCell(cell.coords + d) is Cell c && c.activity == null));
            RunUntil(() => runState.avatarCoords != cell.coords, "off the heap", 300);
            RunUntilState<ChooseLocationState>();
            WalkOnto(cell);
            // Waiting on the second recorded activity, rather than on a coin total, because the
            // amount is not fixed here.
            RunUntil(() => runState.activitiesPerformed.Count == 2, "the second dig", 300);
            RunUntilState<ChooseLocationState>();
            // The inspector's empty deck falls back to 1 to 4.
            Assert.InRange(avatar.coins.amount, 16, 19);
            // The first dig of 5 plus at most 4 stays below the 5 + 9 = 14 that cleared the heap
            // in the test above, so the heap remains.
            Assert.Same(rubble, cell.activity);
            NoErrors();
        }

        // ---- Relic reward ----

        [Fact]
        public void RelicRewardOffersOneRarityAndEquipsTheChoice()
        {
            var reward = Activity(ActivityType.MajorRelic);
            StartAt("relic", reward);
            toolbox.relicPool.Add(Relic("Minor", RelicRarity.Minor));
            toolbox.relicPool.Add(Relic("MajorA", RelicRarity.Major));
            toolbox.relicPool.Add(Relic("MajorB", RelicRarity.Major));
            toolbox.relicPool.Add(Relic("MajorC", RelicRarity.Major));
            var view = Visit<NewRelicState, RelicActivityView>(reward);
            var choices = Get<List<ChooseRelicView>>(view, "views");

            // Only the three Major relics match a MajorRelic reward, and two of them are offered.
            Assert.Equal(2, choices.Count);
            Assert.All(choices, c => Assert.Equal(RelicRarity.Major, c.relic.rarity));
            var chosen = choices[1].relic;
            Click(choices[1], "chooseButton");
            Assert.Same(chosen, Assert.Single(runState.inventory.relics));
            // The chosen relic's definition is removed from the pool, so it cannot be offered
            // again.
            Assert.DoesNotContain(chosen.definition, toolbox.relicPool.allItems);
            RunUntilState<ChooseLocationState>();
            NoErrors();
        }

        [Fact]
        public void RelicRewardSkipAddsNothing()
        {
            var reward = Activity(ActivityType.MinorRelic);
            StartAt("relic-skip", reward);
            toolbox.relicPool.Add(Relic("Minor", RelicRarity.Minor));
            var view = Visit<NewRelicState, RelicActivityView>(reward);

            // Skipping takes nothing, so the single Minor relic stays in the pool.
            view.skipButton.Confirm();
            Assert.Empty(runState.inventory.relics);
            Assert.Single(toolbox.relicPool.allItems);
            RunUntilState<ChooseLocationState>();
            NoErrors();
        }

        // ---- New ability ----

        [Fact]
        public void NewAbilityGoesIntoTheFirstFreeSlot()
        {
            var ability = Activity(ActivityType.Ability);
            startingItems = init => init.startingWeapons = new List<SwordPartDefinition> { Part("Hilt", hilt: true) };
            StartAt("ability", ability);
            toolbox.weaponPool.Add(Part("Blade"));
            toolbox.weaponPool.Add(Part("Edge"));
            var view = Visit<NewAbilityState, NewAbilityActivityView>(ability);

            var offered = view.view2.weaponPart;
            view.chooseButton2.Confirm();
            // With only the hilt equipped, the chosen part fills index 1, the first free slot.
            Assert.Same(offered, runState.inventory.equippedWeapons[1]);
            RunUntilState<ChooseLocationState>();
            NoErrors();
        }

        [Fact]
        public void RareAbilityOffersRareParts()
        {
            var ability = Activity(ActivityType.RareAbility);
            StartAt("rare-ability", ability);
            toolbox.weaponPool.Add(Part("Blade"));
            foreach (var name in new[] { "Rare Blade", "Rare Edge" })
            {
                var part = Part(name);
                part.rarity = BeastBreaker.Data.WeaponRarity.Rare;
                toolbox.weaponPool.Add(part);
            }
            var view = Visit<NewAbilityState, NewAbilityActivityView>(ability);

            // Both offers are Rare even though a common Blade is in the pool.
            Assert.All(new[] { view.view1.weaponPart, view.view2.weaponPart }, part => Assert.Equal(BeastBreaker.Data.WeaponRarity.Rare, part.rarity));
            NoErrors();
        }

        [Fact]
        public void NewAbilityWithFullSlotsResolvesThroughTheInventory()
        {
            var ability = Activity(ActivityType.Ability);
            // The hilt plus four parts leaves no free slot, so taking a new part opens the
            // inventory menu.
            startingItems = init => init.startingWeapons = new List<SwordPartDefinition> { Part("Hilt", hilt: true), Part("A"), Part("B"), Part("C"), Part("D") };
            StartAt("ability-full", ability);
            var before = runState.inventory.equippedWeapons.ToList();
            foreach (var part in before.Skip(1))
                toolbox.weaponPool.Add((SwordPartDefinition)part.definition);
            toolbox.weaponPool.Add(Part("New"));
            toolbox.weaponPool.Add(Part("Other"));
            var view = Visit<NewAbilityState, NewAbilityActivityView>(ability);
            // Parts not owned come first.
            Assert.DoesNotContain(new[] { view.view1.weaponPart, view.view2.weaponPart }, p => runState.DoesOwnWeapon(p.definition));

            view.chooseButton1.Confirm();
            var menu = map.inventory.view;
            RunUntil(() => menu.isOpen, "menu open", 120);
            // The menu holds the chosen part in a single new-part target, apart from the four
            // loadout targets.
            var newPart = menu.newPartPool.GetAll<DraggableTarget>().Single().currentDraggable.GetComponent<WeaponPartView>().weaponPart;
            Assert.Same(view.view1.weaponPart, newPart);
            Assert.Equal(4, menu.loadoutPool.GetAll<DraggableTarget>().Count);
            // The new part must be placed or trashed before the menu can be continued.
            Assert.False(menu.continueButton.interactable);
            // Cancel restores the run's own list, so its listeners (the HUD) hear it.
            int heard = 0;
            // Counts list-change events on the run's own list, to show that cancelling goes
            // through it.
            runState.inventory.equippedWeapons.onListChanged += () => heard++;
            menu.cancelButton.Confirm();
            RunUntil(() => menu.isClosed && view.isOpen, "back to the choice", 120);
            // After cancelling, the equipped list holds the same parts in the same order, and the
            // run is still on NewAbilityState with its choice view open.
            Assert.Equal(before, runState.inventory.equippedWeapons.ToList());
            Assert.True(heard > 0);
            Assert.IsType<NewAbilityState>(Top());

            // Again, placing the new part on the sideboard.
            view.chooseButton1.Confirm();
            RunUntil(() => menu.isOpen, "menu open again", 120);
            // The new part is dragged onto the sideboard's position, which enables continue.
            Drag(menu.newPartPool.GetAll<DraggableTarget>().Single().currentDraggable, menu.sidePool.transform.position);
            Assert.True(menu.continueButton.interactable);
            menu.continueButton.Confirm();
            RunUntilState<ChooseLocationState>();
            // The part ends up on the sideboard and the loadout is unchanged.
            Assert.Same(newPart, runState.inventory.sideWeapons[0]);
            Assert.Equal(before, runState.inventory.equippedWeapons.ToList());
            // The offer that was not chosen has no base ability.
            Assert.Null(view.view2.weaponPart.baseAbility);
            NoErrors();
        }

        // ---- Enhancement ----

        [Fact]
        public void EnhancementPrefersUnownedAndEquipsOnTheHilt()
        {
            var enhancement = Activity(ActivityType.Enhancement);
            startingItems = init => init.startingWeapons = new List<SwordPartDefinition> { Part("Hilt", hilt: true) };
            StartAt("enhancement", enhancement);
            var hilt = runState.inventory.equippedWeapons[0];
            foreach (var name in new[] { "A", "B", "C" })
            {
                var owned = Enhancement(name);
                // A, B and C are owned and also in the pool, so the two offers should be New and
                // Other.
                runState.inventory.enhancements.Add(new BeastBreaker.Roguelike.Prototype.Enhancement(owned));
                toolbox.enhancementPool.Add(owned);
            }
            toolbox.enhancementPool.Add(Enhancement("New"));
            toolbox.enhancementPool.Add(Enhancement("Other"));
            var view = Visit<NewEnhancementState, NewEnhancementActivityView>(enhancement);

            Assert.Equal(new[] { "New", "Other" }, new[] { view.view1.nameText.text, view.view2.nameText.text }.OrderBy(n => n));
            view.chooseButton2.Confirm();
            var chosen = runState.inventory.enhancements.Last();
            Assert.Equal(view.view2.nameText.text, chosen.displayName);
            // The chosen enhancement is attached to the hilt, is listed in the hilt's
            // enhancements, and its behavior points back to it.
            Assert.Same(hilt, chosen.weaponPart);
            Assert.Contains(chosen, hilt.enhancements);
            Assert.Same(chosen, chosen.behavior.enhancement);
            RunUntilState<ChooseLocationState>();
            NoErrors();
        }

        // ---- Map inventory and consumables ----

        [Fact]
        public void MapConsumablesMenuShowsEverySlotAndAUseRunsItsMapAbility()
        {
            StartAt("consumables");
            // Health drops from 20 to 10, so the potion's heal of 6 gives 16.
            avatar.Damage(10);
            // Two resets are removed so that the full restore has a visible effect.
            avatar.resets.Lose(2);
            // The run carries three consumables, one in each of its slots.
            var potion = new Consumable(Consumable("Potion", 4, heal: 6));
            runState.inventory.consumables[0] = new Consumable(Consumable("Tonic", 4));
            runState.inventory.consumables[1] = new Consumable(Consumable("Salve", 4));
            runState.inventory.consumables[2] = potion;
            Click(hud, "consumablesButton");
            var menu = map.consumablesMenu.view;
            RunUntil(() => menu.isOpen, "menu open", 120);
            // The menu has one drag target for each of the three consumable slots.
            Assert.Equal(3, menu.inventoryPool.GetAll<ConsumableDragTarget>().Count);
            var potionView = menu.consumablePool.GetAll<ConsumableView>().Single(v => v.consumable == potion);

            // The view's use button.
            typeof(ConsumableView).GetMethod("OnUse", All).Invoke(potionView, null);
            // 10 + 6 = 16 from the heal effect, and the resets effect brings resets back to max.
            Assert.Equal(16, avatar.health.amount);
            Assert.Equal(avatar.resets.max, avatar.resets.amount);
            // Its slot is left empty, as a used-up consumable leaves it: the run keeps three slots.
            Assert.Equal(3, runState.inventory.consumables.Count);
            // The used consumable's slot becomes null rather than being removed, so the list still
            // has three entries.
            Assert.Null(runState.inventory.consumables[2]);
            menu.continueButton.Confirm();
            RunUntilState<ChooseLocationState>();
            // Continue closes the menu, and the map returns to choosing a location.
            Assert.True(menu.isClosed);
            NoErrors();
        }
    }
}
