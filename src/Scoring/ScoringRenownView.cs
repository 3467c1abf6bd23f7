/*
 * Shows the renown earned on the scoring screen. SetData resets the gained amount, follows the
 * score resource and prepares the level bar, so it must run before Show or Skip. Show fades in and
 * raises the score-based base renown by 50% for each newly equipped weapon, with a bounce and a
 * sound for each. It then animates the renown bar to the new total. Skip reaches the same end
 * state at once, and the bar's level-up and tick events drive sounds while they are subscribed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Resources;
using BeastBreaker.UI.WeaponSelection;
using UnityAsync;
using UnityEngine;
using UnityEngine.UIElements;
using Galnefen;
using Galnefen.Localization;

namespace BeastBreaker.Scoring
{
	public class ScoringRenownView : MonoBehaviour, IAnimatedView
	{
		[SerializeField] ResourceLabelView renownView;
		[SerializeField] LevelUpBarView    levelUpBar;
		/// <summary>
		/// Replaces the bar's normal table in SetData when the saved avatar is in New Game Plus.
		/// </summary>
		[SerializeField] LinearTable       ngpLevelUpBarTable;
		[SerializeField] EquipGridView     equipGrid;
		[SerializeField] CanvasGroupFader  fader;
		[SerializeField] TextView          renownBonusText;
		[SerializeField] TextView          noRenownBonusText;

		[Header("Juice")]
		[SerializeField] float equipmentBounceDelay = 0.3f;
		[SerializeField] float equipmentBounceScale = 1.1f;
		[SerializeField] float equipmentTextScale = 1.1f;
		[SerializeField] float bounceTime = 0.4f;
		/// <summary>
		/// Upper end of the tick sound parameter, reached when the bar's xp equals its current
		/// threshold.
		/// </summary>
		[SerializeField] float maxTickSoundParamValue = 30f;

		[Header("Sounds")]
		[SerializeField, FMODUnity.EventRef] string renownTickSound;
		[SerializeField, FMODUnity.EventRef] string renownLevelUpSound;
		[SerializeField, FMODUnity.EventRef] string renownEquipmentBonusSound;

		public Resource gainedRenown { get; private set; }
		
		/// <summary>
		/// Score-based renown before the weapon bonus. Each score change copies it here, and it is
		/// the base for every bonus step.
		/// </summary>
		int baseRenown;

		AvatarData avatarData;

		void OnEnable()
		{
			levelUpBar.onLevelUp    += OnLevelUp;
			levelUpBar.onGainXpTick += OnGainXpTick;
		}

		void OnDisable()
		{
			levelUpBar.onLevelUp    -= OnLevelUp;
			levelUpBar.onGainXpTick -= OnGainXpTick;
		}

		public void SetData(AvatarData avatarData, Resource score)
		{
			this.avatarData = avatarData;

			gainedRenown = new Resource(0);
			renownView.SetResource(gainedRenown);

			score.onChangeAmount += OnScoreChanged;

			equipGrid.ShowEquipped();

			if (GlobalGameData.I.avatarData.isNewGamePlus)
			{
				levelUpBar.linearTable = ngpLevelUpBarTable;
			}

			levelUpBar.SetValue(avatarData.renownExp);

			renownBonusText.gameObject.SetActive(false);
			noRenownBonusText.gameObject.SetActive(false);
		}

		void OnLevelUp(int level)
		{
			SoundController.I.PlayOneShot(renownLevelUpSound);
		}

		void OnGainXpTick(int xp)
		{
			// Fill fraction of the current level, for example 15 xp of a 60 threshold gives 0.25,
			// so the parameter is 0.25 * 30 = 7.5 with the default maximum.
			float param = (float)levelUpBar.values.current.xp / levelUpBar.values.current.threshold;
			SoundController.I.PlayOneShot(renownTickSound, "Renown Up", param * maxTickSoundParamValue);
		}

		void OnScoreChanged(ResourceChangeRecord record)
		{
			gainedRenown.SetAmount(record.resultAmount);
			// Show and Skip compute bonuses from this value rather than from gainedRenown, which
			// they overwrite.
			baseRenown = (int)gainedRenown;
		}

		public async Task Show(CancellationToken cancellationToken)
		{
			await fader.Show(cancellationToken);

			float multiplier = 0f;
			int bonusPercent = 0;

			foreach (var weaponView in equipGrid.activeWeaponViews)
			{
				if (weaponView.isNew)
				{
					multiplier += 0.5f;
					bonusPercent += 50;
					// The bonus always applies to the base, not to the last total, and is rounded
					// up: base 7 with one new weapon gives 7 + 3.5 = 10.5, which becomes 11, and
					// base 10 with two gives 15, then 20.
					gainedRenown.SetAmount((int)Mathf.Ceil(baseRenown + (baseRenown * multiplier)));

					renownBonusText.gameObject.SetActive(true);
					renownBonusText.SetArguments(bonusPercent);
					
					SoundController.I.PlayOneShot(renownEquipmentBonusSound);
					BounceEquipment(weaponView.transform);

					// Waiting bounceTime lets the bounce loop, which runs for that same time,
					// finish before the pause and the next weapon.
					await Await.Seconds(bounceTime);
					await Await.Seconds(equipmentBounceDelay);
					// Cancellation is only checked after each wait, so returning early leaves the
					// bar unanimated.
					if (cancellationToken.IsCancellationRequested) return;
				}
			}
			
			if (multiplier <= 0)
			{
				noRenownBonusText.gameObject.SetActive(true);
				BounceNoRenown();
				await Await.Seconds(bounceTime);
				if (cancellationToken.IsCancellationRequested) return;
			}

			// The target is the stored experience plus the gained total, bonus included.
			await levelUpBar.AnimateToNewValue(avatarData.renownExp + (int)gainedRenown);

			Debug.Log($"Showing total renown gain: {baseRenown} renown + {bonusPercent}% weapon bonus = {gainedRenown.amount} renown");
		}

		public void Skip()
		{
			fader.Skip();
			levelUpBar.SkipAnimation();

			float multiplier = 0f;
			int bonusPercent = 0;
			// Same 50% per new weapon rule as Show, applied in one step with no per-weapon
			// animation.
			foreach (var weaponView in equipGrid.activeWeaponViews)
			{
				if (weaponView.isNew)
				{
					multiplier += 0.5f;
					bonusPercent += 50;
				}
			}

			if (multiplier > 0)
			{
				gainedRenown.SetAmount((int)Mathf.Ceil(baseRenown + (baseRenown * multiplier)));

				renownBonusText.gameObject.SetActive(true);
				renownBonusText.SetArguments(bonusPercent);
			}
			else
			{
				noRenownBonusText.gameObject.SetActive(true);
			}

			// SetValue jumps the bar to the final experience, and a level-up animation plays only
			// if the resulting level exceeds the saved renown level.
			if (levelUpBar.SetValue(avatarData.renownExp + (int)gainedRenown).level > avatarData.renownLevel)
			{
				FireAndForgetLevelUp();
			}
		}

		async void FireAndForgetLevelUp()
		{
			await levelUpBar.PlayLevelUpAnimation();
		}

		async void BounceEquipment(Transform weaponTransform)
		{
			float anim = 0f;
			while (anim < bounceTime)
			{
				anim += Time.deltaTime;
				float t = Mathf.Clamp01(anim / bounceTime);
				// t is clamped to 0..1, so the last frame uses exactly t = 1 even when deltaTime
				// overshoots bounceTime.
				weaponTransform.localScale = Vector3.one * VoHelp.ReturnLerp(1f, equipmentBounceScale, t);
				renownBonusText.transform.localScale = Vector3.one * VoHelp.ReturnLerp(1f, equipmentTextScale, t);
				await Await.NextUpdate();
			}
		}

		async void BounceNoRenown()
		{
			float anim = 0f;
			while (anim < bounceTime)
			{
				anim += Time.deltaTime;
				float t = Mathf.Clamp01(anim / bounceTime);
				noRenownBonusText.transform.localScale = Vector3.one * VoHelp.ReturnLerp(1f, equipmentTextScale, t);
				await Await.NextUpdate();
			}
		}
	}
}
