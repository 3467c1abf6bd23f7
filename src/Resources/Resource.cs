/*
 * Tracks an integer game resource with an optional max, where a negative max means there is no
 * limit, plus flags that let it exceed the max or drop below zero. Each change builds a
 * ResourceChangeRecord. The record clamps the result and works out whether the change reached max
 * or zero, or pushed past them. The calling method then stores the result and awaits the matching
 * callbacks in a fixed order. SetMax can adjust the amount before it fires onChangeMax. WriteTo
 * and LoadFrom copy the five stored values to and from save data.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using Galnefen.AssetManagement;
using Galnefen.State;

namespace BeastBreaker.Resources
{
	/// <summary>
	/// Reprents an in-game resource which has usefully asynchronous delegates.
	/// </summary>
	public class Resource : BaseGameStateData<ResourceSave>
	{
		public int startAmount { get; private set; }
		public int amount { get; private set; }
		/// <summary>
		/// A negative max, -1 by default, means the resource has no cap.
		/// </summary>
		public int max { get; private set; }
		public bool canGoPastMax { get; set; }
		public bool canGoNegative { get; set; }

		public bool isAtMax
			{ get { return hasMax && amount == max; } }
		public bool isEmpty
			{ get { return amount == 0; } }
		public bool hasMax
			{ get { return max >= 0; } }

		/// <summary>
		/// Gives amount divided by max as a float; for example, 3 of 4 gives 0.75.
		/// </summary>
		public float percent
			{ get { return (float)amount / (float)max; } }

		/// <summary>
		/// Fired by Gain only when the amount was exactly 0 before the gain.
		/// </summary>
		public AsyncCallback<ResourceChangeRecord> onFirstGain = new AsyncCallback<ResourceChangeRecord>();
		public AsyncCallback<ResourceChangeRecord> onGain = new AsyncCallback<ResourceChangeRecord>();
		public AsyncCallback<ResourceChangeRecord> onLose = new AsyncCallback<ResourceChangeRecord>();
		public AsyncCallback<ResourceChangeRecord> onChangeAmount = new AsyncCallback<ResourceChangeRecord>();
		public AsyncCallback<ResourceChangeRecord> onBecomeMax = new AsyncCallback<ResourceChangeRecord>();
		public AsyncCallback<ResourceChangeRecord> onBecomeZero = new AsyncCallback<ResourceChangeRecord>();
		public AsyncCallback<ResourceChangeRecord> onPushedMax = new AsyncCallback<ResourceChangeRecord>();
		public AsyncCallback<ResourceChangeRecord> onPushedZero = new AsyncCallback<ResourceChangeRecord>();
		public AsyncCallback<int, int> onChangeMax = new AsyncCallback<int, int>();

		public Resource(int startAmount = 0, int max = -1, bool canGoPastMax = false)
		{
			this.startAmount = startAmount;
			this.amount = startAmount;
			this.max = max;
			this.canGoPastMax = canGoPastMax;
		}

		/// <summary>
		/// Sets an absolute amount, clamped by the record, then fires callbacks. With max 10 and
		/// amount 8, SetAmount(15) stores 10 and fires onChangeAmount, onGain and onBecomeMax. The
		/// push flags use the clamped change, so onPushedMax does not fire.
		/// </summary>
		public async System.Threading.Tasks.Task SetAmount(int newAmount)
		{
			// When the amount is unchanged, no callbacks fire.
			if (amount == newAmount)
			{
				return;
			}

			var changeRecord = new ResourceChangeRecord(this, amount);
			changeRecord.resultAmount = newAmount;
			// Clamps the target and turns changeAmount into the real difference, which both the
			// gain-or-lose choice and the push flags below depend on.
			changeRecord.CalculateChangeAmount();
			amount = changeRecord.resultAmount;

			onChangeAmount?.Invoke(changeRecord);

			if (changeRecord.changeAmount > 0)
			{
				await onGain?.Invoke(changeRecord);
			}

			if (changeRecord.changeAmount < 0)
			{
				await onLose?.Invoke(changeRecord);
			}

			if (changeRecord.didBecomeMax)
			{
				await onBecomeMax?.Invoke(changeRecord);
			}

			if (changeRecord.didPushMax)
			{
				await onPushedMax?.Invoke(changeRecord);
			}

			if (changeRecord.didBecomeZero)
			{
				await onBecomeZero?.Invoke(changeRecord);
			}

			if (changeRecord.didPushZero)
			{
				await onPushedZero?.Invoke(changeRecord);
			}
		}

		public async System.Threading.Tasks.Task<bool> Gain(int addAmount = 1, bool canGoPastMax = false)
		{
			// The record keeps the requested change unclamped but clamps the result. With max 10
			// and amount 8, Gain(5) stores 10, yet didPushMax sees 13 > 10.
			var changeRecord = new ResourceChangeRecord(this, amount, addAmount, canGoPastMax);

			var firstGain = amount == 0;
			amount = changeRecord.resultAmount;

			if (firstGain)
			{
				await onFirstGain?.Invoke(changeRecord);
			}

			// These two fire on every call, even when the amount was already at max and did not
			// move.
			await onGain?.Invoke(changeRecord);
			await onChangeAmount?.Invoke(changeRecord);

			if (changeRecord.didBecomeMax)
			{
				await onBecomeMax?.Invoke(changeRecord);
			}

			if (changeRecord.didPushMax)
			{
				await onPushedMax?.Invoke(changeRecord);
			}

			return true;
		}

		/// <summary>
		/// With amount 2, Lose(5) stores 0 and fires onLose, onChangeAmount, onBecomeZero and
		/// onPushedZero, since 2 - 5 is below zero.
		/// </summary>
		public async System.Threading.Tasks.Task<bool> Lose(int spendAmount = 1)
		{
			// Lose, but capped at what the resource has. It can't lose any more than that.
			var changeRecord = new ResourceChangeRecord(this, amount, -spendAmount);

			// The change amount takes into account any limitations (e.g. can't go below 0 or can't go past max).
			if (changeRecord.startAmount == changeRecord.resultAmount)
			{
				// When the amount is already 0, Lose(1) leaves it unchanged, fires only
				// onPushedZero and returns false.
				if (changeRecord.didPushZero)
				{
					await onPushedZero?.Invoke(changeRecord);
				}

				return false;
			}

			amount = changeRecord.resultAmount;
			await onLose?.Invoke(changeRecord);
			await onChangeAmount?.Invoke(changeRecord);

			if (changeRecord.didBecomeZero)
			{
				await onBecomeZero?.Invoke(changeRecord);
			}

			if (changeRecord.didPushZero)
			{
				await onPushedZero?.Invoke(changeRecord);
			}

			return true;
		}

		public async System.Threading.Tasks.Task<bool> LoseAll()
		{
			// With amount 0 this is Lose(0), which changes nothing and returns false.
			return await this.Lose(amount);
		}

		public bool CanAfford(int checkAmount)
		{
			return amount >= checkAmount;
		}

		public async System.Threading.Tasks.Task GainMax(int addAmount, ResourceMaxBehaviour changeBehaviour = ResourceMaxBehaviour.NoChange)
		{
			await SetMax(max + addAmount, changeBehaviour);
		}

		public async System.Threading.Tasks.Task LoseMax(int loseAmount, ResourceMaxBehaviour changeBehaviour = ResourceMaxBehaviour.NoChange)
		{
			// The new max is floored at 0 so it never goes negative; a max of 3 reduced by 5
			// becomes 0.
			var newMax = Mathf.Max(max - loseAmount, 0);
			await SetMax(newMax, changeBehaviour);
		}

		public async System.Threading.Tasks.Task SetMax(int newMax, ResourceMaxBehaviour changeBehaviour = ResourceMaxBehaviour.NoChange)
		{
			var oldMax = max;
			// The new max is stored before the switch, so any SetAmount or Gain below clamps
			// against the new value.
			this.max = newMax;

			switch (changeBehaviour)
			{
				case ResourceMaxBehaviour.NoChange:
					if (hasMax && amount > max && canGoPastMax == false)
					{
						await SetAmount(max);
					}
					break;
				case ResourceMaxBehaviour.FillToMax:
					if (hasMax)
					{
						await SetAmount(max);
					}
					break;
				case ResourceMaxBehaviour.GainDifference:
					// Raising max from 10 to 15 with amount 7 gains 5, giving 12. Lowering max can
					// only trim an amount that is above the new max.
					var diff = newMax - oldMax;

					if (diff > 0)
					{
						await Gain(diff);
					}
					else if (hasMax && amount > max && canGoPastMax == false)
					{
						await SetAmount(max);
					}
					break;
				default:
					break;
			}

			// onChangeMax fires last, after any amount callbacks, and only when the max actually
			// changed.
			if (newMax != oldMax)
			{
				await onChangeMax?.Invoke(oldMax, newMax);
			}
		}

		/// <summary>
		/// Fills this resource up to its maximum.
		/// If the canGoPastMax flag is set and it if the amount is already past the max, this won't do anything.
		/// </summary>
		/// <returns>An awaitable task.</returns>
		public async System.Threading.Tasks.Task FillToMax()
		{
			if (!hasMax || (canGoPastMax && amount > max))
			{
				return;
			}

			// If canGoPastMax is false and the amount is above max, this lowers the amount and
			// fires onLose.
			await SetAmount(max);
		}

		public override string ToString()
		{
			if (!hasMax)
			{
				return $"({amount})";
			}
			return $"({amount}/{max})";
		}

		public static implicit operator int(Resource r) => r.amount;

		/// <summary>
		/// Only the five values are saved; the callback subscribers are not.
		/// </summary>
		public override void WriteTo(ResourceSave saveData)
		{
			saveData.startAmount = this.startAmount;
			saveData.amount = this.amount;
			saveData.max = this.max;
			saveData.canGoPastMax = this.canGoPastMax;
			saveData.canGoNegative = this.canGoNegative;
		}

		public override async System.Threading.Tasks.Task LoadFrom(ResourceSave saveData, GroupedAssetManager assetManager)
		{
			// The fields are assigned directly, so loading fires no callbacks.
			this.startAmount = saveData.startAmount;
			this.amount = saveData.amount;
			this.max = saveData.max;
			this.canGoPastMax = saveData.canGoPastMax;
			this.canGoNegative = saveData.canGoNegative;
		}
	}

	/// <summary>
	/// Records one change: the starting amount, the clamped result, and the change that the derived
	/// flags read.
	/// </summary>
	public class ResourceChangeRecord
	{
		public Resource resource;

		public int startAmount;
		public int resultAmount;
		/// <summary>
		/// Holds the requested change, and is set only by the four-argument constructor.
		/// </summary>
		public int goalChangeAmount;
		/// <summary>
		/// In the four-argument constructor this stays the requested change; CalculateChangeAmount
		/// replaces it with the clamped difference.
		/// </summary>
		public int changeAmount;

		public bool didPushMax
		{
			get
			{
				return resource.hasMax && (startAmount + changeAmount) > resource.max;
			}
		}

		public bool didPushZero
		{
			get
			{
				return resource.canGoNegative == false && (startAmount + changeAmount) < 0;
			}
		}

		/// <summary>
		/// Depends only on the result, not on whether the start was different.
		/// </summary>
		public bool didBecomeZero
		{
			get
			{
				return resultAmount == 0;
			}
		}

		public bool didBecomeMax
		{
			get
			{
				return resource.hasMax && resultAmount == resource.max;
			}
		}

		public ResourceChangeRecord(Resource resource, int startAmount)
		{
			this.resource = resource;
			this.startAmount = startAmount;
			this.resultAmount = startAmount;
		}

		public ResourceChangeRecord(Resource resource, int startAmount, int changeAmount, bool canGoPastMaxOverride = false)
		{
			this.resource = resource;
			this.startAmount = startAmount;
			this.goalChangeAmount = changeAmount;
			this.changeAmount = changeAmount;
			this.resultAmount = startAmount + changeAmount;

			ClampResultAmount(canGoPastMaxOverride);
		}

		public void CalculateChangeAmount(bool canGoPastMaxOverride = false)
		{
			ClampResultAmount(canGoPastMaxOverride);
			changeAmount = resultAmount - startAmount;
		}

		/// <summary>
		/// The max cap applies only when the result went up. With max 10, an amount of 14 that
		/// loses 2 stays at 12 instead of being cut to 10.
		/// </summary>
		private void ClampResultAmount(bool canGoPastMaxOverride = false)
		{
			// If there's a set max, and we're not allowed to go past it...
			var overrideMax = resource.canGoPastMax || canGoPastMaxOverride;

			// And the result amount goes over it and the result has gone up (not down)...
			if (resource.hasMax && !overrideMax && resultAmount > resource.max && resultAmount > startAmount)
			{
				// Then set the result amount to be capped at max.
				resultAmount = resource.max;
			}

			if (resource.canGoNegative == false && resultAmount < 0)
			{
				resultAmount = 0;
			}
		}
	}
}
