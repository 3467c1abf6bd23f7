/*
 * Runs the player's avatar in a fight, from setup through abilities, aiming, shooting and damage
 * feedback. JoinFight must run first: it creates the action, ammo and charge resources and
 * subscribes the damage, death and gain handlers, and LeaveFight undoes those subscriptions. A
 * turn runs through ResolveTurn, where ReadyAbility stores the ability and its runner,
 * AimProjectiles and ResolveShoot then drive every loaded projectile with them, and UnreadyAbility
 * clears them again. After a shot, LeaveOverlap pushes the avatar clear of any collider it ended
 * inside. Status effects and the essence live on the avatar and are added, merged or destroyed
 * here.
 */
using BeastBreaker.Battle;
using BeastBreaker.Battle.Companions;
using BeastBreaker.Battle.Essences;
using BeastBreaker.Battle.Reactions;
using BeastBreaker.Battle.Reticules;
using BeastBreaker.Data;
using BeastBreaker.Localization;
using BeastBreaker.Pickups;
using BeastBreaker.Player.StatusEffects;
using BeastBreaker.Player.Weapons;
using BeastBreaker.Records;
using BeastBreaker.Resources;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Roguelike.Prototype.Abilities;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityAsync;
using UnityEngine;
using Galnefen;
using Galnefen.AssetManagement;
using Galnefen.Attributes;
using Galnefen.Collision;
using Galnefen.FX;

namespace BeastBreaker.Player
{
    [SelectionBase]
    [RequireComponent(typeof(Entity))]
    [RequireComponent(typeof(Projectile))]
    public class Avatar : AddressableMonoBehaviour
    {
        /// <summary>
        /// Holds every avatar whose component is enabled, since OnEnable adds it and OnDisable
        /// removes it.
        /// </summary>
        public static List<Avatar> allAvatars = new List<Avatar>();

        [HeaderAttribute("Gameplay")]
        public int startingHealth = 3;
        public int startingActions = 2;
        public int startingAmmo = 3;
        /// <summary>
        /// Starting values that JoinFight copies into fresh resources each time the avatar joins a
        /// fight.
        /// </summary>
        public int startMaxCharge = 50;
        /// <summary>
        /// In this class it only sizes the editor gizmo, at 200 units per point of radius.
        /// </summary>
        public int startingPickupRadius = 1;
        public float drawWeaponTime = 0.75f;
        
        public float introAnimDuration = 1f;
        public Ease introAnimEase = Ease.Linear;
        /// <summary>
        /// Every projectile that aims and shoots together. JoinFight resets it to just the avatar's
        /// own projectile, and ability collision modifiers are applied to each entry.
        /// </summary>
        public List<Projectile> loadedProjectiles = new List<Projectile>();
        public readonly List<BattleCompanion> companions = new List<BattleCompanion>();
        /// <summary>
        /// At most one effect per concrete type, because AddStatusEffect merges a repeat of a type
        /// into the existing instance.
        /// </summary>
        private readonly List<StatusEffect> statusEffects = new List<StatusEffect>();

        [CachedAttribute]
        public AvatarView view;

        [HeaderAttribute("Polish")]
        public Galnefen.FX.ShakeDefinition damageShake;
        public Galnefen.FX.ShakeDefinition blockedShake;
        public IndicatorView indicatorView;

        [HeaderAttribute("Runtime")]
        public float projectileSpread = 0;

        
        public WeaponViewController weapon { get; set; }
        public Entity entity { get; private set; }
        public Projectile projectile { get; private set; }
        public PickupCollector pickupCollector { get; private set; }
        public Essence essence { get; private set; }
        public Resource actions { get; private set; }
        public Resource ammo { get; private set; }
        public Resource charge { get; private set; }
        public Resource chargePerTurn { get; private set; }
        /// <summary>
        /// Reset to 0 by EndAbility, so the count covers a single ability use.
        /// </summary>
        public int currentEssenceActivations { get; set; }
        public Vector2 leaveOverlapDir { get; private set; }
        public Phase phase { get; private set; }
        public bool isAlive => entity.isAlive;

