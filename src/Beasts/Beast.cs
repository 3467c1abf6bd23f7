using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.Arenas;
using BeastBreaker.Arenas.Interactables;
using BeastBreaker.Beasts.Appearance;
using BeastBreaker.Beasts.Brains;
using BeastBreaker.Beasts.Conditions;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Data;
using BeastBreaker.Records;
using BeastBreaker.Resources;
using BeastBreaker.Roguelike.Prototype;
using UnityEngine;
using Galnefen;
using Galnefen.AssetManagement;
using Galnefen.Attributes;
using Galnefen.FX;

namespace BeastBreaker.Beasts
{
    [RequireComponent(typeof(BeastAppearance), typeof(TileAdjacencyMatrix), typeof(BeastDeathEffect))]
    [RequireComponent(typeof(Animator))]
    public class Beast : AddressableMonoBehaviour
    {
        // Serialized Singleton References

        [RequireReference] public BeastIdentity identity;
        [Cached(CacheMode.OnAwake)] public BeastTileTransitioner tileTransitioner;
        [HideInInspector] public Animator animator { get; private set; }
        [HideInInspector] public BeastDeathEffect deathEffect { get; private set; }
        [HideInInspector] public BeastBrain brain { get; private set; }
        [HideInInspector] public TileAdjacencyMatrix tileAdjacencyMatrix { get; private set; }
        [HideInInspector] public AvatarSpawnZone avatarSpawnZone { get; private set; }

        [RequireReference] public List<TileData> vitals;
        
        // Serialized Members

        [Header("Effects")]
        public SoundEvent[] soundEvents;
        public ShakeEvent[] shakeEvents;
        public ParticleAttack[] particleAttacks;

        [Header("Arena")]
        public float arenaSize = 5000f;
        public bool showArenaOutline = true;
        
        // Serialized Annotations

        public bool showBonePivots = true;

        // Events

        public AsyncCallback onPreRegrowParts = new AsyncCallback();
        public AsyncCallback onTickDownConditions = new AsyncCallback();
        public AsyncCallback onPostRegrowParts = new AsyncCallback();
        public AsyncCallback onStartTurn = new AsyncCallback();
        public AsyncCallback onPreSetup = new AsyncCallback();
        public AsyncCallback onPostSetup = new AsyncCallback();
        public AsyncCallback onPreResolve = new AsyncCallback();
        public AsyncCallback onPostResolve = new AsyncCallback();
        public AsyncCallback onEndTurn = new AsyncCallback();
        public AsyncCallback onPlanTurn = new AsyncCallback();
        public AsyncCallback<BeastCondition> onGainCondition = new AsyncCallback<BeastCondition>();
        public AsyncCallback<BeastCondition> onLoseCondition = new AsyncCallback<BeastCondition>();
        public AsyncCallback<string> onCustomEvent = new AsyncCallback<string>();
        public AsyncCallback<BeastDeathRecord> onDie = new AsyncCallback<BeastDeathRecord>();
        public AsyncCallback<BeastCore> onCoreDie = new AsyncCallback<BeastCore>();
        public AsyncCallback<DeathRecord> onBreakableBreak = new AsyncCallback<DeathRecord>();
        public AsyncCallback<TileModifier> onTileModifierTypeAdded = new AsyncCallback<TileModifier>();
        public AsyncCallback<TileModifier> onTileModifierTypeRemoved = new AsyncCallback<TileModifier>();
        public AsyncCallback<BeastBreakable, TileModifier> onBonusTileTriggered = new AsyncCallback<BeastBreakable, TileModifier>();
        public AsyncCallback<BeastScale> onScaleRegrow = new AsyncCallback<BeastScale>();

        // Class Members

        [HideInInspector] public BeastStats stats { get; set; }
        [HideInInspector] public State state { get; private set; } = State.None;
        [HideInInspector] public HashSet<BeastScale> poppedScales { get; private set; }
        [HideInInspector] public HashSet<BeastScale> allScales { get; private set; }
        [HideInInspector] public HashSet<BeastCore> allCores { get; private set; }
        [HideInInspector] public HashSet<BeastCore> destroyedCores { get; private set; }
        [HideInInspector] public BeastClass beastClass { get; private set; }
        
        public float regrowSpeedMod { get; set; } = 1f;
        public string planOverride { get; set; }
        public bool isAlive => vitals.Any(v => v.entity.isAlive);
        public bool isAngry => conditionBuildups[BeastConditionType.Anger].isAtMax;
        public bool isScarred => conditionBuildups[BeastConditionType.Scar].isAtMax;
        public bool isStunned => conditionBuildups[BeastConditionType.Stun].isAtMax;
        public bool isWeakened => conditionBuildups[BeastConditionType.Weaken].isAtMax;
        public bool isFirstStunTurn => isStunned && !IsConditionFading(BeastConditionType.Stun);
        public bool disableBonusTileClear => gameState.runState.HasRelic("BonusKit_Persist");
        private GameState gameState => RoguelikeToolbox.I.gameState;
        public List<Entity> vitalEntities => vitals.Select(v => v.entity).ToList();
        
