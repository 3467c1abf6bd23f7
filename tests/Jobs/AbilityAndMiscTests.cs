/*
 * Tests that drive the game's weapon abilities, battle consumables, nettle cards, narrative
 * buckets, music, tooltips, debug tools and scoring pin. Each test starts the game through the
 * RunWorld base (StartGame or StartRunOnMap) and builds the objects it needs in fresh additive
 * scenes using the helper builders at the bottom of the class. It then advances frames with
 * PlayerLoopRunner, asserts on the resulting state, and usually ends with NoErrors. The helpers
 * assemble by hand what scenes and prefabs would hold, filling non-public fields with Set and
 * reading them with Get. Every prefab builder raises PlayerLoopRunner.buildingPrefabs for as long
 * as it constructs and lowers it before returning. The static TooltipData.disableTooltips flag is
 * shared across tests, which is why the constructor resets it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker;
using BeastBreaker.Battle;
using BeastBreaker.Battle.Consumables;
using BeastBreaker.Beasts;
using BeastBreaker.Data;
using BeastBreaker.DebugTools;
using BeastBreaker.Dialogue;
using BeastBreaker.Player;
using BeastBreaker.Player.Abilities;
using BeastBreaker.Player.Abilities.Events;
using BeastBreaker.Player.Weapons;
using BeastBreaker.Resources;
using BeastBreaker.Roguelike.Narrative;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Roguelike.Prototype.Abilities;
using BeastBreaker.Roguelike.Prototype.Abilities.Conditions;
using BeastBreaker.Roguelike.Prototype.Controllers;
using BeastBreaker.Roguelike.RogueMovement;
using BeastBreaker.Scoring;
using BeastBreaker.UI;
using Data.Nettle;
using FMODUnity;
using Galnefen;
using Galnefen.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Avatar = BeastBreaker.Player.Avatar;
using Boot = Host.Boot;

namespace Tests.Jobs
{
    /// <summary>
    /// Weapon abilities, battle consumables, nettle cards, narrative, music,
    /// tooltips, debug tools and the scoring pin, each through the game's own code.
    /// </summary>
    public class AbilityAndMiscTests : RunWorld
    {
        // The battle turns tooltips off; each test starts with them on.
        public AbilityAndMiscTests() => TooltipData.disableTooltips = false;

        // ---- Weapon abilities ----

        [Fact]
        public void AbilityStartRunsOnlyTheEffectsWhoseConditionsPass()
        {
            StartGame();
            var avatar = BuildAvatar();
            // The ability is a Self-moving sword ability whose OnAbilityStart child listens for
            // the start event. Each BlockEffect under it is named after its block amount, and the
            // amounts are powers of two, so the avatar's final block shows exactly which effects
            // ran.
            var part = BuildSwordPart(AbilityMovementType.Self, ability =>
            {
                var onStart = Child(ability.transform, "OnAbilityStart");
                onStart.AddComponent<AbilityStartEvent>();
                // All mode with one passing and one failing condition: the effect is held back and
                // adds nothing.
                BlockEffect(onStart, 1, BattleAbilityEffect.ConditionMode.All, Pass(), Fail());
                // Any mode needs only one passing condition, so this effect adds 2.
                BlockEffect(onStart, 2, BattleAbilityEffect.ConditionMode.Any, Pass(), Fail());
                // With no conditions, All mode is satisfied and this effect adds 4.
                BlockEffect(onStart, 4, BattleAbilityEffect.ConditionMode.All);
                // A failing condition marked opposite counts as passing, so this effect adds 8.
                BlockEffect(onStart, 8, BattleAbilityEffect.ConditionMode.All, Fail(opposite: true));
                // a block condition holds the effect back at ability start, where there is no projectile
                BlockEffect(onStart, 16, BattleAbilityEffect.ConditionMode.All);
                // BlockEffect names each effect's object "Block" plus its amount, which is how
                // this lookup finds the 16 effect so a block-amount condition can be attached to
                // it.
                var blockAbove = onStart.transform.Find("Block16").gameObject.AddComponent<BlockAmountCondition>();
                blockAbove.comparison = BattleAbilityCondition.CompareOp.Greater;
                blockAbove.threshold = 100;
                // a Self ability has no launch sound: the effect reads the sound settings and plays nothing
                Child(onStart.transform, "Sound").AddComponent<BeastBreaker.Player.Abilities.Effects.PlayLaunchSoundEffect>();
            });
            var ability = part.ability;
            // Inertia gained before Initialize does not survive it: the assertion below expects
            // Initialize to leave an amount of 0 out of a max of 5.
            Run(ability.inertia.Gain(3));
            ability.GetComponent<BattleAbilityRunner>().Initialize(avatar, part);
            Assert.Equal((0, 5), (ability.inertia.amount, ability.inertia.max));

            // Readying and then starting the ability fires the start event. The two frames let the
            // queued effects resolve before block is read.
            Run(avatar.ReadyAbility(ability));
            Run(avatar.StartAbility());
            PlayerLoopRunner.RunFrames(2);
            // The 1 and 16 effects are held back, so the block is 2 + 4 + 8 = 14.
            Assert.Equal(2 + 4 + 8, avatar.entity.block.amount);

            // Unreadying stops the listeners: a later ability start adds nothing.
            Run(avatar.UnreadyAbility(ability));
            Run(avatar.StartAbility());
            PlayerLoopRunner.RunFrames(2);
            // The block is still 14. The display name comes from the SwordPartDefinition built in
            // BuildSwordPart.
            Assert.Equal(14, avatar.entity.block.amount);
            Assert.Equal("Test Blade", ability.displayName);
            NoErrors();
        }

        [Fact]
        public void ProjectileAbilityLoadsOneProjectilePerWholeChargeStepInACone()
        {
            StartGame();
            var avatar = BuildAvatar();
            // The arrow prefab carries fresh shoot modifications for the ability to fill in, plus
            // a child sprite that stays hidden while the arrow is loaded and is shown when the
            // ability starts.
            var projectilePrefab = Prefab(() =>
            {
                var arrow = new GameObject("Arrow").AddComponent<Projectile>();
                arrow.shootModifications = new Projectile.ShootModifications();
                Child(arrow.transform, "Sprite").AddComponent<SpriteRenderer>();
                return arrow;
            });
            // Charge repeat mode loads one projectile per chargePerRepeat points of the avatar's
            // charge. The projectiles are spread in a cone 10 degrees apart; the first fires after
            // 0.5 and each further one 0.25 later.
            var data = new PlayerAbilityProjectile
            {
                prefab = projectilePrefab, repeatMode = ProjectileRepeatMode.Charge, chargePerRepeat = 3,
                angleShape = ProjectileAngleShape.Cone, angleBetweenProjectiles = 10, shootDelay = 0.5f, delayPerRepeat = 0.25f,
            };
            var part = BuildSwordPart(AbilityMovementType.Projectile, _ => { }, data);
            var ability = part.ability;
            ability.GetComponent<BattleAbilityRunner>().Initialize(avatar, part);
            // Charge is set after Initialize and before readying, because readying is what loads
            // the projectiles.
            Run(avatar.charge.SetAmount(7));

            Run(avatar.ReadyAbility(ability));
            var loaded = avatar.loadedProjectiles.ToList();
            // Charge 7 at 3 per repeat gives 7 / 3 = 2 whole steps, and the leftover 1 buys
            // nothing, so two projectiles are loaded.
            Assert.Equal(2, loaded.Count);
            // Two projectiles 10 degrees apart are centred on the aim, giving offsets of -5 and
            // +5.
            Assert.Equal(new[] { -5f, 5f }, loaded.Select(p => p.shootModifications.angleOffset));
            // Each delay is shootDelay + index * delayPerRepeat: 0.5 + 0 for the first and 0.5 +
            // 0.25 for the second.
            Assert.Equal(new[] { 0.5f, 0.75f }, loaded.Select(p => p.shootModifications.delay));
            Assert.All(loaded, p => Assert.False(p.GetComponentInChildren<SpriteRenderer>().enabled));

            // Starting the ability reveals the sprite of every loaded projectile.
            Run(avatar.StartAbility());
            Assert.All(loaded, p => Assert.True(p.GetComponentInChildren<SpriteRenderer>().enabled));
            NoErrors();
        }

        [Fact]
        public void OnlyAttacksThatLandReachTheAttackAndDamageEvents()
        {
            StartGame();
            var avatar = BuildAvatar();
            // The target is built in its own scene. Its health is filled to a max of 10 so damage
            // can be read off directly.
            Entity target = null;
            BuildScene(() => target = new GameObject("Target").AddComponent<Entity>());
            Run(target.health.SetMax(10, ResourceMaxBehaviour.FillToMax));
            // Through these two listeners, a landed attack gives the avatar 1 block and dealt
            // damage gives it 2 charge.
            var part = BuildSwordPart(AbilityMovementType.Self, ability =>
            {
                var onAttack = Child(ability.transform, "OnAttack");
                onAttack.AddComponent<PerformedAttackEvent>();
                BlockEffect(onAttack, 1, BattleAbilityEffect.ConditionMode.All);
                var onDamage = Child(ability.transform, "OnDamage");
                onDamage.AddComponent<DealtDamageEvent>();
                Child(onDamage.transform, "Charge").AddComponent<BeastBreaker.Player.Abilities.Effects.GainChargeEffect>().amount = new AbilityVariableReference(2);
            });
            var runner = part.ability.GetComponent<BattleAbilityRunner>();
            runner.Initialize(avatar, part);
            Run(avatar.ReadyAbility(part.ability));

            // Drives one hit the way a fight would. The attack is resolved and its result handed
            // to the runner; that result is then turned into damage, which is also handed to the
            // runner. Each step needs the previous step's result, so the order cannot change. Two
            // frames let the queued effects finish.
            void Hit(int damage)
            {
                var attack = target.Attack(damage, avatar.entity);
                Run(attack);
                Run(runner.OnPerformedAttack(attack.Result));
                var dealt = target.Damage(attack.Result);
                Run(dealt);
                Run(runner.OnDealtDamage(dealt.Result));
                PlayerLoopRunner.RunFrames(2);
            }
            Hit(3);
            // The first hit, for 3, lands: block goes 0 + 1, charge goes 0 + 2 and health goes 10
            // - 3.
            Assert.Equal((1, 2, 7), (avatar.entity.block.amount, avatar.charge.amount, target.health.amount));
            // A zero-damage hit, and a hit on an invulnerable target, are both expected to leave
            // all three values unchanged, so neither reaches the attack or damage effects.
            Hit(0);
            target.isInvulnerable = true;
            Hit(3);
            Assert.Equal((1, 2, 7), (avatar.entity.block.amount, avatar.charge.amount, target.health.amount));
            NoErrors();
        }

        // ---- Battle consumables ----

        [Fact]
        public void ATonicUsedFromItsHudSlotGivesItsBlockOnceAndSpendsOneUse()
        {
            // Unlike the tests above, this one plays a whole run and reaches the battle by walking
            // onto the battle cell.
            StartRunOnMap("tonic");
            // A two-use consumable whose ability gives 4 block when it starts. Its prefab carries
            // a BattleConsumableRunner so it can be used in a fight.
            var definition = ScriptableObject.CreateInstance<ConsumableDefinition>();
            definition.displayName = "Tonic";
            definition.uses = 2;
            definition.icon = Icon();
            definition.ability = Prefab(() =>
            {
                var tonic = new GameObject("Tonic").AddComponent<ConsumableAbility>();
                tonic.gameObject.AddComponent<BattleConsumableRunner>().projectileData = new PlayerAbilityProjectile();
                var onStart = Child(tonic.transform, "OnAbilityStart");
                onStart.AddComponent<AbilityStartEvent>();
                BlockEffect(onStart, 4, BattleAbilityEffect.ConditionMode.All);
                return tonic;
            });
            var consumable = new Consumable(definition);
            // The consumable goes in the first inventory slot, which the first consumable view of
            // the player HUD mirrors.
            runState.inventory.consumables[0] = consumable;
            WalkOnto(CellOf(battleActivity));
            WaitForFight();
            Avatar avatar = FightManager.I.avatar;
            // The slot is pressed only once it is the player's turn.
            RunUntil(() => avatar.isResolvingTurn, "the player's turn");
            ConsumableSlotView slot = Get<PlayerHudView>(run.ui, "playerHud").consumableViews[0];
            Assert.Same(consumable.ability, slot.ability);
            Assert.True(Get<Image>(slot, "icon").enabled);

            // Pressing the slot's button uses the tonic. The wait ends when the block has arrived
            // and the weapon has finished resolving the ability.
            slot.button.Confirm();
            RunUntil(() => avatar.entity.block.amount == 4 && !avatar.weapon.isResolvingAbility, "the tonic's block");
            // The extra frames check that the block is not granted twice: it stays at 4, one of
            // the two uses is spent, and the same consumable stays in both slots.
            PlayerLoopRunner.RunFrames(5);
            Assert.Equal(4, avatar.entity.block.amount);
            Assert.Equal(1, consumable.uses.amount);
            Assert.Same(consumable, runState.inventory.consumables[0]);
            Assert.Same(consumable.ability, slot.ability);

            // The last use frees the inventory slot and the HUD slot empties.
            slot.button.Confirm();
            RunUntil(() => runState.inventory.consumables[0] == null, "the tonic used up");
            PlayerLoopRunner.RunFrames(2);
            // The second use adds 4 more, giving 8.
            Assert.Equal(8, avatar.entity.block.amount);
            Assert.Null(slot.ability);
            Assert.False(Get<Image>(slot, "icon").enabled);
            NoErrors();
        }

        /// <summary>
        /// A consumable whose ability runs only on the map (no battle runner) can be readied in battle and put
        /// back: unreadying it clears the readied ability without error.
        /// </summary>
        [Fact]
        public void AMapOnlyConsumableReadiedInBattleIsUnreadiedCleanly()
        {
            StartGame();
            var avatar = BuildAvatar();
            ConsumableAbility salve = null;
            BuildScene(() =>
            {
                salve = new GameObject("Salve").AddComponent<ConsumableAbility>();
                salve.gameObject.AddComponent<MapAbilityRunner>();
            });

            // The salve has only a MapAbilityRunner, yet readying it in battle still records it as
            // the readied ability.
            Run(avatar.ReadyAbility(salve));
            Assert.Same(salve, avatar.readiedAbility);
            Run(avatar.UnreadyAbility(salve));
            Assert.Null(avatar.readiedAbility);
            NoErrors();
        }

        // ---- Nettle cards ----

        [Fact]
        public void NettleDeckCountsCardsAndPickingOneReturnsIt()
        {
            // The deck belongs to the avatar in the run state, and both the count text and the
            // menu read from it.
            var toolbox = StartGame();
            var deck = toolbox.runState.avatar.nettleDeck;
            NettleUIView nettleView = null;
            NettleDeckMenuView menu = null;
            BuildScene(() =>
            {
                nettleView = new GameObject("NettleUI").AddComponent<NettleUIView>();
                Child(nettleView.transform, "Button").AddComponent<ToggleButton>();
                Child(nettleView.transform, "Count").AddComponent<TextMeshProUGUI>();
                // The graphic and deck container are non-public fields of the view, so they are
                // filled through Set.
                Set(nettleView, "nettleGraphic", Child(nettleView.transform, "Nettle"));
                Set(nettleView, "deckContainer", Child(nettleView.transform, "Deck"));
                menu = BuildNettleMenu();
            });
            // The view reaches the menu through the run's UI, so a run holding the menu must exist
            // before Init.
            UseRun(menu);
            nettleView.Init();
            var countText = Get<TMP_Text>(nettleView, "countText");
            // Init shows the count of the empty deck.
            Assert.Equal("0", countText.text);

            var arrows = new NettleCard(NettleCardDefinition("Arrows", false));
            var ender = new NettleCard(NettleCardDefinition("Zap", true));
            deck.Add(arrows);
            deck.Add(ender);
            // The count follows additions to the deck without another Init.
            Assert.Equal("2", countText.text);

            // The HUD button opens the deck in browse mode, run enders first.
            Get<ToggleButton>(nettleView, "button").Confirm();
            PlayerLoopRunner.RunUntil(() => menu.isOpen, 120);
            // Only active card views are the shown cards. Zap, the run ender, is listed before
            // Arrows even though it was added after it.
            var cards = menu.GetComponentsInChildren<NettleDeckCardView>().Where(v => v.gameObject.activeSelf).ToList();
            Assert.Equal(new[] { "Zap", "Arrows" }, cards.Select(v => Get<TextView>(v, "nameLabel").localizedString));
            // Clicking a card while browsing leaves the menu open; only the close button closes
            // it.
            cards[1].toggleButton.Confirm();
            Assert.True(menu.isOpen);
            Get<ToggleButton>(menu, "closeButton").Confirm();
            PlayerLoopRunner.RunUntil(() => menu.isClosed, 120);

            // In a rampage the player must pick: the close button hides and the pick is the clicked card.
            var pick = menu.PickCard(deck);
            PlayerLoopRunner.RunUntil(() => menu.isOpen, 120);
            Assert.False(Get<ToggleButton>(menu, "closeButton").gameObject.activeSelf);
            // The second shown card is Arrows, because the run-ender Zap is listed first.
            menu.GetComponentsInChildren<NettleDeckCardView>().Where(v => v.gameObject.activeSelf).ElementAt(1).toggleButton.Confirm();
            Assert.True(PlayerLoopRunner.RunUntil(() => pick.IsCompleted, 300));
            Assert.Same(arrows, pick.Result.pickedCard);
            NoErrors();
        }

        // ---- Narrative ----

        [Fact]
        public void TriggerPlaysTheFirstMatchingBucketsNextDialogueUntilItRunsOut()
        {
            var toolbox = StartGame();
            var box = BuildDialogueBox(toolbox.narrative.view);
            // One table holds both lines, and buckets point at its rows by id.
            var table = ScriptableObject.CreateInstance<DefaultNamespace.Testing.DialogueDataTable>();
            table.SetRows(new[] { Dialogue("intro", "Hello."), Dialogue("later", "Again?") });
            Bucket("B-late", NarrativeTrigger.StartRun, 5, RepeatBehavior.RepeatLast, table, "later");
            var first = Bucket("A-first", NarrativeTrigger.StartRun, 1, RepeatBehavior.DontRepeat, table, "intro");
            Bucket("C-tier", NarrativeTrigger.StartRun, 0, RepeatBehavior.RepeatLast, table, "later", new NarrativeCondition { type = NarrativeCondition.Type.OnTier, tierNumber = 3 });

            // C-tier has priority 0 but fails its tier-3 condition. A-first at priority 1
            // therefore plays over B-late at 5: as this test expects, the lowest number among
            // matching buckets goes first.
            var play = toolbox.narrative.PlayRunStart();
            // The box waits for a press once the line is fully shown, and the screen button is up
            // only during that wait.
            Assert.True(PlayerLoopRunner.RunUntil(() => box.isWaitingToAdvance, 600));
            Assert.Equal("Hello.", Get<TMP_Text>(box, "dialogueText").text);
            Assert.True(toolbox.narrative.view.screenButton.gameObject.activeSelf);
            Press("UI/Submit");
            Assert.True(PlayerLoopRunner.RunUntil(() => play.IsCompleted, 300));
            // The bucket state stores the index of the dialogue last played, which is 0 for
            // A-first's only dialogue.
            Assert.Equal(0, toolbox.gameState.narrativeState.bucketState[first.address]);
            Assert.False(toolbox.narrative.view.screenButton.gameObject.activeSelf);

            // The non-repeating bucket is used up, so the next one by priority plays.
            play = toolbox.narrative.PlayRunStart();
            Assert.True(PlayerLoopRunner.RunUntil(() => box.isWaitingToAdvance, 600));
            Assert.Equal("Again?", Get<TMP_Text>(box, "dialogueText").text);
            Press("UI/Submit");
            Assert.True(PlayerLoopRunner.RunUntil(() => play.IsCompleted, 300));
            NoErrors();
        }

        [Fact]
        public void ALineWithALiteralLessThanSignIsRevealedWhole()
        {
            var toolbox = StartGame();
            var box = BuildDialogueBox(toolbox.narrative.view);
            var table = ScriptableObject.CreateInstance<DefaultNamespace.Testing.DialogueDataTable>();
            // The line is 12 characters long. maxVisibleCharacters must reach all 12, so the
            // reveal counts the < as a visible character rather than stopping or skipping at it.
            table.SetRows(new[] { Dialogue("sum", "Two < three.") });
            Bucket("Sum", NarrativeTrigger.StartRun, 0, RepeatBehavior.RepeatLast, table, "sum");

            var play = toolbox.narrative.PlayRunStart();
            Assert.True(PlayerLoopRunner.RunUntil(() => box.isWaitingToAdvance, 600));
            Assert.Equal("Two < three.".Length, Get<TMP_Text>(box, "dialogueText").maxVisibleCharacters);
            Press("UI/Submit");
            Assert.True(PlayerLoopRunner.RunUntil(() => play.IsCompleted, 300));
            NoErrors();
        }

        [Fact]
        public void RepeatBehaviourDecidesTheDialogueAfterTheLast()
        {
            var narrative = StartGame().narrative;
            var table = ScriptableObject.CreateInstance<DefaultNamespace.Testing.DialogueDataTable>();
            // Each bucket has two dialogues, at indices 0 and 1. IncrementDialogueIndex returns
            // the index to play and moves the bucket's stored state on.
            var two = new[] { "a", "b" };
            var all = Bucket("All", NarrativeTrigger.StartTier, 0, RepeatBehavior.RepeatAll, table, two);
            var last = Bucket("Last", NarrativeTrigger.StartTier, 0, RepeatBehavior.RepeatLast, table, two);
            var once = Bucket("Once", NarrativeTrigger.StartTier, 0, RepeatBehavior.DontRepeat, table, two);
            // RepeatAll wraps back to 0 after the last dialogue.
            Assert.Equal(new[] { 0, 1, 0, 1, 0 }, Enumerable.Range(0, 5).Select(_ => narrative.IncrementDialogueIndex(all)));
            // RepeatLast keeps returning the last index, 1.
            Assert.Equal(new[] { 0, 1, 1, 1 }, Enumerable.Range(0, 4).Select(_ => narrative.IncrementDialogueIndex(last)));
            // DontRepeat hands out each index once; the third call throws.
            Assert.Equal(new[] { 0, 1 }, Enumerable.Range(0, 2).Select(_ => narrative.IncrementDialogueIndex(once)));
            Assert.Throws<Exception>(() => narrative.IncrementDialogueIndex(once));
        }

        [Fact]
        public void ActivityAndBeastTriggersMatchTheirParametersAndConditions()
        {
            var toolbox = StartGame();
            var box = BuildDialogueBox(toolbox.narrative.view);
            var table = ScriptableObject.CreateInstance<DefaultNamespace.Testing.DialogueDataTable>();
            table.SetRows(new[] { Dialogue("line", "Hm.") });
            // Two rest buckets that differ only in trigger moment, and a shop bucket set to
            // Before, check that activity type and moment must both match.
            var restBefore = Bucket("RestBefore", NarrativeTrigger.Activity, 1, RepeatBehavior.RepeatLast, table, "line");
            restBefore.activityType = ActivityType.Rest;
            restBefore.triggerMoment = TriggerMoment.Before;
            var restAfter = Bucket("RestAfter", NarrativeTrigger.Activity, 0, RepeatBehavior.RepeatLast, table, "line");
            restAfter.activityType = ActivityType.Rest;
            var shopBefore = Bucket("ShopBefore", NarrativeTrigger.Activity, 0, RepeatBehavior.RepeatLast, table, "line");
            shopBefore.activityType = ActivityType.Shop;
            shopBefore.triggerMoment = TriggerMoment.Before;
            var elite = Bucket("Elite", NarrativeTrigger.BeastStart, 0, RepeatBehavior.RepeatLast, table, "line");
            elite.beastClass = BeastClass.Elite;
            // Locked and Unlocked ask opposite things of the same mindmap node, so whichever holds
            // decides the boss bucket.
            var locked = Bucket("Locked", NarrativeTrigger.BeastStart, 1, RepeatBehavior.RepeatLast, table, "line",
                new NarrativeCondition { type = NarrativeCondition.Type.MindmapNodeUnlocked, node = "Unknown", isTrue = false });
            var unlocked = Bucket("Unlocked", NarrativeTrigger.BeastStart, 0, RepeatBehavior.RepeatLast, table, "line",
                new NarrativeCondition { type = NarrativeCondition.Type.MindmapNodeUnlocked, node = "Unknown" });
            locked.beastClass = unlocked.beastClass = BeastClass.Boss;

            // Some triggers play no dialogue, so the wait also ends when the task is already done.
            // Submit advances a shown line, and Run finishes the task.
            void Play(Task play)
            {
                Assert.True(PlayerLoopRunner.RunUntil(() => box.isWaitingToAdvance || play.IsCompleted, 600));
                Press("UI/Submit");
                Run(play);
            }
            var state = toolbox.gameState.narrativeState.bucketState;
            // Only RestBefore matches a rest before the activity: RestAfter keeps the default
            // trigger moment, and ShopBefore is for shops.
            Play(toolbox.narrative.PlayRest(TriggerMoment.Before));
            Assert.Equal(new[] { restBefore.address }, state.Keys);
            Play(toolbox.narrative.PlayBeastStart(BeastClass.Elite));
            Assert.Contains(elite.address, state.Keys);
            // The node "Unknown" is not unlocked, so Locked's isTrue = false condition holds and
            // Locked plays. Unlocked, with priority 0, would otherwise have gone first, so its
            // condition must fail.
            Play(toolbox.narrative.PlayBeastStart(BeastClass.Boss));
            // Exactly three buckets have played; RestAfter, ShopBefore and Unlocked never did.
            Assert.Equal(new[] { restBefore.address, elite.address, locked.address }, state.Keys);
            NoErrors();
        }

        // ---- Music and sound ----

        [Fact]
        public void MapMusicStartsOnLoadAndABattleArrivedAtFromASaveRestartsTheBattleTrack()
        {
            StartGame();
            // All tracks are stopped and the event log cleared, so only this test's music is
            // counted.
            SoundController.I.StopAllTracks();
            RuntimeManager.playedEvents.Clear();
            // Building a scene with a map music controller starts its track, which shows up as
            // exactly one FMOD event.
            BuildScene(() => new GameObject("Music").AddComponent<SandmapMusicController>().musicTrack = MusicTrack.Roguelike_Map);
            Assert.Equal(MusicTrack.Roguelike_Map, SoundController.I.GetCurrentMusicTrack());
            Assert.Equal(new[] { "event:/Roguelike Prototype/Explore Music" }, RuntimeManager.playedEvents);

            // The battle music controller is given data as a fight manager's scene would receive
            // it.
            StartFightManager();
            BattleMusicController music = null;
            BuildScene(() => (music = new GameObject("BattleMusic").AddComponent<BattleMusicController>()).musicTrack = MusicTrack.Roguelike_Battle);

            // A plain arrival leaves the map music; arriving from a loaded save restarts on the battle track.
            music.OnReceivedData(new SceneData(new SceneTransitioner.SceneTransitionMetadata()));
            Assert.Equal(MusicTrack.Roguelike_Map, SoundController.I.GetCurrentMusicTrack());
            music.OnReceivedData(new SceneData(new SceneTransitioner.SceneTransitionMetadata { justLoadedSave = true }));
            Assert.Equal(MusicTrack.Roguelike_Battle, SoundController.I.GetCurrentMusicTrack());
            NoErrors();
        }

        [Fact]
        public void TheBeastWakingPlaysTheBattleTrackInItsElementAndAFleeEndsOnTheTiersLoseTrack()
        {
            StartRunOnMap("music");
            Cell cell = CellOf(battleActivity);
            // The beast on the battle cell is given the Forge element before the avatar walks on,
            // so the battle track's Forge parameter should read 1 and Shard 0.
            cell.GetActivityState<BattleActivityState>().beast.element.type = BeastElementType.Forge;
            WalkOnto(cell);

            RunUntil(() => SoundController.I.GetCurrentMusicTrack() == MusicTrack.Roguelike_Battle, "the battle track");
            // The FMOD instance for each track is read from the sound controller's non-public
            // musicInstances dictionary.
            var tracks = Get<System.Collections.Generic.Dictionary<MusicTrack, FMOD.Studio.EventInstance>>(SoundController.I, "musicInstances");
            tracks[MusicTrack.Roguelike_Battle].getParameterByName("Forge", out float forge);
            tracks[MusicTrack.Roguelike_Battle].getParameterByName("Shard", out float shard);
            Assert.Equal((1f, 0f), (forge, shard));
            Assert.Equal("event:/Music/BBR Combat Music", RuntimeManager.playedEvents.Last());

            // aggro 1: the beast flees after its second round
            RunUntilState<PlayerDefeatedState>(20000);
            // The flee ends in PlayerDefeatedState, with the lose track both current and the last
            // event started.
            Assert.Equal(MusicTrack.ForestLose, SoundController.I.GetCurrentMusicTrack());
            Assert.Equal("event:/Music/Win Lose/Forest Lose", RuntimeManager.playedEvents.Last());
            NoErrors();
        }

        [Fact]
        public void PlayingTheSameTrackKeepsItAndAnotherTrackStopsIt()
        {
            StartGame();
            SoundController.I.StopAllTracks();
            RuntimeManager.playedEvents.Clear();
            // Asking for the track that is already playing starts no second event.
            SoundController.I.PlayMusic(MusicTrack.Roguelike_Title);
            SoundController.I.PlayMusic(MusicTrack.Roguelike_Title);
            Assert.Single(RuntimeManager.playedEvents);

            SoundController.I.PlayMusic(MusicTrack.Roguelike_Map);
            Assert.Equal(MusicTrack.Roguelike_Map, SoundController.I.GetCurrentMusicTrack());
            // Ambience also plays when the scene changes.
            SoundController.I.PlayAmbience(AmbienceTrack.Forest);

            // Going back to the main menu stops every track.
            BBToolbox.I.sceneTransitioner.TransitionToScene(SceneID.MainMenu);
            // The check after the transition looks at music only: no music track is left playing
            // on the main menu.
            Boot.RunUntilSceneSetUp(600);
            Assert.False(SoundController.I.isAnyMusicPlaying);
            NoErrors();
        }

        // ---- Tooltips ----

        [Fact]
        public void HoverShowsTheDetailedTooltipWithItsKeywordsAndLeavingRemovesIt()
        {
            StartGame();
            // The tooltip prefab is built once and handed to the icon, which shows copies of it
            // under its anchor.
            var tooltipPrefab = TooltipPrefab("Tooltip");

            ShowTooltipWhenSelected icon = null;
            BuildScene(() =>
            {
                var go = new GameObject("Icon");
                // This icon carries a ToggleButton; the next test shows the tooltip also works
                // without one.
                go.AddComponent<ToggleButton>();
                icon = go.AddComponent<ShowTooltipWhenSelected>();
                Set(icon, "tooltipPrefab", tooltipPrefab);
                Set(icon, "tooltipAnchor", Child(go.transform, "Anchor").AddComponent<RectTransform>());
                icon.defaultTooltip = ScriptableObject.CreateInstance<TooltipData>();
                // The description holds two link tags, Sparks and Nope. Only Sparks turns up as a
                // keyword view below, so Nope produces none.
                icon.defaultTooltip.details = new TooltipDetail("Forge", "Costs <link=\"Sparks\">sparks</link>, or <link=\"Nope\">this</link>.");
            });
            PlayerLoopRunner.RunFrames(2);

            // Pointer handlers are called directly with null event data, and the three frames let
            // the tooltip appear.
            icon.OnPointerEnter(null);
            PlayerLoopRunner.RunFrames(3);
            Assert.True(icon.isVisible);
            var tooltip = icon.GetComponentInChildren<DetailedTooltipView>();
            Assert.Equal("Forge", tooltip.title.localizedString);
            Assert.True(tooltip.isShowingKeywords);
            var keywords = tooltip.keywordPool.GetAll<PlayerAbilityKeywordView>();
            Assert.Equal(new[] { "Sparks" }, keywords.Select(k => k.GetComponent<TextView>().localizedString));

            icon.OnPointerExit(null);
            PlayerLoopRunner.RunFrames(1);
            Assert.False(icon.isVisible);
            // Leaving removes the tooltip object itself, not just its visibility.
            Assert.Null(icon.GetComponentInChildren<DetailedTooltipView>());

            // With tooltips turned off (as in battle) hovering shows nothing.
            TooltipData.disableTooltips = true;
            icon.OnPointerEnter(null);
            // The flag is reset before the assertion so the rest of the test sees tooltips enabled
            // again.
            TooltipData.disableTooltips = false;
            Assert.False(icon.isVisible);
            NoErrors();
        }

        [Fact]
        public void HoverShowsTheTooltipOfAnElementWithoutAToggleButton()
        {
            StartGame();
            var tooltipPrefab = TooltipPrefab("Tooltip");

            ShowTooltipWhenSelected icon = null;
            BuildScene(() =>
            {
                var go = new GameObject("Status");
                icon = go.AddComponent<ShowTooltipWhenSelected>();
                Set(icon, "tooltipPrefab", tooltipPrefab);
                Set(icon, "tooltipAnchor", Child(go.transform, "Anchor").AddComponent<RectTransform>());
                icon.defaultTooltip = ScriptableObject.CreateInstance<TooltipData>();
                icon.defaultTooltip.details = new TooltipDetail("Burning", "Takes damage each turn.");
            });
            PlayerLoopRunner.RunFrames(2);

            icon.OnPointerEnter(null);
            PlayerLoopRunner.RunFrames(3);
            Assert.True(icon.isVisible);
            Assert.Equal("Burning", icon.GetComponentInChildren<DetailedTooltipView>().details.title);
            NoErrors();
        }

        [Fact]
        public void RelicIconOpensItsTooltipOnTheSideThatStaysOnScreen()
        {
            StartGame();
            var sides = new[] { "left", "right", "top", "bottom" };
            // There is one prefab per side, each named after its side, so a tooltip's parent name
            // shows which anchor point it opened at.
            var prefabs = sides.ToDictionary(side => side, TooltipPrefab);
            Camera camera = null;
            RelicView high = null, right = null;
            // Places a relic view at a viewport position and gives it an anchor point and a prefab
            // for each side. These go into fields named side + "TooltipPoint" and side +
            // "TooltipPrefab".
            RelicView Icon(Vector3 viewport)
            {
                var view = new GameObject("Relic").AddComponent<RelicView>();
                // A viewport z of 10 in front of a camera at z = -10 puts the icon on the z = 0
                // plane.
                view.transform.position = camera.ViewportToWorldPoint(viewport);
                foreach (var side in sides)
                {
                    Set(view, side + "TooltipPoint", Child(view.transform, side).AddComponent<RectTransform>());
                    Set(view, side + "TooltipPrefab", prefabs[side]);
                }
                return view;
            }
            BuildScene(() =>
            {
                // The MainCamera tag lets code that looks up the main camera find this one.
                camera = new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
                camera.transform.position = new Vector3(0, 0, -10);
                // One icon at top centre (y = 0.9) and one at right centre (x = 0.9).
                high = Icon(new Vector3(0.5f, 0.9f, 10));
                right = Icon(new Vector3(0.9f, 0.5f, 10));
            });
            var definition = ScriptableObject.CreateInstance<RelicDefinition>();
            definition.displayName = "Lucky Coin";
            definition.description = "Finds more sparks.";
            var relic = new Relic(definition);
            high.SetRelic(relic);
            right.SetRelic(relic);

            // Near the top the tooltip opens below the icon; near the right edge it opens to the left.
            high.OnPointerEnter(null);
            right.OnPointerEnter(null);
            PlayerLoopRunner.RunFrames(3);
            var highTooltip = high.GetComponentInChildren<DetailedTooltipView>();
            Assert.Equal("bottom", highTooltip.transform.parent.name);
            Assert.Equal("Lucky Coin", highTooltip.details.title);
            Assert.Equal("left", right.GetComponentInChildren<DetailedTooltipView>().transform.parent.name);

            // Only the top icon is left, and its tooltip is removed after one frame.
            high.OnPointerExit(null);
            PlayerLoopRunner.RunFrames(1);
            Assert.Null(high.GetComponentInChildren<DetailedTooltipView>());
            NoErrors();
        }

        // ---- Debug tools ----

        [Fact]
        public void DebugKeyTogglesTheToolPanelAndAValueToolSetsAvatarHealth()
        {
            StartGame();
            var fight = StartFightManager();
            var avatar = BuildAvatar();
            // The fight's avatar field is set to the built avatar so the health tool acts on it.
            Set(fight, nameof(FightManager.avatar), avatar);
            PlayerLoopRunner.RunFrames(2);
            // The avatar starts at health 3 before any tool runs.
            Assert.Equal(3, avatar.entity.health.amount);

            var views = OpenDebugTools(out var tools, out var key);
            // Eighteen tool views are shown, the first being Instant Win.
            Assert.Equal(18, views.Count);
            Assert.Equal("Instant Win", views[0].tool.name);

            // Set Avatar Health opens the value popup. Typing 2 and confirming applies the value
            // and hides the popup.
            Get<ToggleButton>(views.Single(v => v.tool.name == "Set Avatar Health"), "toggleButton").Confirm();
            var shownPopup = tools.GetComponentInChildren<DebugToolValuePopup>();
            Assert.True(shownPopup.gameObject.activeSelf);
            Get<InputField>(shownPopup, "input").text = "2";
            Get<ToggleButton>(shownPopup, "toggleButton").Confirm();
            PlayerLoopRunner.RunFrames(2);
            Assert.Equal(2, avatar.entity.health.amount);
            Assert.False(shownPopup.gameObject.activeSelf);

            // The key again closes the panel.
            key.Press();
            PlayerLoopRunner.RunFrame();
            Assert.Null(tools.GetComponentInChildren<DebugToolViewController>());
            NoErrors();
        }

        [Fact]
        public void TurningOnASecondToggleToolAndThenOffLeavesGameInputEnabled()
        {
            StartGame();
            var views = OpenDebugTools(out _, out _);
            // Finds the toggle button of the shown tool with the given name; Single throws if the
            // name is absent or duplicated.
            ToggleButton Button(string name) => Get<ToggleButton>(views.Single(v => v.tool.name == name), "toggleButton");

            // Move Avatar on, then Kill Beast Tile on (turning Move Avatar off), then Kill Beast Tile off.
            Button("Move Avatar").Confirm();
            // Turning Kill Beast Tile on while Move Avatar is on switches Move Avatar off, and
            // game input stays disabled while a toggle tool is on.
            Button("Kill Beast Tile").Confirm();
            Assert.True(GalnefenInput.I.isDisabled);
            Button("Kill Beast Tile").Confirm();
            // One frame after the last toggle tool is switched off, game input is enabled again.
            PlayerLoopRunner.RunFrame();
            Assert.False(GalnefenInput.I.isDisabled);
            NoErrors();
        }

        // ---- Scoring screen ----

        [Fact]
        public void WinPinWaitsForTheConfirmPressThenTheScreenFades()
        {
            StartGame();
            ScoringScreenController controller = null;
            ScoringPinView pin = null;
            CanvasGroupFader fader = null;
            ToggleButton continueButton = null;
            BuildScene(() =>
            {
                controller = new GameObject("ScoringScreen").AddComponent<ScoringScreenController>();
                var view = Child(controller.transform, "View").AddComponent<ScoringScreenView>();
                pin = Child(view.transform, "Pin").AddComponent<ScoringPinView>();
                pin.animator = pin.gameObject.AddComponent<Animator>();
                pin.flash = Child(pin.transform, "Flash");
                Set(view, "pinView", pin);
                Set(view, "winView", Child(view.transform, "Win").AddComponent<ScoringWinView>());
                Set(view, "loseView", Child(view.transform, "Lose").AddComponent<ScoringLoseView>());
                Set(view, "canvasFader", fader = view.gameObject.AddComponent<CanvasGroupFader>());
                Set(view, "continueFader", Child(view.transform, "Continue").AddComponent<CanvasGroupFader>());
                Set(view, "continueButton", continueButton = Child(view.transform, "ContinueButton").AddComponent<ToggleButton>());
                Set(view, "advanceButton", Child(view.transform, "AdvanceButton").AddComponent<ToggleButton>());
                Set(controller, "view", view);
            });

            // ResolvePinOnly returns a task that waits on the player.
            var resolve = controller.ResolvePinOnly();
            // After 120 frames the pin is still playing, the task is still waiting, continue is
            // locked and the screen is fully shown.
            PlayerLoopRunner.RunFrames(120);
            Assert.True(pin.isPlaying);
            Assert.False(resolve.IsCompleted);
            Assert.False(continueButton.interactable);
            Assert.Equal(1f, fader.GetComponent<CanvasGroup>().alpha);

            // Submit completes the task, unlocks continue, and fades the screen out to alpha 0.
            Press("UI/Submit");
            Assert.True(PlayerLoopRunner.RunUntil(() => resolve.IsCompleted, 300));
            Assert.True(continueButton.interactable);
            Assert.Equal(0f, fader.GetComponent<CanvasGroup>().alpha);
            NoErrors();
        }

        // ---- Building blocks: what the scenes and prefabs would hold ----

        /// <summary>The debug tool panel prefab: tool button, value and choice popups, cursor.</summary>
        /// <summary>The battle's debug tools with their panel, opened with the debug key; the tool views it shows.</summary>
        static System.Collections.Generic.List<DebugToolView> OpenDebugTools(out BattleDebugTools tools, out UnityEngine.InputSystem.InputAction key)
        {
            var panel = BuildDebugPanel();
            // C# lambdas cannot capture out parameters, so the key and the built tools pass
            // through the locals debugKey and built.
            var debugKey = key = new UnityEngine.InputSystem.InputAction("Debug");
            BattleDebugTools built = null;
            BuildScene(() =>
            {
                built = new GameObject("BattleDebugTools").AddComponent<BattleDebugTools>();
                Set(built, "viewControllerPrefab", panel);
                Set(built, "debugKey", debugKey);
            });
            tools = built;
            // One press and release of the key, followed by a frame, opens the panel.
            key.Press();
            key.Release();
            PlayerLoopRunner.RunFrame();
            // Only active tool views are returned, which is what the callers' count and name
            // lookups work on.
            return tools.GetComponentsInChildren<DebugToolView>().Where(v => v.gameObject.activeSelf).ToList();
        }

        static DebugToolViewController BuildDebugPanel()
        {
            // The flag stays raised for the whole panel build and is lowered before returning,
            // like every prefab builder in this class.
            PlayerLoopRunner.buildingPrefabs = true;
            // The panel needs RectTransform and Canvas from the start, so they are passed to the
            // GameObject constructor.
            var panel = new GameObject("DebugPanel", typeof(RectTransform), typeof(Canvas)).AddComponent<DebugToolViewController>();
            var button = Child(panel.transform, "ToolButton").AddComponent<DebugToolView>();
            Set(button, "nameLabel", button.gameObject.AddComponent<Text>());
            Set(button, "toggleButton", button.gameObject.AddComponent<ToggleButton>());
            Set(panel, "buttonPrefab", button);
            Set(panel, "buttonParent", Child(panel.transform, "Tools").AddComponent<RectTransform>());
            // The value popup has an input field, a confirm button, and increment and decrement
            // keys; the test types into its input and confirms.
            var popup = Child(panel.transform, "ValuePopup").AddComponent<DebugToolValuePopup>();
            var field = Child(popup.transform, "Input").AddComponent<InputField>();
            Set(popup, "input", field);
            Set(popup, "window", popup.gameObject.AddComponent<RectTransform>());
            var ok = Child(popup.transform, "Ok").AddComponent<ToggleButton>();
            Set(popup, "toggleButton", ok);
            Set(popup, "toggleButtonGroup", popup.gameObject.AddComponent<ToggleButtonGroup>());
            Set(popup, "incrementKey", new UnityEngine.InputSystem.InputAction("Increment"));
            Set(popup, "decrementKey", new UnityEngine.InputSystem.InputAction("Decrement"));
            Set(panel, "valuePopup", popup);
            var choice = Child(panel.transform, "ChoicePopup").AddComponent<DebugToolChoicePopup>();
            Set(choice, "buttonParent", choice.gameObject.AddComponent<RectTransform>());
            Set(choice, "window", choice.transform as RectTransform);
            Set(choice, "buttonPrefab", Child(choice.transform, "Choice").AddComponent<ToggleButton>());
            Set(choice, "toggleButtonGroup", choice.gameObject.AddComponent<ToggleButtonGroup>());
            Set(panel, "choicePopup", choice);
            Set(panel, "toggleButtonGroup", panel.gameObject.AddComponent<ToggleButtonGroup>());
            var cursor = Child(panel.transform, "Cursor").AddComponent<GamepadCursor>();
            // The cursor's three visuals fill fields named hand, reticle and reticleDisabled.
            foreach (var part in new[] { "hand", "reticle", "reticleDisabled" }) Set(cursor, part, Child(cursor.transform, part));
            Set(panel, "cursor", cursor);
            Set(panel, "clickAction", new UnityEngine.InputSystem.InputAction("Click"));
            Set(panel, "cancelAction", new UnityEngine.InputSystem.InputAction("Cancel"));
            PlayerLoopRunner.buildingPrefabs = false;
            return panel;
        }

        /// <summary>
        /// Each call opens its own additive scene under a unique name (the Guid as 32 hex digits),
        /// so earlier scenes stay loaded and names never clash. populate fills the scene as it
        /// opens.
        /// </summary>
        static void BuildScene(Action populate) => SceneManager.OpenScene("Test" + Guid.NewGuid().ToString("N"), LoadSceneMode.Additive, populate);

        static void Press(string action)
        {
            // Press and release are split by one frame so the game sees the action held for that
            // frame.
            var input = GalnefenInput.I.GetAction(action);
            input.Press();
            PlayerLoopRunner.RunFrame();
            input.Release();
        }

        static Avatar BuildAvatar()
        {
            Avatar avatar = null;
            BuildScene(() =>
            {
                avatar = new GameObject("Avatar").AddComponent<Avatar>();
                // The Avatar object already carries a Projectile, whose shoot modifications are
                // set here.
                avatar.GetComponent<Projectile>().shootModifications = new Projectile.ShootModifications();
                var view = Child(avatar.transform, "View");
                view.AddComponent<Animator>();
                avatar.view = view.AddComponent<AvatarView>();
                avatar.view.trail = view.AddComponent<ParticleSystem>();
                // All bones and roots share the view's transform, and the facing-part arrays are
                // left empty, so the view has everything it needs without a rig.
                avatar.view.root1 = avatar.view.root2 = avatar.view.aimBone = avatar.view.lookBone = view.transform;
                avatar.view.leftFacingParts = avatar.view.rightFacingParts = new Transform[0];
                var indicator = Child(avatar.transform, "Indicator");
                indicator.AddComponent<SpriteRenderer>();
                avatar.indicatorView = indicator.AddComponent<IndicatorView>();
            });
            // The avatar joins the fight only after its scene is built, once every field above is
            // filled.
            avatar.JoinFight();
            return avatar;
        }

        /// <summary>The battle scene's FightManager; the beast StartFight would spawn is an unawoken stand-in body.</summary>
        static FightManager StartFightManager()
        {
            FightManager fight = null;
            BuildScene(() =>
            {
                fight = new GameObject("FightManager").AddComponent<FightManager>();
                fight.scoringController = Child(fight.transform, "Scoring").AddComponent<ScoringScreenController>();
            });
            // The beast prefab is assigned after the scene is built, through Set on the manager's
            // beast field.
            Set(fight, nameof(FightManager.beast), Prefab(() => new GameObject("Beast").AddComponent<Beast>()));
            return fight;
        }

        static SwordPart BuildSwordPart(AbilityMovementType movement, Action<GameObject> build, PlayerAbilityProjectile projectile = null)
        {
            // The ability is built as a prefab. The build callback adds its events and effects
            // while the flag is still raised.
            PlayerLoopRunner.buildingPrefabs = true;
            var ability = new GameObject("SwordAbility").AddComponent<SwordAbility>();
            ability.movementType = movement;
            // A projectile ability gets the given projectile data; any other ability gets an empty
            // PlayerAbilityProjectile.
            ability.gameObject.AddComponent<BattleAbilityRunner>().projectileData = projectile ?? new PlayerAbilityProjectile();
            build(ability.gameObject);
            PlayerLoopRunner.buildingPrefabs = false;
            var definition = ScriptableObject.CreateInstance<SwordPartDefinition>();
            // The first test asserts on this display name through the ability.
            definition.displayName = "Test Blade";
            definition.abilityPrefab = ability;
            return new SwordPart(definition);
        }

        static void BlockEffect(GameObject onEvent, int amount, BattleAbilityEffect.ConditionMode mode, params (bool pass, bool opposite)[] conditions)
        {
            // The object is named "Block" plus the amount, so tests can find a given effect by
            // name.
            var go = Child(onEvent.transform, "Block" + amount);
            var effect = go.AddComponent<BeastBreaker.Player.Abilities.Effects.GainBlockEffect>();
            effect.amount = new AbilityVariableReference(amount);
            effect.conditionMode = mode;
            // Each condition compares the constant 1 with a threshold of 1 (pass) or 2 (fail).
            // opposite inverts the result, so Fail(opposite: true) counts as passing.
            foreach (var (pass, opposite) in conditions)
            {
                var condition = go.AddComponent<VariableCounterCondition>();
                condition.reference = new AbilityVariableReference(1);
                condition.comparison = BattleAbilityCondition.CompareOp.Equal;
                condition.threshold = new AbilityVariableReference(pass ? 1 : 2);
                condition.opposite = opposite;
            }
        }

        /// <summary>
        /// Pass and Fail build the (pass, opposite) tuples that BlockEffect reads.
        /// </summary>
        static (bool, bool) Pass() => (true, false);
        static (bool, bool) Fail(bool opposite = false) => (false, opposite);

        static ObjectPool ObjectPool(Transform parent, string name, Func<Transform, GameObject> template)
        {
            // The ObjectPool's prefab field is non-public, so it is filled through Set; the
            // template is built as a child of the pool.
            var pool = Child(parent, name).AddComponent<ObjectPool>();
            Set(pool, "prefab", template(pool.transform));
            return pool;
        }

        static PrefabPool Pool(Transform parent, string name, Func<Transform, GameObject> template)
        {
            // Unlike ObjectPool, PrefabPool exposes prefab directly; the template is again built
            // under the pool itself.
            var pool = Child(parent, name).AddComponent<PrefabPool>();
            pool.prefab = template(pool.transform);
            return pool;
        }

        static DetailedTooltipView TooltipPrefab(string name)
        {
            PlayerLoopRunner.buildingPrefabs = true;
            var tooltipPrefab = new GameObject(name).AddComponent<DetailedTooltipView>();
            tooltipPrefab.gameObject.AddComponent<HoverPopup>();
            // The title sits inside the header, and both text components are needed: TextView for
            // the localized string and TextMeshProUGUI for display.
            tooltipPrefab.header = Child(tooltipPrefab.transform, "Header");
            tooltipPrefab.title = Child(tooltipPrefab.header.transform, "Title").AddComponent<TextView>();
            tooltipPrefab.title.gameObject.AddComponent<TextMeshProUGUI>();
            tooltipPrefab.sectionPool = Pool(tooltipPrefab.transform, "Sections", SectionTemplate);
            // The keyword template carries its own section pool, so each keyword can show sections
            // of its own.
            tooltipPrefab.keywordPool = Pool(tooltipPrefab.transform, "Keywords", parent =>
            {
                var keyword = Child(parent, "Keyword");
                keyword.AddComponent<PlayerAbilityKeywordView>();
                keyword.AddComponent<TextView>();
                keyword.AddComponent<TextMeshProUGUI>();
                Pool(keyword.transform, "KeywordSections", SectionTemplate);
                return keyword;
            });
            PlayerLoopRunner.buildingPrefabs = false;
            return tooltipPrefab;
        }

        static GameObject SectionTemplate(Transform parent)
        {
            var section = Child(parent, "Section");
            var view = section.AddComponent<DetailedTooltipSectionView>();
            var title = Child(section.transform, "Title");
            title.AddComponent<TextMeshProUGUI>();
            // The section's title field is non-public and filled through Set, while its
            // description is public.
            Set(view, "titleText", title.AddComponent<TextView>());
            var description = Child(section.transform, "Description");
            description.AddComponent<TextMeshProUGUI>();
            view.descriptionText = description.AddComponent<TextView>();
            return section;
        }

        static NettleDeckMenuView BuildNettleMenu()
        {
            // The menu is created with a CanvasGroup already on it.
            var menu = new GameObject("NettleDeckMenu", typeof(CanvasGroup)).AddComponent<NettleDeckMenuView>();
            Set(menu, "closeButton", Child(menu.transform, "Close").AddComponent<ToggleButton>());
            // The card template carries every component a card view uses, including a tooltip on
            // selection.
            Set(menu, "cardPool", ObjectPool(menu.transform, "Cards", parent =>
            {
                var card = Child(parent, "CardTemplate");
                card.AddComponent<Image>();
                card.AddComponent<TextView>();
                card.AddComponent<TextMeshProUGUI>();
                card.AddComponent<ToggleButton>();
                card.AddComponent<ShowTooltipWhenSelected>();
                card.AddComponent<NettleDeckCardView>();
                return card;
            }));
            return menu;
        }

        /// <summary>The run in progress, as far as the nettle menu needs it: its UI holds the deck menu.</summary>
        static void UseRun(NettleDeckMenuView menu)
        {
            // The run is built while the prefab flag is raised. Setting RoguelikeToolbox.I.run
            // makes it the current run through which the nettle view reaches the menu.
            PlayerLoopRunner.buildingPrefabs = true;
            var run = new GameObject("Run").AddComponent<RunController>();
            run.ui = run.gameObject.AddComponent<RunUIController>();
            run.ui.nettleDeckMenu = menu;
            PlayerLoopRunner.buildingPrefabs = false;
            RoguelikeToolbox.I.run = run;
        }

        static NettleCardDefinition NettleCardDefinition(string name, bool isRunEnder)
        {
            var definition = ScriptableObject.CreateInstance<NettleCardDefinition>();
            definition.displayName = name;
            definition.isRunEnder = isRunEnder;
            // The name serves as both the card's display name and the name of its ability object.
            definition.icon = Icon();
            definition.ability = Prefab(() => new GameObject(name + "Ability").AddComponent<NettleCardAbility>());
            return definition;
        }

        static DialogueBox BuildDialogueBox(NarrativeView narrativeView)
        {
            // The box is built as a prefab and then instantiated under the narrative view.
            PlayerLoopRunner.buildingPrefabs = true;
            var box = new GameObject("NpcBox", typeof(CanvasGroup)).AddComponent<DialogueBox>();
            var text = Child(box.transform, "Text");
            text.AddComponent<RectTransform>();
            Set(box, "dialogueText", text.AddComponent<TextMeshProUGUI>());
            Set(box, "temporaryWarning", Child(box.transform, "Warning"));
            PlayerLoopRunner.buildingPrefabs = false;
            box = UnityEngine.Object.Instantiate(box, narrativeView.transform, false);
            // The same box is used for all three speakers, so any actor's line appears in it.
            narrativeView.npcBox = narrativeView.thistleBox = narrativeView.grannyBox = box;
            return box;
        }

        /// <summary>
        /// A dialogue with one line spoken by Nettle, found by id from a bucket's table reference.
        /// </summary>
        static DialogueData Dialogue(string id, string text) => new DialogueData
        {
            id = id,
            lines = new System.Collections.Generic.List<DialogueLineData> { new DialogueLineData { actor = "Nettle", text = text } },
        };

        /// <summary>
        /// The single-dialogue overload wraps the id in an array.
        /// </summary>
        static NarrativeBucket Bucket(string name, NarrativeTrigger trigger, int priority, RepeatBehavior repeat, DefaultNamespace.DataTableBase table, string dialogue, params NarrativeCondition[] conditions)
            => Bucket(name, trigger, priority, repeat, table, new[] { dialogue }, conditions);

        static NarrativeBucket Bucket(string name, NarrativeTrigger trigger, int priority, RepeatBehavior repeat, DefaultNamespace.DataTableBase table, string[] dialogues, params NarrativeCondition[] conditions)
        {
            var bucket = ScriptableObject.CreateInstance<NarrativeBucket>();
            bucket.name = name;
            // The address serves both as the key in the narrative state's bucketState and as the
            // catalog address registered below.
            bucket.address = "Narrative/" + name;
            bucket.trigger = trigger;
            bucket.priority = priority;
            bucket.repeatBehavior = repeat;
            bucket.conditions = conditions.ToList();
            // Each dialogue id becomes a reference to its row in the shared table.
            bucket.dialogues = dialogues.Select(id => new global::Data.DataTableRef { table = table, id = id }).ToList();
            // Registering at its address lets the bucket be found by address.
            AddressablesCatalog.Register(bucket.address, bucket, "NarrativeBucket");
            return bucket;
        }
    }
}