        public bool isResolvingAbility => phase == Phase.RESOLVING_INPUT;
        public bool isLeavingOverlap => phase == Phase.RESOLVING_OVERLAP;
        public bool isResolvingTurn { get; private set; }
        public bool isAiming { get; private set; }
        public bool isDazed { get; set; }
        public Ability readiedAbility { get; private set; }
        public BattleAbilityRunner readiedAbilityRunner { get; private set; }

        /// <summary>
        /// The cast truncates the status value, so a value of 12.7 gives 12, and the chance is 0
        /// when no critical-hit status exists.
        /// </summary>
        public int criticalHitChance => criticalHitStatus != null ? (int)criticalHitStatus.value : 0;

        public AvatarState state => RoguelikeToolbox.I.gameState.runState.avatar;
        private StatusEffect criticalHitStatus => statusEffects.SingleOrDefault(s => s is CriticalHitStatus);

        public AsyncCallback<Ability> onAbilityReady = new AsyncCallback<Ability>();
        public AsyncCallback<Ability> onAbilityStart = new AsyncCallback<Ability>();
        public AsyncCallback<Ability> onAbilityEnd = new AsyncCallback<Ability>();
        public AsyncCallback<Ability> onAbilityUnready = new AsyncCallback<Ability>();

        public AsyncCallback<Projectile> onProjectileLoaded = new AsyncCallback<Projectile>();
        public AsyncCallback<ImpactRecord> onApplyEssence = new AsyncCallback<ImpactRecord>();
        public AsyncCallback onLeaveOverlapStart = new AsyncCallback();
        public AsyncCallback onLeaveOverlapStop = new AsyncCallback();
        public AsyncCallback<Vector2> onAimingStart = new AsyncCallback<Vector2>();
        public AsyncCallback onAimingStop = new AsyncCallback();

        public AsyncCallback<StatusEffect> onStatusEffectAdded = new AsyncCallback<StatusEffect>();
        public AsyncCallback<StatusEffect> onStatusEffectRemoved = new AsyncCallback<StatusEffect>();

        public AsyncCallback onTurnBegin = new AsyncCallback();
        public event Action<Essence> onEssenceChanged;

        /// <summary>
        /// Filled by ResolveShoot and by outside callers of AddShootTask. ResolveShoot waits until
        /// every task in it has completed, including tasks added while it waits.
        /// </summary>
        private readonly List<Task> shootTasks = new List<Task>();

        /// <summary>
        /// These lookups run in Awake so that JoinFight and the handlers can use the components.
        /// PickupCollector is not a required component, so GetComponent can return null for it.
        /// </summary>
        private void Awake()
        {
            entity = GetComponent<Entity>();
            this.projectile = GetComponent<Projectile>();
            pickupCollector = GetComponent<PickupCollector>();
        }


        private void OnEnable()
        {
            allAvatars.Add(this);
        }

        private void OnDisable()
        {
            allAvatars.Remove(this);
        }

        public void JoinFight()
        {
            indicatorView.Hide();
            // The health setup is not awaited, so it may still be running when JoinFight returns.
            AsyncUtils.FireAndForget(() => entity.health.SetMax(startingHealth, ResourceMaxBehaviour.FillToMax));
            // Actions start empty with a cap of startingActions, ammo starts full, and charge
            // starts at 0 toward startMaxCharge.
            actions = new Resource(0, startingActions, true);
            ammo = new Resource(startingAmmo, startingAmmo, true);
            charge = new Resource(0, startMaxCharge, false);
            chargePerTurn = new Resource(0, -1, false);

            loadedProjectiles.Clear();
            loadedProjectiles.Add(projectile);

            // Each subscription here has a matching removal in LeaveFight. Calling JoinFight twice
            // without LeaveFight adds every handler a second time.
            entity.onAttacked += OnAttacked;
            entity.onDamaged += OnDamaged;
            entity.onDie += OnDied;
            entity.health.onGain += OnGainHealth;
            actions.onGain += OnGainActions;
        }

