/*
 * Builds battle scenes and checks how shots aim, move, bounce, pierce, wrap, spread area effects
 * and collect pickups, along with status effects, beast conditions and status fields. Two set-ups
 * feed the tests. The first three tests start a whole run through WalkIntoFight and drive it with
 * pressed input actions and the mouse. The other tests call BattleRig.Start, which builds a
 * minimal battle by hand, and then call the avatar's and projectile's methods directly through
 * Run. BattleRig keeps its fight, avatar, beast and parts in static fields that each Start or
 * SpawnBeast call overwrites, so Start must run before SpawnBeast, Shoot or any test that reads
 * those fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using BeastBreaker;
using BeastBreaker.Data;
using BeastBreaker.Player;
using BeastBreaker.Player.Abilities;
using BeastBreaker.Beasts;
using BeastBreaker.Records;
using DefaultNamespace;
using DefaultNamespace.Testing;
using Data;
using Galnefen;
using Host;
using UnityEngine;
using Xunit;
using static Tests.Jobs.TestWorld;
using Avatar = BeastBreaker.Player.Avatar;

namespace Tests.Jobs
{
    /// <summary>
    /// The battle scene's objects these jobs touch, built as the Battle scene and prefabs would hold them:
    /// GameManager, FightManager with its arena, an avatar prefab (Entity, Projectile, Avatar) and plain walls.
    /// </summary>
    static class BattleRig
    {
        /// <summary>
        /// Layer number given to the four arena walls that Wall builds.
        /// </summary>
        public const int WallLayer = (int)GameLayer.Wall;
        /// <summary>
        /// Both are assigned by Start and read afterwards by Shoot, SpawnBeast and the tests, so
        /// every Start replaces the previous battle's objects.
        /// </summary>
        public static FightManager fight;
        public static Avatar avatar;

        /// <summary>
        /// Steps run in a fixed order. Boot comes first. Each manager is built while its GameObject
        /// is inactive, so its references are set before Unity runs its Awake. The arena is sized
        /// only after activation. The avatar joins the fight last, once the manager, camera and
        /// walls exist.
        /// </summary>
        public static void Start(string folder)
        {
            // Boots from the given folder, then waits for the scene set-up with a limit of 3000
            // passed to RunUntilSceneSetUp.
            Boot.Start(folder);
            Boot.RunUntilSceneSetUp(3000);
            var settings = BBToolbox.I.gameSettings;
            // Every step of a hand-built shot then covers up to 100 units. For example, Shoot(dir,
            // 20) gives the shot a path of up to 2000 units.
            settings.stepSize = 100f;

            var gm = new GameObject("GameManager");
            // AddComponent on an inactive GameObject holds back the component's Awake until
            // SetActive(true), so defaultProjectile is already set when GameManager wakes.
            gm.SetActive(false);
            gm.AddComponent<GameManager>().defaultProjectile = Behaviour();
            gm.SetActive(true);

            var fm = new GameObject("FightManager");
            fm.SetActive(false);
            fight = fm.AddComponent<FightManager>();
            var scoring = new GameObject("Scoring");
            // The scoring object stays inactive in this rig; only its controller reference is
            // needed by the FightManager.
            scoring.SetActive(false);
            fight.scoringController = scoring.AddComponent<BeastBreaker.Scoring.ScoringScreenController>();
            // The four walls are bare children of the arena; their placement is left to
            // SetArenaSize once the FightManager is active.
            fight.arena = new GameObject("Arena").AddComponent<BeastBreaker.Arenas.Arena>();
            fight.arena.topWall = Wall(fight.arena.transform);
            fight.arena.bottomWall = Wall(fight.arena.transform);
            fight.arena.leftWall = Wall(fight.arena.transform);
            fight.arena.rightWall = Wall(fight.arena.transform);
            fight.effects = new GameObject("Effects").AddComponent<BattleEffects>();
            ArmEffects(fight.effects);
            fight.effects.coreExplosionShake = ScriptableObject.CreateInstance<Galnefen.FX.ShakeDefinition>();
            fight.effects.vitalCoreVortexShake = ScriptableObject.CreateInstance<Galnefen.FX.ShakeDefinition>();
            fight.effects.vitalCoreExplosionShake = ScriptableObject.CreateInstance<Galnefen.FX.ShakeDefinition>();
            // Sparks dropped by the loot modifier are copies of this prefab;
            // CollectorTakesReachableSparksAndWaitsForFreshDrops also instantiates it directly.
            fight.sparkPrefab = SparkPrefab();
            fight.lootModifier = LootModifierPrefab();
            // Activated only after every reference above is assigned, so the FightManager wakes
            // with its arena, effects and prefabs in place.
            fm.SetActive(true);
            fight.arena.SetArenaSize(2000f);

            var cam = new GameObject("WorldCamera");
            cam.SetActive(false);
            var worldCamera = cam.AddComponent<WorldCamera>();
            worldCamera.shaker = cam.AddComponent<Galnefen.FX.ShakeController>();
            worldCamera.camera = cam.AddComponent<Camera>();
            // An orthographic size of 1000 shows 2000 world units top to bottom, the same span
            // passed to SetArenaSize. The z of -10 keeps the camera in front of objects at z 0.
            // Point needs this camera to turn world points into screen positions.
            worldCamera.camera.orthographicSize = 1000f;
            cam.transform.position = new Vector3(0, 0, -10);
            cam.SetActive(true);
            new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();

            // JoinFight runs before the fight's avatar field is set through Set, by member name,
            // so both sides refer to this one instance.
            avatar = UnityEngine.Object.Instantiate(AvatarPrefab());
            avatar.JoinFight();
            Set(fight, "avatar", avatar);
            // As StartFight and the turn's start: physics stepped by script, the moved walls synced.
            Physics2D.simulationMode = SimulationMode2D.Script;
            Physics2D.SyncTransforms();
        }

        /// <summary>The battle effects' pools as the Battle scene holds them: particle effects, tile after-images and shattered fragments.</summary>
        internal static void ArmEffects(BattleEffects effects)
        {
            effects.coreVortexPrefabPool = ParticlePool(effects.transform);
            effects.coreExplosionPrefabPool = ParticlePool(effects.transform);
            effects.tileSparklesPrefabPool = ParticlePool(effects.transform);
            effects.omnidirectionalTileSparklesPrefabPool = ParticlePool(effects.transform);
            effects.tileAfterImagePrefabPool = Child(effects.transform, "AfterImages").AddComponent<PrefabPool>();
            effects.tileAfterImagePrefabPool.prefab = MeshTemplate<BeastBreaker.Beasts.Tiles.TileAfterImage>(effects.transform);
            effects.shatteredTileFragmentPrefabPool = Child(effects.transform, "Fragments").AddComponent<PrefabPool>();
            effects.shatteredTileFragmentPrefabPool.prefab = MeshTemplate<BeastBreaker.Beasts.Tiles.ShatteredTileFragment>(effects.transform);
            effects.vitalCoreVortexPrefabPool = ParticlePool(effects.transform);
            effects.vitalCoreExplosionPrefabPool = ParticlePool(effects.transform);
        }

        /// <summary>
        /// Only the layer, the "Arena" tag and a default-sized box collider are set here.
        /// </summary>
        static BoxCollider2D Wall(Transform parent)
        {
            var go = Child(parent, "Wall");
            go.layer = WallLayer;
            go.tag = "Arena";
            return go.AddComponent<BoxCollider2D>();
        }

        /// <summary>
        /// The template is kept inactive so that it is never a live object in the scene; the pool
        /// holds it only as the thing to copy. The mesh renderer gets a material built from a null
        /// shader.
        /// </summary>
        static GameObject MeshTemplate<T>(Transform parent) where T : Component
        {
            var go = Child(parent, typeof(T).Name, typeof(MeshFilter), typeof(MeshRenderer));
            go.SetActive(false);
            go.GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
            go.AddComponent<T>();
            return go;
        }

        /// <summary>
        /// A pool whose prefab is an active child carrying a ParticleSystem and a ParticleEffect.
        /// </summary>
        static PrefabPool ParticlePool(Transform parent)
        {
            var pool = Child(parent, "Pool").AddComponent<PrefabPool>();
            pool.prefab = Child(pool.transform, "Particles", typeof(ParticleSystem), typeof(BeastBreaker.Battle.ParticleEffect));
            return pool;
        }

        /// <summary>
        /// The 20-unit circle on PickupLayer is what the avatar's PickupCollector finds, because
        /// its mask is 1 &lt;&lt; PickupLayer. moveDuration is the 0.1 to 0.2 range handed to the
        /// SparkPickup.
        /// </summary>
        static GameObject SparkPrefab() => Prefab(() =>
        {
            var go = new GameObject("Spark", typeof(CircleCollider2D)) { layer = PickupLayer };
            go.GetComponent<CircleCollider2D>().radius = 20f;
            var spark = go.AddComponent<BeastBreaker.Pickups.SparkPickup>();
            spark.moveDuration = new Galnefen.FloatRange(0.1f, 0.2f);
            spark.spriteTransform = Child(go.transform, "Sprite").transform;
            spark.collectFxRoot = Child(go.transform, "Fx").transform;
            return go;
        });

        /// <summary>
        /// generateOnAwake is turned off, so the modifier's MeshGenerator does not build a mesh
        /// when it wakes.
        /// </summary>
        static BeastBreaker.Battle.TileModifiers.TileModifier LootModifierPrefab() => Prefab(() =>
        {
            var go = new GameObject("Loot", typeof(MeshFilter), typeof(MeshRenderer));
            go.AddComponent<MeshGenerator>().generateOnAwake = false;
            return go.AddComponent<BeastBreaker.Battle.TileModifiers.SparkDropModifier>();
        });

        /// <summary>
        /// The same layer is used by the spark and mote prefabs and by the avatar's pickup mask, so
        /// changing it here changes all three together.
        /// </summary>
        public const int PickupLayer = 20;
        /// <summary>
        /// Assigned by SpawnBeast; scale, sideCore and vitalCore are looked up on the spawned copy,
        /// not on the prefab.
        /// </summary>
        public static Beast beast;
        public static BeastBreaker.Beasts.Parts.BeastScale scale;
        public static BeastBreaker.Beasts.Parts.BeastCore sideCore, vitalCore;

        /// <summary>
        /// A beast as its prefab holds it and FightManager.StartFight sets it up: a scale at x 400 in front of a
        /// side core at x 600 on one bone, a vital core on another bone at y 500.
        /// </summary>
        public static Beast SpawnBeast()
        {
            Beast prefab = Prefab(() =>
            {
                // GetComponent<Beast> on the next line must find a Beast among the components this
                // GameObject is built with.
                var go = new GameObject("Beast", typeof(Animator), typeof(BeastBreaker.Beasts.Brains.TestBrain), typeof(BeastBreaker.Beasts.BeastDeathEffect));
                var beast = go.GetComponent<Beast>();
                // A one-row stats table whose row id "test" matches the DataTableRef below, so the
                // identity resolves to this row.
                var table = ScriptableObject.CreateInstance<BeastStatsTable>();
                table.SetRows(new DataTableRow[] { new BeastStatProgression { id = "test", str = new[] { 3 }, grw = new[] { 1 }, ram = new[] { 2 },
                    vitalHealthMod = new[] { 1f }, coreHealthMod = new[] { 1f } } });
                beast.identity = ScriptableObject.CreateInstance<BeastIdentity>();
                beast.identity.statTable = new DataTableRef { table = table, id = "test" };
                var bone = Bone(go.transform);
                // The scale's 100 by 400 box spans x 350 to 450, and the side core's 100 by 100
                // box spans x 550 to 650 on the same bone. A shot going right from the origin
                // therefore meets the scale before the core. The scale has 1 health and each core
                // has 2.
                Part<BeastBreaker.Beasts.Parts.BeastScale>(bone, "Scale", GameLayer.BeastScale, new Vector2(400, 0), new Vector2(100, 400), 1, false);
                Part<BeastBreaker.Beasts.Parts.BeastCore>(bone, "SideCore", GameLayer.BeastCore, new Vector2(600, 0), new Vector2(100, 100), 2, false);
                // The vital core sits on a second bone at y 500, off the x axis, so shots along
                // the x axis do not reach it.
                var vital = Part<BeastBreaker.Beasts.Parts.BeastCore>(Bone(go.transform), "VitalCore", GameLayer.BeastCore, new Vector2(0, 500), new Vector2(100, 100), 2, true);
                // The beast's vitals list holds only this core's TileData.
                beast.vitals = new List<BeastBreaker.Beasts.Tiles.TileData> { vital.GetComponent<BeastBreaker.Beasts.Tiles.TileData>() };
                return beast;
            });

            // The tier data drops fixed counts for a Normal beast: 3 sparks from a vital core and
            // 2 from a side core. CoreDeathDropsSparksThatReachRunSparks expects exactly +2 from
            // the side core.
            var tier = ScriptableObject.CreateInstance<BeastBreaker.Roguelike.Prototype.TierData>();
            tier.sparkDrops.Add(new BeastBreaker.Roguelike.Prototype.SparkDropData { beastClass = BeastClass.Normal,
                vitalCoreSparks = new Galnefen.IntRange(3, 3), sideCoreSparks = new Galnefen.IntRange(2, 2) });
            Set(fight, "tierData", tier);
            beast = UnityEngine.Object.Instantiate(prefab);
            // The stats are assigned on the copy before Setup runs, and the fight's beast field is
            // set before Setup as well.
            beast.stats = new BeastBreaker.Beasts.BeastStats(2, 3, 1, 2);
            Set(fight, "beast", beast);
            beast.Setup(BeastClass.Normal);
            // Single throws unless the count is exactly one. That pins the layout to one scale,
            // one side core and one vital core, with isVital telling the two cores apart.
            scale = beast.GetComponentsInChildren<BeastBreaker.Beasts.Parts.BeastScale>().Single();
            var cores = beast.GetComponentsInChildren<BeastBreaker.Beasts.Parts.BeastCore>();
            sideCore = cores.Single(c => !c.tile.data.isVital);
            vitalCore = cores.Single(c => c.tile.data.isVital);
            return beast;
        }

        /// <summary>
        /// A BeastBone child with an empty linkedBones list, so the bone starts with no links to
        /// walk.
        /// </summary>
        internal static Transform Bone(Transform parent)
        {
            var bone = Child(parent, "Bone").AddComponent<BeastBreaker.Beasts.BeastBone>();
            bone.linkedBones = new List<BeastBreaker.Beasts.BeastBone>();
            return bone.transform;
        }

        /// <summary>
        /// Builds one tile-backed beast part. Its box collider is centred at at, its entity is on
        /// team BEAST_1, and its TileData carries the health and the vital flag. The tile has a
        /// four-sided polygon shape and an inner MeshGenerator. The part component T is added last,
        /// after everything it may look up is on the GameObject.
        /// </summary>
        internal static T Part<T>(Transform bone, string name, GameLayer layer, Vector2 at, Vector2 size, int health, bool vital) where T : BeastBreaker.Beasts.Parts.BeastPart
        {
            var go = Child(bone, name);
            go.layer = (int)layer;
            // The world position is set directly, so a part's place does not depend on where its
            // bone sits.
            go.transform.position = at;
            go.AddComponent<BoxCollider2D>().size = size;
            go.AddComponent<Entity>().team = EntityTeam.BEAST_1;
            var data = go.AddComponent<BeastBreaker.Beasts.Tiles.TileData>();
            data.baseHealth = health;
            data.isVital = vital;
            go.AddComponent<BeastBreaker.Beasts.Tiles.TileShape_Polygon>().sides = 4;
            var tile = go.AddComponent<BeastBreaker.Beasts.Tiles.Tile>();
            var inner = Child(go.transform, "Inner", typeof(MeshFilter), typeof(MeshRenderer)).AddComponent<MeshGenerator>();
            Vector2 h = size * 0.5f;
            // The inner outline is the box's four corners taken from half the size. For size (100,
            // 400) the points are (-50,-200), (-50,200), (50,200) and (50,-200).
            inner.outline = new List<Vector2> { new Vector2(-h.x, -h.y), new Vector2(-h.x, h.y), new Vector2(h.x, h.y), new Vector2(h.x, -h.y) };
            tile.innerTile = inner;
            go.AddComponent<BeastBreaker.Rendering.TileDamageEffect>();
            return go.AddComponent<T>();
        }

        /// <summary>An area-of-effect prefab: a circle on the avatar's attack layer with its preview and effects children.</summary>
        public static AreaOfEffect AoePrefab(float radius, bool oneShot = true) => Prefab(() =>
        {
            // On the AvatarAttack layer. The circle collider is also handed to the AreaOfEffect,
            // which uses it as its area.
            var go = new GameObject("Aoe") { layer = (int)GameLayer.AvatarAttack };
            var circle = go.AddComponent<CircleCollider2D>();
            circle.radius = radius;
            var aoe = go.AddComponent<AreaOfEffect>();
            aoe.collider = circle;
            // oneShot defaults to true; the Constant case in AreaOfEffectReportsEachEntityOnce
            // passes false.
            aoe.isOneShot = oneShot;
            aoe.preview = Child(go.transform, "Preview");
            aoe.effects = Child(go.transform, "Effects");
            return aoe;
        });

        /// <summary>
        /// A fresh ProjectileBehaviour instance on every call, with postMovePause at zero so a shot
        /// does not pause after it moves.
        /// </summary>
        public static ProjectileBehaviour Behaviour()
        {
            var b = ScriptableObject.CreateInstance<ProjectileBehaviour>();
            b.postMovePause = 0f;
            return b;
        }

        /// <summary>
        /// The avatar is both an Entity on the PLAYERS team and a Projectile, so its own body is
        /// the shot that the Self abilities launch.
        /// </summary>
        static Avatar AvatarPrefab() => Prefab(() =>
        {
            var go = new GameObject("Avatar");
            go.AddComponent<Entity>().team = EntityTeam.PLAYERS;
            var projectile = go.AddComponent<Projectile>();
            var a = go.AddComponent<Avatar>();
            // The collector picks up only what sits on PickupLayer.
            go.AddComponent<BeastBreaker.Pickups.PickupCollector>().pickupMask = new LayerMask { value = 1 << PickupLayer };
            a.indicatorView = new GameObject("Indicator", typeof(SpriteRenderer)).AddComponent<IndicatorView>();
            a.indicatorView.transform.SetParent(go.transform);
            a.damageShake = ScriptableObject.CreateInstance<Galnefen.FX.ShakeDefinition>();
            a.blockedShake = ScriptableObject.CreateInstance<Galnefen.FX.ShakeDefinition>();
            // The projectile's shootModifications and aimViewPrefab are filled in here.
            projectile.shootModifications = new Projectile.ShootModifications();
            projectile.aimViewPrefab = AimViewPrefab();
            return a;
        });

        /// <summary>A thrown-shot prefab: an entity that is a projectile, with a sprite.</summary>
        public static Projectile ShotPrefab() => Prefab(() =>
        {
            var go = new GameObject("Shot", typeof(SpriteRenderer));
            go.AddComponent<Entity>().team = EntityTeam.PLAYERS;
            var shot = go.AddComponent<Projectile>();
            shot.startRadius = 20;
            shot.shootModifications = new Projectile.ShootModifications();
            shot.aimViewPrefab = AimViewPrefab();
            return shot;
        });

        /// <summary>
        /// Builds the aim view. The tests read the positions of its arrow and noBounceDisplay; the
        /// line pool copies the Line child, which carries a LineRenderer and an AimLine.
        /// </summary>
        static AimView AimViewPrefab()
        {
            var view = new GameObject("AimView").AddComponent<AimView>();
            view.remainderLine = view.gameObject.AddComponent<LineRenderer>();
            view.arrow = Child(view.transform, "Arrow");
            view.noMoveDisplay = Child(view.transform, "NoMove");
            view.noBounceDisplay = Child(view.transform, "NoBounce");
            view.linePool = Child(view.transform, "Lines").AddComponent<PrefabPool>();
            view.linePool.prefab = Child(view.transform, "Line");
            view.linePool.prefab.AddComponent<LineRenderer>();
            view.linePool.prefab.AddComponent<AimLine>();
            return view;
        }

        /// <summary>A plain entity with a box collider on the given layer.</summary>
        public static Entity Target(Vector2 center, Vector2 size, GameLayer layer)
        {
            var go = new GameObject("Target") { layer = (int)layer };
            go.transform.position = center;
            go.AddComponent<BoxCollider2D>().size = size;
            return go.AddComponent<Entity>();
        }

        /// <summary>
        /// Each call makes new projectile data with its own new behaviour, so changes made by one
        /// test do not leak into another.
        /// </summary>
        public static PlayerAbilityProjectile ProjectileData() => new PlayerAbilityProjectile { behavior = Behaviour() };
    }

    /// <summary>
    /// The first three tests use the run set up by RunWorld; the rest build their battle with
    /// BattleRig.Start.
    /// </summary>
    public class ProjectileTests : RunWorld
    {
        /// <summary>The run starts with the sword; the player walks onto a battle cell and the fight reaches the player's turn.</summary>
        Avatar WalkIntoFight(string seed, BeastBreaker.Roguelike.Prototype.SwordPartDefinition sword, bool armoured = false)
        {
            startingItems = init => init.startingWeapons = new List<BeastBreaker.Roguelike.Prototype.SwordPartDefinition> { sword };
            StartRunOnMap(seed);
            BeastBreaker.Roguelike.RogueMovement.Cell cell = CellOf(battleActivity);
            if (armoured) ArmBeast(cell.GetActivityState<BeastBreaker.Roguelike.Prototype.Controllers.BattleActivityState>().beast, armoured: true);
            WalkOnto(cell);
            WaitForFight();
            Avatar avatar = FightManager.I.avatar;
            RunUntil(() => avatar.isResolvingTurn, "the player's turn");
            return avatar;
        }

        /// <summary>
        /// One call gives a full press and release of the named action.
        /// </summary>
        static void Press(string action)
        {
            GalnefenInput.I.GetAction(action).Press();
            GalnefenInput.I.GetAction(action).Release();
        }

        /// <summary>The mouse over the world point.</summary>
        static void Point(Vector2 world) => UnityEngine.InputSystem.Mouse.current.position.SetValue(WorldCamera.I.GetScreenPos(world));

        /// <summary>The fighting beast's scale and the vital core behind it.</summary>
        static (BeastBreaker.Beasts.Parts.BeastScale, BeastBreaker.Beasts.Parts.BeastCore) Parts() =>
            (FightManager.I.beast.GetComponentInChildren<BeastBreaker.Beasts.Parts.BeastScale>(), FightManager.I.beast.GetComponentInChildren<BeastBreaker.Beasts.Parts.BeastCore>());

        /// <summary>
        /// In the fight, hotkey 1 readies the sword's ability and the mouse aims it: the aim view marks the end of its
        /// six steps toward the pointer; Use Ability launches the avatar there and spends an action.
        /// </summary>
        [Fact]
        public void TheHotkeyReadiesTheSwordTheMouseAimsItAndUseAbilityLaunchesTheAvatarWhereTheAimShowed()
        {
            Avatar avatar = WalkIntoFight("won-2", SwordDefinition(6));
            Vector2 start = avatar.transform.position;
            // The pointer sits up and to the right of the avatar, so the aim direction is not
            // along an axis.
            Point(new Vector2(1000, 300));
            Press("Battle/Ability Hotkey 1");
            RunUntil(() => avatar.isAiming, "the aim");
            Assert.Same(runState.inventory.equippedWeapons[0].ability, avatar.readiedAbility);
            Assert.True(BBToolbox.I.cursor.isAiming);
            Vector2 end = avatar.projectile.aimView.noBounceDisplay.transform.position;
            // Six steps ending 600 units from the start means each step covers 100 units in this
            // fight.
            Assert.Equal(600f, Vector2.Distance(start, end), 1);
            // The aim's end lies along the direction to the pointer, within 1 degree.
            Assert.Equal(Vector2.Angle(Vector2.right, new Vector2(1000, 300) - start), Vector2.Angle(Vector2.right, end - start), 1);

            Press("Battle/Use Ability");
            RunUntil(() => avatar.readiedAbility == null, "the launch");
            // The launch must end within 2 units of where noBounceDisplay was shown.
            Assert.InRange(Vector2.Distance(end, avatar.transform.position), 0f, 2f);
            // One action is left after the ability and none after End Turn, so the ability spent
            // one action and ending the turn spent the rest.
            Assert.Equal(1, (int)avatar.actions);
            Assert.False(BBToolbox.I.cursor.isAiming);
            Press("Battle/End Turn");
            RunUntil(() => !avatar.isResolvingTurn, "the turn's end");
            Assert.Equal(0, (int)avatar.actions);
            NoErrors();
        }

        /// <summary>
        /// The sword's shot drops scales from its collision and bursts at each impact: aimed at the beast, it pierces the
        /// scale, bounces off the core behind it where and as the aim's arrow showed, and its bursts hit both (the scale breaks,
        /// the core loses one); then the avatar collides with scales again.
        /// </summary>
        [Fact]
        public void TheShotPiercesTheScaleBouncesOffTheCoreAsItsAimShowedAndItsBurstsHitBoth()
        {
            // The area of effect has radius 100 and fires on every bounce, so each impact of the
            // shot produces a burst.
            var sword = SwordDefinition(6, setUp: data =>
            {
                data.isAoe = true;
                data.aoeData = new AoeData(BattleRig.AoePrefab(100f), AoeBehavior.EveryBounce);
            });
            // The ability prefab gets an OnAoeOverlap event child with a DamageEffect of 1, so
            // every burst deals 1 damage to what it overlaps.
            Prefab(() => Child(Child(sword.abilityPrefab.transform, "OnAoeOverlap", typeof(BeastBreaker.Player.Abilities.Events.ProjectileAoeOverlapEvent)).transform, "Damage")
                .AddComponent<BeastBreaker.Player.Abilities.Effects.DamageEffect>().damage = new BeastBreaker.Roguelike.Prototype.Abilities.AbilityVariableReference(1));
            Avatar avatar = WalkIntoFight("won-2", sword, armoured: true);
            var (scale, core) = Parts();
            var scaleHits = new List<ImpactRecord>();
            scale.entity.onImpacted += r => scaleHits.Add(r);
            var coreHits = new List<ImpactRecord>();
            core.entity.onImpacted += r => coreHits.Add(r);

            // The pointer is 30 units above the core's centre, so the shot meets the core
            // off-centre.
            Point(core.transform.position + new Vector3(0, 30));
            Press("Battle/Ability Hotkey 1");
            RunUntil(() => avatar.isAiming, "the aim");
            Transform arrow = avatar.projectile.aimView.arrow.transform;
            // The arrow's position and up vector are read before the launch, because the aim view
            // is no longer needed once the shot is under way.
            Vector2 bounceAt = arrow.position, bounceDir = arrow.up;
            Press("Battle/Use Ability");
            RunUntil(() => avatar.readiedAbility == null, "the shot");

            // The scale's first impact is a pierce, since SwordDefinition's default modifier
            // removes BeastScale from the shot's collision.
            Assert.True(scaleHits.First().isPierce);
            ImpactRecord bounce = coreHits.First(h => h.isBounce);
            Assert.InRange(Vector2.Distance(bounceAt, bounce.pos), 0f, 2f);
            // The bounce direction must match the arrow's up vector within 0.01 degrees.
            Assert.InRange(Vector2.Angle(bounceDir, bounce.postImpactDir), 0f, 0.01f);
            Assert.False(scale.entity.isAlive);
            Assert.Equal(1, (int)core.entity.health);
            // After the ability the BeastScale bit is back in the avatar's collision mask, so the
            // modifier that removed it lasts only for the shot.
            Assert.NotEqual(0, avatar.projectile.collision.layerMask.value & 1 << (int)GameLayer.BeastScale);
            NoErrors();
        }

        /// <summary>
        /// The sword's shot bounces off what it strikes and damages it: the first, aimed at the core, stops at the scale
        /// in front of it and breaks it (the beast counts it popped); the next aim reaches the core, and that shot kills the
        /// beast's last vital core, whose loot modifier acts and goes, and which wins the fight: the map shows what the battle won.
        /// </summary>
        [Fact]
        public void AShotBreaksTheScaleTheNextReachesTheCoreBehindAndTheLastVitalCoresDeathWinsTheFight()
        {
            // Turning doesModifyCollision off keeps BeastScale in the mask, so the shot collides
            // with the scale instead of piercing it.
            var sword = SwordDefinition(6, setUp: data => data.doesModifyCollision = false);
            // Each impact deals 2 damage.
            Prefab(() => Child(Child(sword.abilityPrefab.transform, "OnImpact", typeof(BeastBreaker.Player.Abilities.Events.ProjectileImpactEvent)).transform, "Damage")
                .AddComponent<BeastBreaker.Player.Abilities.Effects.DamageEffect>().damage = new BeastBreaker.Roguelike.Prototype.Abilities.AbilityVariableReference(2));
            Avatar avatar = WalkIntoFight("won-2", sword, armoured: true);
            FightManager fight = FightManager.I;
            var (scale, core) = Parts();
            // reach is the projectile's radius plus Projectile.kRaycastFudge. The arrow marks
            // where the shot's centre stops, which is reach short of the surface it meets.
            float reach = avatar.projectile.radius.amount + Projectile.kRaycastFudge;

            Point(core.transform.position);
            Press("Battle/Ability Hotkey 1");
            RunUntil(() => avatar.isAiming, "the first aim");
            // The first aim stops reach short of x 350, the face of the scale that is in the way.
            Assert.Equal(350f - reach, avatar.projectile.aimView.arrow.transform.position.x, 1);
            Press("Battle/Use Ability");
            RunUntil(() => avatar.readiedAbility == null, "the first shot");
            Assert.False(scale.entity.isAlive);
            Assert.Contains(scale, fight.beast.poppedScales);

            Point(core.transform.position);
            Press("Battle/Ability Hotkey 1");
            RunUntil(() => avatar.isAiming, "the second aim");
            // With the scale broken, the second aim stops reach short of x 550, the face of the
            // core.
            Assert.Equal(550f - reach, avatar.projectile.aimView.arrow.transform.position.x, 1);
            Assert.True(core.HasTileModifier<BeastBreaker.Battle.TileModifiers.SparkDropModifier>());
            Press("Battle/Use Ability");
            // Passing true includes inactive children, so the pin view is found before the scoring
            // screen has been shown.
            var pin = fight.scoringController.GetComponentInChildren<BeastBreaker.Scoring.ScoringPinView>(true);
            RunUntil(() => pin.isPlaying, "the win pin");
            pin.Signal_OnAnimationComplete(); // the pin clip's last event
            // The run must reach PostBattleState, with a limit of 20000 passed to RunUntilState.
            RunUntilState<BeastBreaker.Roguelike.Prototype.Controllers.PostBattleState>(20000);
            Assert.False(core.entity.isAlive);
            // The core's death has removed its loot modifier, leaving it with no tile modifiers.
            Assert.Equal(0, core.tileModifierCount);
            Assert.Equal(EndCondition.BeastDefeated, fight.endCondition);
            NoErrors();
        }

        /// <summary>
        /// Sets the step budget, aims along the normalised direction and then shoots with the
        /// avatar's entity and null as the second argument. When no data is passed, fresh
        /// ProjectileData is used. Requires BattleRig.Start first.
        /// </summary>
        static void Shoot(Vector2 dir, int steps, PlayerAbilityProjectile data = null)
        {
            Projectile p = BattleRig.avatar.projectile;
            p.stepsRemaining = steps;
            Run(p.Aim(dir.normalized, data ?? BattleRig.ProjectileData()));
            Run(p.Shoot(BattleRig.avatar.entity, null));
        }

        /// <summary>
        /// Bounce rule: a shot aimed into a target bounces off it (the impact reaches the target's Impact), then off the
        /// arena wall. The first bounce keeps the aim's unsnapped reflection, so the path matches the preview; the
        /// later one is snapped to the 32 directions.
        /// </summary>
        [Fact]
        public void ShotBouncesOffTargetThenArenaWall()
        {
            BattleRig.Start(folder);
            // The target's 100 by 1000 box spans x 350 to 450 and is tall enough that the rising
            // shot still meets its left face.
            var target = BattleRig.Target(new Vector2(400, 0), new Vector2(100, 1000), GameLayer.BeastScale);
            var impacts = new List<ImpactRecord>();
            target.onImpacted += r => impacts.Add(r);
            // The direction (1, 0.2) normalised is about 11.31 degrees above the x axis.
            Vector2 dir = new Vector2(1, 0.2f).normalized;
            Shoot(dir, 20);

            Projectile p = BattleRig.avatar.projectile;
            // The target reports exactly one impact, and it is the same record as the path's first
            // impact.
            Assert.Same(impacts.Single(), p.movePath.impacts[0]);
            Assert.Equal(2, p.movePath.bounceCount);
            Assert.Equal(Vector2.left, impacts[0].normalDir);
            // The first bounce is the plain reflection, (-1, 0.2) normalised, about 168.69
            // degrees. That is not a multiple of 11.25 (168.75 is), so equality here shows the
            // first bounce was not snapped.
            Assert.Equal(Vector2.Reflect(dir, Vector2.left), impacts[0].postImpactDir);
            Assert.True(p.movePath.impacts[1].didHitArena);
            // 11.25 degrees is one step of 360 divided by 32, so the wall bounce was snapped.
            Assert.Equal(11.25f, Galnefen.VoHelp2D.GetAngle(p.movePath.impacts[1].postImpactDir), 2);
            Assert.True(p.movePath.isCompleted);
            // A completed path leaves the projectile's transform exactly at the path's end.
            Assert.Equal(p.movePath.end, (Vector2)p.transform.position);
            NoErrors();
        }

        /// <summary>The aim preview's remainder past the bounce ends where the shot, once bounced, comes to rest.</summary>
        [Fact]
        public void ShotComesToRestWhereItsAimPreviewEnded()
        {
            BattleRig.Start(folder);
            BattleRig.Target(new Vector2(400, 0), new Vector2(100, 1000), GameLayer.BeastScale);
            Projectile p = BattleRig.avatar.projectile;
            AimData aim = null;
            // Keeps the last AimData that Shoot's Aim call reports.
            p.onAim += d => aim = d;
            Shoot(new Vector2(1, 0.2f), 6);

            Assert.Equal(1, p.movePath.bounceCount);
            // The preview's end point, moved remainingDist along endDir, must lie within 2 units
            // of where the shot comes to rest.
            Assert.InRange(Vector2.Distance(aim.end + aim.endDir * aim.remainingDist, p.transform.position), 0f, 2f);
            NoErrors();
        }

        /// <summary>
        /// A shot that pierces the scale bounces off the side core behind it where its aim preview showed, though
        /// the scale's hit bumps the bone the core sits on: in the fight physics is stepped by script, so the core's
        /// collider stays where physics last synced it.
        /// </summary>
        [Fact]
        public void PiercingShotBouncesWhereItsPreviewShowed()
        {
            BattleRig.Start(folder);
            Beast beast = BattleRig.SpawnBeast();
            // Handles the beast's animation clip events so that PlaySetupAnimation can finish.
            beast.gameObject.AddComponent<BattleTests.ClipEvents>();
            Run(beast.PlaySetupAnimation());
            Avatar avatar = BattleRig.avatar;
            var def = SwordDefinition(6);
            // A pierce deals 1 damage, which is the scale's whole health of 1.
            Prefab(() => Child(Child(def.abilityPrefab.transform, "OnPierce", typeof(BeastBreaker.Player.Abilities.Events.ProjectilePierceEvent)).transform, "Damage")
                .AddComponent<BeastBreaker.Player.Abilities.Effects.DamageEffect>().damage = new BeastBreaker.Roguelike.Prototype.Abilities.AbilityVariableReference(1));
            var part = new BeastBreaker.Roguelike.Prototype.SwordPart(def);
            var runner = part.ability.GetComponent<BeastBreaker.Roguelike.Prototype.Abilities.BattleAbilityRunner>();
            // The runner is initialised with the avatar and the part before readying, because
            // ResolveShoot reads runner.projectileData.
            runner.Initialize(avatar, part);
            var coreHits = new List<ImpactRecord>();
            BattleRig.sideCore.entity.onImpacted += r => coreHits.Add(r);

            // The order is ready, aim, read the preview, start, resolve. The arrow's position has
            // to be read between the aim and the start.
            Run(avatar.ReadyAbility(part.ability));
            Run(avatar.AimProjectiles(Vector2.right));
            Vector2 preview = avatar.projectile.aimView.arrow.transform.position;
            Run(avatar.StartAbility());
            Run(avatar.ResolveShoot(runner.projectileData.behavior));
            // coreHits is filled through onImpacted on the side core built by SpawnBeast.
            Assert.InRange(Vector2.Distance(preview, coreHits[0].pos), 0f, 2f);
            Assert.True(coreHits.Single().isBounce);
            NoErrors();
        }

        /// <summary>
        /// Wrap effect: a shot that meets the right wall near the top comes back in at the left wall at the same
        /// height, not mirrored through the centre to the bottom left.
        /// </summary>
        [Fact]
        public void WrapArenaEffectWrapsToTheWallOppositeTheOneHit()
        {
            BattleRig.Start(folder);
            Avatar avatar = BattleRig.avatar;
            // 13 steps give the shot up to 1300 units.
            var def = SwordDefinition(13);
            Prefab(() => Child(Child(def.abilityPrefab.transform, "OnImpact", typeof(BeastBreaker.Player.Abilities.Events.ProjectileImpactEvent)).transform, "Wrap")
                .AddComponent<BeastBreaker.Player.Abilities.Effects.WrapArenaEffect>());
            var part = new BeastBreaker.Roguelike.Prototype.SwordPart(def);
            var runner = part.ability.GetComponent<BeastBreaker.Roguelike.Prototype.Abilities.BattleAbilityRunner>();
            runner.Initialize(avatar, part);
            var wrappedTo = new List<Vector2>();
            // Records the projectile's position each time an arena impact is reported.
            avatar.projectile.onImpact += (proj, r, path) => { if (r.didHitArena) wrappedTo.Add(proj.transform.position); };

            Run(avatar.ReadyAbility(part.ability));
            // The direction (1, 0.7) climbs at about 35 degrees, so the shot reaches the right
            // wall in its upper part.
            Run(avatar.AimProjectiles(new Vector2(1, 0.7f).normalized));
            Run(avatar.StartAbility());
            Run(avatar.ResolveShoot(runner.projectileData.behavior));
            // The recorded point must be near the left side and high up. x between -1000 and -900
            // and y between 600 and 778 rule out a point mirrored through the centre, which would
            // sit at the bottom left.
            Assert.InRange(wrappedTo[0].x, -1000f, -900f);
            Assert.InRange(wrappedTo[0].y, 600f, 778f);
            NoErrors();
        }

        /// <summary>Bounce rule: a grazing reflection, snapped to one of 32 directions, is turned out of the wall by whole snap steps.</summary>
        [Fact]
        public void BounceSnapsTo32DirectionsAndLeavesTheWall()
        {
            // A static call that needs no rig. (1, -0.02) meets a floor whose normal is up; its
            // plain reflection rises only about 1.15 degrees.
            Vector2 grazing = GameManager.BounceAndSnapVectorOffOfSurface(new Vector2(1, -0.02f).normalized, Vector2.up);
            Assert.Equal(11.25f, Galnefen.VoHelp2D.GetAngle(grazing), 2);
            // Snapped to 11.25 degrees, the dot with up is sin 11.25, about 0.195, which clears
            // the 0.1 bound, so the result points out of the wall.
            Assert.True(Vector2.Dot(grazing, Vector2.up) > 0.1f);
        }

        /// <summary>
        /// Pierce vs stop: an entity on a damage layer the shot does not collide with is pierced (one impact
        /// for the whole overlap, onPierce on the steps taken inside it, the shot keeps its line); the arena wall
        /// behind it stops it with a bounce.
        /// </summary>
        [Fact]
        public void ShotPiercesNonCollidingEntityOnceAndBouncesOffArenaWall()
        {
            BattleRig.Start(folder);
            // On BeastBreakable, which the avatar's shot does not collide with. The 300 by 300 box
            // spans x 250 to 550, and a second 200 by 200 collider sits on the same entity.
            var pierced = BattleRig.Target(new Vector2(400, 0), new Vector2(300, 300), GameLayer.BeastBreakable);
            pierced.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(200, 200);
            var hits = new List<ImpactRecord>();
            pierced.onImpacted += r => hits.Add(r);
            Projectile p = BattleRig.avatar.projectile;
            var wallHits = new List<ImpactRecord>();
            p.onImpact += (proj, r, path) => { if (r.didHitArena) wallHits.Add(r); };
            var stillInside = new List<ImpactRecord>();
            p.onPierce += (proj, r, path) => stillInside.Add(r);
            // 12 steps give up to 1200 units, enough to cross the target and reach the right wall.
            Shoot(Vector2.right, 12);

            // A single impact for both colliders and the whole overlap.
            Assert.Single(hits);
            Assert.True(hits[0].isPierce);
            Assert.False(hits[0].isBounce);
            Assert.NotEmpty(stillInside);
            // Every onPierce record names only the pierced entity.
            Assert.All(stillInside, r => Assert.Same(pierced, r.hitEntities.Single()));
            Assert.Single(wallHits);
            Assert.True(wallHits[0].isBounce);
            // The wall sends the shot straight back, with postImpactDir equal to left.
            Assert.Equal(Vector2.left, wallHits[0].postImpactDir);
            NoErrors();
        }

        /// <summary>
        /// AoE rules: the area of effect flashes where its behaviour says (start, first bounce, end of the move) or
        /// travels with the shot (constant), and reports each entity it overlaps once, even one with two colliders;
        /// a constant one reports again an entity it left and meets again (C lies on both legs of the path).
        /// </summary>
        [Theory]
        [InlineData(AoeBehavior.StartOfMove, "A")]
        [InlineData(AoeBehavior.FirstBounce, "B")]
        [InlineData(AoeBehavior.EndOfMove, "C")]
        [InlineData(AoeBehavior.Constant, "ABCC")]
        public void AreaOfEffectReportsEachEntityOnce(AoeBehavior behavior, string expected)
        {
            BattleRig.Start(folder);
            BattleRig.SpawnBeast();
            var targets = new Dictionary<Entity, string>
            {
                [BattleRig.Target(new Vector2(0, 150), new Vector2(60, 60), GameLayer.BeastBreakable)] = "A",
                [BattleRig.Target(new Vector2(-900, 120), new Vector2(60, 60), GameLayer.BeastBreakable)] = "B",
                [BattleRig.Target(new Vector2(-400, -150), new Vector2(60, 60), GameLayer.BeastBreakable)] = "C",
            };
            // A second, smaller collider on one target checks that an entity with two colliders is
            // still reported once.
            targets.Keys.ElementAt(1).gameObject.AddComponent<BoxCollider2D>().size = new Vector2(40, 40);
            BattleRig.avatar.transform.position = new Vector2(-100, 0);
            Projectile p = BattleRig.avatar.projectile;
            // Only the Constant case gets an area that is not one-shot, so that one follows the
            // shot.
            p.aoeData = new AoeData(BattleRig.AoePrefab(250f, behavior != AoeBehavior.Constant), behavior);
            var overlaps = new List<Entity>();
            p.onAoeOverlap += (proj, list) => overlaps.AddRange(list);
            // From x -100, 15 steps give up to 1500 units leftward, and the path must contain
            // exactly one bounce.
            Shoot(Vector2.left, 15);

            Assert.Equal(1, p.movePath.bounceCount);
            // The letters are sorted before comparison, so the order of reports does not matter.
            // "ABCC" means C was reported twice and A and B once each.
            Assert.Equal(expected, string.Concat(overlaps.Select(e => targets[e]).OrderBy(n => n)));
            NoErrors();
        }

        /// <summary>AoE rules: the area of effect reports only entities on the damage layers, not a barrier it covers.</summary>
        [Fact]
        public void AreaOfEffectLeavesOutEntitiesOffTheDamageLayers()
        {
            BattleRig.Start(folder);
            BattleRig.SpawnBeast();
            // Both targets lie about 180 units from the avatar's start at (-100, 0), inside the
            // 250 radius, so only the layer keeps the barrier out.
            Entity breakable = BattleRig.Target(new Vector2(0, 150), new Vector2(60, 60), GameLayer.BeastBreakable);
            BattleRig.Target(new Vector2(0, -150), new Vector2(60, 60), GameLayer.BeastBarrier);
            BattleRig.avatar.transform.position = new Vector2(-100, 0);
            Projectile p = BattleRig.avatar.projectile;
            p.aoeData = new AoeData(BattleRig.AoePrefab(250f), AoeBehavior.StartOfMove);
            var overlaps = new List<Entity>();
            p.onAoeOverlap += (proj, list) => overlaps.AddRange(list);
            Shoot(Vector2.left, 15);

            Assert.Same(breakable, overlaps.Single());
            NoErrors();
        }

        /// <summary>
        /// The avatar state of the current run, whose sparks count is read before and after the
        /// pickups.
        /// </summary>
        static BeastBreaker.Roguelike.Prototype.AvatarState RunAvatar => BeastBreaker.Roguelike.Prototype.RoguelikeToolbox.I.gameState.runState.avatar;

        /// <summary>A side core dies, its SparkDropModifier drops its sparks, and the core's death collects them into the run's sparks.</summary>
        [Fact]
        public void CoreDeathDropsSparksThatReachRunSparks()
        {
            BattleRig.Start(folder);
            BattleRig.SpawnBeast();
            Assert.NotNull(BattleRig.sideCore.GetTileModifier<BeastBreaker.Battle.TileModifiers.SparkDropModifier>());
            int before = RunAvatar.sparks;
            // 2 damage is the side core's whole health, so this attack kills it.
            Run(BattleRig.sideCore.entity.AttackAndDamage(2, BattleRig.avatar.entity));

            // The sparks must reach exactly before + 2, the tier's fixed side-core drop, within a
            // limit of 1200 passed to RunUntil. The message shows the count reached.
            Assert.True(PlayerLoopRunner.RunUntil(() => RunAvatar.sparks == before + 2, 1200), $"sparks {(int)RunAvatar.sparks}");
            // Every dropped spark has been collected and none remain in the scene.
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<BeastBreaker.Pickups.SparkPickup>());
            NoErrors();
        }

        /// <summary>
        /// Pickup rules: the collector picks up sparks (into the run's sparks) and motes (into the fight's collected
        /// motes) within its radius of the moving shot; a spark just dropped is left until the ability ends, and
        /// one out of reach is left.
        /// </summary>
        [Fact]
        public void CollectorTakesReachableSparksAndWaitsForFreshDrops()
        {
            BattleRig.Start(folder);
            // The avatar shoots along y 0. This spark is 60 units off the path at x 300.
            var near = UnityEngine.Object.Instantiate(BattleRig.fight.sparkPrefab, new Vector3(300, 60, 0), Quaternion.identity);
            // This spark is also 60 units off the path, but OnJustSpawned marks it as freshly
            // dropped.
            var fresh = UnityEngine.Object.Instantiate(BattleRig.fight.sparkPrefab, new Vector3(200, -60, 0), Quaternion.identity);
            fresh.GetComponent<BeastBreaker.Pickups.SparkPickup>().OnJustSpawned();
            // This spark is 500 units from the path, out of the collector's reach.
            var far = UnityEngine.Object.Instantiate(BattleRig.fight.sparkPrefab, new Vector3(300, 500, 0), Quaternion.identity);
            var mote = MotePrefab();
            UnityEngine.Object.Instantiate(mote, new Vector3(100, -60, 0), Quaternion.identity);
            // A fresh empty dictionary replaces the fight's collectedMotes through Set, so the
            // count afterwards reflects only this shot.
            Set(BattleRig.fight, "collectedMotes", new Dictionary<SparkData, int>());
            int before = RunAvatar.sparks;

            // 4 steps carry the avatar up to 400 units along x, past the near spark and the mote.
            Shoot(Vector2.right, 4);
            Assert.True(PlayerLoopRunner.RunUntil(() => near == null, 600));
            Assert.Equal(before + 1, (int)RunAvatar.sparks);
            Assert.True(PlayerLoopRunner.RunUntil(() => BattleRig.fight.collectedMotes.Count == 1, 600));
            // The mote is counted under its own SparkData.
            Assert.Equal(1, BattleRig.fight.collectedMotes[mote.data]);
            // The fresh spark is still present after the first shot.
            Assert.False(fresh == null);

            // Ending the ability releases the hold on the fresh spark. The avatar then goes back
            // to the origin so the second shot passes it again.
            Run(BattleRig.avatar.EndAbility());
            BattleRig.avatar.transform.position = Vector3.zero;
            Shoot(Vector2.right, 4);
            Assert.True(PlayerLoopRunner.RunUntil(() => fresh == null, 600));
            Assert.Equal(before + 2, (int)RunAvatar.sparks);
            Assert.False(far == null);
            NoErrors();
        }

        /// <summary>
        /// Built like the spark prefab, with the same layer and radius. Its new SparkData is the
        /// key under which collectedMotes counts it.
        /// </summary>
        internal static BeastBreaker.Pickups.MotePickup MotePrefab() => Prefab(() =>
        {
            var go = new GameObject("Mote", typeof(CircleCollider2D)) { layer = BattleRig.PickupLayer };
            go.GetComponent<CircleCollider2D>().radius = 20f;
            var mote = go.AddComponent<BeastBreaker.Pickups.MotePickup>();
            mote.spriteTransform = new GameObject("Sprite").transform;
            mote.spriteTransform.SetParent(go.transform);
            mote.data = ScriptableObject.CreateInstance<SparkData>();
            mote.data.displayName = "Mote";
            return mote;
        });

        /// <summary>
        /// A prefab for status effect T whose tooltip is titled with the type's name.
        /// </summary>
        internal static T StatusPrefab<T>() where T : BeastBreaker.Player.StatusEffects.StatusEffect => Prefab(() =>
        {
            var effect = new GameObject(typeof(T).Name).AddComponent<T>();
            effect.tooltipData = ScriptableObject.CreateInstance<TooltipData>();
            effect.tooltipData.details = new TooltipDetail(typeof(T).Name, "");
            return effect;
        });

        /// <summary>
        /// Status effects: Dazed stops the aim from bouncing; it keeps its value on the first turn, loses one a
        /// player turn after, and is removed at zero, which lifts the daze. A duplicate only raises the value (Reset).
        /// </summary>
        [Fact]
        public void StatusEffectTicksDownAndExpires()
        {
            BattleRig.Start(folder);
            Avatar avatar = BattleRig.avatar;
            var prefab = StatusPrefab<BeastBreaker.Player.StatusEffects.DazedStatus>();
            // The second add with the same prefab returns the existing effect, and its value stays
            // at 2 instead of dropping to 1.
            var dazed = avatar.AddStatusEffect(prefab, 2);
            Assert.Same(dazed, avatar.AddStatusEffect(prefab, 1));
            Assert.Equal(2, (int)dazed.value);
            AimData aim = null;
            avatar.projectile.onAim += d => aim = d;
            // Steps have to be set for Aim to build a path.
            avatar.projectile.stepsRemaining = 20;
            Run(avatar.projectile.Aim(Vector2.right, BattleRig.ProjectileData()));
            Assert.False(aim.doesBounce);
            Run(avatar.projectile.StopAiming());

            // With the fight's full turn count as it stands, the first player turn start leaves
            // the value at 2.
            Run(BattleRig.fight.onPlayerTurnStart.Invoke());
            Assert.Equal(2, (int)dazed.value);
            // From a full turn count of 1, each player turn start takes one from the value.
            Set(BattleRig.fight, "fullTurnCount", 1);
            Run(BattleRig.fight.onPlayerTurnStart.Invoke());
            Assert.Equal(1, (int)dazed.value);
            Assert.True(avatar.isDazed);
            Run(BattleRig.fight.onPlayerTurnStart.Invoke());
            // Two frames pass before the check, so any removal that completes later in the frame
            // loop has happened.
            PlayerLoopRunner.RunFrames(2);
            Assert.Null(avatar.GetStatusEffectOfType(typeof(BeastBreaker.Player.StatusEffects.DazedStatus)));
            Assert.False(avatar.isDazed);
            Run(avatar.projectile.Aim(Vector2.right, BattleRig.ProjectileData()));
            Assert.True(aim.doesBounce);
            NoErrors();
        }

        /// <summary>Beast conditions: a full buildup adds the condition and its instant effect; it fades after one tick and is removed after two, resetting the buildup.</summary>
        [Fact]
        public void BeastConditionAppliesFadesAndResets()
        {
            BattleRig.Start(folder);
            Beast beast = BattleRig.SpawnBeast();
            // One unit of buildup does not add the condition; the second unit does.
            Run(beast.AddConditionBuildup(BeastConditionType.Weaken, 1));
            Assert.Null(beast.GetComponent<BeastBreaker.Beasts.Conditions.WeakCondition>());
            Run(beast.AddConditionBuildup(BeastConditionType.Weaken, 1));
            var weak = beast.GetComponent<BeastBreaker.Beasts.Conditions.WeakCondition>();
            Assert.NotNull(weak);
            Assert.True(beast.isWeakened);
            // Once weakened, the beast's strength reads 2.
            Assert.Equal(2, (int)beast.stats.strength);

            // The first tick marks the condition as fading. The second removes it, with frames run
            // as above, and resets the buildup to 0.
            Run(beast.TickDownConditions());
            Assert.True(weak.isFading);
            Assert.True(beast.IsConditionFading(BeastConditionType.Weaken));
            Run(beast.TickDownConditions());
            PlayerLoopRunner.RunFrames(2);
            Assert.Null(beast.GetComponent<BeastBreaker.Beasts.Conditions.WeakCondition>());
            Assert.Equal(0, (int)beast.GetConditionBuildup(BeastConditionType.Weaken));
            Assert.False(beast.isWeakened);
            NoErrors();
        }

        /// <summary>
        /// Launch of a projectile ability: readying spawns a cone of three shots as the avatar's loaded projectiles,
        /// each aimed and shot along its own offset; a non-bouncing shot stops at its first impact; unreadying
        /// hands the avatar back its own projectile and destroys the spent shots.
        /// </summary>
        [Fact]
        public void ProjectileAbilityLaunchesConeThatStopsAtFirstImpact()
        {
            BattleRig.Start(folder);
            BattleRig.SpawnBeast();
            Avatar avatar = BattleRig.avatar;
            // A Projectile-type ability with 8 steps. Its shots come from ShotPrefab, do not
            // bounce and are repeated 3 times in a cone 10 degrees apart.
            var def = SwordDefinition(8, AbilityMovementType.Projectile, data =>
            {
                data.prefab = BattleRig.ShotPrefab();
                data.doesBounce = false;
                data.repeatMode = ProjectileRepeatMode.Fixed;
                data.repeatCount = 3;
                data.angleShape = ProjectileAngleShape.Cone;
                data.angleBetweenProjectiles = 10f;
            });
            var part = new BeastBreaker.Roguelike.Prototype.SwordPart(def);
            var runner = part.ability.GetComponent<BeastBreaker.Roguelike.Prototype.Abilities.BattleAbilityRunner>();
            runner.Initialize(avatar, part);

            Run(avatar.ReadyAbility(part.ability));
            // The shots are copied into a list before they are fired, because unreadying later
            // gives the avatar back its own projectile as the only loaded one.
            var shots = avatar.loadedProjectiles.ToList();
            Assert.Equal(3, shots.Count);
            Assert.DoesNotContain(avatar.projectile, shots);
            Run(avatar.AimProjectiles(Vector2.right));
            Run(avatar.StartAbility());
            Run(avatar.ResolveShoot(runner.projectileData.behavior));
            Run(avatar.EndAbility());

            // Start directions rounded to whole degrees are -10, 0 and 10 around the aim to the
            // right.
            Assert.Equal(new[] { -10f, 0f, 10f }, shots.Select(s => Mathf.Round(Galnefen.VoHelp2D.GetAngle(s.movePath.startDir))));
            Assert.All(shots, s => Assert.Single(s.movePath.impacts));
            // Each path is under 8 × 100 - 100 = 700 units, so every shot stopped short of its
            // full step budget.
            Assert.All(shots, s => Assert.True(s.movePath.GetTotalDist() < 8 * 100f - 100f));
            // With this movement type the avatar itself stays at the origin.
            Assert.Equal(Vector3.zero, avatar.transform.position);

            Run(avatar.UnreadyAbility(part.ability));
            PlayerLoopRunner.RunFrames(2);
            Assert.Same(avatar.projectile, avatar.loadedProjectiles.Single());
            // The spent shots are destroyed; a destroyed UnityEngine.Object compares equal to
            // null.
            Assert.All(shots, s => Assert.True(s == null));
            NoErrors();
        }

        /// <summary>
        /// By default the sword's projectile data has a Remove collision modifier for BeastScale at
        /// priority 1, so its shots pierce scales. setUp runs after that default and can override
        /// it, as the doesModifyCollision = false case does. The ability's variables Steps,
        /// ChargeCost and Damage are child AbilityVariables with the given base values.
        /// </summary>
        internal static BeastBreaker.Roguelike.Prototype.SwordPartDefinition SwordDefinition(int steps, AbilityMovementType movement = AbilityMovementType.Self,
            Action<PlayerAbilityProjectile> setUp = null) => Prefab(() =>
        {
            var go = new GameObject("Ability");
            var ability = go.AddComponent<BeastBreaker.Roguelike.Prototype.Abilities.SwordAbility>();
            ability.movementType = movement;
            var runner = go.AddComponent<BeastBreaker.Roguelike.Prototype.Abilities.BattleAbilityRunner>();
            runner.projectileData = BattleRig.ProjectileData();
            runner.projectileData.doesModifyCollision = true;
            runner.projectileData.collisionModifier = new CollisionModifier
                { type = CollisionModifier.Type.Remove, priority = 1, layers = new List<GameLayer> { GameLayer.BeastScale } };
            setUp?.Invoke(runner.projectileData);
            foreach (var (name, value) in new[] { ("Steps", steps), ("ChargeCost", 0), ("Damage", 1) })
            {
                var variable = new GameObject(name).AddComponent<BeastBreaker.Roguelike.Prototype.Abilities.AbilityVariable>();
                variable.baseValue = value;
                variable.transform.SetParent(go.transform);
            }
            var def = ScriptableObject.CreateInstance<BeastBreaker.Roguelike.Prototype.SwordPartDefinition>();
            def.displayName = "Test Sword";
            def.abilityPrefab = ability;
            return def;
        });
        /// <summary>
        /// Status fields, through the turn: the equipped sword's ResolveTurn starts choosing an action, which
        /// applies an active field under the avatar (its effect runs, the field goes); a preview field and a field
        /// elsewhere stay.
        /// </summary>
        [Fact]
        public void StatusFieldAppliesWhenAvatarBeginsChoosingAction()
        {
            // Set replaces the fight's status field list with an empty one, so only the fields
            // made here are counted.
            BattleRig.Start(folder);
            BattleRig.SpawnBeast();
            Avatar avatar = BattleRig.avatar;
            Set(BattleRig.fight, "statusFields", new List<BeastBreaker.Battle.StatusFields.StatusField>());
            var weapon = SwordView();
            // A sword view equipped with a five-step sword, so that ResolveTurn has a weapon to
            // choose an action from.
            weapon.SetWeaponParts(new[] { new BeastBreaker.Roguelike.Prototype.SwordPart(SwordDefinition(5)) });
            Run(weapon.EquipTo(avatar));
            var prefab = FieldPrefab();
            var under = UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
            // Each field is set up with 100 passed to Init. The preview field is never activated,
            // and the one at (-500, -500) is away from the avatar.
            under.Init(100f);
            under.Activate();
            var preview = UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
            preview.Init(100f);
            var away = UnityEngine.Object.Instantiate(prefab, new Vector3(-500, -500, 0), Quaternion.identity);
            away.Init(100f);
            away.Activate();
            // Only the two activated fields are counted.
            Assert.Equal(2, BattleRig.fight.statusFieldCount);
            int health = avatar.entity.health;

            // The turn is started but not awaited; five frames let it reach the point where it
            // waits for the player's choice.
            Task turn = avatar.ResolveTurn();
            PlayerLoopRunner.RunFrames(5);
            // The ReduceHealthEffect under the field takes 1 health, and the field under the
            // avatar is destroyed.
            Assert.Equal(health - 1, (int)avatar.entity.health);
            Assert.True(under == null);
            Assert.False(preview == null);
            Assert.False(away == null);
            Assert.Equal(1, BattleRig.fight.statusFieldCount);
            // The turn is still waiting for the player's choice. weapon.EndTurn lets it finish,
            // and Run(turn) then waits for it.
            Assert.False(turn.IsCompleted);
            Run(weapon.EndTurn());
            Run(turn);
            NoErrors();
        }

        /// <summary>
        /// The view is kept inactive while its canvas group, buttons, HUD and actions display are
        /// assigned, and is then activated.
        /// </summary>
        internal static BeastBreaker.Player.Weapons.SwordViewController SwordView()
        {
            var go = new GameObject("SwordView", typeof(CanvasGroup));
            go.SetActive(false);
            var view = go.AddComponent<BeastBreaker.Player.Weapons.SwordViewController>();
            view.canvasGroup = go.GetComponent<CanvasGroup>();
            view.toggleButtonGroup = go.AddComponent<Galnefen.ToggleButtonGroup>();
            view.endTurnButton = new GameObject("EndTurn").AddComponent<Galnefen.ToggleButton>();
            view.playerHud = new GameObject("Hud").AddComponent<PlayerHudView>();
            var actions = new GameObject("Actions", typeof(Galnefen.Localization.TextView)).AddComponent<BeastBreaker.Resources.ResourceTextView>();
            actions.label = actions.GetComponent<Galnefen.Localization.TextView>();
            view.actionsDisplay = actions;
            go.SetActive(true);
            return view;
        }

        /// <summary>
        /// A circle-area field whose child carries a ReduceHealthEffect as the effect it applies.
        /// </summary>
        internal static BeastBreaker.Battle.StatusFields.StatusField FieldPrefab() => Prefab(() =>
        {
            var go = new GameObject("Field", typeof(CircleCollider2D), typeof(SpriteRenderer));
            var field = go.AddComponent<BeastBreaker.Battle.StatusFields.StatusField>();
            field.areaCollider = go.GetComponent<CircleCollider2D>();
            field.iconSpriteRenderer = go.GetComponent<SpriteRenderer>();
            field.areaOutlineSprite = new GameObject("Outline").transform;
            field.areaOutlineSprite.SetParent(go.transform);
            new GameObject("Damage").AddComponent<BeastBreaker.Battle.StatusFields.Effects.ReduceHealthEffect>().transform.SetParent(go.transform);
            return field;
        });
    }
}