        private enum AnimationSignal
        {
            None,
            Setup,
            Resolve,
            Stun,
            Rampage
        }

        private static readonly int Stunned = Animator.StringToHash("Stunned");

        private Dictionary<string, GameObject> chargingParticles = new();

        private bool hasFinishedCurrentAnimation => waitingForSignal == AnimationSignal.None;
        private float animationSpeed => VoSingleton<GameManager>.I.beastAnimationSpeed;

        private AnimationSignal waitingForSignal;
        private Dictionary<BeastConditionType, Resource> conditionBuildups;

        // Private Members

        private Dictionary<string, BeastAttack> attacks;
        private Dictionary<Type, List<TileModifier>> tileModifiers;
        private Dictionary<TileModifier, int> recurringBonusTiles; // An x amount of these will be spawned after setup
        private Dictionary<TileModifier, List<BeastScale>> spawnedBonusTileScales;
        private bool hasPrimaryAnimationSpeedParameter;
        private float savedPrimaryAnimationSpeed;

        #region Animation

        // Animation States

        public enum State
        {
            None,
            RegrowingParts,
            StartingTurn,
            SettingUp,
            Idle,
            Resolving,
            EndingTurn,
            Rampaging
        }

        // Sound and Shake Event Data

        [Serializable]
        public class SoundEvent
        {
            public string name;
            [FMODUnity.EventRef] public string eventId;
        }

        [Serializable]
        public class ShakeEvent
        {
            public string name;
            public Galnefen.FX.ShakeDefinition shake;
            public float magnitude = 1f;
        }

        [Serializable]
        public class ParticleAttack
        {
            public string name;
            public TileData attackTile;
            public Transform chargeParent;
            public GameObject chargePrefab;
            public Transform fireParent;
            public GameObject firePrefab;
        }

        #endregion
        #region Initialization

        private void Awake()
        {
            animator = GetComponent<Animator>();
            deathEffect = GetComponent<BeastDeathEffect>();

            hasPrimaryAnimationSpeedParameter = false;
            savedPrimaryAnimationSpeed = VoSingleton<GameManager>.I.beastAnimationSpeed;
            foreach (var parameter in animator.parameters)
            {
                if (parameter.name == "Primary Animation Speed")
                {
                    hasPrimaryAnimationSpeedParameter = true;
                }
            }

            brain = GetComponent<BeastBrain>();
            tileAdjacencyMatrix = GetComponent<TileAdjacencyMatrix>();
            avatarSpawnZone = GetComponentInChildren<AvatarSpawnZone>();

            poppedScales = new HashSet<BeastScale>();
            allScales = new HashSet<BeastScale>();
            destroyedCores = new HashSet<BeastCore>();
            allCores = new HashSet<BeastCore>();

            conditionBuildups = new Dictionary<BeastConditionType, Resource>();
            tileModifiers = new Dictionary<Type, List<TileModifier>>();
            recurringBonusTiles = new Dictionary<TileModifier, int>();
            spawnedBonusTileScales = new Dictionary<TileModifier, List<BeastScale>>();

            attacks = transform
                .GetComponentsInChildren<BeastAttack>(true)
                .Where(x => x.transform.parent.GetComponent<BeastThorn>() == null)
                .ToDictionary(x => x.name, x => x);

            if (brain == null)
            {
                Debug.LogError("Beast '" + name + "' has no brain!", this);
            }

            brain.Setup();
        }

        public void Setup(BeastClass beastClass)
        {
            this.beastClass = beastClass;
            
            foreach (var conditionObj in Enum.GetValues(typeof(BeastConditionType)))
            {
                var type = (BeastConditionType) conditionObj;
                if (type == BeastConditionType.None) continue;

                var max = (int) stats.level;
                if (stats.strengthModifier?.conditionType == type)
                {
                    max = Mathf.FloorToInt(max * 1.3333334f);
                }
                else if (stats.weaknessModifier?.conditionType == type)
                {
                    max = Mathf.FloorToInt(max * 0.6666667f);
                }
                
                conditionBuildups.Add(type, new Resource(0, max, false));
            }

            foreach (var v in vitals)
            {
                v.isVital = true;
                v.entity.onDie += OnVitalDie;
            }

            foreach (var breakable in GetComponentsInChildren<BeastBreakable>())
            {
                breakable.Setup();
            }

            var drop = VoSingleton<FightManager>.I.tierData.GetDropData(beastClass);
            var releventCores = allCores.Where(c => c.tile.data.isVital).ToList();
            
            foreach (var core in releventCores)
            {
                ((SparkDropModifier)core.AddTileModifier(VoSingleton<FightManager>.I.lootModifier)).dropAmount = drop.vitalCoreSparks;
            }

            var side = allCores.Where(c => !c.tile.data.isVital).ToList();
            VoHelp.Shuffle(ref side);
            var lootCores = (int) RoguelikeToolbox.I.runState.avatar.lootCores;
            for (var i = 0; i < lootCores && i < side.Count; i++)
            {
                ((SparkDropModifier)side[i].AddTileModifier(VoSingleton<FightManager>.I.lootModifier)).dropAmount = drop.sideCoreSparks;
            }
        }
        
