/*
 * Plain data records passed through combat. AttackRecord describes a hit before it lands,
 * DamageRecord holds what the hit did to the target's health and block, and DeathRecord describes
 * a kill and can carry the DamageRecord behind it. Each class derives the attacking Entity, impact
 * and projectile by following these references, and returns null wherever a link is missing.
 */
using BeastBreaker.Resources;

namespace BeastBreaker.Records
{
    public class AttackRecord
    {
        public IDamageDealer attacker;
        public Entity        targetEntity;
        public Resource      damage;
        public bool          ignoreBlock;

        public ImpactRecord    impact;
        public DamageFlavor    flavor;
        public bool            isCriticalHit;

        /// <summary>
        /// Sets every field except isCriticalHit, which stays false until it is assigned.
        /// </summary>
        public AttackRecord(IDamageDealer damageDealer, Entity target, Resource damageResource, ImpactRecord impact, bool ignoreBlock, DamageFlavor flavor = DamageFlavor.Normal)
        {
            this.attacker   = damageDealer;
            this.targetEntity = target;
            this.damage     = damageResource;
            this.ignoreBlock = ignoreBlock;
            this.impact     = impact;
            this.flavor     = flavor;
        }

        /// <summary>
        /// Null when the damage dealer is not an Entity, because the cast uses as.
        /// </summary>
        public Entity attackingEntity { get => attacker as Entity; }
        public Projectile projectile { get => impact == null ? null : impact.projectile; }
    }

    public class DamageRecord
    {
        public IDamageDealer attacker;
        public Entity        targetEntity;
        public DamageFlavor  flavor;
        public int           initialHealth;
        public int           damageApplied;
        public int           blockRemoved;
        public int           resultHealth;

        public bool          didTriggerBonus;
        public ImpactRecord  impact;
        public bool          isCriticalHit;
        public bool          isDueToCoreDeath;

        /// <summary>
        /// Only the identity fields are set here; the health, block and flag fields start at zero
        /// or false.
        /// </summary>
        public DamageRecord(IDamageDealer damageDealer, Entity target, ImpactRecord impact, DamageFlavor flavor = DamageFlavor.Normal)
        {
            this.attacker   = damageDealer;
            this.targetEntity = target;
            this.impact     = impact;
            this.flavor     = flavor;
        }

        public Entity attackingEntity { get => attacker as Entity; }
        /// <summary>
        /// Health lost, taken from the two snapshots: an initial health of 10 and a result health
        /// of 7 gives 3.
        /// </summary>
        public int    damageRecieved { get => initialHealth - resultHealth; }
        public Projectile projectile { get => impact == null ? null : impact.projectile; }
    }

    public class DeathRecord
    {
        public IDamageDealer attacker;
        public Entity        targetEntity;
        public bool          diedFromTouch;
        public DamageRecord  damage;

        public DeathRecord(IDamageDealer damageDealer, Entity target, bool fromTouch, DamageRecord damage = null)
        {
            this.attacker   = damageDealer;
            this.targetEntity = target;
            this.diedFromTouch = fromTouch;

            this.damage     = damage;
        }

        public Entity       attackingEntity { get => attacker as Entity; }
        /// <summary>
        /// Goes through the optional DamageRecord, so a death recorded without one has no impact
        /// and therefore no projectile.
        /// </summary>
        public ImpactRecord impact          { get => damage == null ? null : damage.impact; }
        public Projectile    projectile     { get => impact == null ? null : impact.projectile; }
    }
}
