/*
 * Spawns the ability's projectiles at the current projectile or impact and shoots each one, aimed
 * along the impact normal or the projectile's heading.
 */
using System.Threading.Tasks;
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Player.Abilities.Effects
{
	public class SpawnProjectile : UniversalBattleAbilityEffect
	{
		public PlayerAbilityProjectile projectileData;
		public AbilityVariableReference steps;

		private async Task Spawn(Vector3 position, Vector2 dir)
		{
			int num = runner.SpawnProjectiles(projectileData, position);
			// The loop treats the last num entries as the newly spawned ones; for example, with 5
			// projectiles after spawning 2, i takes the values 4 and 3.
			for (int i = runner.projectiles.Count - 1; i >= runner.projectiles.Count - num; i--)
			{
				Projectile proj = runner.projectiles[i];
				proj.stepsRemaining = steps.currentValue;
				AsyncUtils.FireAndForget(() => proj.Aim(dir, runner.projectileData, ability));
				foreach (Renderer renderer in proj.gameObject.GetComponentsInChildren<Renderer>())
				{
					renderer.enabled = true;
				}
				if (projectileData.doesModifyCollision)
				{
					proj.collision.AddModifier(projectileData.collisionModifier);
				}
				targetAvatar.AddShootTask(proj.Shoot(targetAvatar.entity, projectileData.behavior, 1, ability));
			}
		}

		protected override async Task Execute(
		  PlayerAbilityTrigger trigger,
		  Projectile projectile = null,
		  ImpactRecord impact = null,
		  MovePath path = null,
		  AreaOfEffect aoe = null,
		  int stepCount = 0)
		{
			if (projectile != null || impact != null)
			{
				// Position prefers the projectile and direction prefers the impact, so with both
				// present the spawn uses the projectile's position and the impact normal.
				Vector3 vector3 = projectile != null ? projectile.transform.position : impact.pos;
				Vector2 dir = impact != null ? impact.normalDir : projectile.moveDir;
				await Spawn(vector3, dir);
			}
		}
	}
}
