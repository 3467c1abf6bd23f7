using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker;
using BeastBreaker.Battle.Companions;
using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Data;
using Host;
using UnityEngine;
using Xunit;

namespace Tests.Jobs
{
    /// <summary>
    /// Tile modifiers and companion abilities, on the BattleRig's fight: a beast with a scale in front of a
    /// side core on one bone and a vital core on another, the modifiers and companions built as their prefabs hold them.
    /// </summary>
    public class ModifierAndCompanionTests : TestWorld
    {
        /// <summary>A modifier prefab: the component with its overlay generator and the given serialized fields.</summary>
        static T Modifier<T>(params (string name, object value)[] fields) where T : TileModifier => Prefab(() =>
        {
            var go = new GameObject(typeof(T).Name, typeof(MeshFilter), typeof(MeshRenderer));
            var generator = go.AddComponent<MeshGenerator>();
            generator.generateOnAwake = false;
            var modifier = go.AddComponent<T>();
            if (typeof(T).GetField("meshGenerator", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic) != null)
                Set(modifier, "meshGenerator", generator);
            foreach (var (name, value) in fields) Set(modifier, name, value);
            return modifier;
        });

        static Entity Avatar => BattleRig.avatar.entity;

        /// <summary>
        /// Bonus tiles: a hit that also kills the tile pays out once (actions), marks the record and reports the trigger
        /// with the prefab; the modifier leaves the part. Block and charge pay their amounts.
        /// </summary>
        [Fact]
        public void BonusTilesPayOnceAndReportTheTrigger()
        {
            BattleRig.Start(folder);
            Beast beast = BattleRig.SpawnBeast();
            var triggered = new List<(BeastBreakable, TileModifier)>();
            beast.onBonusTileTriggered += (part, prefab) => triggered.Add((part, prefab));
            var action = Modifier<BonusActionModifier>();
            BattleRig.scale.AddTileModifier(action);
            BattleRig.sideCore.AddTileModifier(Modifier<BonusBlockModifier>(("amount", 4)));
            BattleRig.vitalCore.AddTileModifier(Modifier<BonusChargeModifier>(("amount", 7)));
            int actions = BattleRig.avatar.actions, charge = BattleRig.avatar.charge;

            var hit = Run(BattleRig.scale.entity.AttackAndDamage(1, Avatar));
            Assert.False(BattleRig.scale.entity.isAlive);
            Assert.True(hit.didTriggerBonus);
            Assert.Equal(actions + 1, (int)BattleRig.avatar.actions);
            Assert.Equal((BattleRig.scale, (TileModifier)action), triggered.Single());
            Assert.False(BattleRig.scale.HasTileModifier<BonusActionModifier>());

            Run(BattleRig.sideCore.entity.AttackAndDamage(1, Avatar));
            Run(BattleRig.sideCore.entity.AttackAndDamage(1, Avatar));
            Assert.Equal(4, (int)Avatar.block);
            Run(BattleRig.vitalCore.entity.AttackAndDamage(1, Avatar));
            Assert.Equal(charge + 7, (int)BattleRig.avatar.charge);
            Assert.Equal(3, triggered.Count);
            NoErrors();
        }

        /// <summary>
        /// Bonus tiles on a part that dies without a hit (as a companion's arrow pops a scale) still pay once: ammo, a hit
        /// on each living vital, a spark scattered from the tile, inertia to the abilities that use it.
        /// </summary>
        [Fact]
        public void BonusTilesOnAPartKilledOutrightStillPay()
        {
            BattleRig.Start(folder);
            BattleRig.SpawnBeast();
            BattleRig.scale.AddTileModifier(Modifier<BonusAmmoModifier>(("amount", 3)));
            BattleRig.scale.AddTileModifier(Modifier<BonusDamageVitalsModifier>(("damageAmount", 1)));
            BattleRig.scale.AddTileModifier(Modifier<BonusMoteModifier>());
            BattleRig.scale.AddTileModifier(Modifier<BonusInertiaModifier>(("amount", 2)));
            var hammer = new GameObject("Hammer").AddComponent<BeastBreaker.Roguelike.Prototype.Abilities.HammerAbility>();
            var sword = new GameObject("Sword").AddComponent<BeastBreaker.Roguelike.Prototype.Abilities.SwordAbility>();
            BattleRig.avatar.weapon = ProjectileTests.SwordView();
            Set(BattleRig.avatar.weapon, "playerAbilities", new List<BeastBreaker.Roguelike.Prototype.Abilities.Ability> { hammer, sword });
            int ammo = BattleRig.avatar.ammo;
            Run(BattleRig.scale.entity.Die(Avatar, false));
            PlayerLoopRunner.RunFrames(1);
            Assert.Equal(ammo + 3, (int)BattleRig.avatar.ammo);
            Assert.Equal(2, (int)hammer.inertia);
            Assert.Equal(0, (int)sword.inertia);
            Assert.Equal(1, (int)BattleRig.vitalCore.entity.health);
            Assert.Single(UnityEngine.Object.FindObjectsOfType<BeastBreaker.Pickups.SparkPickup>());
            Assert.Equal(0, BattleRig.scale.tileModifierCount);
            NoErrors();
        }

