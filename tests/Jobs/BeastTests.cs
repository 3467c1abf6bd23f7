using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using BeastBreaker;
using BeastBreaker.Battle.StatusFields;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Brains;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Animation;
using BeastBreaker.Data;
using BeastBreaker.Resources;
using BeastBreaker.Roguelike.Prototype;
using DefaultNamespace;
using DefaultNamespace.Testing;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Avatar = BeastBreaker.Player.Avatar;

namespace Tests.Jobs
{
    /// <summary>
    /// Beast rules: what each brain plans, the beast's attacks (telegraph, resolve, the field they leave),
    /// part regrowth and a core's death, on a real Beast with its brain in BattleRig's fight, beside the run's HUD.
    /// </summary>
    public class BeastTests : RunWorld
    {
        // arena 2000 x 1556: centre box |x| <= 500, |y| <= 389
        static readonly Vector2 West = new(-800, 0), East = new(800, 0), North = new(0, 700), South = new(0, -700), Centre = new(100, -100);

        Beast beast;
        BeastScale scale1, scale2;
        BeastCore sideCore, vitalCore;
        Avatar avatar => BattleRig.avatar;

        /// <summary>The fight rig with the run scene (its HUD holds the beast view the regrowth and attacks pop).</summary>
        void Start()
        {
            BattleRig.Start(folder);
            RoguelikeToolbox.I.stateInitializer.Init();
            SceneManager.OpenScene("Run", LoadSceneMode.Additive, PopulateRun);
            BattleRig.fight.SetupView(RoguelikeToolbox.I.run.GetComponentInChildren<BeastBreaker.UI.BattleUIView>(true));
            Set(BattleRig.fight, "statusFields", new List<StatusField>());
        }

        /// <summary>
        /// A beast prefab as a scene holds it, set up as StartFight does: on one bone scale 1 (x 400) and scale 2 (600, 200),
        /// both adjacent to a side core (600, 0); a vital core on another bone (0, 500); level 2, strength 3, defence 1, aggro 2.
        /// </summary>
        T Spawn<T>(bool scale2StartsDead = false, Action<GameObject> addOn = null) where T : BeastBrain => (T)Spawn(typeof(T), scale2StartsDead, addOn);

        BeastBrain Spawn(Type brain, bool scale2StartsDead = false, Action<GameObject> addOn = null)
        {
            Beast prefab = Prefab(() =>
            {
                var go = new GameObject(brain.Name, typeof(Animator), brain, typeof(BeastDeathEffect), typeof(ClipEvents), typeof(TileAdjacencyMatrix));
                var b = go.GetComponent<Beast>();
                var table = ScriptableObject.CreateInstance<BeastStatsTable>();
                table.SetRows(new DataTableRow[] { new BeastStatProgression { id = "b", str = new[] { 3 }, grw = new[] { 1 }, ram = new[] { 2 },
                    vitalHealthMod = new[] { 1f }, coreHealthMod = new[] { 1f } } });
                b.identity = ScriptableObject.CreateInstance<BeastIdentity>();
                b.identity.statTable = new global::Data.DataTableRef { table = table, id = "b" };
                var bone = BattleRig.Bone(go.transform);
                var s1 = BattleRig.Part<BeastScale>(bone, "Scale1", GameLayer.BeastScale, new Vector2(400, 0), new Vector2(100, 400), 1, false);
                var s2 = BattleRig.Part<BeastScale>(bone, "Scale2", GameLayer.BeastScale, new Vector2(600, 200), new Vector2(100, 100), 1, false);
                s2.startDead = scale2StartsDead;
                // regrowth looks for dead tiles of type Normal (or Thorn)
                s1.GetComponent<TileData>().type = s2.GetComponent<TileData>().type = TileType.Normal;
                var core = BattleRig.Part<BeastCore>(bone, "SideCore", GameLayer.BeastCore, new Vector2(600, 0), new Vector2(100, 100), 2, false);
                var matrix = go.GetComponent<TileAdjacencyMatrix>();
                matrix.AddAdjacency(s1.GetComponent<Tile>(), core.GetComponent<Tile>());
                matrix.AddAdjacency(s2.GetComponent<Tile>(), core.GetComponent<Tile>());
                var vital = BattleRig.Part<BeastCore>(BattleRig.Bone(go.transform), "VitalCore", GameLayer.BeastCore, new Vector2(0, 500), new Vector2(100, 100), 2, true);
                b.vitals = new List<TileData> { vital.GetComponent<TileData>() };
                addOn?.Invoke(go);
                return b;
            });
            var tier = ScriptableObject.CreateInstance<TierData>();
            tier.sparkDrops.Add(new SparkDropData { beastClass = BeastClass.Normal });
            Set(BattleRig.fight, "tierData", tier);
            beast = UnityEngine.Object.Instantiate(prefab);
            beast.stats = new BeastStats(2, 3, 1, 2);
            Set(BattleRig.fight, "beast", beast);
            beast.Setup(BeastClass.Normal);
            var scales = beast.GetComponentsInChildren<BeastScale>(true);
            scale1 = scales.Single(s => s.name == "Scale1");
            scale2 = scales.Single(s => s.name == "Scale2");
            var cores = beast.GetComponentsInChildren<BeastCore>();
            sideCore = cores.Single(c => !c.tile.data.isVital);
            vitalCore = cores.Single(c => c.tile.data.isVital);
            PlayerLoopRunner.RunFrames(2);
            return beast.brain;
        }