        #endregion
        #region Lifecycle

        public async Task OnAboutToDie()
        {
            ClearBonusTiles();

            // Remove bonus tiles from all parts to avoid a chance of
            // triggering more loot modifiers while we're clearing the field.
            foreach (var core in allCores)
            {
                if (core.entity.isAlive && !core.tile.data.isVital)
                {
                    core.RemoveTileModifier(VoSingleton<FightManager>.I.lootModifier);
                }
            }

            foreach (var item in attacks.Values)
            {
                item.Hide();
            }
        }

        #endregion

        #region Checks

        public bool IsConditionActive(BeastConditionType conditionType)
        {
            return conditionBuildups[conditionType].isAtMax;
        }

        public bool IsConditionFading(BeastConditionType conditionType)
        {
            var condition = gameObject.GetComponent(GetConditionComponentType(conditionType)) as BeastCondition;
            return condition != null && condition.isFading;
        }

        #endregion

        #region Execution

        public async Task PlanTurn()
        {
            if (!isAlive)
            {
                return;
            }

            if (isStunned)
            {
                return;
            }

            await brain.PlanTurn();
            await onPlanTurn.Invoke();
        }

        public async Task PlaySetupAnimation()
        {
            if (isStunned) return;

            state = State.SettingUp;

            await onPreSetup.Invoke();

            foreach (var attack in attacks.Values)
            {
                attack.Hide();
            }
            
            var introPlan = brain.plan == "IntroUnaware" || brain.plan == "IntroAmbush";
            if (!introPlan && tileTransitioner != null)
            {
                tileTransitioner.SetState(BeastTileTransitioner.TransitionState.Setup);
            }

            Logger.Log(name + ": Waiting for Setup Signal", LogFilter.Animation, this);
            waitingForSignal = AnimationSignal.Setup;
            SetPrimaryAnimationSpeed(animationSpeed);
            
            if (introPlan)
            {
                animator.SetTrigger(brain.plan);
            }
            else if (!string.IsNullOrEmpty(planOverride))
            {
                Debug.Log("Overriding animation: " + planOverride);
                animator.SetTrigger(planOverride);
                planOverride = null;
            }
            else
            {
                await brain.SetupTurn();
            }

            if (!introPlan && tileTransitioner != null)
            {
                tileTransitioner.SetState(BeastTileTransitioner.TransitionState.PostSetup);
            }

            await WaitUntilCurrentAnimationIsFinished();

            if (!introPlan && tileTransitioner != null)
            {
                tileTransitioner.SetState(BeastTileTransitioner.TransitionState.Animating);
                await UnityAsync.Await.Until(() => tileTransitioner.isDone);
            }
            
            foreach (var attack in attacks.Values)
            {
                attack.Uncancel();

                if (attack.canAttack && attack.gameObject.activeInHierarchy)
                {
                    attack.Show();
                }
            }

            if (allScales.Count > 0)
            {
                var bonusTiles = new List<TileModifier>();
                foreach (var item in recurringBonusTiles)
                {
                    var tileModifier = item.Key;
                    var count = item.Value;

                    for (var i = 0; i < count; i++)
                    {
                        bonusTiles.Add(tileModifier);
                    }
                }
                
                VoHelp.Shuffle(ref bonusTiles);
                SpawnBonusTiles(bonusTiles.ToArray());
            }

            await onPostSetup.Invoke();

            state = State.Idle;
        }

        public async Task PlayResolveAnimation()
        {
            if (isFirstStunTurn) return;

            state = State.Resolving;
            await onPreResolve.Invoke();

            TileAfterImage.FadeAllAfterImages();

            Logger.Log(name + ": Waiting for Resolve Signal", LogFilter.Animation, this);
            waitingForSignal = AnimationSignal.Resolve;

            SetPrimaryAnimationSpeed(animationSpeed);
            await brain.ResolveTurn();

            await WaitUntilCurrentAnimationIsFinished();

            await onPostResolve.Invoke();
            
            TileAfterImage.FadeAllAfterImages();
        }