        /// <summary>
        /// Cracked and weak point add their bonus to the player's attacks but not a companion's; cracked stays until its
        /// part dies, a weak point goes at its first bonus and adds weaken buildup to the beast.
        /// </summary>
        [Fact]
        public void CrackedAndWeakPointBoostOnlyThePlayersHits()
        {
            BattleRig.Start(folder);
            Beast beast = BattleRig.SpawnBeast();
            var companion = new GameObject("Bowscout").AddComponent<BowscoutBattleCompanion>();
            Entity side = BattleRig.sideCore.entity, vital = BattleRig.vitalCore.entity;
            Run(side.health.SetMax(6, BeastBreaker.Resources.ResourceMaxBehaviour.FillToMax));
            Run(vital.health.SetMax(6, BeastBreaker.Resources.ResourceMaxBehaviour.FillToMax));
            BattleRig.sideCore.AddTileModifier(Modifier<CrackedModifier>(("bonusDamage", 1)));
            BattleRig.vitalCore.AddTileModifier(Modifier<WeakPointModifier>(("bonusDamage", 2), ("addWeakCondition", 2), ("crosshairPrefab", Prefab(() => new GameObject("Crosshair")))));

            Run(side.AttackAndDamage(1, companion));
            Run(vital.AttackAndDamage(1, companion));
            Assert.Equal(5, (int)side.health);
            Assert.Equal(5, (int)vital.health);
            Run(side.AttackAndDamage(1, Avatar));
            Run(side.AttackAndDamage(1, Avatar));
            Assert.Equal(1, (int)side.health);
            Assert.True(BattleRig.sideCore.HasTileModifier<CrackedModifier>());
            Run(side.AttackAndDamage(1, Avatar));
            Assert.False(BattleRig.sideCore.HasTileModifier<CrackedModifier>());

            Run(vital.AttackAndDamage(1, Avatar));
            Assert.Equal(2, (int)vital.health);
            Assert.False(BattleRig.vitalCore.HasTileModifier<WeakPointModifier>());
            Assert.True(beast.isWeakened);
            PlayerLoopRunner.RunFrames(1);
            Run(vital.AttackAndDamage(1, Avatar));
            Assert.Equal(1, (int)vital.health);
            NoErrors();
        }

        /// <summary>
        /// An explosive tile hit by the player blasts the entities around it (after it has left the part); one a companion
        /// hits stays armed and nothing is blasted.
        /// </summary>
        [Fact]
        public void ExplosiveTileBlastsItsSurroundingsOnlyForThePlayer()
        {
            BattleRig.Start(folder);
            BattleRig.SpawnBeast();
            var explosive = Modifier<ExplosiveModifier>(("aoePrefab", BattleRig.AoePrefab(250f)), ("damage", 1));
            BattleRig.sideCore.AddTileModifier(explosive);
            BattleRig.scale.AddTileModifier(explosive);
            var companion = new GameObject("Bowscout").AddComponent<BowscoutBattleCompanion>();

            Run(BattleRig.sideCore.entity.AttackAndDamage(1, companion));
            Assert.True(BattleRig.sideCore.HasTileModifier<ExplosiveModifier>());
            Assert.True(BattleRig.scale.entity.isAlive);

            var hit = Run(BattleRig.scale.entity.AttackAndDamage(1, Avatar));
            Assert.True(hit.didTriggerBonus);
            Assert.False(BattleRig.sideCore.entity.isAlive);
            Assert.Equal(2, (int)BattleRig.vitalCore.entity.health);
            NoErrors();
        }