        /// <summary>
        /// Precondition: JoinFight has run, because actions is only created there and is
        /// dereferenced here.
        /// </summary>
        public void LeaveFight(EndCondition endCondition)
        {
            entity.onAttacked -= OnAttacked;
            entity.onDamaged -= OnDamaged;
            entity.onDie -= OnDied;
            entity.health.onGain -= OnGainHealth;
            actions.onGain -= OnGainActions;
        }

        public async Task PlayAmbushedIntro(Vector2 spawnPosition)
        {
            // The trail is cleared and stopped before the teleport so the jump to the spawn point
            // draws no streak, then restarted once the avatar is in place.
            view.trail.Clear();
            view.trail.Stop();
            transform.position = spawnPosition;
            view.animator.SetTrigger("Idle");
            view.trail.Play();
        }

        /// <summary>
        /// Runs the avatar to the spawn point over introAnimDuration, with stretchMod zeroed during
        /// the move and restored afterward. PlayDrawWeapon is not awaited, so with the defaults the
        /// draw trigger fires at 0.75 s, partway through the 1 s run.
        /// </summary>
        public async Task PlayAdvantageIntro(Vector2 spawnPosition)
        {
            view.animator.SetTrigger("Run");
            view.trail.Clear();
            view.trail.Stop();

            float stretchMod = view.stretchMod;
            view.stretchMod = 0;
            PlayDrawWeapon();
            Tween tween = transform.DOMove(spawnPosition, introAnimDuration)
                .SetEase(introAnimEase)
                .SetAutoKill(false);


            await Await.Until(() => tween == null || tween.IsComplete());
            tween.Kill();

            view.stretchMod = stretchMod;
            view.trail.Play();
            view.animator.SetTrigger("StopSide");
        }

        private async void PlayDrawWeapon()
        {
            await Await.Seconds(drawWeaponTime);
            view.animator.SetTrigger("RunDrawWeapon");
        }

        /// <summary>
        /// The ability is stored even when it has no BattleAbilityRunner, but in that case no
        /// listeners start, no event fires and no collision change happens. Otherwise the AoE scale
        /// is reset, listeners start, onAbilityReady is awaited, and only then does the runner's
        /// collision modifier go onto the loaded projectiles.
        /// </summary>
        public async Task ReadyAbility(Ability ability)
        {
            readiedAbility = ability;
            readiedAbilityRunner = ability.GetComponent<BattleAbilityRunner>();
            if (readiedAbilityRunner == null)
                return;

            if (readiedAbilityRunner.projectileData.isAoe)
            {
                readiedAbilityRunner.projectileData.aoeData.ResetScale(ability);
            }

            readiedAbilityRunner.StartListeners();

            await onAbilityReady.Invoke(ability);

            ApplyAbilityCollision(readiedAbilityRunner);
        }
        public async Task StartAbility()
        {
            indicatorView.Hide();
            await onAbilityStart.Invoke(readiedAbility);
        }

        /// <summary>
        /// Shows the indicator again and clears the activation count before onAbilityEnd listeners
        /// run.
        /// </summary>
        public async Task EndAbility()
        {
            currentEssenceActivations = 0;
            indicatorView.Show();
            await onAbilityEnd.Invoke(readiedAbility);
        }

        /// <summary>
        /// Only acts when the given ability is the readied one. The fields are cleared before
        /// onAbilityUnready fires, so listeners already see nothing readied, and the runner's
        /// listeners and collision modifier are torn down after the event.
        /// </summary>
        public async Task UnreadyAbility(Ability ability)
        {
            if (ability != null && ability == readiedAbility)
            {
                BattleAbilityRunner runner = readiedAbilityRunner;

                readiedAbility = null;
                readiedAbilityRunner = null;
                await onAbilityUnready.Invoke(ability);
                if (runner != null)
                {
                    runner.StopListeners();

                    RemoveAbilityCollision(runner);
                }
            }
        }
        /// <summary>
        /// Paired with RemoveAbilityCollision, which removes the same modifier object from the same
        /// list.
        /// </summary>
        private void ApplyAbilityCollision(BattleAbilityRunner runner)
        {
            if (runner.projectileData.doesModifyCollision)
            {
                foreach (Projectile p in loadedProjectiles)
                    p.collision.AddModifier(runner.projectileData.collisionModifier);
            }
        }