        public async Task PlayTriggeredAnimation()
        {
            state = State.SettingUp;
            Logger.Log(name + ": Waiting for Setup Signal", LogFilter.Animation, this);
            waitingForSignal = AnimationSignal.Setup;
            SetPrimaryAnimationSpeed(animationSpeed);
            await WaitUntilCurrentAnimationIsFinished();
            state = State.Idle;
        }

        public async Task PlayRampageAnimation()
        {
            state = State.Rampaging;
            waitingForSignal = AnimationSignal.Rampage;
            
            foreach (var item in attacks)
            {
                item.Value.Cancel();
            }
            
            foreach (var item in BeastThorn.allThorns)
            {
                item.attack.Cancel();
            }

            if (tileTransitioner != null)
            {
                tileTransitioner.SetState(BeastTileTransitioner.TransitionState.Setup);
            }
            
            var stunCondition = gameObject.GetComponent(GetConditionComponentType(BeastConditionType.Stun)) as BeastCondition;
            if (stunCondition != null)
            {
                await stunCondition.RemoveCondition();
            }
            
            SetPrimaryAnimationSpeed(animationSpeed);
            brain.Unflip();
            animator.SetTrigger("Rampage");
            animator.SetBool("Turned Around", false);
            animator.SetBool("TurnAround", false);

            await UnityAsync.Await.Seconds(0.1f);
            PausePrimaryAnimation();
            
            if (tileTransitioner != null)
            {
                tileTransitioner.SetState(BeastTileTransitioner.TransitionState.Animating);
                await UnityAsync.Await.Until(() => tileTransitioner.isDone);
            }
            
            SetPrimaryAnimationSpeed(animationSpeed);
            await WaitUntilCurrentAnimationIsFinished();

            state = State.Idle;
        }

        public async Task Die(Entity attacker)
        {
            foreach (var vital in vitals)
            {
                vital.entity.onDie -= OnVitalDie;
            }

            await onDie.Invoke(new BeastDeathRecord(attacker, this));
        }

        public void PositionColliders()
        {
            var bones = GetComponentsInChildren<BeastBone>();
            foreach(var b in bones)
            {
                b.ResetPositions();
            }
        }

        public async Task AddConditionBuildup(BeastConditionType conditionType, int amount)
        {
            if (conditionBuildups.TryGetValue(conditionType, out var buildup))
            {
                await buildup.Gain(amount);
                var conditionType2 = GetConditionComponentType(conditionType);

                if (buildup.isAtMax && gameObject.GetComponent(conditionType2) == null)
                {
                    SoundController.I.PlayOneShot(VoSingleton<FightManager>.I.effects.gainConditionSound);

                    var condition = gameObject.AddComponent(conditionType2) as BeastCondition;

                    await onGainCondition?.Invoke(condition);
                    await condition.ApplyInstantEffect();
                }
            }
        }

        public async Task ResetConditionBuildup(BeastConditionType conditionType)
        {
            if (conditionBuildups.TryGetValue(conditionType, out var buildup))
            {
                AsyncUtils.FireAndForget(() => buildup.LoseAll());
            }

            var condition = gameObject.GetComponent(GetConditionComponentType(conditionType)) as BeastCondition;
            if (condition != null)
            {
                await onLoseCondition?.Invoke(condition);
            }
        }

        public Type GetConditionComponentType(BeastConditionType conditionType)
        {
            switch (conditionType)
            {
                default: return null;
                case BeastConditionType.Anger:
                    return typeof(AngerCondition);
                case BeastConditionType.Scar:
                    return typeof(ScarCondition);
                case BeastConditionType.Stun:
                    return typeof(StunCondition);
                case BeastConditionType.Weaken:
                    return typeof(WeakCondition);
            }
        }

        public Resource GetConditionBuildup(BeastConditionType conditionType)
        {
            if (conditionBuildups.TryGetValue(conditionType, out var buildup))
            {
                return buildup;
            }

            return null;
        }

        #endregion

        #region Custom logic for part destruction / regrowth

        public void RemoveScale(BeastScale scale)
        {
            poppedScales.Remove(scale);
            allScales.Remove(scale);
        }

        public async Task OnCoreDie(BeastCore core, DeathRecord record)
        {
            destroyedCores.Add(core);
            allCores.Remove(core);

            await onCoreDie.Invoke(core);
        }

        public async Task OnCoreRegenerate(BeastCore core)
        {
            if (await core.TryRegrow())
            {
                allCores.Add(core);
                destroyedCores.Remove(core);
                core.OnRegenerate();
            }
        }