        /// <summary>The brain's part references as its prefab holds them: every core it names is the side core.</summary>
        void Wire(BeastBrain brain)
        {
            foreach (FieldInfo f in brain.GetType().GetFields())
                if (f.FieldType == typeof(TileData)) f.SetValue(brain, sideCore.tile.data);
                else if (f.FieldType == typeof(List<TileData>)) f.SetValue(brain, new List<TileData> { sideCore.tile.data });
        }

        string Plan(Vector2 at)
        {
            avatar.transform.position = at;
            Run(beast.PlanTurn());
            return beast.brain.plan;
        }

        void Kill(BeastPart part) => Run(part.entity.AttackAndDamage(part.entity.health, avatar.entity));

        /// <summary>A circle attack on the beast's first bone, fed by the side core.</summary>
        static void Attack(GameObject beast, string name, Vector2 at, float radius, StatusField field = null)
        {
            var go = Child(beast.transform.GetChild(0), name, typeof(CircleCollider2D), typeof(TileShape_Circle), typeof(MeshFilter), typeof(MeshRenderer));
            go.transform.position = at;
            go.GetComponent<CircleCollider2D>().radius = radius;
            go.GetComponent<TileShape_Circle>().radius = radius;
            go.AddComponent<MeshGenerator>().generateOnAwake = false;
            var attack = go.AddComponent<BeastAttack>();
            attack.attackingTiles = new List<TileData> { beast.transform.GetChild(0).Find("SideCore").GetComponent<TileData>() };
            beast.GetComponent<Beast>().soundEvents = new[] { new Beast.SoundEvent { name = "Attack", eventId = "event:/Beast/Attack" } };
            if (field != null)
            {
                attack.attackType = BeastAttack.AttackType.StatusField;
                attack.statusFieldPrefab = field;
            }
        }

        /// <summary>Status fields hook the avatar's weapon, so the avatar holds a sword as in every fight.</summary>
        void EquipSword()
        {
            var weapon = ProjectileTests.SwordView();
            weapon.SetWeaponParts(new[] { new SwordPart(ProjectileTests.SwordDefinition(5)) });
            Run(weapon.EquipTo(avatar));
        }

        // ---- brains ----

        /// <summary>Brains that pick by the avatar's side of the arena (east and north mirror the left and down attacks); the set-up plays the plan through to idle.</summary>
        [Fact]
        public void AreaBrainsPlanTheAttackOnTheAvatarsSide()
        {
            Start();
            Spawn<TestBrain>();
            Assert.Equal("AttackCenter", Plan(Centre));
            Assert.Equal("AttackLeft", Plan(East));
            Run(beast.PlaySetupAnimation());
            Assert.Equal("AttackDown", Plan(North));
            Assert.Equal(BeastBreaker.Beasts.Beast.State.Idle, beast.state);

            Spawn<PunchBrain>();
            Assert.Equal(new[] { "AttackLeft", "AttackRight", "AttackDown", "AttackUp" }, new[] { Plan(West), Plan(East), Plan(South), Plan(North) });

            Spawn<DragonBrain>();
            Assert.Equal("CenterAttack", Plan(Centre));
            Assert.Equal("TopLeftAttack", Plan(new Vector2(-800, 300)));
            Assert.Equal("BottomLeftAttack", Plan(new Vector2(800, 300)));
            Assert.Equal("TopLeftAttack", Plan(new Vector2(800, -300)));
            NoErrors();
        }

