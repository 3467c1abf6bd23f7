using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Battle;
using BeastBreaker;
using BeastBreaker.AssetManagement;
using BeastBreaker.Arenas.Interactables;
using BeastBreaker.Battle;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Brains;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using BeastBreaker.Player;
using BeastBreaker.Player.Abilities;
using BeastBreaker.Player.Weapons;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Roguelike.Prototype.Controllers;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Avatar = BeastBreaker.Player.Avatar;

namespace Tests.Jobs
{
    /// <summary>
    /// The battle as the run reaches it: the Run scene's battle views, the Battle scene that BattleSetup builds the fight in,
    /// the prefabs and assets it loads (the avatar, the beasts, the arena), and the map's PostBattleState.
    /// </summary>
    public abstract partial class RunWorld
    {
        /// <summary>The Battle scene's BattleSetup config (it lends the fight its companions).</summary>
        protected BattleConfig battleConfig;
        string avatarKey;

        partial void PopulateRunBattleViews(GameObject root)
        {
            var hud = Get<PlayerHudView>(run.ui, "playerHud");
            // the HUD's ability slots are toggles
            foreach (ObjectPool slots in new[] { hud.weaponPartPool, hud.consumableSlotPool })
                Get<GameObject>(slots, "prefab").GetComponent<AbilityToggle>().button.behavior = Galnefen.ToggleButton.Behavior.Toggle;
            // the sword view sits beside the run's HUD and shows the abilities in its slots
            var sword = Child(root.transform, "SwordView").AddComponent<SwordViewController>();
            sword.playerHud = hud;
            Fill(sword, 2);
        }

        partial void PopulatePostBattle(GameObject root)
        {
            var state = Child(root.transform, "PostBattleState").AddComponent<PostBattleState>();
            Set(state, "view", map.postBattleView);
            Pool(Get<ObjectPool>(map.postBattleView, "weaponPool"), typeof(WeaponPartView));
            // the tiers' beasts and arenas, as their assets hold them for the battle
            foreach (TierData tier in map.tierData.Where(t => t.arenaBackground == null))
            {
                ArmTier(tier);
                foreach (BeastIdentity beast in tier.beasts.Concat(tier.elites).Concat(tier.bosses))
                    ArmBeast(beast);
            }
        }

        partial void RegisterScenes() => RegisterBattle();

        /// <summary>The start and the run's map, with no sand (the walk to a battle cell must not bury it), through the intro.</summary>
        protected void StartRunOnMap(string seed)
        {
            MakeActivities();
            StartRun(seed, Tier("tier1", sandChanceStart: 0f));
            RunIntro();
        }

        protected void WaitForFight() => RunUntil(() => FightManager.I != null && FightManager.I.avatar != null && toolbox.sceneTransitioner.sceneIsSetUp, "the battle set up");

        // ---- what the battle's prefabs and assets hold ----

        internal static string Key(UnityEngine.Object asset)
        {
            string key = Guid.NewGuid().ToString("N");
            AddressablesCatalog.Register(key, asset);
            return key;
        }

        /// <summary>A tier's battle assets: its arena, its music and a spark drop for each beast class.</summary>
        internal static void ArmTier(TierData tier)
        {
            tier.arenaBackground = new AssetReferenceGameObject(Key(Prefab(() => new GameObject("Arena"))));
            tier.winTrack = MusicTrack.ForestWin;
            tier.loseTrack = MusicTrack.ForestLose;
            foreach (BeastClass beastClass in Enum.GetValues(typeof(BeastClass)))
                tier.sparkDrops.Add(new SparkDropData { beastClass = beastClass });
        }

        /// <summary>A beast's battle prefab (its identity's) and its element; an armoured beast holds a scale in front of its vital core.</summary>
        internal static void ArmBeast(BeastIdentity identity, bool bites = false, bool armoured = false)
        {
            identity.displayName ??= identity.name;
            identity.element ??= ScriptableObject.CreateInstance<BeastElement>();
            identity.battlePrefab = new AssetReferenceGameObject(Key(Prefab(() => BuildBeast(identity, bites, armoured)).gameObject));
        }