        public async Task OnScaleDestroyed(BeastScale scale)
        {
            if (state != State.None)
            {
                SoundController.I.PlayOneShot(VoSingleton<FightManager>.I.effects.scaleShatterSound);
            }

            poppedScales.Add(scale);
        }

        public async Task OnBreakableBreak(DeathRecord death)
        {
            await onBreakableBreak?.Invoke(death);
        }

        private async Task OnVitalDie(DeathRecord deathRecord)
        {
            if (!isAlive)
            {
                await Die(deathRecord.attackingEntity);
            }
        }

        #endregion

        #region Tile Modifiers

        public void OnTileModifierAdded(TileModifier modifier)
        {
            var modifiers = GetTileModifiers(modifier.GetType());
            if (modifiers.Count == 0)
            {
                onTileModifierTypeAdded?.Invoke(modifier);
            }

            modifiers.Add(modifier);
        }

        public void OnTileModifierRemoved(TileModifier modifier)
        {
            var modifiers = GetTileModifiers(modifier.GetType());
            modifiers.Remove(modifier);
            if (modifiers.Count == 0)
            {
                onTileModifierTypeRemoved?.Invoke(modifier);
            }
        }

        public List<TileModifier> GetTileModifiers<T>() where T : TileModifier
        {
            return GetTileModifiers(typeof(T));
        }

        public List<TileModifier> GetTileModifiers(Type type)
        {
            if (tileModifiers.TryGetValue(type, out var ret))
            {
                return ret;
            }

            ret = new List<TileModifier>();
            tileModifiers.Add(type, ret);

            return ret;
        }

        public List<Type> GetAllActiveTileModifierTypes()
        {
            return tileModifiers.Keys.ToList();
        }

        public void AddRecurringBonusTiles(TileModifier tileModifierPrefab, int amount)
        {
            if (!recurringBonusTiles.ContainsKey(tileModifierPrefab))
            {
                recurringBonusTiles[tileModifierPrefab] = 0;
            }

            recurringBonusTiles[tileModifierPrefab] += amount;
        }

        public void RemoveRecurringBonusTiles(TileModifier tileModifierPrefab, int amount)
        {
            if (!recurringBonusTiles.ContainsKey(tileModifierPrefab))
            {
                Debug.LogWarning("Trying to remove bonus tiles, but they were never added??");
                return;
            }

            recurringBonusTiles[tileModifierPrefab] -= amount;
        }

        public void SpawnBonusTile(TileModifier tileModifierPrefab, int amount = 1)
        {
            var arr = new TileModifier[amount];
            for (var i = 0; i < amount; i++)
            {
                arr[i] = tileModifierPrefab;
            }
            SpawnBonusTiles(arr);
        }

        public void SpawnBonusTiles(params TileModifier[] tileModifierPrefabs)
        {
            var candidates = allScales.Except(poppedScales).Where(x => x.tileModifierCount == 0).ToList();
            VoHelp.Shuffle(ref candidates);

            for (var i = 0; i < tileModifierPrefabs.Length && i < candidates.Count; i++)
            {
                var prefab = tileModifierPrefabs[i];
                var scale = candidates[i];

                scale.AddTileModifier(prefab);

                if (!spawnedBonusTileScales.ContainsKey(prefab))
                {
                    spawnedBonusTileScales[prefab] = new List<BeastScale>();
                }

                spawnedBonusTileScales[prefab].Add(scale);
            }
        }

        public List<TileModifier> ClearBonusTiles()
        {
            if (disableBonusTileClear)
            {
                return new List<TileModifier>();
            }
            
            var ret = new List<TileModifier>();

            foreach (var totalCountPair in spawnedBonusTileScales)
            {
                var prefab = totalCountPair.Key;
                var spawnedScales = totalCountPair.Value;

                foreach (var scale in spawnedScales)
                {
                    if (!scale.HasTileModifier(prefab)) continue;
                    scale.RemoveTileModifier(prefab);
                    ret.Add(prefab);
                }

                spawnedScales.Clear();
            }

            return ret;
        }

        #endregion

        #region Attacks

        public BeastAttack GetAttack(string name)
        {
            return attacks.TryGetValue(name, out var attack) ? attack : null;
        }

        public IEnumerable<BeastAttack> GetAllAttacks()
        {
            return attacks.Values;
        }

        public IEnumerable<BeastAttack> GetAllActiveAttacks()
        {
            return BeastThorn.allThorns.Where(x => x.entity.isAlive).Select(x => x.attack)
                .Union(attacks.Values)
                .Where(x => x.gameObject.activeInHierarchy && x.canAttack);
        }

        #endregion

        #region Animation