        private void RemoveAbilityCollision(BattleAbilityRunner runner)
        {
            if (runner.projectileData.doesModifyCollision)
            {
                foreach (Projectile p in loadedProjectiles)
                    p.collision.RemoveModifier(runner.projectileData.collisionModifier);
            }
        }

        /// <summary>
        /// Saves the current phase and marks the avatar as resolving overlap, then restores the
        /// saved phase one frame after any movement ends.
        /// </summary>
        public async Task LeaveOverlap()
        {
            leaveOverlapDir = Vector2.zero;
            Phase tempPhase = phase;
            phase = Phase.RESOLVING_OVERLAP;

            Collider2D other = Physics2D.OverlapCircle(transform.position, projectile.radius.amount, BBToolbox.I.gameSettings.avatarCollisionMask);
            float dist = 0;
            if (other != null)
            {
                await onLeaveOverlapStart.Invoke();
                // Searches outward in rings of half the projectile radius, for example 20, 40, 60
                // for a radius of 40. At each ring the surround directions are tested in order,
                // and the first one whose circle is free of the collision mask becomes the escape
                // direction.
                while (leaveOverlapDir == Vector2.zero)
                {
                    dist += projectile.radius.amount * 0.5f;
                    foreach (Vector2 dir in VoHelp2D.surroundDirs)
                    {
                        if (!Physics2D.OverlapCircle((Vector2)transform.position + (dir * dist), projectile.radius.amount, BBToolbox.I.gameSettings.avatarCollisionMask))
                        {
                            leaveOverlapDir = dir;
                            break;
                        }
                    }
                }

                // Moves along the escape direction at 1000 units per second, about 16 units in a
                // 0.016 s frame, and stops as soon as the current position overlaps nothing. The
                // avatar can therefore stop short of the ring where the free spot was found.
                while (other != null)
                {
                    transform.position += (Vector3)leaveOverlapDir * World.deltaTime * 1000f;
                    other = Physics2D.OverlapCircle(transform.position, projectile.radius.amount, BBToolbox.I.gameSettings.avatarCollisionMask);
                    await Await.NextUpdate().ConfigureAwait(this, FrameScheduler.VariableUpdate);
                }

                await onLeaveOverlapStop.Invoke();
            }
            await Await.NextUpdate();
            phase = tempPhase;
        }


        /// <summary>
        /// Each projectile gets the ability's step count, then is aimed one after another. isAiming
        /// and onAimingStart only follow once all projectiles are aimed.
        /// </summary>
        public async Task AimProjectiles(Vector2 dir)
        {
            if (readiedAbility == null)
                Debug.LogError("Aiming without readied ability??");

            foreach (Projectile p in loadedProjectiles)
            {
                p.stepsRemaining = readiedAbility.steps;
                await p.Aim(dir, readiedAbilityRunner.projectileData, readiedAbility);
            }

            isAiming = true;
            await onAimingStart.Invoke(dir);
        }

        public async Task StopAiming()
        {
            foreach (Projectile p in loadedProjectiles)
                await p.StopAiming();

            isAiming = false;
            await onAimingStop.Invoke();
        }