        /// <summary>Acid and decay hurt their part each time the beast has regrown its parts, and leave with the part.</summary>
        [Fact]
        public void AcidAndDecayHurtTheirPartAfterEachRegrowth()
        {
            BattleRig.Start(folder);
            Beast beast = BattleRig.SpawnBeast();
            BattleRig.scale.AddTileModifier(Modifier<AcidEssenceModifier>(("damage", 1)));
            BattleRig.sideCore.AddTileModifier(Modifier<DecayModifier>(("damage", 1)));
            Run(beast.RegrowParts());
            Assert.False(BattleRig.scale.entity.isAlive);
            Assert.False(BattleRig.scale.HasTileModifier<AcidEssenceModifier>());
            Assert.Equal(1, (int)BattleRig.sideCore.entity.health);
            Assert.True(BattleRig.sideCore.HasTileModifier<DecayModifier>());
            Assert.Equal(2, (int)BattleRig.vitalCore.entity.health);
            NoErrors();
        }

        /// <summary>
        /// An unstable part's death sets off a blast of 2 around it; a neighbour it kills that is unstable too blasts in
        /// turn (only that second blast reaches the decoy); each leaves its part.
        /// </summary>
        [Fact]
        public void UnstablePartsExplodeOnDeathAndChain()
        {
            BattleRig.Start(folder);
            BattleRig.SpawnBeast();
            var unstable = Modifier<UnstableModifier>(("aoePrefab", BattleRig.AoePrefab(250f)),
                ("explodeShake", ScriptableObject.CreateInstance<Galnefen.FX.ShakeDefinition>()));
            BattleRig.sideCore.AddTileModifier(unstable);
            BattleRig.scale.AddTileModifier(unstable);
            var decoy = BattleRig.Target(new Vector2(150, 0), new Vector2(60, 60), GameLayer.BeastBreakable);
            Run(decoy.health.SetMax(9, BeastBreaker.Resources.ResourceMaxBehaviour.FillToMax));

            Run(BattleRig.sideCore.entity.AttackAndDamage(2, Avatar));
            Assert.False(BattleRig.scale.entity.isAlive);
            Assert.Equal(7, (int)decoy.health);
            Assert.Equal(0, BattleRig.sideCore.tileModifierCount);
            Assert.Equal(0, BattleRig.scale.tileModifierCount);
            Assert.Equal(2, (int)BattleRig.vitalCore.entity.health);
            NoErrors();
        }

        /// <summary>A stunted part stops the parts next to it from regrowing until it dies.</summary>
        [Fact]
        public void StuntedPartStopsItsNeighboursRegrowing()
        {
            BattleRig.Start(folder);
            Beast beast = BattleRig.SpawnBeast();
            var matrix = beast.gameObject.AddComponent<BeastBreaker.Beasts.Tiles.TileAdjacencyMatrix>();
            matrix.AddAdjacency(BattleRig.scale.tile, BattleRig.sideCore.tile);
            Set(beast, "tileAdjacencyMatrix", matrix);
            var pool = new GameObject("Pool").AddComponent<PrefabPool>();
            pool.prefab = Prefab(() => new GameObject("Particles", typeof(ParticleSystem), typeof(BeastBreaker.Battle.ParticleEffect)));
            BattleRig.sideCore.AddTileModifier(Modifier<StuntedModifier>(("particlesPool", pool)));
            var impact = new BeastBreaker.Records.ImpactRecord(BattleRig.avatar.projectile, Vector2.zero, Vector2.up, Vector2.up, Vector2.zero, 1, false, false, false);
            impact.AddEntity(BattleRig.sideCore.entity);
            var stunted = new GameObject("Condition").AddComponent<BeastBreaker.Roguelike.Prototype.Abilities.Conditions.HasTileModifierCondition>();
            stunted.modifier = TileModifierType.Stunted;
            Assert.True(stunted.CheckCondition(new BeastBreaker.Roguelike.Prototype.Abilities.BattleAbilityConditionData(null, BattleRig.avatar.projectile, impact)));

            Assert.False(Run(BattleRig.scale.TryRegrow()));
            Assert.True(Run(BattleRig.vitalCore.TryRegrow()));
            Run(BattleRig.sideCore.entity.AttackAndDamage(2, Avatar));
            Assert.True(Run(BattleRig.scale.TryRegrow()));
            NoErrors();
        }