        /// <summary>Brains whose attack needs a core: the same spot gives another attack once the core is broken.</summary>
        [Theory]
        [InlineData(typeof(StingerBrain), -800f, 0f, "AttackLeft", "AttackLeft-alt")]
        [InlineData(typeof(TigerBrain), 100f, -100f, "CenterAttack", "CenterAttack2")]
        [InlineData(typeof(HorseCrabBrain), 0f, 700f, "VTailAttack", "VpawAttack")]
        [InlineData(typeof(HorseCrabBrain), -800f, 0f, "HtailAttack", "HpawAttack")]
        [InlineData(typeof(BirdBrain), 100f, -100f, "AttackCenter", "AttackBottom2")]
        [InlineData(typeof(TutorialBrain), 800f, 0f, "TutPose", "SideAttack")]
        [InlineData(typeof(CrabBrain), -800f, -300f, "AttackBotLeft", "AttackLeft")]
        [InlineData(typeof(ButterflyBrain), 0f, 700f, "AttackBottom", "AttackAll")]
        [InlineData(typeof(ButterflyBrain), 800f, -300f, "AttackTopRight", "AttackAll")]
        [InlineData(typeof(OctopusBrain), 800f, 0f, "AttackRight", "AttackBackup")]
        [InlineData(typeof(RiggedSharkBrain), 800f, 0f, "Tail Strike", "Cross Attack")]
        public void PartBrainsChangeAttackOnceTheirCoreIsBroken(Type brain, float x, float y, string whole, string broken)
        {
            Start();
            Wire(Spawn(brain));
            Assert.Equal(whole, Plan(new Vector2(x, y)));
            Kill(sideCore);
            Assert.Equal(broken, Plan(new Vector2(x, y)));
            NoErrors();
        }

        /// <summary>Brains that count turns: the shield bug alternates, the octopus swaps side and top, the turtle retracts every other turn from the third.</summary>
        [Fact]
        public void TurnCountingBrainsCycleTheirAttacks()
        {
            Start();
            Spawn<ShieldBugBrain>();
            Assert.Equal(new[] { "AttackLeft", "AttackDown", "AttackLeft" }, new[] { Plan(West), Plan(West), Plan(West) });

            Wire(Spawn<OctopusBrain>());
            Assert.Equal(new[] { "AttackRight", "AttackTop", "AttackRight" }, new[] { Plan(East), Plan(East), Plan(East) });

            Wire(Spawn<TurtleBrain>());
            var plans = new List<string>();
            foreach (Vector2 at in new[] { West, West, Centre, West, West, West, West })
            {
                plans.Add(Plan(at));
                Run(beast.PlaySetupAnimation());
            }
            // the retract comes due on the third turn but waits while the avatar stands in the centre
            Assert.Equal(new[] { "AttackLeft", "AttackLeft", "AttackCenter", "HeadRetract", "AttackLeft", "AttackLeft", "HeadRetract" }, plans);
            NoErrors();
        }