        public async Task ResolveShoot(ProjectileBehaviour behavior, float timeFactor = 1)
        {
            if (readiedAbility == null)
                Debug.LogError("Shooting without readied ability??");

            isAiming = false;

            shootTasks.Clear();
            // All Shoot calls start before any is awaited, so the projectiles fly at the same
            // time.
            foreach (Projectile p in loadedProjectiles)
            {
                AddShootTask(p.Shoot(
                    entity,
                    behavior,
                    timeFactor,
                    readiedAbility));
            }

            // Task.WhenAll only waits on the tasks present when it is called. Looping until none
            // are incomplete also covers tasks added through AddShootTask during the wait.
            while (shootTasks.Any(x => !x.IsCompleted))
                await Task.WhenAll(shootTasks);

            await onAimingStop.Invoke();

            // Pushes the avatar out of anything it ended inside after the shot.
            await LeaveOverlap();
        }

        public void AddShootTask(Task task)
        {
            shootTasks.Add(task);
        }

        private async Task OnDamaged(DamageRecord record)
        {
            if (isAlive)
            {
                // The stamp is placed 50 units from the avatar in a random direction.
                Vector3 position = transform.position + (Vector3)VoHelp2D.GetRandomDir() * 50f;
                // A hit with positive received damage shows a red amount and a shake scaled by the
                // applied damage. Zero received damage is shown as a block.
                if (record.damageRecieved > 0)
                {
                    BBToolbox.I.stamps.Stamp(
                    $"-{record.damageRecieved}",
                    Color.red,
                    position,
                    BBToolbox.I.visualSettings.damageStamp, bounds: VoSingleton<FightManager>.I.arena.bounds);
                    VoSingleton<WorldCamera>.I.shaker.Shake(damageShake, record.damageApplied);
                }
                else
                {
                    BBToolbox.I.stamps.Stamp(
                    $"Blocked!",
                    Color.white,
                    position,
                    BBToolbox.I.visualSettings.damageStamp, bounds: VoSingleton<FightManager>.I.arena.bounds);
                    VoSingleton<WorldCamera>.I.shaker.Shake(blockedShake, record.damageApplied);
                }
            }
        }

        /// <summary>
        /// Only gives feedback for a nonzero attack on an invulnerable avatar. That case shows "-0"
        /// and a fixed shake of strength 1, while normal damage feedback comes from OnDamaged.
        /// </summary>
        private async Task OnAttacked(AttackRecord record)
        {
            if (!isAlive)
                return;

            if (record.damage.amount == 0)
                return;

            if (entity.isInvulnerable)
            {
                Vector3 position = transform.position + (Vector3)VoHelp2D.GetRandomDir() * 50f;
                BBToolbox.I.stamps.Stamp(
                        $"-0",
                        Color.white,
                        position,
                        BBToolbox.I.visualSettings.damageStamp, bounds: VoSingleton<FightManager>.I.arena.bounds);
                VoSingleton<WorldCamera>.I.shaker.Shake(damageShake, 1);
            }
        }

        private async Task OnGainHealth(ResourceChangeRecord record)
        {
            // Stays silent when nothing changed and while the fight intro runs, so health filled
            // during setup shows no stamp.
            if (record.goalChangeAmount == 0 && record.changeAmount == 0)
                return;

            if (!VoSingleton<FightManager>.I.isIntroComplete)
                return;

            BBToolbox.I.stamps.Stamp(
                $"+{record.goalChangeAmount} Health",
                Color.red,
                transform.position,
                BBToolbox.I.visualSettings.damageStamp, bounds: VoSingleton<FightManager>.I.arena.bounds);
        }

        /// <summary>
        /// Stamps only real gains made during ResolveTurn, after the intro. For example, a change
        /// of 1 reads "+1 Action" and a change of 2 reads "+2 Actions".
        /// </summary>
        private async Task OnGainActions(ResourceChangeRecord record)
        {
            if (record.changeAmount == 0)
                return;

            if (!VoSingleton<FightManager>.I.isIntroComplete)
                return;

            if (!isResolvingTurn)
                return;

            BBToolbox.I.stamps.Stamp(
                record.changeAmount == 1 ? $"+1 Action" : $"+{record.changeAmount} Actions",
                Color.yellow,
                transform.position,
                BBToolbox.I.visualSettings.genericStamp, bounds: VoSingleton<FightManager>.I.arena.bounds);
        }