        /// <summary>Loot adds three quarters again (rounded up) of its part's motes, copies of those it holds, which its death drops; loot and fragile leave with their part.</summary>
        [Fact]
        public void LootAddsMotesToItsPartsDropperAndLeavesWithIt()
        {
            BattleRig.Start(folder);
            BattleRig.SpawnBeast();
            Set(BattleRig.fight, "motePrefabs", new Dictionary<Mote, GameObject> { [Mote.Howl] = ProjectileTests.MotePrefab().gameObject });
            var dropper = BattleRig.sideCore.gameObject.AddComponent<BeastBreaker.Pickups.MoteDropper>();
            dropper.AddMoteDrop(Mote.Howl);
            dropper.AddMoteDrop(Mote.Howl);
            dropper.AddMoteDrop(Mote.Howl);
            BattleRig.sideCore.AddTileModifier(Modifier<LootModifier>());
            Assert.Equal(Enumerable.Repeat(Mote.Howl, 6), dropper.motesToDrop);
            BattleRig.sideCore.AddTileModifier(Modifier<FragileModifier>());
            Run(BattleRig.sideCore.entity.AttackAndDamage(2, Avatar));
            Assert.Equal(0, BattleRig.sideCore.tileModifierCount);
            Assert.Equal(6, UnityEngine.Object.FindObjectsOfType<BeastBreaker.Pickups.MotePickup>().Length);
            NoErrors();
        }

        /// <summary>
        /// A brain's trigger (as the frog's eyes) fires once per attach: two hits in flight together, as a volley's arrows,
        /// run its callback once, and it leaves the part.
        /// </summary>
        [Fact]
        public void TriggerFiresOnceForHitsLandingTogether()
        {
            BattleRig.Start(folder);
            BattleRig.SpawnBeast();
            int fired = 0;
            BeastBreaker.Beasts.Brains.BeastBrain.AddTrigger(BattleRig.sideCore, async () => {
                fired++;
                await UnityAsync.Await.Seconds(0.5f);
            }, null, BeastBreaker.Beasts.Tiles.TriggerCondition.OnDamage, false);

            Run(Task.WhenAll(BattleRig.sideCore.entity.AttackAndDamage(1, Avatar), BattleRig.sideCore.entity.AttackAndDamage(1, Avatar)));
            Assert.Equal(1, fired);
            Assert.False(BattleRig.sideCore.HasTileModifier<BeastBreaker.Beasts.Tiles.TriggerTile>());
            NoErrors();
        }

        /// <summary>A companion (or nettle card ability) as Avatar.AddCompanion makes it: its prefab, with the given serialized fields, instantiated.</summary>
        static T Companion<T>(params (string name, object value)[] fields) where T : MonoBehaviour => (T)Companion(typeof(T), fields);

        static MonoBehaviour Companion(Type type, params (string name, object value)[] fields)
        {
            MonoBehaviour prefab = Prefab(() =>
            {
                var companion = (MonoBehaviour)new GameObject(type.Name).AddComponent(type);
                foreach (var (name, value) in fields) Set(companion, name, value);
                return companion;
            });
            return UnityEngine.Object.Instantiate(prefab);
        }

        /// <summary>What FightManager runs: a companion's Execute, or the picked nettle card's ability's.</summary>
        static Task Execute(MonoBehaviour companion) => companion is BattleCompanion battleCompanion ? battleCompanion.Execute() : ((Data.Nettle.NettleCardAbility)companion).Execute();

        static BeastBreaker.Player.Abilities.PlayerAbilityProjectile Shots(Projectile prefab = null, params GameLayer[] pierced)
        {
            var data = BattleRig.ProjectileData();
            data.prefab = prefab ?? BattleRig.ShotPrefab();
            data.collisionModifier = new CollisionModifier { type = CollisionModifier.Type.Remove, priority = 1, layers = pierced.ToList() };
            return data;
        }

        static GameObject Effect(string name) => Prefab(() => new GameObject(name));

        static int Count(string name) => UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name == name + "(Clone)");

        /// <summary>Alchemilla: a scan effect on each living core, then her modifier on each of the beast's cores (a destroyed one is no longer among them).</summary>
        [Fact]
        public void AlchemillaScansLivingCoresAndMarksEveryCore()
        {
            BattleRig.Start(folder);
            BattleRig.SpawnBeast();
            Run(BattleRig.sideCore.entity.Die(Avatar, false));
            var alchemilla = Companion<AlchemillaBattleCompanion>(("tileModifierPrefab", Modifier<CrackedModifier>(("bonusDamage", 1))),
                ("scanEffectPrefab", Effect("Scan")), ("postDelay", 0f));
            Run(alchemilla.Execute());
            Assert.True(alchemilla.isUsed);
            Assert.Equal(1, Count("Scan"));
            Assert.False(BattleRig.sideCore.HasTileModifier<CrackedModifier>());
            Assert.True(BattleRig.vitalCore.HasTileModifier<CrackedModifier>());
            Assert.False(BattleRig.scale.HasTileModifier<CrackedModifier>());
            NoErrors();
        }

