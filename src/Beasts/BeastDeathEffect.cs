/*
 * Plays a beast's final death sequence as one timed async chain: a warmup, then each remaining
 * living part popped one at a time, a hold, a suspense beat, and finally a big explosion at the
 * last vital core's tile. PlayDeathAnimation sets public progress flags as it reaches phases, so
 * other code can poll how far the sequence has gone. Every phase length is scaled by a shared
 * multiplier (2.2 when the beast identity asks for a drawn-out death, otherwise 1). Particle
 * effects come from pools on the fight manager and return to their pool when they finish.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityAsync;
using UnityEngine;
using Galnefen;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Battle;
using BeastBreaker.Records;

namespace BeastBreaker.Beasts {
	/// <summary>
	/// Beast death effects including the effects unique to the last vital core.
	/// </summary>
	[RequireComponent(typeof(Beast))]
	public class BeastDeathEffect : MonoBehaviour {
		public bool hasBegunDeathAnimation { get; private set; }
		public bool didBigExplosion { get; private set; }
		public bool hasCompletedDeathAnimation { get; private set; }
		public BeastCore lastVitalCore { get; private set; }
		/// <summary>
		/// Passed to the blink-out sound and incremented once per popped part; it is public and
		/// never reset here, so the count carries over between calls.
		/// </summary>
		public int popCountAt;

		Beast beast;

		/// <summary>
		/// Relative wait weights for the first ten pops, with every later pop using weight 1, so
		/// the popping starts slowly and speeds up.
		/// </summary>
		static readonly float[] TILE_POP_INTERVALS = new float[] { 5f, 4f, 3f, 2.1f, 1.6f, 1.25f, 1.15f, 1.1f, 1.05f, 1f };
		static readonly float WARMUP_PHASE_DURATION = 0.9f;
		static readonly float TILE_POP_PHASE_DURATION = 1.9f;
		static readonly float HOLD_PHASE_DURATION = 0.5f;
		static readonly float SUSPENSE_PHASE_DURATION = 0.85f;
		static readonly Color LAST_VITAL_CORE_GLOW_COLOR = Color.white.Alpha(0.5f);


		void Awake() {
			beast = GetComponent<Beast>();
		}

		public async Task PlayDeathAnimation(BeastCore lastVitalCore, DeathRecord death) {
			// Begin final death animation
			hasBegunDeathAnimation = true;

			this.lastVitalCore = lastVitalCore;

			var durationMultiplier = beast.identity.milkDeathSequence ? 2.2f : 1f;

			SoundController.I.PlayOneShot(VoSingleton<FightManager>.I.
				effects.vitalCorePreDeathSound);

			// The death may have no damage record, and the flavor is only retagged when one
			// exists.
			if (death.damage != null) {
				death.damage.flavor = DamageFlavor.LastVitalCoreDeath;
			}

			// Start tile popping animation
			{
				var tilePopInterval = 0f;

				// Gathers living parts other than the beast's own object, shuffles them, and sizes
				// tilePopInterval so the weighted waits fit the pop phase: with 3 parts, addedTime
				// = 4+3+2 = 9 and the interval is 1.9/(3+1+9) ≈ 0.146 s, giving waits of about
				// 0.73, 0.58 and 0.44 s.
				List<Entity> createEntities() {
					var entities = beast.GetComponentsInChildren<BeastPart>()
						.Select(x => x.entity)
						.Where(x => x.isAlive && x.gameObject != gameObject).ToList();
					entities = entities.ShuffleList();

					var addedTime = 0f;

					for (var i = 0; i < TILE_POP_INTERVALS.Length; i++) {
						if (entities.Count > i) {
							addedTime += TILE_POP_INTERVALS[i] - 1;
						}
					}

					// The +1 leaves one unused interval of slack after the last pop.
					tilePopInterval = (TILE_POP_PHASE_DURATION * durationMultiplier) / (entities.Count + 1 + addedTime);
					return entities.ToList();
				}
				var tilePopping = createEntities();

				var vortexParticles = VoSingleton<FightManager>.I.
					effects.vitalCoreVortexPrefabPool.Spawn<ParticleEffect>();
				vortexParticles.transform.SetParent(null);
				vortexParticles.transform.position = lastVitalCore.tile.GetCenter();
				vortexParticles.transform.localScale = Vector3.one;
				// Clears onFinish before despawning so the handler runs only once for this pooled
				// instance; the explosion below uses the same pattern.
				vortexParticles.onFinish += () => {
					vortexParticles.onFinish = null;
					VoSingleton<FightManager>.I.effects.vitalCoreVortexPrefabPool.Despawn(vortexParticles);
				};
				vortexParticles.Play();

				VoSingleton<WorldCamera>.I.shaker.Shake(VoSingleton<FightManager>.I.
					effects.vitalCoreVortexShake, 1);

				// The glow lasts through the warmup and all but the last 0.4 s (before scaling) of
				// the pop phase.
				lastVitalCore.tile.Glow(LAST_VITAL_CORE_GLOW_COLOR, WARMUP_PHASE_DURATION * durationMultiplier +
					(TILE_POP_PHASE_DURATION - 0.4f) * durationMultiplier, 0f, 0.8f);

				await Await.Seconds(WARMUP_PHASE_DURATION * durationMultiplier);

				var index = 0;
				foreach (var entity in tilePopping) {
					SoundController.I.PlayOneShot(VoSingleton<FightManager>.I.
						effects.finalBlinkOutSound, "Blink Out", popCountAt);
					popCountAt++;

					var damageRecord = new DamageRecord(lastVitalCore, entity,
						death.damage?.impact, DamageFlavor.Pop);
					damageRecord.isDueToCoreDeath = true;

					// Each step waits for both the part's Die and its weighted interval, so a slow
					// death animation stretches the phase beyond its planned length.
					await Task.WhenAll(entity.Die(lastVitalCore, false, false, true, damageRecord),
						WaitSeconds(tilePopInterval * (index < TILE_POP_INTERVALS.Length ? TILE_POP_INTERVALS[index] : 1f)));

					index++;
				}
			}

			// Hold beat
			await Await.Seconds(HOLD_PHASE_DURATION * durationMultiplier);

			lastVitalCore.tile.Glow(LAST_VITAL_CORE_GLOW_COLOR, 0.35f, 0.8f, 0.1f);

			// Suspense
			await Await.Seconds(SUSPENSE_PHASE_DURATION * durationMultiplier);

			// Big explosion
			SoundController.I.PlayOneShot(VoSingleton<FightManager>.I.
				effects.vitalCoreDeathSound);
			// Set when the explosion sound starts, before the camera shake and particles.
			didBigExplosion = true;

			VoSingleton<WorldCamera>.I.shaker.Shake(VoSingleton<FightManager>.I.
				effects.vitalCoreExplosionShake, 1);

			var explosionParticles = VoSingleton<FightManager>.I.effects.vitalCoreExplosionPrefabPool.Spawn<ParticleEffect>();
			explosionParticles.transform.SetParent(null);
			explosionParticles.transform.position = lastVitalCore.tile.GetCenter();
			explosionParticles.transform.localScale = Vector3.one;
			explosionParticles.onFinish += () => {
				explosionParticles.onFinish = null;
				VoSingleton<FightManager>.I.effects.vitalCoreExplosionPrefabPool.Despawn(explosionParticles);
			};
			explosionParticles.Play();
		}

		/// <summary>
		/// Wraps Await.Seconds in a Task so it can be combined with Die in Task.WhenAll.
		/// </summary>
		async Task WaitSeconds(float seconds) {
			await Await.Seconds(seconds);
		}
	}
}
