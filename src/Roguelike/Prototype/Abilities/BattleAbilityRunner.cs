/*
 * Runs an Ability during battle by binding it to an avatar and weapon part and reacting to the
 * avatar's ability ready, unready, start and end callbacks. It forwards them to the event
 * components under it plus the weapon part's enhancement events. On ready it spawns hidden
 * projectiles, on start it freezes the ability's variables and reveals those projectiles, and on
 * unready and end it tears them down and resets shared state. Initialize must run before
 * StartListeners, since listening dereferences targetAvatar, and StopListeners undoes the same
 * registrations. Attack, damage and dagger notifications are filtered or adjusted, then re-raised
 * through the public async callbacks.
 */
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Events;
using BeastBreaker.Player;
using BeastBreaker.Player.Abilities;
using BeastBreaker.Pickups;
using BeastBreaker.Records;
using BeastBreaker.Resources;
using BeastBreaker.Data;
using BeastBreaker.Shared;
using BeastBreaker.Player.StatusEffects;
using System.Collections.Generic;
using BeastBreaker.Player.Abilities.Effects;

namespace BeastBreaker.Roguelike.Prototype.Abilities
{
    [RequireComponent(typeof(Ability))]
    public class BattleAbilityRunner : MonoBehaviour
    {
        public BeastBreaker.Player.Avatar targetAvatar { get; private set; }
        public Ability ability { get; private set; }
        public BattleAbilityEvent[] abilityEvents { get; private set; }
        /// <summary>
        /// Rebuilt on every access, so the enhancement part tracks the current weaponPart; the
        /// ability's own events come first, then the enhancements.
        /// </summary>
        public BattleAbilityEvent[] events => abilityEvents.Concat(enhancementEvents).ToArray();
        public WeaponPart weaponPart { get; private set; }
        /// <summary>
        /// Empty when no weapon part is bound, so events then holds only this ability's own events.
        /// </summary>
        public BattleAbilityEvent[] enhancementEvents
        {
            get
            {
                if (weaponPart == null)
                    return new BattleAbilityEvent[0];

                return weaponPart.enhancements.SelectMany(e => e.behavior.events).ToArray();
            }
        }

        public PlayerAbilityProjectile projectileData;
        public ZoomBehaviour zoomBehaviourOverride;
        /// <summary>
        /// Projectiles spawned by this runner since the last unready; OnAvatarAbilityUnready
        /// unregisters them and clears the list.
        /// </summary>
        public List<Projectile> projectiles { get; } = new List<Projectile>();
        public Resource inertia => ability.inertia;

        /// <summary>
        /// Raised by OnPerformedAttack and OnDealtDamage only after their filters pass.
        /// </summary>
        public AsyncCallback<AttackRecord> onPerformedAttack = new AsyncCallback<AttackRecord>();
        public AsyncCallback<DamageRecord> onDealtDamage = new AsyncCallback<DamageRecord>();

        public AsyncCallback onDaggerPickup = new();
        public AsyncCallback<Entity> onDaggerAttach = new();
        public AsyncCallback<Entity> onDaggerDetach = new();
        private bool isInitialized = false;
        /// <summary>
        /// True only while the battle scene is current and Initialize has run with no later
        /// Uninitialize; variable modifiers check this before applying.
        /// </summary>
        public bool isRunning => RoguelikeToolbox.I.sceneTransitioner.GetCurrentSceneID() == SceneID.Battle && isInitialized;

        protected virtual void Awake()
        {
            ability = GetComponent<Ability>();
            abilityEvents = GetComponentsInChildren<BattleAbilityEvent>();
        }

        /// <summary>
        /// Must run before StartListeners; each call resets the ability's inertia to 0 with a max
        /// of 5.
        /// </summary>
        public void Initialize(BeastBreaker.Player.Avatar avatar, WeaponPart weaponPart)
        {
            // Assign the target
            targetAvatar = avatar;

            // Reset resources
            inertia.SetMax(5);
            inertia.SetAmount(0);

            // Initialize events
            this.weaponPart = weaponPart;
            // weaponPart is assigned just above because enhancementEvents reads it; only the
            // enhancement events receive this runner here, not the ability's own events.
            foreach (var ev in enhancementEvents)
            {
                ev.InitializeRunner(this);
            }

            isInitialized = true;
        }
        public void Uninitialize()
        {
            isInitialized = false;
        }