        /// <summary>Cinnabar: after the swarm, both her status effects land on the avatar with their values.</summary>
        [Fact]
        public void CinnabarGivesTheAvatarHerTwoStatusEffects()
        {
            BattleRig.Start(folder);
            BattleRig.SpawnBeast();
            var cinnabar = Companion<CinnabarBattleCompanion>(("swarmEffect", Effect("Swarm")), ("swarmTime", 0.1f),
                ("statusEffectPrefab1", ProjectileTests.StatusPrefab<BeastBreaker.Player.StatusEffects.DazedStatus>()), ("statusEffectValue1", 2),
                ("statusEffectPrefab2", ProjectileTests.StatusPrefab<BeastBreaker.Player.StatusEffects.ProtectionStatus>()), ("statusEffectValue2", 3));
            Run(cinnabar.Execute());
            Assert.True(cinnabar.isUsed);
            Assert.Equal(2, (int)BattleRig.avatar.GetStatusEffectOfType(typeof(BeastBreaker.Player.StatusEffects.DazedStatus)).value);
            Assert.Equal(3, (int)BattleRig.avatar.GetStatusEffectOfType(typeof(BeastBreaker.Player.StatusEffects.ProtectionStatus)).value);
            Assert.Equal(1, Count("Swarm"));
            NoErrors();
        }

        /// <summary>Umbra: her modifier goes on the rounded-down share of the living scales: none of one at a half, the one at full.</summary>
        [Fact]
        public void UmbraMarksHerShareOfTheLivingScales()
        {
            BattleRig.Start(folder);
            BattleRig.SpawnBeast();
            var umbra = Companion<UmbraBattleCompanion>(("tileModifierPrefab", Modifier<CrackedModifier>(("bonusDamage", 1))),
                ("castEffectPrefab", Effect("Cast")), ("castShake", ScriptableObject.CreateInstance<Galnefen.FX.ShakeDefinition>()),
                ("castDelay", 0.1f), ("postDelay", 0f), ("percentCoverage", 0.5f));
            Run(umbra.Execute());
            Assert.Equal(0, BattleRig.scale.tileModifierCount);
            Set(umbra, "percentCoverage", 1f);
            Run(umbra.Execute());
            Assert.True(BattleRig.scale.HasTileModifier<CrackedModifier>());
            Assert.False(BattleRig.vitalCore.HasTileModifier<CrackedModifier>());
            NoErrors();
        }

        /// <summary>
        /// Noble: her ring of blasts hits everything they cover for 4 but leaves a vital core on 1 health; upgraded,
        /// she stuns the beast.
        /// </summary>
        [Fact]
        public void NobleBlastsSpareTheVitalCoreAndUpgradedStun()
        {
            BattleRig.Start(folder);
            Beast beast = BattleRig.SpawnBeast();
            beast.gameObject.AddComponent<BattleTests.ClipEvents>();
            var noble = Companion<NobleBattleCompanion>(("aoePrefab", BattleRig.AoePrefab(2000f)), ("aoeCount", 3), ("aoePreDelay", 0.05f), ("isUpgraded", true));
            Run(noble.Execute());
            Assert.False(BattleRig.scale.entity.isAlive);
            Assert.False(BattleRig.sideCore.entity.isAlive);
            Assert.Equal(1, (int)BattleRig.vitalCore.entity.health);
            Assert.True(beast.isAlive);
            Assert.True(beast.isStunned);
            NoErrors();
        }

