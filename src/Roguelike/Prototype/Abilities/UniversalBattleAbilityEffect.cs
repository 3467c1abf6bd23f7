/*
 * Bridges nineteen trigger interfaces to one overridable Execute, so a derived effect can react to
 * ability, projectile, dagger, turn, breakable, tile and attack events in one place. Each handler
 * tags the call with a PlayerAbilityTrigger and passes whatever context its event carries:
 * projectile, impact, path, area of effect or step count. The context overload by default ignores
 * all of it and calls the parameterless Execute, which does nothing. Derived classes override
 * whichever of the two levels of detail they need.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.Player;
using BeastBreaker.Player.Abilities;
using BeastBreaker.Player.Abilities.Events;
using BeastBreaker.Records;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Events;
using UnityEngine.UIElements;
using XNode;
using Random = UnityEngine.Random;

namespace BeastBreaker.Roguelike.Prototype.Abilities
{
    public abstract class UniversalBattleAbilityEffect : BattleAbilityEffect,
        IAbilityEnd, IAbilityStart, IDealtDamage,
        IProjectileAoeOverlap, IProjectileAoeSpawn,
        IProjectileStartMove, IProjectileEndMove,
        IProjectileImpact, IProjectileTakeStep, IProjectilePierce,
        IProjectileGrindBegin, IProjectileGrindEnd,
        IDaggerAttach, IDaggerDetach, IDaggerPickup,
        ITurnBegin, IBreakableBreak, ITileDestroyed, IPerformedAttack
    {
        /// <summary>
        /// Override this for effects that need no context; the default Execute(trigger, ...)
        /// overload calls it for every trigger.
        /// </summary>
        protected virtual Task Execute() => Task.CompletedTask;

        /// <summary>
        /// Tags which handler fired; no handler in this class passes None.
        /// </summary>
        protected enum PlayerAbilityTrigger
        {
            None,
            AbilityEnd,
            AbilityStart,
            DealtDamage,
            ProjectileAoeOverlap,
            ProjectileAoeSpawn,
            ProjectileEndMove,
            ProjectileImpact,
            ProjectileTakeStep,
            ProjectilePierce,
            ProjectileGrindBegin,
            ProjectileGrindEnd,
            DaggerAttach,
            DaggerDetach,
            DaggerPickup,
            TurnBegin,
            BreakableBreak,
            TileDestroyed,
            PerformedAttack,
            ProjectileStartMove,
        }

        /// <summary>
        /// Arguments a trigger does not supply keep their defaults, null references and stepCount
        /// 0, so overrides must check per trigger. ProjectileTakeStep, for example, supplies
        /// projectile, path and stepCount but no impact.
        /// </summary>
        protected virtual async Task Execute(PlayerAbilityTrigger trigger,
            Projectile projectile = null,
            ImpactRecord impact = null,
            MovePath path = null,
            AreaOfEffect aoe = null,
            int stepCount = 0)
        {
            await Execute();
        }

        public async Task OnAbilityEnd()
            => await Execute(PlayerAbilityTrigger.AbilityEnd);
        public async Task OnAbilityStart()
            => await Execute(PlayerAbilityTrigger.AbilityStart);

        /// <summary>
        /// The projectile and impact come from the damage record; no path or area of effect is
        /// supplied.
        /// </summary>
        public async Task OnDealtDamage(DamageRecord damage)
            => await Execute(PlayerAbilityTrigger.DealtDamage, damage.projectile, damage.impact);

        /// <summary>
        /// Triggers when an Projectile's AoE overlaps with a target. Effect runs before
        /// impact.
        /// </summary>
        public async Task OnProjectileAoeOverlap(Projectile projectile, ImpactRecord impact)
            => await Execute(PlayerAbilityTrigger.ProjectileAoeOverlap, projectile, impact);

        /// <summary>
        /// Triggers when an projectile's enabled it's AoE. Effect runs after
        /// impact and after its ability's effects.
        /// </summary>
        public async Task OnProjectileAoeSpawn(Projectile projectile, AreaOfEffect aoe)
            => await Execute(PlayerAbilityTrigger.ProjectileAoeSpawn, projectile, aoe.impact, null, aoe);

        /// <summary>
        /// Only the projectile is known when movement starts.
        /// </summary>
        public async Task OnProjectileStartMove(Projectile projectile)
            => await Execute(PlayerAbilityTrigger.ProjectileStartMove, projectile);

        /// <summary>
        /// Triggers when an Projectile's main movement stops. Effect runs before
        /// impact, after Stop has been called.
        /// </summary>
        public async Task OnProjectileEndMove(Projectile projectile, MovePath path)
            => await Execute(PlayerAbilityTrigger.ProjectileEndMove, projectile, null, path);

        /// <summary>
        /// Triggers when an Projectile impacts a target.Effect runs after.
        /// </summary>
        public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
            => await Execute(PlayerAbilityTrigger.ProjectileImpact, projectile, impact, path);

        /// <summary>
        /// Triggers for each step an Projectile takes.
        /// </summary>
        public async Task OnProjectileTakeStep(Projectile projectile, int stepCount, MovePath path)
            => await Execute(PlayerAbilityTrigger.ProjectileTakeStep, projectile, null, path, null, stepCount);

        /// <summary>
        /// Dagger handlers drop the entity and pass no context, so Execute cannot tell which entity
        /// was involved.
        /// </summary>
        public async Task OnDaggerAttach(Entity entity)
            => await Execute(PlayerAbilityTrigger.DaggerAttach);
        public async Task OnDaggerDetach(Entity entity)
            => await Execute(PlayerAbilityTrigger.DaggerDetach);
        public async Task OnDaggerPickup()
            => await Execute(PlayerAbilityTrigger.DaggerPickup);

        /// <summary>
        /// Turn start carries no context.
        /// </summary>
        public async Task OnTurnBegin()
            => await Execute(PlayerAbilityTrigger.TurnBegin);

        /// <summary>
        /// Pierce passes the same projectile, impact and path as an impact does.
        /// </summary>
        public async Task OnProjectilePierce(Projectile projectile, ImpactRecord impact, MovePath path)
        => await Execute(PlayerAbilityTrigger.ProjectilePierce, projectile, impact, path);

        /// <summary>
        /// Grind begin and end carry the path but no impact.
        /// </summary>
        public async Task OnProjectileGrindBegin(Projectile projectile, MovePath path)
        => await Execute(PlayerAbilityTrigger.ProjectileGrindBegin, projectile, null, path);

        public async Task OnProjectileGrindEnd(Projectile projectile, MovePath path)
        => await Execute(PlayerAbilityTrigger.ProjectileGrindEnd, projectile, null, path);

        /// <summary>
        /// Breakable and tile deaths forward the projectile and impact stored on the death record.
        /// </summary>
        public async Task OnBreakableBreak(DeathRecord death)
        => await Execute(PlayerAbilityTrigger.BreakableBreak, death.projectile, death.impact);

        public async Task OnTileDestroyed(DeathRecord record)
        => await Execute(PlayerAbilityTrigger.TileDestroyed, record.projectile, record.impact);

        /// <summary>
        /// Attacks pass the record's projectile and impact, but not the damage amount.
        /// </summary>
        public async Task OnPerformedAttack(AttackRecord attack)
        => await Execute(PlayerAbilityTrigger.PerformedAttack, attack.projectile, attack.impact);
    }
}