        /// <summary>
        /// Requires Initialize first, since it subscribes to targetAvatar's callbacks and then lets
        /// each event start listening.
        /// </summary>
        public void StartListeners()
        {
            // Register to the target's callbacks
            targetAvatar.onAbilityReady += OnAvatarAbilityReady;
            targetAvatar.onAbilityUnready += OnAvatarAbilityUnready;
            targetAvatar.onAbilityStart += OnAvatarAbilityStart;
            targetAvatar.onAbilityEnd += OnAvatarAbilityEnd;

            // Pass to events
            foreach (var ev in events)
            {
                ev.StartListeners();
            }

            // Handle callbacks of the avatar's own projectile
            if (ability.movementType == AbilityMovementType.Self)
            {
                // In Self mode the avatar itself moves as the projectile, so its own Projectile
                // component gets the same hooks as spawned projectiles.
                RegisterProjectileEvents(targetAvatar.GetComponent<Projectile>());
            }
        }

        /// <summary>
        /// Mirrors StartListeners; because events is recomputed, a weaponPart changed between the
        /// two calls would stop a different set of enhancement events.
        /// </summary>
        public void StopListeners()
        {
            // Pass to events
            foreach (var ev in events)
            {
                ev.StopListeners();
            }

            // Deregister from the target's callbacks
            targetAvatar.onAbilityReady -= OnAvatarAbilityReady;
            targetAvatar.onAbilityUnready -= OnAvatarAbilityUnready;
            targetAvatar.onAbilityStart -= OnAvatarAbilityStart;
            targetAvatar.onAbilityEnd -= OnAvatarAbilityEnd;

            // Handle callbacks of the avatar's own projectile
            if (ability.movementType == AbilityMovementType.Self)
            {
                UnregisterProjectileEvents(targetAvatar.GetComponent<Projectile>());
            }
        }

        /// <summary>
        /// Spawns Projectiles specified by the ProjectileData at the given position, spreads their angles
        /// and loads them onto the target avatar.
        /// </summary>
        /// <param name="projectileData">Data describing the projectiles to spawn.</param>
        /// <param name="position">Position the projectiles are spawned at.</param>
        /// <returns>Amount of projectiles spawned.</returns>
        public int SpawnProjectiles(PlayerAbilityProjectile projectileData, Vector2 position)
        {            
            // Defaults to a single projectile, which ProjectileRepeatMode.None keeps.
            var nr = 1;
            switch (projectileData!.repeatMode)
            {
                case ProjectileRepeatMode.Fixed: nr = projectileData!.repeatCount; break;
                case ProjectileRepeatMode.Actions: nr = (int)targetAvatar.actions; break;
                case ProjectileRepeatMode.WeaponResource: nr = ability.weaponResourceCount; break;
                // Integer division rounds down: charge 7 with chargePerRepeat 3 gives 2
                // projectiles.
                case ProjectileRepeatMode.Charge: nr = (int)targetAvatar.charge / projectileData!.chargePerRepeat; break;
                case ProjectileRepeatMode.Variable: nr = projectileData!.repeatVariable.currentValue; break;
                case ProjectileRepeatMode.None: break;
            }

            // A count of 0 only logs; the loop below then spawns nothing and 0 is returned.
            if (nr == 0)
            {
                Debug.LogWarning("Trying to load projectiles, but projectileCount is 0");
            }

            // Cone example: 3 projectiles 15 degrees apart give minAngle -(3-1)*15*0.5 = -15, so
            // offsets -15, 0 and 15 centred on the aim. Circle with 4 gives 90 apart from 0: 0,
            // 90, 180, 270.
            var angleBetween = CalculateAngleBetween(projectileData, nr);
            var minAngle = CalculateMinAngle(projectileData, nr, angleBetween);

            for (int i = 0; i < nr; i++)
            {
                var proj = UnityEngine.Object.Instantiate(projectileData.prefab);
                proj.speedMultiplier = projectileData.speedMultiplier;
                // Staggers the shots: with shootDelay 0.1 and delayPerRepeat 0.05 the third
                // projectile (i = 2) waits 0.2.
                proj.shootModifications.delay = projectileData.shootDelay + projectileData.delayPerRepeat * i;
                proj.shootModifications.angleOffset = minAngle + angleBetween * i;
                proj.transform.position = position;

                // Register AOE
                if (projectileData.isAoe)
                {
                    proj.aoeData = projectileData.aoeData;
                }
                else
                {
                    proj.aoeData = null;
                }

                // Each copy is both queued on the avatar and tracked here, so
                // OnAvatarAbilityUnready can later unregister and possibly destroy it.
                targetAvatar.loadedProjectiles.Add(proj);
                projectiles.Add(proj);

                // Spawned projectiles stay invisible until OnAvatarAbilityStart re-enables their
                // renderers.
                foreach (var renderer in proj.GetComponentsInChildren<Renderer>())
                {
                    renderer.enabled = false;
                }

                RegisterProjectileEvents(proj);
            }

            return nr;
        }