        /// <summary>
        /// Bowscout and the nettle arrows card: a ring of arrows from the arena's edges, each hitting what it meets
        /// for 1; a core already down to 1 health is passed over, so the volley pops the scale but finishes no core.
        /// </summary>
        [Theory]
        [InlineData(typeof(BowscoutBattleCompanion))]
        [InlineData(typeof(NettleCardArrowsAbility))]
        public void ArrowVolleyHitsEachPartButFinishesNoCore(Type type)
        {
            BattleRig.Start(folder);
            Beast beast = BattleRig.SpawnBeast();
            var volley = Companion(type, ("projectileData", Shots()), ("hitParticles", Effect("Hit")), ("projectileCount", 20));
            Run(Execute(volley));
            PlayerLoopRunner.RunFrames(120);
            Assert.False(BattleRig.scale.entity.isAlive);
            Assert.Equal(1, (int)BattleRig.sideCore.entity.health);
            Assert.Equal(1, (int)BattleRig.vitalCore.entity.health);
            Assert.True(beast.isAlive);
            Assert.True(Count("Hit") >= 3);
            NoErrors();
        }

        /// <summary>
        /// Echo: her daggers fly in from the edges through the scales, popping them, and stick in the first living part
        /// they meet, which carries them until it dies.
        /// </summary>
        [Fact]
        public void EchoDaggersPopScalesAndStickInTheCoreBehind()
        {
            BattleRig.Start(folder);
            BattleRig.SpawnBeast();
            Projectile dagger = BattleRig.ShotPrefab();
            Prefab(() => dagger.gameObject.AddComponent<BeastBreaker.Pickups.DaggerItem>());
            var echo = Companion<EchoBattleCompanion>(("projectileData", Shots(dagger, GameLayer.BeastScale)), ("hitParticles", Effect("Hit")),
                ("projectileCount", 2), ("projectileBehavior", BattleRig.Behaviour()));
            Run(echo.Execute());
            Assert.False(BattleRig.scale.entity.isAlive);
            var stuck = BattleRig.sideCore.GetComponentsInChildren<BeastBreaker.Pickups.DaggerItem>();
            Assert.Equal(2, stuck.Length);
            Assert.Equal(2, (int)BattleRig.sideCore.entity.health);

            Run(BattleRig.sideCore.entity.AttackAndDamage(2, Avatar));
            Assert.All(stuck, d => Assert.Null(d.transform.parent));
            NoErrors();
        }

        /// <summary>Tempest: two cannons fire across the arena from its top corners; a hit knocks off the scale in the way; upgraded, she scars the beast.</summary>
        [Fact]
        public void TempestCannonsKnockOffScalesAndUpgradedScar()
        {
            BattleRig.Start(folder);
            Beast beast = BattleRig.SpawnBeast();
            var scale = BattleRig.Target(new Vector2(300, 233), new Vector2(80, 80), GameLayer.BeastScale);
            var tempest = Companion<TempestBattleCompanion>(("projectileData", Shots()), ("hitParticles", Effect("Hit")), ("shootParticles", Effect("Shot")),
                ("cannonPrefab", Effect("Cannon")), ("damageChance", 1f), ("shootTime", 0.05f), ("postDelay", 0f), ("isUpgraded", true));
            Run(tempest.Execute());
            Assert.True(PlayerLoopRunner.RunUntil(() => !scale.isAlive, 600));
            Assert.True(beast.isScarred);
            Assert.Equal(0, Count("Cannon"));
            NoErrors();
        }

        /// <summary>
        /// Poppy and Mallow, and the nettle heal card: a few throws from the edges that bounce (each bounce a sound) until
        /// their steps run out; the ability ends when every throw has landed.
        /// </summary>
        [Theory]
        [InlineData(typeof(PoppyBattleCompanion))]
        [InlineData(typeof(MallowBattleCompanion))]
        [InlineData(typeof(NettleCardHealAbility))]
        public void ThrowsBounceUntilTheirStepsRunOut(Type type)
        {
            BattleRig.Start(folder);
            BattleRig.SpawnBeast();
            var data = Shots();
            var thrower = Companion(type, ("projectileData", type == typeof(MallowBattleCompanion) ? new[] { data } : data),
                ("projectileCount", 3), ("throwSteps", 6), ("hitSound", "event:/Hit"));
            var throws = new List<Projectile>();
            Task execute = Execute(thrower);
            Assert.True(PlayerLoopRunner.RunUntil(() => { throws.AddRange(UnityEngine.Object.FindObjectsOfType<Projectile>().Where(p => p.name == "Shot(Clone)").Except(throws)); return execute.IsCompleted; }, 3000));
            Run(execute);
            Assert.Equal(3, throws.Count);
            Assert.All(throws, p => Assert.True(p.movePath.isCompleted));
            Assert.Contains(SoundController.I.ReadLog(), e => e.text == "event:/Hit");
            NoErrors();
        }
    }
}