        public async Task OnStunned()
        {
            SetPrimaryAnimationSpeed(animationSpeed);
            animator.SetTrigger(Stunned);
            Logger.Log(name + ": Waiting for Stunned Signal", LogFilter.Animation, this);
            waitingForSignal = AnimationSignal.Stun;
            await WaitUntilCurrentAnimationIsFinished();
        }
        
        public async Task WaitUntilCurrentAnimationIsFinished()
        {
            await UnityAsync.Await.Until(() => hasFinishedCurrentAnimation);
        }

        public virtual async Task RegrowParts()
        {
            state = State.RegrowingParts;

            await onPreRegrowParts.Invoke();

            if (!isScarred)
            {
                var candidates = new List<BeastScale>();
                foreach (var core in allCores)
                {
                    FindCandidates(core, candidates);
                }

                for (var i = 0; i < candidates.Count; i++)
                {
                    var candidate = candidates[i];
                    if (candidate != null && candidate.startDead && VoSingleton<FightManager>.I.fullTurnCount == 0)
                    {
                        candidates.RemoveAt(i);
                        i--;
                    }
                }
                
                var health = stats.defense.amount;
                while (health > 0 && candidates.Count > 0 && poppedScales.Count > 0)
                {
                    var candidate = candidates.PickRandom();
                    candidates.Remove(candidate);

                    var result = await candidate.TryRegrow();
                    if (result)
                    {
                        health--;
                        AsyncUtils.FireAndForget(() => candidate.entity.Resurrect(0));
                        poppedScales.Remove(candidate);
                        FindCandidates(candidate, candidates);

                        RoguelikeToolbox.I.run.ui.beastView.grwPopper.Pop();
                        await onScaleRegrow?.Invoke(candidate);
                        SoundController.I.PlayOneShot(VoSingleton<FightManager>.I.effects.scaleRegrowSound);
                        await UnityAsync.Await.Seconds(0.1f / regrowSpeedMod);
                    }
                    else
                    {
                        RoguelikeToolbox.I.run.ui.beastView.grwPopper.Pop();
                        SoundController.I.PlayOneShot(VoSingleton<FightManager>.I.effects.scaleRegrowFailSound);
                        await UnityAsync.Await.Seconds(0.1f / regrowSpeedMod);
                    }
                }
            }
            else
            {
                RoguelikeToolbox.I.run.ui.beastView.grwPopper.Pop();
            }

            state = State.Idle;
            await onPostRegrowParts.Invoke();
            await UnityAsync.Await.Seconds(0.05f);

            void FindCandidates(BeastPart part, List<BeastScale> candidates)
            {
                var relativesToVisit = new Queue<Tile>();
                var seenTiles = new HashSet<Tile>();
                relativesToVisit.Enqueue(part.tile);

                while (relativesToVisit.Count > 0)
                {
                    var tile = relativesToVisit.Dequeue();
                    var neighbours = tileAdjacencyMatrix.GetAdjacentTiles(tile);
#if UNITY_EDITOR
                    var neighbourCount = neighbours.Count;
                    if (neighbourCount == 0)
                    {
                        Debug.LogError("No neighbours were found for tile " + tile.name);
                    }
#endif
                    
                    var isSurroundedByStunParts = false;
                    foreach (var neighbour in neighbours)
                    {
                        if (neighbour.TryGetComponent(out BeastBreakable breakable2))
                        {
                            if (breakable2.HasTileModifier<StuntedModifier>())
                            {
                                isSurroundedByStunParts = true;
                                break;
                            }
                        }
                    }

                    if (tile.data.entity.isAlive && !isSurroundedByStunParts)
                    {
                        foreach (var neighbour in neighbours)
                        {
                            if (!seenTiles.Add(neighbour)) continue;
                            relativesToVisit.Enqueue(neighbour);
                        }
                    }
                    else
                    {
                        if (!tile.data.entity.isAlive)
                        {
                            if (tile.data.type == TileType.Normal || tile.data.type == TileType.Thorn)
                            {
                                var scale = tile.GetComponent<BeastScale>();
                                if (!candidates.Contains(scale)) candidates.Add(scale);
                            }
                        }
                    }
                }
            }
        }

        public virtual async Task TickDownConditions()
        {
            await onTickDownConditions.Invoke();
        }

        public async Task StartTurn()
        {
            state = State.StartingTurn;
            await onStartTurn.Invoke();
        }

        public async Task EndTurn()
        {
            state = State.EndingTurn;
            await onEndTurn.Invoke();
        }

        public async Task CustomEvent(string eventName)
        {
            await onCustomEvent.Invoke(eventName);
        }

        #endregion

        #region Animator Wrappers