        /// <summary>
        /// Lets every event see the projectile, hooks impact so non-bouncing projectiles stop, and
        /// for dagger projectiles binds them to this ability and forwards pickup, attach and
        /// detach.
        /// </summary>
        protected virtual void RegisterProjectileEvents(Projectile projectile)
        {
            foreach (var ev in events)
            {
                ev.OnProjectileAdded(projectile);
            }

            projectile.onImpact += OnProjectileImpact;

            // Register Dagger events
            if (projectile.TryGetComponent<DaggerItem>(out var dagger))
            {
                // Set before subscribing so the dagger refers to this runner's ability.
                dagger.ability = this.ability;
                dagger.onPickup += OnDaggerPickup;
                dagger.onAttach += OnDaggerAttach;
                dagger.onDetach += OnDaggerDetach;
            }
        }

        /// <summary>
        /// Reverses RegisterProjectileEvents, except that dagger handlers are removed only when the
        /// projectile has no shooter and otherwise stay subscribed.
        /// </summary>
        protected virtual void UnregisterProjectileEvents(Projectile projectile)
        {
            foreach (var ev in events)
            {
                ev.OnProjectileRemoved(projectile);
            }

            projectile.onImpact -= OnProjectileImpact;

            // Deregister Dagger events
            if (projectile.shooter == null && projectile.TryGetComponent<DaggerItem>(out var dagger))
            {
                dagger.onPickup -= OnDaggerPickup;
                dagger.onAttach -= OnDaggerAttach;
                dagger.onDetach -= OnDaggerDetach;
            }
        }

        /// <summary>
        /// Cone uses the fixed spacing from the data, Circle divides a full turn evenly by the
        /// count, and any other shape gives every projectile the same angle.
        /// </summary>
        private float CalculateAngleBetween(PlayerAbilityProjectile projectileData, int projectileCount) => projectileData.angleShape switch
        {
            ProjectileAngleShape.Cone => projectileData.angleBetweenProjectiles,
            ProjectileAngleShape.Circle => 360f / projectileCount,
            _ => 0,
        };

        /// <summary>
        /// Only Cone is centred around zero; every other shape starts at offset 0.
        /// </summary>
        private float CalculateMinAngle(PlayerAbilityProjectile projectileData, int projectileCount, float angleBetween) => projectileData.angleShape switch
        {
            ProjectileAngleShape.Cone => -(projectileCount - 1) * angleBetween * 0.5f,
            _ => 0,
        };

        /// <summary>
        /// Drops attacks with a zero damage amount or an invulnerable target before awaiting every
        /// onPerformedAttack listener.
        /// </summary>
        public async Task OnPerformedAttack(AttackRecord attack)
        {
            // Nullify invalid attacks
            if (attack.damage.amount == 0)
                return;

            // Nullify Attacks against invulnerable entities
            if (attack.targetEntity.isInvulnerable)
                return;

            // Invoke forwarding call
            await onPerformedAttack.Invoke(attack);
        }

        /// <summary>
        /// Drops null records and records whose applied damage is not positive, so listeners only
        /// see damage that was applied.
        /// </summary>
        public async Task OnDealtDamage(DamageRecord damage)
        {
            // Nullify invalid damages
            if (damage == null)
                return;

            // Nullify damages against invulnertable entities
            if (damage.damageApplied <= 0)
                return;

            // Invoke forwarding call
            await onDealtDamage.Invoke(damage);
        }

        /// <summary>
        /// Collects variables typed as Damage plus any named exactly "Damage", in the ability's
        /// variable order; a variable matching both appears once.
        /// </summary>
        public List<AbilityVariable> GetDamageVariables()
            => ability.variables
            .Where(v => v.type == AbilityVariable.Type.Damage || v.name == "Damage")
                .ToList();

        /// <summary>
        /// Subscribed to every registered projectile's onImpact; whether it bounces is read from
        /// this runner's projectileData, not from the hit projectile.
        /// </summary>
        private async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            // Stop on default
            if (!projectileData.doesBounce) projectile.Stop();
        }