        /// <summary>
        /// The frog croaks once per health threshold its core passes (a deep hit skips to the last), spits while no field
        /// lies on the arena, then alternates hopping and side attacks; its spit attack leaves the field that ends the spitting.
        /// Its set-up mirrors toward the avatar (the tile transition flips only an axis that changed), puts blink triggers on
        /// its eyes, and croaks instead of a side attack once its feet are broken.
        /// </summary>
        [Fact]
        public void FrogCroaksAtHealthThresholdsAndSpitsUntilAFieldLies()
        {
            Start();
            EquipSword();
            var frog = Spawn<FrogBrain>(addOn: go =>
            {
                Attack(go, "Spit", new Vector2(-500, 0), 200, ProjectileTests.FieldPrefab());
                var transitioner = go.GetComponent<Beast>().tileTransitioner = go.AddComponent<BeastTileTransitioner>();
                Set(transitioner, "delayCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)));
                Set(transitioner, "movementCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)));
                go.AddComponent<FlipConstraint>();
            });
            Wire(frog);
            frog.mainCore = vitalCore.tile.data;
            frog.leftEye = scale1.tile.data;
            frog.rightEye = scale2.tile.data;
            frog.flipConstraint = beast.GetComponent<FlipConstraint>();
            var health = vitalCore.entity.health;
            Run(health.SetMax(20, ResourceMaxBehaviour.FillToMax));
            Assert.Equal("Spit", Plan(North));
            Run(health.SetAmount(11));
            Assert.Equal("Croak", Plan(North));
            Assert.Equal("Spit", Plan(North));
            Run(health.SetAmount(1));
            Assert.Equal("Croak", Plan(North));
            Assert.Equal("Spit", Plan(North));

            BeastAttack spit = beast.GetAttack("Spit");
            spit.Show();
            Assert.Equal(0, BattleRig.fight.statusFieldCount);
            Run(spit.TriggerAttack());
            Assert.Equal(1, BattleRig.fight.statusFieldCount);
            Assert.Equal(new[] { "HopDown", "AttackSide", "HopDown", "AttackSide" }, new[] { Plan(North), Plan(North), Plan(South), Plan(West) });

            Run(beast.PlaySetupAnimation());
            Assert.Equal("AttackSide", frog.plan);
            Assert.True(frog.flipConstraint.data.flipHorizontally);
            Assert.True(beast.tileTransitioner.flipHorizontal);
            Assert.True(BeastBrain.HasTrigger(scale1) && BeastBrain.HasTrigger(scale2));
            Kill(sideCore);
            Plan(West);
            Run(beast.PlaySetupAnimation());
            Assert.Equal("Croak", frog.plan);
            Assert.True(frog.flipConstraint.data.flipHorizontally);
            Assert.False(beast.tileTransitioner.flipHorizontal);
            NoErrors();
        }

        /// <summary>The flower poses until fewer than 40% of its scales stand; the angel attacks from the core facing the avatar, spins behind living wing cores.</summary>
        [Fact]
        public void ScaleAndCoreCountingBrainsAttackAsTheBeastBreaks()
        {
            Start();
            Spawn<FlowerBrain>();
            Vector2 southWest = new(-800, -300);
            Assert.Equal("Bottom_Pose", Plan(southWest));
            Kill(scale1);
            Assert.Equal("Bottom_Pose", Plan(southWest));
            Kill(scale2);
            Assert.Equal("BottomLeft_Attack", Plan(southWest));
            Assert.Equal("TopLeft_Attack", Plan(new Vector2(800, 300)));

            var angel = Spawn<AngelBrain>();
            Wire(angel);
            angel.rightCore = angel.wingBarrierCores[0] = vitalCore.tile.data;
            Assert.Equal("TopCoreAttack1", Plan(North));
            Kill(sideCore);
            // one core left: its quadrant is enough, and the attack variant is a coin flip
            Assert.StartsWith("RightCoreAttack", Plan(North));
            Assert.Equal("SpinAttack", Plan(West));
            NoErrors();
        }

        /// <summary>A bone linked to itself (as Bump allows) dies with its last core, without dying again and again.</summary>
        [Fact]
        public void SelfLinkedBoneDiesWithItsLastCore()
        {
            Start();
            Spawn<StarterBrain>(addOn: go =>
            {
                var bone = go.transform.GetChild(0).GetComponent<BeastBone>();
                bone.linkedBones.Add(bone);
            });
            Kill(sideCore);
            Assert.True(PlayerLoopRunner.RunUntil(() => beast.destroyedCores.Contains(sideCore), 300));
            NoErrors();
        }

        /// <summary>
        /// An arcane beast keeps a core invulnerable while a scale of its glyph stands; a core whose glyph no scale
        /// carries stays open to damage, and the other glyph's core opens once its scale is broken.
        /// </summary>
        [Fact]
        public void ArcaneCoreWithoutScalesOfItsGlyphStaysVulnerable()
        {
            Start();
            Spawn<StarterBrain>(addOn: go =>
            {
                var glyphs = ScriptableObject.CreateInstance<ArcaneGlyphsData>();
                glyphs.glyphs = new[] { new ArcaneGlyphsData.GlyphData { id = "s" }, new ArcaneGlyphsData.GlyphData { id = "v" } };
                foreach (var part in go.GetComponentsInChildren<BeastPart>())
                {
                    if (part.name == "Scale2") continue;
                    var glyph = part.gameObject.AddComponent<GlyphTile>();
                    glyph.arcaneGlyphsData = glyphs;
                    glyph.glyphId = part.name == "VitalCore" ? "v" : "s";
                    if (part is BeastCore core)
                    {
                        core.healthDisplay = Child(part.transform, "Health").AddComponent<BeastHealthDisplay>();
                        core.healthDisplay.text = Child(core.healthDisplay.transform, "Text").AddComponent<TMPro.TextMeshPro>();
                        core.healthDisplay.glyph = Child(core.healthDisplay.transform, "Glyph").AddComponent<UnityEngine.UI.Image>();
                        core.healthDisplay.vital = Child(core.healthDisplay.transform, "Vital").AddComponent<UnityEngine.UI.Image>();
                    }
                }
                go.AddComponent<BeastArcane>();
            });
            Assert.True(sideCore.entity.isInvulnerable);
            Assert.False(vitalCore.entity.isInvulnerable);
            Kill(scale1);
            Assert.False(sideCore.entity.isInvulnerable);
            NoErrors();
        }

        // ---- attacks ----

        /// <summary>
        /// An attack is telegraphed after the set-up and hits the avatar inside it for the beast's strength at the resolve;
        /// weakened it deals 1; it spares an avatar outside it; it hides and holds while its core is broken and shows again
        /// when the core comes back; a cancelled attack does nothing once, then may fire again.
        /// </summary>
        [Fact]
        public void AttackTelegraphsThenHitsTheAvatarInsideForTheBeastsStrength()
        {
            Start();
            Spawn<StarterBrain>(addOn: go => Attack(go, "Bite", Vector2.zero, 300));
            BeastAttack bite = beast.GetAttack("Bite");
            Run(avatar.entity.health.SetMax(20, ResourceMaxBehaviour.FillToMax));
            Assert.Equal("AttackLeft", Plan(Vector2.zero));
            Run(beast.PlaySetupAnimation());
            Assert.True(bite.isVisible);
            int health = avatar.entity.health;
            Run(beast.PlayResolveAnimation());
            Assert.Equal(health - 3, (int)avatar.entity.health);

            Run(beast.AddConditionBuildup(BeastConditionType.Weaken, 2));
            Assert.True(bite.isDrained);
            Run(bite.TriggerAttack());
            Assert.Equal(health - 4, (int)avatar.entity.health);

            avatar.transform.position = new Vector2(0, -400);
            Run(bite.TriggerAttack());
            Assert.Equal(health - 4, (int)avatar.entity.health);

            avatar.transform.position = Vector2.zero;
            Kill(sideCore);
            Assert.False(bite.canAttack);
            Assert.False(bite.isVisible);
            Run(bite.TriggerAttack());
            Assert.Equal(health - 4, (int)avatar.entity.health);
            Run(sideCore.entity.Resurrect());
            Assert.True(bite.isVisible);

            bite.Cancel();
            Assert.False(bite.isVisible);
            Run(bite.TriggerAttack());
            Assert.Equal(health - 4, (int)avatar.entity.health);
            Run(bite.TriggerAttack());
            Assert.Equal(health - 5, (int)avatar.entity.health);
            NoErrors();
        }

        /// <summary>
        /// A status-field attack telegraphs a preview field on its circle (not yet counted) and leaves it active at the
        /// resolve; a stun hides the attack, taking a fresh preview away.
        /// </summary>
        [Fact]
        public void StatusFieldAttackLeavesItsFieldOnItsCircle()
        {
            Start();
            EquipSword();
            Spawn<StarterBrain>(addOn: go => Attack(go, "Spit", new Vector2(-500, 0), 200, ProjectileTests.FieldPrefab()));
            BeastAttack spit = beast.GetAttack("Spit");
            Plan(West);
            Run(beast.PlaySetupAnimation());
            StatusField field = UnityEngine.Object.FindObjectsOfType<StatusField>().Single();
            Assert.True(field.isPreview);
            Assert.Equal(new Vector3(-500, 0, 0), field.transform.position);
            Assert.Equal(200f, field.areaCollider.radius);
            Assert.Equal(0, BattleRig.fight.statusFieldCount);

            Run(beast.PlayResolveAnimation());
            Assert.False(field.isPreview);
            Assert.Equal(1, BattleRig.fight.statusFieldCount);

            spit.Show();
            Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<StatusField>().Length);
            Run(beast.AddConditionBuildup(BeastConditionType.Stun, 2));
            PlayerLoopRunner.RunFrames(2);
            Assert.False(spit.isVisible);
            Assert.Same(field, UnityEngine.Object.FindObjectsOfType<StatusField>().Single());
            Assert.Equal(1, BattleRig.fight.statusFieldCount);
            NoErrors();
        }

        // ---- regrowth and core death ----

        /// <summary>
        /// Regrowth brings back popped scales next to a living core, as many as the beast's defence; a scale that starts
        /// dead stays down in the first turn; a scarred beast (its defence cut) regrows nothing.
        /// </summary>
        [Fact]
        public void PartsRegrowUpToTheDefenceButNotFirstTurnStartDeadOrWhenScarred()
        {
            Start();
            Spawn<StarterBrain>(scale2StartsDead: true);
            Assert.False(scale2.entity.isAlive);
            int regrown = 0;
            beast.onScaleRegrow += s => regrown++;
            // the first regrowth comes before the player's first turn: a scale that starts dead stays down
            Run(beast.RegrowParts());
            PlayerLoopRunner.RunFrames(5);
            Assert.False(scale2.entity.isAlive);
            Assert.Equal(0, regrown);

            Set(BattleRig.fight, "fullTurnCount", 1);
            Kill(scale1);
            Assert.Equal(2, beast.poppedScales.Count);
            Run(beast.RegrowParts());
            PlayerLoopRunner.RunFrames(5);
            Assert.Equal(1, regrown);
            Assert.Single(beast.poppedScales);
            Assert.Equal(BeastBreaker.Beasts.Beast.State.Idle, beast.state);

            Run(beast.stats.defense.SetAmount(5));
            Run(beast.AddConditionBuildup(BeastConditionType.Scar, 2));
            Assert.Equal(2, (int)beast.stats.defense);
            Run(beast.RegrowParts());
            PlayerLoopRunner.RunFrames(5);
            Assert.Equal(1, regrown);
            Assert.Single(beast.poppedScales);
            NoErrors();
        }

        /// <summary>
        /// A side core's death (hooked as StartFight hooks it) lowers the defence by one but not below 1 and refills the
        /// rampage counter to the aggro; a regrown core counts again; an angry beast's aggro rises.
        /// </summary>
        [Fact]
        public void CoreDeathLowersDefenceToOneAndRefillsTheRampageCount()
        {
            Start();
            Spawn<StarterBrain>();
            var onCoreDie = typeof(FightManager).GetMethod("OnBeastCoreDie", BindingFlags.Instance | BindingFlags.NonPublic);
            beast.onCoreDie += (Func<BeastCore, Task>)onCoreDie.CreateDelegate(typeof(Func<BeastCore, Task>), BattleRig.fight);
            var flee = new Resource(2, 2, true);
            Set(BattleRig.fight, "flee", flee);
            Run(beast.stats.defense.SetAmount(2));
            Run(flee.SetAmount(0));

            Kill(sideCore);
            Assert.True(PlayerLoopRunner.RunUntil(() => (int)flee == 2, 300));
            Assert.Equal(1, (int)beast.stats.defense);
            Assert.Contains(sideCore, beast.destroyedCores);

            Run(beast.OnCoreRegenerate(sideCore));
            Assert.True(PlayerLoopRunner.RunUntil(() => sideCore.entity.isAlive, 60));
            Assert.Contains(sideCore, beast.allCores);
            Run(beast.AddConditionBuildup(BeastConditionType.Anger, 2));
            Assert.Equal(3, (int)beast.stats.aggro);
            Run(flee.SetAmount(0));
            Kill(sideCore);
            Assert.True(PlayerLoopRunner.RunUntil(() => (int)flee == 3, 300));
            Assert.Equal(1, (int)beast.stats.defense);
            NoErrors();
        }
    }
}
