/*
 * Runs a beast core's death sequence through the entity's pre-die, die and post-die events. A
 * vital core that dies after the beast has died, but before its death animation starts, becomes
 * responsible for the beast's death and plays that animation instead of its own effects. When a
 * bone's last living core explodes, every living part on that bone and its linked bones is killed
 * with core-caused damage, which makes any cores among them skip their effects. Afterwards all
 * spark pickups are pulled to the avatar.
 */
using System.Threading.Tasks;
using UnityEngine;
using Galnefen;
using System.Linq;
using System.Collections.Generic;
using BeastBreaker.Records;
using BeastBreaker.Rendering;
using BeastBreaker.Audio;
using BeastBreaker.Battle;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Pickups;
using UnityAsync;
using static UnityAsync.Await;

namespace BeastBreaker.Beasts.Parts
{
	public class BeastCore : BeastBreakable, IDamageDealer
	{
		public string damageDealerName => nameof(BeastCore);

		protected override GameLayer layer => GameLayer.BeastCore;
		protected override string tag      => nameof(BeastCore);

		/// <summary>
		/// Set only in OnPreDie; OnDie and OnPostDie read it to skip the explosion and to wait two
		/// seconds after the bone dies.
		/// </summary>
		private bool isResponsibleForBeastDeath;
		
		/// <summary>
		/// True when another core under the same bone is still alive, which decides whether this
		/// core's death takes the bone down.
		/// </summary>
		private bool areSiblingCoresAlive =>
			bone.GetComponentsInChildren<BeastCore>()
				.Any(c => c != this && c.entity.isAlive);
		
		protected override void Awake()
		{
			base.Awake();
			isResponsibleForBeastDeath = false;

			beast.allCores.Add(this);

			if (bone == null)
				Debug.LogError("ERROR: BeastCore requires a bone parent!", this);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			entity.onPreDie += OnPreDie;
			entity.onDie += OnDie;
			entity.onPostDie += OnPostDie;
			entity.onImpacted += OnImpacted;
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			entity.onPreDie -= OnPreDie;
			entity.onDie -= OnDie;
			entity.onPostDie -= OnPostDie;
			entity.onImpacted -= OnImpacted;
		}

		private async Task OnImpacted(ImpactRecord record)
		{
			SoundController.I.PlayOneShot(VoSingleton<FightManager>.I.effects.coreImpactSound);
		}
		
		private bool HasFinishedDying()
		{
			return entity.didFinishDying;
		}

		// Coresplode
		public async Task OnPreDie(DeathRecord death)
		{
			VoHelp.SetSortingLayer(gameObject, "BelowAvatar");
			
			// The last condition keeps a second vital core from starting the death animation
			// again.
			bool isLethalCore = tile.data.isVital && !beast.isAlive && !beast.deathEffect.hasBegunDeathAnimation;

			if (isLethalCore)
			{
				isResponsibleForBeastDeath = true;
				
				// Remove pickups
				foreach (SparkPickup pickup in FindObjectsOfType<SparkPickup>())
					if (! pickup.wasJustSpawned)
						Destroy(pickup.gameObject);

				await VoSingleton<FightManager>.I.OnBeastAboutToDie();
				await beast.deathEffect.PlayDeathAnimation(this, death);
			}
			else
			{
				// Cores killed by another core's blast skip the vortex, sound and one-second
				// delay, so chain deaths resolve together.
				if (death.damage is not {isDueToCoreDeath: true})
				{
					if (death.damage != null)
						death.damage.flavor = DamageFlavor.Pop;
					
					SoundController.I.PlayOneShot(VoSingleton<FightManager>.I.effects.corePreDeathSound);
					ParticleEffect vortexParticles = VoSingleton<FightManager>.I.effects.coreVortexPrefabPool.Spawn<ParticleEffect>();
					vortexParticles.transform.SetParent(null);
					vortexParticles.transform.position = tile.GetCenter();
					vortexParticles.transform.localScale = Vector3.one;
					// Clearing onFinish before despawning keeps the pooled effect from carrying
					// this callback into its next spawn.
					vortexParticles.onFinish += () =>
					{
						vortexParticles.onFinish = null;
						VoSingleton<FightManager>.I.effects.coreVortexPrefabPool.Despawn(vortexParticles);
					};
					vortexParticles.Play();

					await Seconds(1f);
				}
			}
		}
		