        private async void Signal_TurnSetUp(AnimationEvent animationEvent)
        {
            if (waitingForSignal == AnimationSignal.None)
            {
                Debug.LogWarning(name + ": Recieved Setup Signal but we were not waiting for it.");
            }
            else if (waitingForSignal != AnimationSignal.Setup)
            {
                return;
            }

            Logger.Log(name + ": Received Beast Turn Set Up Signal", LogFilter.Animation, this);
            
            PausePrimaryAnimation();
            animator.Play(0, -1, animationEvent.time / animationEvent.animatorStateInfo.length + 0.0001f);
            await UnityAsync.Await.Frames(2);

            waitingForSignal = AnimationSignal.None;
        }

        private async void Signal_TurnResolved()
        {
            if (waitingForSignal == AnimationSignal.None)
            {
                Debug.LogWarning($"{name}: Recieved Resolved Signal but we were not waiting for it.");
            }
            else if (waitingForSignal != AnimationSignal.Resolve)
            {
                return;
            }

            Logger.Log(name + ": Received Beast Turn Resolved Signal", LogFilter.Animation, this);
            PausePrimaryAnimation();

            waitingForSignal = AnimationSignal.None;
        }

        private async void Signal_StunnedSetup(AnimationEvent animationEvent)
        {
            if (waitingForSignal == AnimationSignal.None)
            {
                Debug.LogWarning($"{name}: Recieved Stunned Signal but we were not waiting for it.");
            }
            else if (waitingForSignal != AnimationSignal.Stun)
            {
                return;
            }

            Logger.Log(name + ": Received Beast Stunned Signal", LogFilter.Animation, this);
            
            PausePrimaryAnimation();
            animator.Play(0, -1, animationEvent.time / animationEvent.animatorStateInfo.length + 0.0001f);
            await UnityAsync.Await.Frames(2);

            waitingForSignal = AnimationSignal.None;
        }

        private async void Signal_TriggerAttack(AnimationEvent animationEvent)
        {
            var name = animationEvent.stringParameter;

            if (waitingForSignal != AnimationSignal.Resolve)
            {
                return;
            }

            Logger.Log(this.name + ": Received Beast Trigger Attack Signal", LogFilter.Animation, this);

            var attack = GetAttack(name);
            if (attack == null)
            {
                Debug.LogError($"Cannot trigger attack \"{name}\" because it does not exist!");
                return;
            }

            PlaySoundEvent("Attack");
            PausePrimaryAnimation();

            Debug.Log("Triggering attack");
            RoguelikeToolbox.I.run.ui.beastView.atkPopper.Pop();
            
            await attack.TriggerAttack();

            SetPrimaryAnimationSpeed(animationSpeed);
        }

        private async void Signal_RampageInterrupt()
        {
            if (RoguelikeToolbox.I.runState.avatar.nettleDeck.Count <= 0
                || VoSingleton<FightManager>.I.endCondition == EndCondition.AvatarDied
                || VoSingleton<FightManager>.I.endCondition == EndCondition.PlayerQuit
                || waitingForSignal != AnimationSignal.Rampage)
            {
                return;
            }

            PausePrimaryAnimation();
            waitingForSignal = AnimationSignal.None;
        }

        private async void Signal_RampageFinished()
        {
            if (waitingForSignal == AnimationSignal.None)
            {
                Debug.LogWarning($"{name}: Recieved Resolved Signal but we were not waiting for it.");
            }
            else if (waitingForSignal != AnimationSignal.Rampage)
            {
                return;
            }

            PausePrimaryAnimation();
            waitingForSignal = AnimationSignal.None;
        }

        private async void Signal_CustomEvent(string eventName)
        {
            Logger.Log(name + ": Received Beast Custom Event Signal", LogFilter.Animation, this);
            try
            { 
                await CustomEvent(eventName);
            }
            catch (SystemException e)
            {
                Debug.LogError(e);
            }
        }

        private void Signal_PlaySound(string soundName)
        {
            PlaySoundEvent(soundName);
        }

        private void Signal_PlayShake(string shakeName)
        {
            PlayShakeEvent(shakeName);
        }

        private void Signal_Roar()
        {
            PlaySoundEvent("Roar");
            PlayShakeEvent("Roar");
            VoSingleton<FightManager>.I.WakeUpBeast();
        }

        private void Signal_Step()
        {
            PlaySoundEvent("Step");
            PlayShakeEvent("Step");
        }

        private void Signal_AttackFX()
        {
            PlaySoundEvent("Attack");
            FinishPendingParticleEvents();
        }

        private void Signal_StartAttackParticle(string particleId)
        {
            StartParticleEvent(particleId);
        }

        #endregion

        #region Animator Other

        public void PausePrimaryAnimation()
        {
            var speed = GetPrimaryAnimationSpeed();
            if (speed != 0)
            {
                savedPrimaryAnimationSpeed = speed;
            }

            SetPrimaryAnimationSpeed(0);
        }

