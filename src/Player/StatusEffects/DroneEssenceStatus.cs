/*
 * While active, each essence application on the avatar spawns a projectile at the impact point.
 * The projectile is aimed along the pre-impact direction and deals damagePerStep to every entity
 * it hits. StartListeners subscribes to onApplyEssence and turns on two animator parameters, and
 * StopListeners reverses both. Each projectile carries its own impact and end-of-move handlers,
 * and it unhooks those handlers and is destroyed when its move ends. OnRemoved spawns the
 * deactivation particles at the avatar and plays the deactivation sound.
 */
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Records;
using FMODUnity;
using UnityAsync;
using UnityEngine;
using Galnefen;
using Random = UnityEngine.Random;

namespace BeastBreaker.Player.StatusEffects {
	public class DroneEssenceStatus : StatusEffect {
		/// <summary>
		/// Copied into each spawned projectile's stepsRemaining.
		/// </summary>
		public int steps = 400;
		public int damagePerStep = 1;
		public GameObject deactivateParticles;
		[EventRef]
		public string shootSound;
		[EventRef]
		public string deactivateSound;
		public BeastBreaker.Player.Abilities.PlayerAbilityProjectile projectileData;
		protected override void StartListeners() {
			avatar.onApplyEssence += OnApplyEssence;
			avatar.view.animator.SetBool(CinnabarArmor, true);
			avatar.view.animator.SetFloat(Hover, 1f);
		}
		protected override void StopListeners() {
			avatar.onApplyEssence -= OnApplyEssence;
			avatar.view.animator.SetBool(CinnabarArmor, false);
			avatar.view.animator.SetFloat(Hover, 0f);
		}

		/// <summary>
		/// Hashed once so animator calls use integer ids rather than hashing the parameter names on
		/// each call.
		/// </summary>
		private static readonly int Hover = Animator.StringToHash("Hovering");
		private static readonly int CinnabarArmor = Animator.StringToHash("InCinnabarArmor");
		public override void OnRemoved() {
			Instantiate(deactivateParticles).transform.position = avatar.transform.position;
			SoundController.I.PlayOneShot(deactivateSound);
		}
		
		private void OnApplyEssence(ImpactRecord impact) {
			var proj = Instantiate(projectileData.prefab);
			proj.speedMultiplier = projectileData.speedMultiplier;
			proj.stepsRemaining = steps;
			proj.collision.AddModifier(projectileData.collisionModifier);
			proj.transform.position = impact.pos;
			// Aim runs fire-and-forget, so the Shoot call below is queued without waiting for it.
			AsyncUtils.FireAndForget(() => proj.Aim(impact.preImpactDir, projectileData));
			SoundController.I.PlayOneShot(shootSound);

			// Handlers are attached per projectile and detached in OnEndMove, so no projectile's
			// callbacks outlive it.
			proj.onImpact += OnPierce;
			proj.onEndMove += OnEndMove;
			// The shot's task goes to the avatar rather than being awaited here, with the avatar's
			// entity as its source.
			avatar.AddShootTask(proj.Shoot(avatar.entity, projectileData.behavior));
		}

		private async Task OnPierce(Projectile projectile, ImpactRecord impact, MovePath movePath) {
			// Hit entities are damaged one at a time, each attack awaited before the next.
			foreach (var entity in impact.hitEntities) {
				await entity.AttackAndDamage(damagePerStep, avatar.entity, impact);
			}
		}

		private async Task OnEndMove(Projectile projectile, MovePath movePath) {
			projectile.onImpact -= OnPierce;
			projectile.onEndMove -= OnEndMove;
			Destroy(projectile.gameObject);
		}
	}
}
