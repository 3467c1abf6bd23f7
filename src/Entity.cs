/*
 * Makes a game object a combat participant with health, block, a team and async event hooks.
 * Enabled entities register themselves in a static set, which the team-wide turn methods iterate.
 * Damage flows from Attack, which builds the record and raises onAttacked, to Damage, which takes
 * block before health and calls Die once health is empty. Die then raises the three death
 * callbacks in order. Every step awaits its subscribers, so listeners can run animations before
 * the chain moves on.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Threading.Tasks;
using BeastBreaker.Player;
using DG.Tweening;
using BeastBreaker.Data;
using Galnefen.Extensions;
using BeastBreaker.Resources;
using BeastBreaker.Records;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker
{
	[DisallowMultipleComponent]
	public class Entity : MonoBehaviour, IDamageDealer
	{
		#region Unity Methods

		protected virtual void Awake()
		{
			// Both lookups may return null; isAvatar and isProjectile rely on that.
			avatar    = GetComponent<Avatar>();
			projectile = GetComponent<Projectile>();
		}


		void OnEnable()
		{
			// Membership tracks the enabled state, so disabled entities are skipped by
			// StartTurnForTeam and EndTurnForTeam.
			allEntities.Add(this);
		}

		void OnDisable()
		{
			allEntities.Remove(this);
		}
		#endregion

		#region Fields

		public EntityTeam team = EntityTeam.BEAST_1;

		public Avatar avatar { get; private set; }

		public Projectile projectile { get; private set; }



		[FMODUnity.EventRef]
		public string blockSound;

		[FMODUnity.EventRef]
		public string damageSound;



		/* Events */
		public AsyncCallback onTurnStart = new AsyncCallback();
		public AsyncCallback onTurnEnd   = new AsyncCallback();

		public AsyncCallback<ImpactRecord>    onImpacted = new AsyncCallback<ImpactRecord>();
		public AsyncCallback<AttackRecord>    onAttacked = new AsyncCallback<AttackRecord>();
		public AsyncCallback<DamageRecord>    onDamaged  = new AsyncCallback<DamageRecord>();
		public AsyncCallback<DeathRecord>     onPreDie   = new AsyncCallback<DeathRecord>();
		public AsyncCallback<DeathRecord>     onDie      = new AsyncCallback<DeathRecord>();
		public AsyncCallback<DeathRecord>     onPostDie  = new AsyncCallback<DeathRecord>();
		public AsyncCallback onResurrect = new AsyncCallback();


		/* Resources */
		private Resource _health = new Resource(0);
		private Resource _block  = new Resource(0);

		public virtual Resource health => _health;
		public virtual Resource block  => _block;


		#endregion

		#region Status Properties

		public bool isInvulnerable { get; set; }

		private bool didDie;

		/// <summary>
		/// Being enabled is required as well, so a disabled entity counts as dead even if Die never
		/// ran.
		/// </summary>
		public virtual bool isAlive { get { return isActiveAndEnabled && !didDie; } }

		#endregion

		#region Type Properties

		public bool isAvatar      { get { return avatar != null; } }
		public bool isProjectile  { get { return projectile != null; } }

		/// <summary>
		/// The breakable layer is not counted here.
		/// </summary>
		public bool isBeastComponent { get { return isBeastScale || isBeastCore || isBeastBarrier; } }
		public bool isBeastScale     { get { return gameObject.layer == (int)GameLayer.BeastScale; } }
		public bool isBeastBreakable { get { return gameObject.layer == (int)GameLayer.BeastBreakable; } }
		public bool isBeastCore      { get { return gameObject.layer == (int)GameLayer.BeastCore; } }
		public bool isBeastBarrier   { get { return gameObject.layer == (int)GameLayer.BeastBarrier; } }
		#endregion

		#region IDamageDealer Implementation

		public string damageDealerName { get { return name; } }

		#endregion



		#region Public Methods

		public virtual async Task Impact (ImpactRecord impact)
		{
			await onImpacted.Invoke(impact);
		}

		public virtual async Task<DamageRecord> AttackAndDamage (int amount, IDamageDealer attacker, ImpactRecord impact = null, bool ignoreBlock = false, DamageFlavor flavor = DamageFlavor.Normal, bool isCriticalHit = false)
		{
			var attack = await Attack(amount, attacker, impact, ignoreBlock, flavor, isCriticalHit);
			return await Damage(attack);
		}


		public virtual async Task<AttackRecord> Attack (int amount, IDamageDealer attacker, ImpactRecord impact = null, bool ignoreBlock = false, DamageFlavor flavor = DamageFlavor.Normal, bool isCriticalHit = false)
		{
			var amountToUse = amount;
			// A critical hit doubles the amount, so 5 becomes 10.
			if( isCriticalHit )
				amountToUse += amount;

			var damage  = new Resource(amountToUse, -1);
			var attack = new AttackRecord(attacker, this, damage, impact, ignoreBlock, flavor);
			attack.isCriticalHit = isCriticalHit;

			await onAttacked.Invoke(attack);

			return attack;
		}

		public virtual async Task<DamageRecord> Damage (AttackRecord attack)
		{
			// Zero damage or invulnerability returns null without raising onDamaged, so callers
			// must handle a null record.
			if( attack.damage.amount == 0 || isInvulnerable )
				return null;

			var damage = new DamageRecord(attack.attacker, this, attack.impact, attack.flavor);
			damage.initialHealth = health.amount;
			damage.damageApplied = attack.damage.amount;
			damage.isCriticalHit = attack.isCriticalHit;

			if( !attack.ignoreBlock )
				damage.blockRemoved = Mathf.Min(block.amount, attack.damage.amount);

			if( damage.blockRemoved > 0 && !string.IsNullOrEmpty(blockSound) )
				SoundController.I.PlayOneShot(blockSound);

			// The three losses are started left to right and awaited together.
			await Task.WhenAll(
				attack.damage.Lose(damage.blockRemoved),
				block.Lose(damage.blockRemoved),
				health.Lose(attack.damage.amount));

			if (attack.damage.amount > 0 && !string.IsNullOrEmpty(damageSound) )
				SoundController.I.PlayOneShot(damageSound);

			damage.resultHealth = health.amount;

			await onDamaged.InvokeParallel(damage);

			if( health.isEmpty )
			{
				// The death counts as a touch only when there was an impact that was not
				// area-of-effect.
				await Die(attack.attacker, (attack.impact != null && !attack.impact.isAreaOfEffect), true, false, damage);
			}

			return damage;
		}

		public virtual async Task Die (IDamageDealer attacker, bool fromTouch, bool fromDamage = false, bool overrideInvulnerable = false, DamageRecord damageRecord = null)
		{
			// A repeat call does nothing, so Damage and direct calls never run the death callbacks
			// twice.
			if( didDie )
				return;

			if( isInvulnerable && !overrideInvulnerable )
				return;

			// A kill that does not come from Damage still raises onAttacked, with the current
			// health resource as the attack amount.
			if( !fromDamage )
			{
				var attack = new AttackRecord(attacker, this, health, null, false, DamageFlavor.Normal);
				await onAttacked.Invoke(attack);
			}

			// The flag is set before any await, so calls that start while the death callbacks run
			// return early.
			didDie = true;

			await health.LoseAll();

			var deathRecord = new DeathRecord(attacker, this, fromTouch, damageRecord);
			await onPreDie.Invoke(deathRecord);
			await onDie.Invoke(deathRecord);
			await onPostDie.Invoke(deathRecord);

			// This is set only after onPostDie has finished, unlike isAlive, which turns false as
			// soon as dying begins.
			didFinishDying = true;
		}

		public virtual async Task Resurrect (int withHealth = 0)
		{
			didDie = false;
			didFinishDying = false;

			// Passing 0 refills to maximum, so a resurrect cannot ask for exactly zero health.
			if( withHealth == 0 )
				await health.FillToMax();
			else
				await health.SetAmount(withHealth);

			await onResurrect.Invoke();
		}
		#endregion

		#region Public Static Methods

		public static bool IsLinked (Entity entity1, Entity entity2)
		{
			// Two entities are linked when they are the same or when a RedirectEntity points at
			// the other. If entity1 is a redirect, only its target is checked.
			if( entity1 == entity2 )
				return true;

			if( entity1 is RedirectEntity )
				return (entity1 as RedirectEntity).targetEntity == entity2;

			if( entity2 is RedirectEntity )
				return (entity2 as RedirectEntity).targetEntity == entity1;

			return false;
		}

		public static async Task StartTurnForTeam(EntityTeam team)
		{
			// ToList takes a snapshot, because awaited turn handlers may enable or disable
			// entities, and changing the HashSet while enumerating it would throw. Entities run
			// one at a time, in no guaranteed order.
			IEnumerable<Entity> es = allEntities.Where(e => e.team == team).ToList();

			foreach( Entity e in es )
				await e.StartTurn();
		}

		public static async Task EndTurnForTeam(EntityTeam team)
		{
			IEnumerable<Entity> es = allEntities.Where(e => e.team == team).ToList();

			foreach( Entity e in es )
				await e.EndTurn();
		}

		#endregion

		#region Protected Methods

		protected virtual async Task StartTurn ()
		{
			// Depending on the game setting, block is cleared at the start of the entity's own
			// turn, before onTurnStart listeners run.
			if (BBToolbox.I.gameSettings.removeBlockAtEndOfTurn)
				await block.LoseAll();
			await onTurnStart.Invoke();
		}

		protected virtual async Task EndTurn ()
		{
			await onTurnEnd.Invoke();
		}

		#endregion

		#region Static Fields

		/// <summary>
		/// This set is static and shared by every Entity; OnEnable and OnDisable keep it current.
		/// </summary>
		public static HashSet<Entity> allEntities = new HashSet<Entity>();

		#endregion

		#region TEMP

		/// <summary>
		/// These inspector context-menu actions are for testing; async void means exceptions are
		/// not observed by any caller.
		/// </summary>
		[ContextMenu("Die")]
		async void DebugDie ()
		{
			await Die(null, false);
		}

		[ContextMenu("Damage")]
		async void DebugDamage ()
		{
			await AttackAndDamage(1, null);
		}

		public bool didFinishDying { get; private set; }

		#endregion
	}
}