        public async Task ResolveTurn()
        {
            // The flag is set before onTurnBegin, so actions granted by turn-begin listeners are
            // stamped. The phase stays RESOLVING_INPUT for as long as the weapon resolves the
            // turn. weapon must be assigned before this runs.
            isResolvingTurn = true;
            await onTurnBegin.Invoke();
            phase = Phase.RESOLVING_INPUT;
            indicatorView.Show();
            await weapon.ResolveTurn();
            indicatorView.Hide();
            phase = Phase.IDLE;
            isResolvingTurn = false;
        }

        /// <summary>
        /// The previous essence's GameObject is destroyed before the new one is stored. Passing
        /// null leaves the avatar with no essence, and listeners are told in either case.
        /// </summary>
        public void SetEssence(Essence essence)
        {
            if (this.essence != null)
            {
                Destroy(this.essence.gameObject);
            }

            this.essence = essence;

            if (this.essence != null)
            {
                this.essence.SetAvatar(this);
            }

            onEssenceChanged?.Invoke(this.essence);
        }

        public StatusEffect AddStatusEffect(StatusEffect statusEffectPrefab, int value)
        {
            // Matching is by exact runtime type. A repeat is handed to the existing effect's
            // OnDuplicateAdded and gets no stamp. A new effect is instantiated as a child of the
            // avatar and announced with a green stamp.
            StatusEffect existingStatus = GetStatusEffectOfType(statusEffectPrefab.GetType());

            if (existingStatus != null)
            {
                existingStatus.OnDuplicateAdded(value);

                return existingStatus;
            }
            else
            {
                StatusEffect statusEffect = Instantiate(statusEffectPrefab, transform);
                statusEffect.Initialize(this, value);
                statusEffects.Add(statusEffect);
                onStatusEffectAdded?.Invoke(statusEffect);

                string shortTitle = statusEffect.tooltipData.GetShortName();

                BBToolbox.I.stamps.Stamp(
                $"+{shortTitle}",
                Color.green,
                transform.position,
                BBToolbox.I.visualSettings.genericStamp, bounds: VoSingleton<FightManager>.I.arena.bounds);

                return statusEffect;
            }
        }

        public void RemoveStatusEffect(StatusEffect statusEffect)
        {
            string shortTitle = statusEffect.tooltipData.GetShortName();

            BBToolbox.I.stamps.Stamp(
            $"-{shortTitle}",
            Color.red,
            transform.position,
            BBToolbox.I.visualSettings.genericStamp, bounds: VoSingleton<FightManager>.I.arena.bounds);

            // The event fires while the effect is still listed, so listeners can still look it up.
            // After that it is unlisted, told it was removed, and destroyed.
            onStatusEffectRemoved?.Invoke(statusEffect);
            statusEffects.Remove(statusEffect);
            statusEffect.OnRemoved();
            Destroy(statusEffect.gameObject);

        }

        public StatusEffect GetStatusEffectOfType(Type type)
        {
            // Compares exact types, so a subclass of the requested type does not match. The first
            // match is returned, or null when there is none.
            return statusEffects.FirstOrDefault(x => x.GetType() == type);
        }

        public void AddCompanion(BattleCompanion companion)
        {
            companions.Add(companion);
        }

        /// <summary>
        /// A death only ends the fight when the FightManager allows losing. Otherwise the death is
        /// ignored here.
        /// </summary>
        private void OnDied(DeathRecord record)
        {
            if (!VoSingleton<FightManager>.I.canLoseFight)
                return;

            VoSingleton<FightManager>.I.EndFight(EndCondition.AvatarDied);
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.cyan;
            // Radius 1 draws a 200-unit sphere.
            Gizmos.DrawWireSphere(transform.position, startingPickupRadius * 200);
            Gizmos.color = Color.white;
        }
        public enum Phase
        {
            IDLE,
            AIMING,
            RESOLVING_INPUT,
            RESOLVING_OVERLAP,
        }
    }
}