        static Beast BuildBeast(BeastIdentity identity, bool bites, bool armoured)
        {
            var beast = new GameObject(identity.name).AddComponent<Beast>();
            beast.gameObject.AddComponent<StarterBrain>();
            beast.gameObject.AddComponent<ClipEvents>();
            beast.identity = identity;
            TileData vital;
            if (armoured)
            {
                // on one bone a scale (x 400) in front of the vital core (x 600), whose health the level keeps; the death effect plays
                // the beast's death from its last vital core
                identity.statTable.Get<BeastStatProgression>().vitalHealthMod = new[] { 1f };
                beast.gameObject.AddComponent<BeastDeathEffect>();
                Transform bone = BattleRig.Bone(beast.transform);
                BattleRig.Part<BeastBreaker.Beasts.Parts.BeastScale>(bone, "Scale", GameLayer.BeastScale, new Vector2(400, 0), new Vector2(100, 400), 1, false);
                vital = BattleRig.Part<BeastBreaker.Beasts.Parts.BeastCore>(bone, "Core", GameLayer.BeastCore, new Vector2(600, 0), new Vector2(100, 100), 2, true).GetComponent<TileData>();
            }
            else
            {
                vital = new GameObject("Heart").AddComponent<TileData>();
                vital.gameObject.AddComponent<Entity>();
                vital.transform.SetParent(beast.transform);
            }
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
            var avatar = (Avatar)Build(typeof(Avatar), null);
            avatar.gameObject.AddComponent<BeastBreaker.Pickups.PickupCollector>();
            avatar.indicatorView.gameObject.AddComponent<SpriteRenderer>();
            avatar.GetComponent<Projectile>().aimViewPrefab = Prefab(() =>
            {
                var aim = Build<AimView>();
                aim.linePool.prefab.AddComponent<LineRenderer>();
                aim.linePool.prefab.AddComponent<AimLine>();
                return aim;
            });
            return avatar;
        }

        /// <summary>Registers the Battle scene and the avatar prefab its BattleSetup loads.</summary>
        protected void RegisterBattle()
        {
            avatarKey = Key(Prefab(BuildAvatar).gameObject);
            battleConfig = ScriptableObject.CreateInstance<BattleConfig>();
            battleConfig.companions = new CompanionData[0];
            AddressablesCatalog.RegisterScene("Scenes/Battle", PopulateBattle);
        }

        void PopulateBattle()
        {
            Build<GameManager>();
            // the scoring screen's view sits on its controller's object
            var fight = new GameObject("FightManager").AddComponent<FightManager>();
            var scoring = new GameObject("Scoring");
            scoring.transform.SetParent(fight.transform);
            AddTo(scoring, typeof(BeastBreaker.Scoring.ScoringScreenView));
            fight.scoringController = (BeastBreaker.Scoring.ScoringScreenController)AddTo(scoring, typeof(BeastBreaker.Scoring.ScoringScreenController));
            Fill(fight, 2);
            // the loot modifier draws its overlay with a mesh generator on its own object
            fight.lootModifier.gameObject.AddComponent<MeshGenerator>();
            BattleRig.ArmEffects(fight.effects);
            var setup = new GameObject("BattleSetup").AddComponent<BattleSetup>();
            Set(setup, "avatarPrefab", new AssetReferenceAvatar(avatarKey));
            Set(setup, "tempConfig", battleConfig);
            new GameObject("Sync").AddComponent<RoguelikeProtoStateSync>();
            new GameObject("Pause").AddComponent<BattlePauseController>();
            new GameObject("Music").AddComponent<BattleMusicController>().musicTrack = MusicTrack.Roguelike_Battle;
            new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
        }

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
    }
}
