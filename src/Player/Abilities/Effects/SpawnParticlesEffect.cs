/*
 * Spawns a pooled particle effect when an ability fires, and places, parents and rotates it using
 * whatever the trigger supplied: a projectile, an impact record, or neither. Execute first turns
 * each of the three serialized choices into a working value, logging a warning and falling back
 * whenever the source it needs is missing. Only then does it touch the transform, in the order
 * parent, scale, position, rotation. Each spawned effect despawns itself when it finishes, and
 * Cleanup waits one second before stopping emission on every effect the pool returns.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;
using Galnefen;
using BeastBreaker.Battle;

namespace BeastBreaker.Player.Abilities.Effects
{
    /// <summary>
    /// The required pool lets Awake fetch it with no null check.
    /// </summary>
    [RequireComponent(typeof(PrefabPool))]
    public class SpawnParticlesEffect : UniversalBattleAbilityEffect
    {
        public ParticleEffectPosition position;
        public ParticleEffectRotation rotation;
        public ParticleEffectParent parent;

        /// <summary>
        /// Cached in Awake; every spawn and despawn in this class goes through it.
        /// </summary>
        private PrefabPool particleEffectPool;
        
        public enum ParticleEffectPosition
        {
            Auto,
            Avatar,
            Projectile,
            Impact,
            HitEntity
        }

        public enum ParticleEffectRotation
        {
            None,
            ProjectileMoveDir,
            ProjectileMoveDirPreImpact,
            ProjectileMoveDirPostImpact,
            AngleOfImpact,
        }

        public enum ParticleEffectParent
        {
            None,
            Avatar,
            Projectile,
            HitEntity
        }

        protected override void Awake()
        {
            base.Awake();
            this.particleEffectPool = GetComponent<PrefabPool>();
        }

        protected override async Task Execute(
            PlayerAbilityTrigger trigger,
            Projectile projectile = null,
            ImpactRecord impact = null,
            MovePath path = null,
            AreaOfEffect aoe = null,
            int stepCount = 0)
        {
            var particleEffect = particleEffectPool.Spawn<ParticleEffect>();
            // The prefab's local scale is read now so it can be restored after reparenting below.
            var origScale = particleEffectPool.prefab.transform.localScale;

            var trueParticlePosition = position;
            // Auto picks the most specific source present: a projectile wins over an impact, and
            // with neither the avatar is used. For example, an impact with no projectile resolves
            // to Impact.
            if (trueParticlePosition == ParticleEffectPosition.Auto)
            {
                if (projectile != null)
                {
                    trueParticlePosition = ParticleEffectPosition.Projectile;
                }
                else if (impact != null)
                {
                    trueParticlePosition = ParticleEffectPosition.Impact;
                }
                else
                {
                    trueParticlePosition = ParticleEffectPosition.Avatar;
                }
            }

            // Parent fallbacks apply to this execution only; the serialized field is left as set.
            var trueParent = parent;
            // A parent whose source is missing drops to None, so the effect is left unparented
            // rather than skipped. HitEntity needs both an impact and at least one hit entity.
            switch (trueParent)
            {
                case ParticleEffectParent.Avatar:
                    if (FightManager.I.avatar == null)
                    {
                        Debug.LogWarning("SpawnParticlesEffect: Particle effect parent is \"Avatar\" but avatar is null");
                        trueParent = ParticleEffectParent.None;
                    }
                    break;
                case ParticleEffectParent.Projectile:
                    if (projectile == null)
                    {
                        Debug.LogWarning("SpawnParticlesEffect: Particle effect parent is \"Projectile\" but projectile is null");
                        trueParent = ParticleEffectParent.None;
                    }
                    break;
                case ParticleEffectParent.HitEntity:
                    if (impact == null)
                    {
                        Debug.LogWarning("SpawnParticlesEffect: Particle effect parent is \"HitEntity\" but impact is null");
                        trueParent = ParticleEffectParent.None;
                    }
                    else if (impact.hitEntities.Count == 0)
                    {
                        Debug.LogWarning("SpawnParticlesEffect: Particle effect parent is \"HitEntity\" but no entities were hit");
                        trueParent = ParticleEffectParent.None;
                    }
                    break;
            }

            // Projectile, Impact and HitEntity fall back to Avatar when their source is missing.
            switch (trueParticlePosition)
            {
                case ParticleEffectPosition.Avatar:
                    // Unlike the other positions, Avatar has no further fallback; a null avatar
                    // returns the effect to the pool and skips this execution.
                    if (FightManager.I.avatar == null)
                    {
                        Debug.LogWarning("SpawnParticlesEffect: Particle effect position is \"Avatar\" but avatar is null");
                        particleEffectPool.Despawn(particleEffect);
                        return;
                    }
                    break;
                case ParticleEffectPosition.Projectile:
                    if (projectile == null)
                    {
                        Debug.LogWarning("SpawnParticlesEffect: Particle effect position is \"Projectile\" but projectile is null");
                        trueParticlePosition = ParticleEffectPosition.Avatar;
                    }
                    break;
                case ParticleEffectPosition.Impact:
                    if (impact == null)
                    {
                        Debug.LogWarning("SpawnParticlesEffect: Particle effect position is \"Impact\" but impact is null");
                        trueParticlePosition = ParticleEffectPosition.Avatar;
                    }
                    break;
                // Like the HitEntity parent, this needs at least one hit entity, because both read
                // the first entry of hitEntities.
                case ParticleEffectPosition.HitEntity:
                    if (impact == null)
                    {
                        Debug.LogWarning("SpawnParticlesEffect: Particle effect position is \"HitEntity\" but impact is null");
                        trueParticlePosition = ParticleEffectPosition.Avatar;
                    }
                    else if (impact.hitEntities.Count == 0)
                    {
                        Debug.LogWarning("SpawnParticlesEffect: Particle effect position is \"HitEntity\" but no entities were hit");
                        trueParticlePosition = ParticleEffectPosition.Avatar;
                    }
                    break;
            }

            // Rotation fallbacks also apply to this execution only.
            var trueRotation = rotation;
            // Each directional rotation needs its source: ProjectileMoveDir needs a projectile and
            // the other three need an impact. Without it the effect gets an identity rotation.
            switch (trueRotation)
            {
                case ParticleEffectRotation.ProjectileMoveDir:
                    if (projectile == null)
                    {
                        Debug.LogWarning("SpawnParticlesEffect: Particle effect rotation is \"ProjectileMoveDir\" but projectile is null");
                        trueRotation = ParticleEffectRotation.None;
                    }
                    break;
                case ParticleEffectRotation.ProjectileMoveDirPreImpact:
                    if (impact == null)
                    {
                        Debug.LogWarning("SpawnParticlesEffect: Particle effect rotation is \"ProjectileMoveDirPreImpact\" but impact is null");
                        trueRotation = ParticleEffectRotation.None;
                    }
                    break;
                case ParticleEffectRotation.ProjectileMoveDirPostImpact:
                    if (impact == null)
                    {
                        Debug.LogWarning("SpawnParticlesEffect: Particle effect rotation is \"ProjectileMoveDirPostImpact\" but impact is null");
                        trueRotation = ParticleEffectRotation.None;
                    }
                    break;
                case ParticleEffectRotation.AngleOfImpact:
                    if (impact == null)
                    {
                        Debug.LogWarning("SpawnParticlesEffect: Particle effect rotation is \"AngleOfImpact\" but impact is null");
                        trueRotation = ParticleEffectRotation.None;
                    }
                    break;
            }

            // Parenting comes before position and rotation are written, so the world values set
            // below are the ones the effect keeps once attached.
            switch (trueParent)
            {
                case ParticleEffectParent.Avatar:
                    particleEffect.transform.SetParent(FightManager.I.avatar.transform);
                    break;
                case ParticleEffectParent.Projectile:
                    particleEffect.transform.SetParent(projectile.transform);
                    break;
                case ParticleEffectParent.HitEntity:
                    // Only the first hit entity is used when several were hit.
                    particleEffect.transform.SetParent(impact.hitEntities[0].transform);
                    break;
                default:
                    particleEffect.transform.SetParent(null);
                    break;
            }

            // By default SetParent keeps the world transform and rewrites localScale to make up
            // for the new parent's scale. Restoring the prefab's local scale makes the effect
            // scale with its parent instead.
            particleEffect.transform.localScale = origScale;
            
            switch (trueParticlePosition)
            {
                case ParticleEffectPosition.Avatar:
                    particleEffect.transform.position = FightManager.I.avatar.transform.position;
                    break;
                case ParticleEffectPosition.Projectile:
                    particleEffect.transform.position = projectile.transform.position;
                    break;
                case ParticleEffectPosition.Impact:
                    particleEffect.transform.position = impact.pos;
                    break;
                case ParticleEffectPosition.HitEntity:
                    // A hit tile is placed at GetCenter; any other entity uses its transform
                    // position.
                    var tile = impact.hitEntities[0].GetComponent<Tile>();
                    if (tile != null)
                    {
                        particleEffect.transform.position = tile.GetCenter();
                    }
                    else
                    {
                        particleEffect.transform.position = impact.hitEntities[0].transform.position;
                    }
                    break;
            }

            // Rotation is around the z axis only. The direction cases subtract 90 degrees, while
            // AngleOfImpact adds 90 to the normal angle; for example, a normalAngle of 0 gives a z
            // rotation of 90.
            switch (trueRotation)
            {
                case ParticleEffectRotation.ProjectileMoveDir:
                    particleEffect.transform.eulerAngles = new Vector3(0, 0, VoHelp2D.GetAngle(projectile.moveDir) - 90f);
                    break;
                case ParticleEffectRotation.ProjectileMoveDirPreImpact:
                    particleEffect.transform.eulerAngles = new Vector3(0, 0, impact.preImpactAngle - 90f);
                    break;
                case ParticleEffectRotation.ProjectileMoveDirPostImpact:
                    particleEffect.transform.eulerAngles = new Vector3(0, 0, impact.postImpactAngle - 90f);
                    break;
                case ParticleEffectRotation.AngleOfImpact:
                    particleEffect.transform.eulerAngles = new Vector3(0, 0, impact.normalAngle + 90f);
                    break;
                // None, and any rotation that fell back to None, resets to identity, so a reused
                // pooled instance does not keep an earlier angle.
                default:
                    particleEffect.transform.rotation = Quaternion.identity;
                    break;
            }

            // The handler is added with +=, so it clears onFinish when it runs; otherwise a pooled
            // instance reused by a later execution would still carry this handler and run it
            // again.
            particleEffect.onFinish += () =>
            {
                particleEffect.onFinish = null;

                // If the pool has been destroyed by the time the effect finishes, the effect's
                // object is destroyed instead of returned.
                if (particleEffectPool != null)
                {
                    particleEffectPool.Despawn(particleEffect);
                }
                else
                {
                    Destroy(particleEffect.gameObject);
                }
            };

            // Play comes last, once the finish handler is in place.
            particleEffect.Play();
        }

        public override void Cleanup()
        {
            base.Cleanup();

            // DoLateCleanup is async void, so Cleanup returns without waiting for its delay.
            DoLateCleanup();
        }
        
        private async void DoLateCleanup()
        {
            // A failed wait is reported, and emission is still stopped because the loop sits
            // outside the try.
            try
            {
                await AsyncUtils.WaitForSeconds(1);
            }
            catch (Exception e)
            {
                AsyncUtils.HandleException(e);
            }
            
            // Emission is stopped on every effect the pool returns; none is despawned here.
            foreach (var active in particleEffectPool.GetAll<ParticleEffect>())
            {
                active.StopEmitting();
            }
        }
    }
}