        /// <summary>
        /// Branches on the movementType of the ability passed by the avatar's callback. Projectile
        /// mode replaces whatever was loaded with fresh projectiles at the avatar's position, while
        /// Self mode only sets or clears AOE on the avatar's own projectile.
        /// </summary>
        private void OnAvatarAbilityReady(Ability ability)
        {
            if (ability.movementType == AbilityMovementType.Projectile)
            {
                targetAvatar.loadedProjectiles.Clear();
                SpawnProjectiles(projectileData, targetAvatar.transform.position);
            }
            else if (ability.movementType == AbilityMovementType.Self)
            {
                // AOE switch
                if (projectileData.isAoe)
                {
                    targetAvatar.projectile.aoeData = projectileData.aoeData;
                }
                else
                {
                    targetAvatar.projectile.aoeData = null;
                }
            }
        }

        /// <summary>
        /// Restores the avatar's own projectile as the single loaded one. It then unregisters every
        /// tracked projectile, destroys those flagged destroyWhenDone or lacking a shooter in
        /// Projectile mode, and forgets them all.
        /// </summary>
        private void OnAvatarAbilityUnready(Ability ability)
        {
            // Store the default projectile
            targetAvatar.loadedProjectiles.Clear();
            targetAvatar.loadedProjectiles.Add(targetAvatar.projectile);

            // Reset default projectile AOE
            if (ability.movementType == AbilityMovementType.Self)
            {
                if (projectileData.isAoe)
                {
                    targetAvatar.projectile.aoeData = null;
                }
            }

            // Clear projectiles
            foreach (var proj in projectiles)
            {
                // Skips entries whose Unity object has already been destroyed, since those compare
                // equal to null.
                if (proj == null)
                    continue;
                proj.aoeData = null;
                UnregisterProjectileEvents(proj);
                if (ability.movementType == AbilityMovementType.Projectile)
                {
                    if (projectileData.destroyWhenDone || proj.shooter == null)
                    {
                        proj.QueueDestruction(false);
                    }
                }
            }
            projectiles.Clear();
        }

        /// <summary>
        /// Freezes every variable of the starting ability so its values stay fixed through the
        /// action, until OnAvatarAbilityEnd unfreezes them.
        /// </summary>
        private async Task OnAvatarAbilityStart(Ability ability)
        {
            foreach(var var in ability.variables)
            {
                var.Freeze();
            }

            // Set Projectile stats (base/default projectile)
            if (ability.movementType == AbilityMovementType.Self)
            {
                // Self mode applies the data's delay and speed to the avatar's own projectile
                // instead of to spawned copies.
                targetAvatar.projectile.shootModifications.delay = projectileData.shootDelay;
                targetAvatar.projectile.speedMultiplier = projectileData.speedMultiplier;
            }

            // Show projectiles
            foreach (var proj in projectiles)
            {
                // Reveals the projectiles hidden in SpawnProjectiles.
                foreach (var renderer in proj.GetComponentsInChildren<Renderer>())
                {
                    renderer.enabled = true;
                }
            }
        }

        /// <summary>
        /// Restores per-ability state in order: speed back to 1 in Self mode, event cleanup, the
        /// global freeze count and the beast's colliders. It then unfreezes variables and returns
        /// counters to their base values so the next use starts fresh.
        /// </summary>
        protected virtual void OnAvatarAbilityEnd(Ability ability)
        {
            // Reset projectile stats (base/default projectile)
            if (ability.movementType == AbilityMovementType.Self)
            {
                targetAvatar.projectile.speedMultiplier = 1;
            }

            // Stop all events
            foreach (var ev in events)
            {
                ev.Cleanup();
            }

            // Static counter shared by every FreezeFrameEffect, zeroed at the end of each ability.
            FreezeFrameEffect.freezeCount = 0;

            VoSingleton<FightManager>.I.beast.PositionColliders();

            // Runs after the beast's colliders are repositioned, so 2D physics queries see the new
            // transforms without waiting for the next simulation step.
            Physics2D.SyncTransforms();

            foreach (var var in ability.variables)
            {
                var.Unfreeze();
            }

            foreach(var cou in ability.counters)
            {
                cou.Reset();
            }
        }

        /// <summary>
        /// Adds one knife to the ability's knife resource before the onDaggerPickup listeners run.
        /// </summary>
        private async Task OnDaggerPickup()
        {
            await ability.knives.Gain(1, false);
            await onDaggerPickup.Invoke();
        }
        /// <summary>
        /// Attach and detach only forward the entity to the runner's own callbacks.
        /// </summary>
        private async Task OnDaggerAttach(Entity entity)
        {
            await onDaggerAttach.Invoke(entity);
        }
        private async Task OnDaggerDetach(Entity entity)
        {
            await onDaggerDetach.Invoke(entity);
        }
    }
}