        public void ResumePrimaryAnimation()
        {
            if (GetPrimaryAnimationSpeed() == 0)
            {
                SetPrimaryAnimationSpeed(savedPrimaryAnimationSpeed);
            }
        }

        public float GetPrimaryAnimationSpeed()
        {
            if (hasPrimaryAnimationSpeedParameter)
            {
                return animator.GetFloat("Primary Animation Speed");
            }

            return animator.speed;
        }
        
        public void SetPrimaryAnimationSpeed(float speed)
        {
            if (hasPrimaryAnimationSpeedParameter)
            {
                animator.SetFloat("Primary Animation Speed", speed);
            }
            else
            {
                animator.speed = speed;
            }
        }

        public void PlaySoundEvent(string eventId)
        {
            var soundEvent = soundEvents.FirstOrDefault(x => x.name.Equals(eventId, StringComparison.OrdinalIgnoreCase));
            if (soundEvent == null)
            {
                Debug.LogError(animator.GetCurrentAnimatorClipInfo(0)[0].clip.name + ": No sound with name \"" + eventId + "\" was found on beast " + name);
                return;
            }

            SoundController.I.PlayOneShot(soundEvent.eventId);
        }

        public void PlayShakeEvent(string shakeId)
        {
            var shakeEvent = shakeEvents.FirstOrDefault(x => x.name.Equals(shakeId, StringComparison.OrdinalIgnoreCase));
            if (shakeEvent == null)
            {
                Debug.LogError(animator.GetCurrentAnimatorClipInfo(0)[0].clip.name + ": No shake with name \"" + shakeId + "\" was found on beast " + name);
                return;
            }

            VoSingleton<WorldCamera>.I.shaker.Shake(shakeEvent.shake, shakeEvent.magnitude);
        }

        public void StartParticleEvent(string particleId)
        {
            var particleAttack = particleAttacks.FirstOrDefault(x => x.name.Equals(particleId, StringComparison.OrdinalIgnoreCase));
            if (particleAttack == null)
            {
                Debug.LogError(animator.GetCurrentAnimatorClipInfo(0)[0].clip.name + ": No particle with name \"" + particleId + "\" was found on beast " + name);
                return;
            }

            if (chargingParticles.ContainsKey(particleId))
            {
                Debug.LogError($"Trying to start charging particle event '{particleId}', but there is a pending event with the same name that was never resolved!", this);
            }

            if (particleAttack.attackTile != null && !particleAttack.attackTile.entity.isAlive)
            {
                return;
            }

            var instance = Instantiate(particleAttack.chargePrefab, particleAttack.chargeParent);
            chargingParticles[particleId] = instance;
        }

        public void FinishPendingParticleEvents()
        {
            foreach (var kvp in chargingParticles)
            {
                Destroy(kvp.Value);
                var particleAttack = particleAttacks.FirstOrDefault(x => x.name.Equals(kvp.Key, StringComparison.OrdinalIgnoreCase));
                Instantiate(particleAttack.firePrefab, particleAttack.fireParent);
            }
            chargingParticles.Clear();
        }

        #endregion

        #region Debug Gizmos

        private void OnDrawGizmos()
        {
            if (Application.isPlaying)
            {
                return;
            }

            if (showArenaOutline)
            {
                var dimensions = Arena.GetArenaDimensions(arenaSize);
                var xMin = -dimensions.x / 2;
                var xMax = dimensions.x / 2;
                var yMax = dimensions.y / 2;
                var yMin = -dimensions.y / 2;

                Gizmos.color = Color.white;
                Gizmos.DrawLine(new Vector2(xMin, yMin), new Vector2(xMax, yMin));
                Gizmos.DrawLine(new Vector2(xMax, yMin), new Vector2(xMax, yMax));
                Gizmos.DrawLine(new Vector2(xMax, yMax), new Vector2(xMin, yMax));
                Gizmos.DrawLine(new Vector2(xMin, yMax), new Vector2(xMin, yMin));

                xMin *= 2;
                xMax *= 2;
                yMax *= 1.5f;
                yMin *= 1.5f;

                Gizmos.color = Color.white.Alpha(0.5f);
                Gizmos.DrawLine(new Vector2(xMin, yMin), new Vector2(xMax, yMin));
                Gizmos.DrawLine(new Vector2(xMax, yMin), new Vector2(xMax, yMax));
                Gizmos.DrawLine(new Vector2(xMax, yMax), new Vector2(xMin, yMax));
                Gizmos.DrawLine(new Vector2(xMin, yMax), new Vector2(xMin, yMin));
            }
        }

        #endregion
    }
}
