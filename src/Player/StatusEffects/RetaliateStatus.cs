/*
 * Counterattacks whoever attacks the avatar, skipping status fields and attacks with no attacker.
 * Each response runs a timed sequence: a stamp, a slash animation, an effect, and two sounds 0.33
 * s apart. It then shakes the camera and damages the attacker by an amount scaled from the fight
 * beast's strength. If the attacker is dead after a further 0.75 s, the incoming attack's damage
 * is set to zero before the avatar returns to idle.
 */
using System.Threading.Tasks;
using BeastBreaker.Roguelike.Prototype;
using FMODUnity;
using UnityAsync;
using UnityEngine;
using UnityEngine.Serialization;
using Galnefen.FX;

namespace BeastBreaker.Player.StatusEffects
{
	public class RetaliateStatus : StatusEffect
	{
		public Galnefen.FX.ShakeDefinition damageShake;
		public float damageMultiplier = 1f;
		public GameObject retaliateEffect;
		[EventRef]
		public string retaliateSound;
		
		protected override void StartListeners() {
			avatar.entity.onAttacked += OnAttacked;
		}

		protected override void StopListeners() {
			if (avatar != null && avatar.entity != null) {
				avatar.entity.onAttacked -= OnAttacked;
			}
		}

		private async Task OnAttacked(Records.AttackRecord record) {
			if (record.attacker is BeastBreaker.Battle.StatusFields.StatusFieldEffect || record.attacker == null) {
				return;
			}
			// Floor of the beast's strength times damageMultiplier. For example, strength 7 with
			// multiplier 1.5 gives 10.5, which floors to 10; that amount drives both the shake and
			// the damage.
			int strengthToUse = Mathf.FloorToInt(FightManager.I.beast.stats.strength.amount * damageMultiplier);

			BBToolbox.I.stamps.Stamp("RETALIATE",
				UnityEngine.Color.cyan,
				FightManager.I.avatar.transform.position,
				BBToolbox.I.visualSettings.genericStamp,
				worldCam: null,
				uiCam: null,
				bounds: FightManager.I.arena.bounds);
			FightManager.I.avatar.view.animator.SetTrigger("TripleSwordSlash");
			Instantiate(retaliateEffect, FightManager.I.avatar.transform);
			SoundController.I.PlayOneShot(retaliateSound);
			await Await.Seconds(0.33f);
			SoundController.I.PlayOneShot(retaliateSound);
			await Await.Seconds(0.33f);
			PlayActivateSound();
			WorldCamera.I.shaker.Shake(damageShake, strengthToUse);
			await record.attackingEntity.AttackAndDamage(strengthToUse, avatar.entity);
			await Await.Seconds(0.75f);
			// Zeroing happens only after the whole retaliation and pause, and only when the
			// attacking entity is no longer alive.
			if (record.attacker != null && !record.attackingEntity.isAlive) {
				await record.damage.SetAmount(0);
			}
			
			FightManager.I.avatar.view.animator.SetTrigger("Idle");
		}
	}
}