		// Blow up
		public async Task OnDie(DeathRecord death)
		{
			// A lethal core, or one killed by another core's blast, plays no explosion; only the
			// lethal core halts the avatar's projectile.
			if (isResponsibleForBeastDeath || death.damage is {isDueToCoreDeath: true})
			{
				if (isResponsibleForBeastDeath)
					VoSingleton<FightManager>.I.avatar.projectile.Stop();

				CollectMotesAfterDeath();
				return;
			}
			
			await Seconds(0.05f);

			SoundController.I.PlayOneShot(VoSingleton<FightManager>.I.effects.coreDeathSound);
			
			VoSingleton<WorldCamera>.I.shaker.Shake(VoSingleton<FightManager>.I.effects.coreExplosionShake, 1f);
			ParticleEffect explosionParticles = VoSingleton<FightManager>.I.effects.coreExplosionPrefabPool.Spawn<ParticleEffect>();
			explosionParticles.transform.SetParent(null);
			explosionParticles.transform.position = tile.GetCenter();
			explosionParticles.transform.localScale = Vector3.one;
			explosionParticles.onFinish += () =>
			{
				explosionParticles.onFinish = null;
				VoSingleton<FightManager>.I.effects.coreExplosionPrefabPool.Despawn(explosionParticles);
			};
			explosionParticles.Play();
			
			// Their damage records are flagged as core-caused so each core among them takes the
			// quiet path above.
			if (! areSiblingCoresAlive)
			{
				List<Entity> burnedEntities = new List<Entity>();
				burnedEntities.AddRange(bone.GetComponentsInChildren<BeastPart>().Select(x => x.entity));
				foreach (var x in bone.linkedBones)
					burnedEntities.AddRange(x.GetComponentsInChildren<BeastPart>().Select(x => x.entity));
				
				burnedEntities = burnedEntities.Where(x => x.isAlive).ToList();

				var effectTasks = new List<Task>();
				var impactRecord = new ImpactRecord(projectile: null, tile.GetCenter(), default, default, default, 0, false, false, true);
				
				foreach (Entity entity in burnedEntities)
				{
					DamageRecord damageRecord = new DamageRecord(damageDealer: this, target: entity, impactRecord, DamageFlavor.PowerfulAreaOfEffect);
					damageRecord.isDueToCoreDeath = true;
					effectTasks.Add(entity.Die(this, false, false, true, damageRecord));
				}

				await Task.WhenAll(effectTasks.ToArray());
			}

			CollectMotesAfterDeath();
		}
		
		// Destroy beast bone
		public async Task OnPostDie(DeathRecord death)
		{
			// The bone dies only when this was its last living core or the core that killed the
			// beast.
			if (! areSiblingCoresAlive || isResponsibleForBeastDeath)
			{
				await bone.Die(death);
				
				if (isResponsibleForBeastDeath)
					await Seconds(2f);
			}
			
			if (beast != null)
				await beast.OnCoreDie(this, death);
		}

		/// <summary>
		/// Runs detached: waits for this entity to finish dying plus half a second, then collects
		/// every spark pickup staggered by 0.1 seconds per index, so four pickups are taken at 0,
		/// 0.1, 0.2 and 0.3 seconds.
		/// </summary>
		private async void CollectMotesAfterDeath()
		{
			await AsyncUtils.WaitUntil(HasFinishedDying);
			await Seconds(0.5f);
			
			List<Task> tasks = new List<Task>();
			SparkPickup[] motes = FindObjectsOfType<SparkPickup>();
			for (int i = 0; i < motes.Length; i++)
			{
				tasks.Add(CollectMoteAfterDeath(motes[i], i));
			}

			await Task.WhenAll(tasks);

			static async Task CollectMoteAfterDeath(SparkPickup mote, int index)
			{
				await Seconds(index * 0.1f);
				await mote.PickUp(VoSingleton<FightManager>.I.avatar.entity);
			}
		}
		
		public void OnRegenerate()
		{
			bone.Regenerate();
			// Resurrection is not awaited, so OnRegenerate returns immediately.
			AsyncUtils.FireAndForget(() => entity.Resurrect(0));
		}
	}
}
