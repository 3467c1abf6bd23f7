/*
 * Base for avatar status effects. Each effect holds a value resource that drops at each player
 * turn start after the first turn, and the effect is removed from the avatar when the value
 * empties. Initialize sets the avatar and value, subscribes to the fight's turn start and then
 * calls the subclass's StartListeners. OnDestroy undoes that subscription and calls StopListeners.
 * When a duplicate of the same type arrives, the value is raised or added to according to
 * duplicateBehavior.
 */
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using BeastBreaker.Resources;
using BeastBreaker.Roguelike.Prototype;
using FMODUnity;
using UnityAsync;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Serialization;
using Galnefen;
using Galnefen.AssetManagement;

namespace BeastBreaker.Player.StatusEffects {
	public abstract class StatusEffect : AddressableMonoBehaviour {
		public class TooltipVariables {
			public string value;
		}
		public enum EffectType {
			Positive,
			Negative,
		}
		public TooltipData tooltipData;
		public AssetReferenceSprite icon;
		[EventRef]
		public string triggerSound;
		[Tooltip("How the status effect's value changes when a status effect of the same type is added")]
		public DuplicateBehavior duplicateBehavior = DuplicateBehavior.Reset;
		[Tooltip("Some status effects like Protection will prevent a Negative status from being added")]
		public EffectType effectType;
		protected Avatar avatar;
		public Resource value { get; private set; }
		public int losePerTurn = 1;
		
		/// <summary>
		/// Value is assigned before StartListeners, so subclasses can read it and subscribe to it
		/// there.
		/// </summary>
		public void Initialize(Avatar avatar, int initialValue) {
			this.avatar = avatar;
			value = new Resource(initialValue);
			Debug.Log($"Initializing {name} with value {value.amount}", this);
			FightManager.I.onPlayerTurnStart += OnPlayerTurnStart;
			StartListeners();
		}
		
		/// <summary>
		/// Read on every access from the current run state, so modifiers go to whatever avatar
		/// state the run holds at that moment.
		/// </summary>
		protected BeastBreaker.Roguelike.Prototype.AvatarState avatarState =>
			RoguelikeToolbox.I.gameState.runState.avatar;
		protected abstract void StartListeners();
		protected abstract void StopListeners();

		/// <summary>
		/// FightManager may already be gone at teardown; StopListeners still runs in either case.
		/// </summary>
		private void OnDestroy() {
			if (FightManager.I != null) {
				FightManager.I.onPlayerTurnStart -= OnPlayerTurnStart;
			}
			StopListeners();
			avatar = null;
		}
		public void OnDuplicateAdded(int value) {
			switch (duplicateBehavior) {
				case DuplicateBehavior.Reset:
					// Reset only raises the value. With an existing 3, a duplicate of 5 sets 5,
					// while a duplicate of 2 leaves 3. Both branches update the value
					// fire-and-forget.
					if (value > this.value) {
						AsyncUtils.FireAndForget(() => this.value.SetAmount(value));
					}
					break;
				case DuplicateBehavior.Add:
					AsyncUtils.FireAndForget(() => this.value.Gain(value));
					break;
			}
		}
		public enum DuplicateBehavior {
			Reset,
			Add,
		}

		public TooltipDetail GetTooltipDetails() {
			return tooltipData.details;
		}

		protected virtual async Task OnPlayerTurnStart() {
			// The first turn costs nothing. With value 3 and the default losePerTurn of 1, turns
			// two and three leave 2 and 1, and turn four empties it and removes the effect.
			if (FightManager.I.isFirstTurn) {
				return;
			}
			await value.Lose(losePerTurn);

			if (value.isEmpty) {
				avatar.RemoveStatusEffect(this);
			}
		}
		
		public virtual void OnRemoved() {}

		protected void PlayActivateSound() {
			if (!string.IsNullOrEmpty(triggerSound)) {
				SoundController.I.PlayOneShot(triggerSound);
			}
		}
	}
}
