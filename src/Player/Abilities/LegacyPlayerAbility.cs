/*
 * Base for legacy player abilities bound to an avatar: Initialize stores the avatar and upgrade
 * flag, builds the charge cost, initializes child events, gathers variable modifiers and hooks
 * variable calculation. StartListeners and StopListeners switch child events on and off, and in
 * Player movement also hook the avatar's own Projectile. Avatar ability handlers then spawn hidden
 * projectiles when ready, reveal them and freeze variables on start, reset per-use state on end,
 * and unhook or destroy projectiles on unready. PlayerAbilityProjectile holds the per-ability
 * settings for how many projectiles spawn, how they spread, delay and move.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.Battle;
using BeastBreaker.Battle.Consumables;
using BeastBreaker.Data;
using BeastBreaker.Pickups;
using BeastBreaker.Player.Abilities.Effects;
using BeastBreaker.Records;
using BeastBreaker.Resources;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Galnefen.AssetManagement;

namespace BeastBreaker.Player.Abilities
{
    public abstract class LegacyPlayerAbility : AddressableMonoBehaviour
    {
        [Header("Player Ability")]
        public LegacyAbilityData abilityData;

        [Header("Movement")]
        public AbilityMovementType movementType;

        /// <summary>
        /// projectileData is read both to spawn separate projectiles in Projectile mode and to
        /// configure the avatar's own projectile in Player mode.
        /// </summary>
        [ShowIfEnum("movementType", "Player", "Projectile")]
        public PlayerAbilityProjectile projectileData;
        public ZoomBehaviour zoomBehaviourOverride;

        // Properties
        public Resource chargeCost { get; private set; }
        public Variable steps => GetSteps();
        public bool isUpgraded { get; private set; }
        /// <summary>
        /// These three accessors fall back to null or white when no abilityData asset is assigned.
        /// </summary>
        public string displayName => abilityData ? abilityData.GetDisplayName(isUpgraded) : null;
        public AssetReferenceSprite icon => abilityData ? abilityData.icon : null;
        public Color bgColor => abilityData ? abilityData.bgColor : Color.white;
        public Avatar targetAvatar { get; private set; }

        // Lists
        // If anything needs an ability to track projectiles, we have to update this.
        /// <summary>
        /// The projectiles spawned by this ability.
        /// </summary>
        public List<Projectile> projectiles { get; } = new List<Projectile>();

        public List<LegacyPlayerAbilityEvent> events { get; private set; }

        // Async Callbacks
        public AsyncCallback<Projectile, ImpactRecord> onDealtDamage = new AsyncCallback<Projectile, ImpactRecord>();

        private LegacyAbilityVariableModifier[] variableModifiers;
        public LegacyAbilityVariableData variableData { get; set; }

        /// <summary>
        /// Returns null, not an exception, when this ability is not of type T.
        /// </summary>
        public T As<T>() where T : LegacyPlayerAbility => this as T;
        
        // Methods
        public virtual void Initialize(Avatar avatar, bool isUpgraded, LegacyAbilityVariableData ability)
        {
            targetAvatar = avatar;
            this.isUpgraded = isUpgraded;

            // Have variableData be set immediately since we don't automatically clean up orphan abilities right now.
            this.variableData = ability;

            if (abilityData)
            {
                // The upgrade flag picks which charge cost from the data seeds the Resource;
                // without data the cost is zero.
                chargeCost = new Resource(isUpgraded ? abilityData.upgradedChargeCost : abilityData.baseChargeCost);
            }
            else
            {
                chargeCost = new Resource(0);
            }

            // Events are gathered and initialized here once, so StartListeners, StopListeners and
            // projectile registration all work on this same list.
            events = GetComponentsInChildren<LegacyPlayerAbilityEvent>().ToList();
            foreach (var ev in events)
            {
                ev.Initialize(this);
            }

            // Modifiers are ordered by ascending sortOrder, the order OnCalculateVariable applies
            // them in.
            variableModifiers = GetComponentsInChildren<LegacyAbilityVariableModifier>().OrderBy(x => x.sortOrder).ToArray();

            // The passed variable data must be non-null here, since the subscription dereferences
            // it.
            variableData.onCalculateVariable += OnCalculateVariable;
        }

        void OnDestroy()
        {
        }

        public void StartListeners()
        {
            foreach (var ev in events)
            {
                ev.StartListeners();
            }

            // In Player movement the avatar itself travels as the projectile, so its own
            // Projectile component gets the impact and event hooks.
            if (movementType == AbilityMovementType.Player)
            {
                RegisterProjectileEvents(targetAvatar.GetComponent<Projectile>());
            }
        }

        public void StopListeners()
        {
            foreach (var ev in events)
            {
                ev.StopListeners();
            }

            if (movementType == AbilityMovementType.Player)
            {
                UnregisterProjectileEvents(targetAvatar.GetComponent<Projectile>());
            }
        }

        /// <summary>
        /// -1 is the default for abilities without step-based movement; the hammer override only
        /// adds to positive values.
        /// </summary>
        public virtual Variable GetSteps() => (Variable)(-1);
        public abstract int GetWeaponResourceCount();

        /// <summary>
        /// Returns how many projectiles were spawned.
        /// </summary>
        public int SpawnProjectiles(PlayerAbilityProjectile projectileData, Vector2 position)
        {
            // Starts at one so None mode, and any mode not listed below, spawns a single
            // projectile.
            int projectileCount = 1;

            switch (projectileData.repeatMode)
            {
                case ProjectileRepeatMode.Fixed:
                    projectileCount = projectileData.repeatCount;
                    break;
                case ProjectileRepeatMode.Variable:
                    projectileCount = projectileData.repeatVariable.currentValue;
                    break;
                case ProjectileRepeatMode.Actions:
                    projectileCount = targetAvatar.actions;
                    break;
                case ProjectileRepeatMode.WeaponResource:
                    projectileCount = GetWeaponResourceCount();
                    break;
                case ProjectileRepeatMode.Charge:
                    // The count is the number of whole repeats the avatar's charge pays for, e.g.
                    // 7 charge at 3 per repeat gives 2.
                    projectileCount = targetAvatar.charge / projectileData.chargePerRepeat;
                    break;
                case ProjectileRepeatMode.None:
                    break;
            }

            // A zero count only logs a warning; the loop then spawns nothing and zero is returned.
            if (projectileCount == 0)
            {
                Debug.LogWarning("Trying to load projectiles, but projectileCount is 0");
            }

            // Cone with 3 projectiles at 20 degrees gives a minimum of -20, so offsets are -20, 0
            // and 20; Circle with 4 gives 90 apart from 0, so 0, 90, 180 and 270.
            float angleBetween = CalculateAngleBetween(projectileData, projectileCount);
            float minAngle = CalculateMinAngle(projectileData, projectileCount, angleBetween);

            for (int i = 0; i < projectileCount; i++)
            {
                Projectile projectile = Instantiate<Projectile>(projectileData.prefab);

                projectile.speedMultiplier = projectileData.speedMultiplier;
                // Each repeat fires later by delayPerRepeat, e.g. 0.1 base and 0.05 per repeat
                // give 0.1, 0.15 and 0.2.
                projectile.shootModifications.delay = projectileData.shootDelay + projectileData.delayPerRepeat * i;
                projectile.shootModifications.angleOffset = minAngle + angleBetween * i;
                projectile.transform.position = position;

                if (projectileData.isAoe)
                {
                    projectile.aoeData = projectileData.aoeData;
                }
                else
                {
                    projectile.aoeData = null;
                }

                // Tracked in both the avatar's loaded list and this ability's own list, which
                // OnAvatarAbilityStart and OnAvatarAbilityUnready walk.
                targetAvatar.loadedProjectiles.Add(projectile);
                projectiles.Add(projectile);

                // Renderers stay hidden until OnAvatarAbilityStart turns them back on.
                foreach (var sr in projectile.GetComponentsInChildren<Renderer>())
                {
                    sr.enabled = false;
                }

                RegisterProjectileEvents(projectile);
            }

            return projectileCount;
        }

        /// <summary>
        /// Overrides must call base so child events learn of the projectile and the impact handler
        /// is hooked; unregistering undoes both.
        /// </summary>
        protected virtual void RegisterProjectileEvents(Projectile projectile)
        {
            foreach (var ev in events)
            {
                ev.OnProjectileAdded(projectile);
            }
            projectile.onImpact += OnProjectileImpact;
        }

        protected virtual void UnregisterProjectileEvents(Projectile projectile)
        {
            foreach (var ev in events)
            {
                ev.OnProjectileRemoved(projectile);
            }
            projectile.onImpact -= OnProjectileImpact;
        }

        private float CalculateAngleBetween(PlayerAbilityProjectile projectileData, int projectileCount)
        {
            switch (projectileData.angleShape)
            {
                case ProjectileAngleShape.Cone:
                    return projectileData.angleBetweenProjectiles;
                case ProjectileAngleShape.Circle:
                    // Circle splits the full turn evenly by count; any other shape yields zero
                    // spacing.
                    return 360f / projectileCount;
            }

            return 0f;
        }

        private float CalculateMinAngle(PlayerAbilityProjectile projectileData, int projectileCount, float angleBetween)
        {
            switch (projectileData.angleShape)
            {
                case ProjectileAngleShape.Cone:
                    // Centers the cone on the aim direction by starting half the total spread
                    // below zero.
                    return -(projectileCount - 1) * angleBetween * 0.5f;
            }

            return 0f;
        }

        // Retrieving variables
        private int OnCalculateVariable(LegacyAbilityVariable variable)
        {
            // A null variable yields 0 rather than throwing.
            if (variable == null)
            {
                return 0;
            }

            int baseValue = variable.GetBaseValue(isUpgraded);
            int finalValue = baseValue;

            switch (variable.type)
            {
                case LegacyAbilityVariable.VariableType.Damage:
                    finalValue = baseValue;
                    break;
            }

            // Each modifier edits the running value by ref in sortOrder, so later modifiers see
            // earlier results, e.g. one adding 2 then one doubling turn base 4 into 12.
            foreach (var modifier in variableModifiers)
            {
                modifier.ApplyModifier(variable.id, ref finalValue);
            }

            return finalValue;
        }

        // Events
        public async Task OnDealtDamage(int amount, Projectile projectile, ImpactRecord impact)
        {
            // Non-positive amounts and impacts flagged unable to do damage raise no callback; a
            // null impact still passes.
            if (amount <= 0 || (impact != null && !impact.canDoDamage))
            {
                return;
            }

            await onDealtDamage.Invoke(projectile, impact);
        }

        // Updates the event damage variables with current ingredient stats, including my own character stats.
        public void RefreshDamageVariables()
        {
            foreach (var variable in variableData.variables)
            {
                // Only damage variables already frozen are re-frozen, taking a fresh snapshot;
                // unfrozen ones are left for OnAvatarAbilityStart.
                if (variable.type == LegacyAbilityVariable.VariableType.Damage && variable.isFrozen)
                {
                    variable.Freeze(variableData, isUpgraded);
                }
            }
        }

        // Listening to self
        private async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            // Uses this ability's bounce setting, so a non-bouncing ability halts each projectile
            // at its first impact.
            if (!projectileData.doesBounce)
            {
                projectile.Stop();
            }
        }

        // Listening to Avatar

        private void OnAvatarAbilityReady(LegacyPlayerAbility ability)
        {
            if (movementType == AbilityMovementType.Projectile)
            {
                // The loaded list is emptied before spawning so only this ability's new
                // projectiles are queued.
                targetAvatar.loadedProjectiles.Clear();
                SpawnProjectiles(projectileData, targetAvatar.transform.position);
            }
            else if (movementType == AbilityMovementType.Player)
            {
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

        private void OnAvatarAbilityUnready(LegacyPlayerAbility ability)
        {
            // Loaded projectiles fall back to the avatar's own projectile alone.
            targetAvatar.loadedProjectiles.Clear();
            targetAvatar.loadedProjectiles.Add(targetAvatar.projectile);
            if (movementType == AbilityMovementType.Player)
            {
                if (projectileData.isAoe)
                {
                    targetAvatar.projectile.aoeData = null;
                }
            }
            
            foreach (var proj in projectiles)
            {
                // Skips entries Unity has already destroyed.
                if (proj == null)
                {
                    continue;
                }

                proj.aoeData = null;
                UnregisterProjectileEvents(proj);

                if (movementType == AbilityMovementType.Projectile)
                {
                    // Projectile-mode projectiles are destroyed when the data asks for it, or when
                    // they no longer have a shooter.
                    if (projectileData.destroyWhenDone || proj.shooter == null)
                    {
                        proj.QueueDestruction();
                    }
                }
            }
            // Cleared so the next Ready starts with no stale projectiles.
            projectiles.Clear();
        }

        private async Task OnAvatarAbilityStart(LegacyPlayerAbility ability)
        {
            // Every variable is frozen at ability start so values stay fixed for the whole use
            // until End unfreezes them.
            foreach (var variable in variableData.variables)
            {
                variable.Freeze(variableData, isUpgraded);
            }

            if (movementType == AbilityMovementType.Player)
            {
                // Player mode applies the shoot delay and speed to the avatar's own projectile;
                // End restores speed to 1 but leaves the delay.
                targetAvatar.projectile.shootModifications.delay = projectileData.shootDelay;
                targetAvatar.projectile.speedMultiplier = projectileData.speedMultiplier;
            }

            foreach (var proj in projectiles)
            {
                foreach (var sr in proj.GetComponentsInChildren<Renderer>())
                {
                    sr.enabled = true;
                }
            }
        }

        /// <summary>
        /// Overrides must call base, as the consumable ability does, so the per-use reset below
        /// still runs.
        /// </summary>
        protected virtual void OnAvatarAbilityEnd(LegacyPlayerAbility ability)
        {
            if (movementType == AbilityMovementType.Player)
            {
                targetAvatar.projectile.speedMultiplier = 1f;
            }

            foreach (var ev in events)
            {
                ev.Cleanup();
            }

            // Resets a shared static counter so freeze-frame state does not carry into the next
            // ability.
            FreezeFrameEffect.freezeCount = 0;

            // Fixes positioning height fix; temp fix to check if connected areas
            FightManager.I.beast.PositionColliders();

            // Needed because enemy move animation sometimes fucks with my colliders
            Physics2D.SyncTransforms();

            // Simple cleanup
            foreach (var variable in variableData.variables)
            {
                variable.Unfreeze();
            }

            // Counters are reset after variables are unfrozen, clearing the per-use state held in
            // the variable data.
            foreach (var counter in variableData.counters)
            {
                counter.Reset();
            }
        }
    }

    /// <summary>
    /// Serializable settings for one ability's projectiles, read by SpawnProjectiles, the avatar
    /// handlers and OnProjectileImpact.
    /// </summary>
    [Serializable]
    public class PlayerAbilityProjectile
    {
        public Projectile prefab;
        /// <summary>
        /// Picks how SpawnProjectiles counts repeats; repeatCount, chargePerRepeat and
        /// repeatVariable each apply only to their own mode.
        /// </summary>
        public ProjectileRepeatMode repeatMode;

        [ShowIfEnum("repeatMode", "Fixed")]
        public int repeatCount;
        [ShowIfEnum("repeatMode", "Charge")]
        public int chargePerRepeat;

        [HideIfEnum("repeatMode", "None")]
        public float delayPerRepeat;

        public ProjectileAngleShape angleShape;
        /// <summary>
        /// Spacing in degrees, used only by the Cone shape.
        /// </summary>
        [ShowIfEnum("angleShape", "Cone")]
        public float angleBetweenProjectiles;

        [Header("Area of Effect")]
        public bool isAoe;

        [ShowIfBool("isAoe")]
        public AoeData aoeData;

        [Header("Movement")]
        public ProjectileBehaviour behavior;
        public bool moveToAboveLayer;

        public bool doesModifyCollision;

        [ShowIfBool("doesModifyCollision")]
        public CollisionModifier collisionModifier;

        /// <summary>
        /// Only Projectile-mode cleanup reads this; projectiles without a shooter are destroyed
        /// either way.
        /// </summary>
        public bool destroyWhenDone = true;

        [ShowIfEnum("repeatMode", "Variable")]
        public AbilityVariableReference repeatVariable = new AbilityVariableReference(1);

        [Tooltip("Multiplies the projectile's speed by an amount.\nex. 0.5 is half speed, 2.0 is double speed")]
        public float speedMultiplier = 1f;

        [Tooltip("How many seconds to wait before firing")]
        public float shootDelay = 0.1f;

        // For Pogo
        public bool doesBounce = true;
    }
}
