/*
 * Drives whole runs through the map scene as xUnit facts. Each test starts a run from a seed
 * string through the inherited RunWorld helpers. It then advances the player loop until a chosen
 * state is on top of the state stack, and checks run state, loaded scenes, views and played
 * sounds. The first group follows one player-visible job per test. The second group pins the
 * generation, sand and reload rules those jobs rest on. The fields run, map, runState and toolbox
 * come from the base class, so a test that unloads the map sets map to null and waits for it to be
 * filled again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BeastBreaker;
using BeastBreaker.Data;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Roguelike.Prototype.Controllers;
using BeastBreaker.Roguelike.RogueMovement;
using Data;
using Data.Mindmap;
using Galnefen;
using MapGenerator = BeastBreaker.Roguelike.RogueMovement.MapGenerator;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests.Jobs
{
    /// <summary>
    /// The map side of a run: the run shell opens the map, which generates a tier, runs its intro, moves the avatar,
    /// spreads sand, dispatches activities and ends the run in victory, defeat or abandon.
    /// </summary>
    public class MapTests : RunWorld
    {
        // ---- One test a job ----

        [Fact]
        public void RunShellBindsHudAndOpensTheMapAdditively()
        {
            // The string passed here becomes the run's seed, as the next test checks with
            // runState.seed.
            StartRun("shell");

            // The toolbox refers to the very run object the shell made, and the map's canvas draws
            // through the run's camera, not a camera of its own.
            Assert.Same(run, toolbox.run);
            Assert.Same(run.camera, map.mainCanvas.worldCamera);
            // Only the two scenes of interest are kept, in load order, so any other scene that
            // happens to be loaded does not affect the check; Run comes first and the map scene is
            // added after it.
            Assert.Equal(new[] { "Run", "RogueMovement" }, Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name).Where(n => n == "Run" || n == "RogueMovement"));
            // Additive loading leaves Run as the active scene, so the map scene's objects sit
            // beside it rather than replacing it.
            Assert.Equal("Run", SceneManager.GetActiveScene().name);
            Assert.True(run.ui.isOnMap);
            Assert.True(Get<MapHudView>(run.ui, "mapHudView").gameObject.activeSelf);
            // the HUD shows the run's health and one slot view per consumable slot
            var hud = Get<PlayerHudView>(run.ui, "playerHud");
            // The consumable list holds one entry per slot, empty slots included, so the view
            // count equals the slot count and not the number of items held.
            Assert.Equal(runState.inventory.consumables.Count, hud.consumableViews.Count);
            NoErrors();
        }

        [Fact]
        public void MapGeneratesFromTheTierAndIntroHandsOverToThePlayer()
        {
            StartRun("tier-intro");

            Assert.Equal("tier-intro", runState.seed);
            Assert.True(runState.grid.isValid);
            Assert.Equal(SceneID.Map, toolbox.gameState.scene);
            // Single also proves generation placed exactly one spawn; it throws on none or
            // several.
            Cell spawn = runState.grid.cells.Single(c => c.activityType == ActivityType.Spawn);
            Assert.Equal(spawn.coords, runState.avatarCoords);
            // The avatar sits at its cell's centre, half a unit in on both axes: a spawn at (0, 1)
            // gives the local position (0.5, 1.5, 0).
            Assert.Equal(new Vector3(spawn.coords.x + 0.5f, spawn.coords.y + 0.5f, 0f), map.avatarView.transform.localPosition);
            // Ordinary battle cells draw their beast from the first tier's beast list.
            Assert.All(runState.grid.cells.Where(c => c.activity == battleActivity), c => Assert.Contains(c.GetActivityState<BattleActivityState>().beast, map.tierData[0].beasts));
            var elite = runState.grid.cells.Single(c => c.activity == eliteActivity).GetActivityState<BattleActivityState>();
            // The elite cell is marked Elite and uses the first tier's first elite.
            Assert.Equal((BeastClass.Elite, map.tierData[0].elites[0]), (elite.beastClass, elite.beast));
            // Every wall cell needs a tile assigned to be drawn.
            Assert.All(runState.grid.cells.Where(c => c.isWall), c => Assert.NotNull(c.tile));
            // Views with no cell bound are left out, so this counts one view per grid cell.
            Assert.Equal(runState.grid.size, map.gridView.GetComponentsInChildren<CellView>().Count(v => v.cell != null));
            // Before the intro has run, the intro state is on top of the stack.
            Assert.IsType<IntroState>(Top());

            RunIntro();
            // Finishing the intro must not count a sand turn.
            Assert.Equal(0, runState.sandController.numTurns);
            Assert.True(map.cameraControls.enabled);
            // The camera is compared at x 0 to three decimal places.
            Assert.Equal(0f, map.cameraControls.transform.position.x, 3);
            NoErrors();
        }

        [Fact]
        public void MovingStepsOntoOpenCellsAndNotIntoWallsOrOffTheMap()
        {
            StartRun("move");
            RunIntro();
            Vector2Int start = runState.avatarCoords;

            // From the spawn, a step left finds no cell to enter, so the avatar stays where it is
            // and the choosing state stays on top.
            Step(Vector2.left);
            Assert.Equal(start, runState.avatarCoords);
            Assert.IsType<ChooseLocationState>(Top());

            // a click on the cell to the right: over a graphic of the HUD the click is the HUD's, then on the cell itself the avatar moves there
            runState.grid.GetCell(start + Vector2Int.right).ClearActivity();
            // The avatar stands at its cell's centre, so one world unit to the right is the centre
            // of the right-hand cell, turned into screen pixels for the clicks.
            Vector2 onRight = Camera.main.WorldToScreenPoint(map.avatarView.transform.position + Vector3.right);
            var hud = Get<MapHudView>(run.ui, "mapHudView");
            // Without a raycaster on the HUD canvas, the UI hit test would not see the HUD image,
            // and the click would go straight through to the cell.
            hud.gameObject.AddComponent<GraphicRaycaster>();
            GameObject icon = Child(hud.transform, "Icon", typeof(Image));
            // The image is placed exactly under the click point so the HUD claims the click.
            icon.transform.position = onRight;
            Click(onRight);
            Assert.Equal(start, runState.avatarCoords);
            // With the image hidden, the same click reaches the cell.
            icon.SetActive(false);
            Click(onRight);
            Assert.Equal(start + Vector2Int.right, runState.avatarCoords);
            // The move plays the map's step sound.
            Assert.Contains(FMODUnity.RuntimeManager.playedEvents, e => e == map.stepSound);
            RunUntilState<ChooseLocationState>();
            // Waiting for the choosing state lets the step's turn finish, and each finished step
            // adds one sand turn.
            Assert.Equal(1, runState.sandController.numTurns);

            // walked beside a wall, a step into it goes nowhere
            Cell wall = runState.grid.cells.First(c => c.isWall);
            // Picks a direction from the wall to an orthogonal neighbour that lies on the map and
            // has no activity; the pattern match also skips off-map lookups that return null.
            Vector2Int fromWall = VoHelp2D.orthDirs.First(d => runState.grid.GetCell(wall.coords + d) is Cell c && c.activity == null);
            WalkOnto(runState.grid.GetCell(wall.coords + fromWall));
            RunUntilState<ChooseLocationState>();
            // From that neighbour, the opposite direction points back into the wall.
            Step(-fromWall);
            Assert.Equal(wall.coords + fromWall, runState.avatarCoords);
            Assert.IsType<ChooseLocationState>(Top());
            NoErrors();
        }

        [Fact]
        public void SteppingOntoSandBuriesAndOntoABattleOpensTheFightWithItsBeastAndLevel()
        {
            // no sand chance: the spread after the first step must not bury the elite cell
            MakeActivities();
            // The run is built from a single tier named tier1; MakeActivities makes the activity
            // assets the Tier helper uses.
            StartRun("visit", Tier("tier1", sandChanceStart: 0f));
            // Loading the Battle address builds a SceneReached marker and a FightManager with a
            // scoring controller; the marker records the scene data the fight receives.
            AddressablesCatalog.RegisterScene("Scenes/Battle", () =>
            {
                var battle = new GameObject("Battle");
                battle.AddComponent<SceneReached>();
                battle.AddComponent<FightManager>().scoringController = new GameObject("Scoring").AddComponent<BeastBreaker.Scoring.ScoringScreenController>();
            });
            RunIntro();
            // Health is read after the intro, so the only later change is the sand damage.
            int health = runState.avatar.health;

            Cell elite = CellOf(eliteActivity);
            Vector2Int start = runState.avatarCoords;
            // Checks right, up and down in that order and takes the first direction that lies on
            // the map and is not the elite cell, so burying the avatar never costs the elite cell.
            Vector2Int toSand = new[] { Vector2Int.right, Vector2Int.up, Vector2Int.down }.First(d => runState.grid.GetCell(start + d) is Cell c && c != elite);
            runState.grid.GetCell(start + toSand).SetActivity(sandActivity);
            Step(toSand);
            // Landing on sand passes through a pause state, and the damage is checked there before
            // the turn carries on.
            RunUntilState<PauseState>();
            Assert.Equal(health - map.damagePerSand, runState.avatar.health);
            RunUntilState<ChooseLocationState>();

            WalkOnto(elite);
            // Walking onto the elite cell opens the Battle scene.
            AssertReached("Battle");
            // The fight data is the scene data the battle scene received.
            var fight = SceneReached.received.GetData<FightData>();
            Assert.Equal((BeastClass.Elite, map.tierData[0].elites[0]), (fight.beastClass, fight.beastIdentity));
            TierData tier = map.tierData[0];
            // The level is the tier's base plus a per-column step times the cell's x, plus the
            // elite bonus. For example, base 2, step 1, x 4 and bonus 3 give 2 + 4 + 3 = 9.
            Assert.Equal(tier.baseBeastLevel + tier.beastLevelModPerX * elite.coords.x + tier.beastLevelModElite, fight.beastStats.level.amount);
            // The map scene is unloaded while the fight is on.
            Assert.DoesNotContain("RogueMovement", Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name));
            NoErrors();
        }

        [Fact]
        public void SandWarnsTheSpawnThenFillsWarnedCellsAndBuriesThePlayer()
        {
            StartRun("sand");
            RunIntro();
            SandController sand = runState.sandController;
            Cell spawn = runState.grid.cells.Single(c => c.activityType == ActivityType.Spawn);
            // Lists the avatar's orthogonal neighbours that lie on the map; lookups off the map
            // return null and are dropped.
            IEnumerable<Cell> Around() => VoHelp2D.orthDirs.Select(d => runState.grid.GetCell(runState.avatarCoords + d)).Where(c => c != null);
            // a turn: a step onto the open cell beside the avatar nearest the spawn
            void Turn()
            {
                // Moves to the open, unwarned neighbour closest to the spawn by squared distance,
                // so the avatar stays near where the sand starts. Step takes a direction, so the
                // target's coords minus the avatar's are passed.
                Step(Around().Where(c => c.activity == null && !c.isWarning).OrderBy(c => ((Vector2)(c.coords - spawn.coords)).sqrMagnitude).First().coords - runState.avatarCoords);
                RunUntilState<ChooseLocationState>();
            }

            Turn();
            Turn();
            // Two turns bring the controller to its waiting count, and at that point the spawn is
            // the first cell warned.
            Assert.Equal(sand.numTurnsToWait, sand.numTurns);
            Assert.True(spawn.isWarning);
            Assert.Contains(FMODUnity.RuntimeManager.playedEvents, e => e == map.sandWarnSound);

            // the sand spreads by chance: turns beside it until a cell beside the avatar is warned, then the avatar steps onto it and
            // stands there when the next turn's sand fills it: buried, 5 damage
            Cell warned;
            // Spreading by chance means the number of turns varies, so the loop turns until a
            // warned cell is beside the avatar.
            while ((warned = Around().FirstOrDefault(c => c.isWarning)) == null)
            {
                // The turn cap stops the loop from running forever if no warning ever reaches the
                // avatar.
                Assert.True(sand.numTurns < 20, "no cell beside the avatar was warned");
                Turn();
            }
            // The spawn, warned earlier, has filled with sand by now.
            Assert.True(spawn.isSand);
            int health = runState.avatar.health;
            Step(warned.coords - runState.avatarCoords);
            RunUntilState<PauseState>();
            Assert.True(warned.isSand);
            // A warned cell loses its warning once it fills.
            Assert.False(warned.isWarning);
            Assert.Equal(health - map.damagePerSand, runState.avatar.health);
            RunUntilState<ChooseLocationState>();
            NoErrors();
        }

        [Fact]
        public void ExitLeadsToTheNextTierAndThePastLastTierWinsAnUnlockPoint()
        {
            MakeActivities();
            // a seed whose two maps leave an open way to the exit
            StartRun("exit-3", Tier("tier1"), Tier("tier2"));
            RunIntro();
            // Health is lowered on purpose, so the refill to maximum on the next tier shows.
            runState.avatar.health.SetAmount(3);
            int points = toolbox.metaState.unlockPoints;

            WalkOnto(CellOf(exitActivity));
            // The exit leads to the next tier's intro, not to a victory.
            RunUntilState<IntroState>();
            // Tiers count from one, so after the first exit the run is on tier 2, which uses
            // tierData[1].
            Assert.Equal(2, runState.tier);
            // The new map's walls use the second tier generator's wall activity, which proves the
            // map was rebuilt from that tier.
            Assert.Same(map.tierData[1].mapGenerator.wall, runState.grid.cells.First(c => c.isWall).activity);
            Assert.Equal(runState.avatar.health.max, runState.avatar.health.amount);
            Assert.Equal(runState.grid.cells.Single(c => c.activityType == ActivityType.Spawn).coords, runState.avatarCoords);
            Assert.All(runState.grid.cells.Where(c => c.activity == battleActivity), c => Assert.Contains(c.GetActivityState<BattleActivityState>().beast, map.tierData[1].beasts));
            RunIntro();

            WalkOnto(CellOf(exitActivity));
            // Exiting the last tier wins the run.
            RunUntilState<PlayerVictoryState>();
            ConfirmPopup();
            AssertLeftForPreRunMenu();
            // A won run adds one unlock point, and the popup's confirm path saves.
            Assert.Equal(points + 1, toolbox.metaState.unlockPoints.amount);
            Assert.NotEmpty(SaveFiles());
            NoErrors();
        }

        [Fact]
        public void ActivityRunsItsStateThenSandSpreadsAndTheTurnIsSaved()
        {
            StartRun("rubble");
            RunIntro();
            int coins = runState.avatar.coins;
            Cell rubble = CellOf(rubbleActivity);

            WalkOnto(rubble);
            // The dig takes frames to play out, so the test waits up to 300 frames for the coins
            // to rise.
            Assert.True(PlayerLoopRunner.RunUntil(() => runState.avatar.coins > coins, 300), "rubble was not dug");
            // The turn count is taken after the dig but before the turn ends, so the sand spread
            // must come after the activity.
            int turns = runState.sandController.numTurns;
            RunUntilState<ChooseLocationState>();
            // Digging this rubble pays 5 coins.
            Assert.Equal(coins + 5, runState.avatar.coins.amount);
            Assert.Contains(ActivityType.Rubble, runState.activitiesPerformed);
            // The performed activity stays on its cell, and the type is recorded in
            // activitiesPerformed.
            Assert.Same(rubbleActivity, rubble.activity);
            Assert.Equal(turns + 1, runState.sandController.numTurns);
            Assert.NotEmpty(SaveFiles());
            NoErrors();
        }

        [Fact]
        public void DefeatShowsGameOverThenSavesAndGoesToThePreRunMenu()
        {
            StartRun("defeat");
            RunIntro();
            Cell spawn = runState.grid.cells.Single(c => c.activityType == ActivityType.Spawn);
            // Picks an orthogonal neighbour of the spawn that lies on the map and has no activity.
            Vector2Int off = VoHelp2D.orthDirs.First(d => runState.grid.GetCell(spawn.coords + d) is Cell c && c.activity == null);

            // off the spawn and back while the sand comes: the spawn is warned on the second turn and fills on the third, the fourth
            // step is onto its sand, and a buried player without the health for it loses the run
            for (int turn = 1; turn <= 3; turn++)
            {
                // Odd turns step off the spawn and even turns step back, so after turn 3 the
                // avatar stands on that neighbour.
                Step(turn % 2 == 1 ? off : -off);
                RunUntilState<ChooseLocationState>();
            }
            Assert.True(spawn.isSand);
            // Health equal to one sand's damage means burying takes it to zero.
            runState.avatar.health.SetAmount(map.damagePerSand);
            Step(-off);
            RunUntilState<PlayerDefeatedState>();
            // The popup opens a few frames after the defeat state, so the test waits up to 300
            // frames for it.
            Assert.True(PlayerLoopRunner.RunUntil(() => map.popupView.gameObject.activeSelf, 300), "no popup shown");
            Assert.Equal(("Game Over", "The howling sandstorm swallows the city...\nWas this really how it ended?", "Replay the Memory"),
                (Get<TMP_Text>(map.popupView, "titleText").text, Get<TMP_Text>(map.popupView, "bodyText").text, Get<TMP_Text>(map.popupView, "buttonText").text));

            // the turns saved already: the save after the button is the button's
            foreach (string file in SaveFiles()) File.Delete(file);
            ConfirmPopup();
            AssertLeftForPreRunMenu();
            Assert.NotEmpty(SaveFiles());
            NoErrors();
        }

        [Fact]
        public void AbandonFromTheMapPauseMenuGoesToThePreRunMenu()
        {
            StartRun("abandon");
            RunIntro();

            // Pressing and releasing the menu action gives one full press, which opens the pause
            // menu.
            GalnefenInput.I.GetAction("UI/Menu").Press();
            GalnefenInput.I.GetAction("UI/Menu").Release();
            Assert.True(PlayerLoopRunner.RunUntil(() => PauseMenuController.isActive, 60), "pause menu did not open");
            // The pause menu freezes game time.
            Assert.Equal(0f, Time.timeScale);
            // GetPauseMenu returns a task, and Result blocks until the menu is available.
            var menu = toolbox.GetPauseMenu().Result;
            menu.customButtons.Single(b => b.customType == "Abandon").button.Confirm();
            AssertLeftForPreRunMenu();
            // Abandoning restores normal game time.
            Assert.Equal(1f, Time.timeScale);
            NoErrors();
        }

        // ---- The rules these jobs rest on ----

        [Fact]
        public void SameSeedGivesTheSameMapAndBeasts()
        {
            // recorded in an earlier run of the program: the typed seed gives this map and these beasts in every run
            StartRun("same-seed");
            // The cells are joined in list order as type and beast name; the null-conditional
            // calls give an empty name for cells without a battle state, 18 entries in all.
            Assert.Equal("None:;None:;Battle:tier1-a;Wall:;None:;Exit:;Spawn:;None:;None:;Battle:tier1-b;None:;None:;None:;Battle:tier1-elite;Rubble:;None:;None:;None:", string.Join(";", runState.grid.cells.Select(c => $"{c.activityType}:{c.GetActivityState<BattleActivityState>()?.beast?.name}")));
        }

        [Fact]
        public void GenerationKeepsToTheSpawnRulesAndEveryOpenCellReachesTheExit()
        {
            // The game is booted without a run, so generation is checked on its own.
            toolbox = Host.Boot.Start(folder);
            MakeActivities();
            var unlocked = ScriptableObject.CreateInstance<MindmapNode>();
            unlocked.name = "unlocked";
            // The unlocked node's name is what the second added rule below names, which lets that
            // rule's mindmap requirement pass.
            toolbox.metaState.unlockedNodes.Add(unlocked);
            var shop = Activity(ActivityType.Shop);
            var rest = Activity(ActivityType.Rest);
            MapGenerator generator = Tier("rules").mapGenerator;
            // Single requires exactly one spawn rule placing battles.
            var battles = generator.spawnRules.Single(r => r.contents == battleActivity);
            // Battles may not be placed next to one another.
            battles.disableAdjacentCopies = true;
            // Both added rules place one cell within x 1 to 4 and y 0 to 2. Only the one whose
            // node name matches an unlocked node can place its cell.
            generator.spawnRules.Add(new MapGenerator.SpawnRule { name = "locked", contents = shop, count = new IntRange(1, 1), xPosition = new IntRange(1, 4), yPosition = new IntRange(0, 2), requiresMindmapUnlock = true, mindmapNode = "locked" });
            generator.spawnRules.Add(new MapGenerator.SpawnRule { name = "unlocked", contents = rest, count = new IntRange(1, 1), xPosition = new IntRange(1, 4), yPosition = new IntRange(0, 2), requiresMindmapUnlock = true, mindmapNode = "unlocked" });

            for (int seed = 0; seed < 20; seed++)
            {
                // Seeding Unity's random generator makes each of the 20 maps reproducible.
                UnityEngine.Random.InitState(seed);
                var grid = new CityMap(generator);
                Assert.True(grid.isValid);
                // The tier's map holds 18 cells.
                Assert.Equal(18, grid.cells.Count);
                Assert.Equal(new Vector2Int(0, 1), grid.cells.Single(c => c.activity == spawnActivity).coords);
                Assert.Equal(5, grid.cells.Single(c => c.activity == exitActivity).coords.x);
                Assert.InRange(grid.cells.Single(c => c.activity == wallActivity).coords.x, 2, 3);
                var battleCells = grid.cells.Where(c => c.activity == battleActivity).ToList();
                Assert.Equal(2, battleCells.Count);
                Assert.All(battleCells, c => Assert.False(grid.IsAdjacentTo(c.coords, battleActivity)));
                Assert.DoesNotContain(grid.cells, c => c.activity == shop);
                Assert.Single(grid.cells, c => c.activity == rest);
                // Every cell a player can stand on has a route to the exit.
                Assert.All(grid.cells.Where(c => !c.isBlocking), c => Assert.True(grid.HasRouteTo(c.coords, ActivityType.Exit)));
            }

            // a rule that cannot fit fails every attempt and leaves the map invalid; a rule outside the map stops at once
            battles.count = new IntRange(12, 12);
            Assert.False(new CityMap(generator).isValid);
            battles.count = new IntRange(1, 1);
            // A column range reaching x 6 lies past the exit column at x 5. Unlike the crowded
            // case, this one throws at once.
            battles.xPosition = new IntRange(0, 6);
            Assert.Throws<Exception>(() => new CityMap(generator));
        }

        [Fact]
        public void SandSpreadsOnlyIntoOpenNeighboursAndAWarningBecomesSandNextTurn()
        {
            MakeActivities();
            // With a sand chance of 1, every spread that may warn a neighbour does.
            StartRun("spread", Tier("tier1", sandChanceStart: 1f));
            RunIntro();
            SandController sand = runState.sandController;
            Cell spawn = runState.grid.cells.Single(c => c.activityType == ActivityType.Spawn);
            // As in the defeat test, the spawn is warned on the second spread and fills on the
            // third.
            sand.Spread(map);
            sand.Spread(map);
            sand.Spread(map);
            Assert.True(spawn.isSand);

            // with chance 1 every open orthogonal neighbour of sand is warned, walls never are; the following turn fills them
            var neighbours = VoHelp2D.orthDirs.Select(d => runState.grid.GetCell(spawn.coords + d)).Where(c => c != null).ToList();
            // A neighbour is warned exactly when it does not block, so walls are never warned.
            Assert.All(neighbours, c => Assert.Equal(!c.isBlocking, c.isWarning));
            // Warnings appear nowhere else, since only the spawn holds sand.
            Assert.DoesNotContain(runState.grid.cells, c => c.isWarning && !neighbours.Contains(c));
            sand.Spread(map);
            // Every warned neighbour is sand one spread later.
            Assert.All(neighbours.Where(c => !c.isWall), c => Assert.True(c.isSand));
            NoErrors();
        }

        [Fact]
        public void SandChanceChangesOnlyWithinZeroToOne()
        {
            StartRun("chance");
            // UpdateSandChance adds its argument only when the result stays within zero to one.
            runState.sandController.sandChance = 0.95f;
            // 0.95 + 0.1 = 1.05 is above one, so the chance keeps 0.95.
            map.UpdateSandChance(0.1f);
            Assert.Equal(0.95f, runState.sandController.sandChance, 4);
            map.UpdateSandChance(-0.5f);
            // 0.95 - 0.5 = 0.45 is inside the range, so it is taken.
            Assert.Equal(0.45f, runState.sandController.sandChance, 4);
            map.UpdateSandChance(-0.45f);
            // The last call, which would bring the chance to zero or just around it in float
            // arithmetic, is expected to leave 0.45 as well.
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
            // Clearing the field lets the wait below tell when the reloaded scene has set it
            // again.
            map = null;
            // Two frames let the unload finish before the scene is loaded again.
            PlayerLoopRunner.RunFrames(2);

            // The map is reloaded additively with the same seed, as the run shell would load it.
            toolbox.sceneTransitioner.TransitionToScene(SceneID.Map, new SceneData(new LoadOptions { randomSeed = "reload" }), false, LoadSceneMode.Additive);
            Assert.True(PlayerLoopRunner.RunUntil(() => map != null && Top() != null, 600));
            Assert.IsType<ChooseLocationState>(Top());
            // The map reuses the grid object already in the run state instead of generating a new
            // one, and it skips the intro.
            Assert.Same(grid, runState.grid);
            Assert.Equal(coords, runState.avatarCoords);
            NoErrors();
        }
    }
}
