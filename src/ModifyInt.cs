/*
 * Applies one ModifyOp to an int and returns the result.
 */
using System;

namespace BeastBreaker
{
	public static class ModifyInt
	{
		/// <summary>
		/// Set ignores value; Divide truncates toward zero, so Modify(7, Divide, 2) gives 3, and it
		/// throws when amount is 0.
		/// </summary>
		public static int Modify(int value, ModifyOp op, int amount)
		{
			switch (op)
			{
				case ModifyOp.Set:
					return amount;
				case ModifyOp.Add:
					return value + amount;
				case ModifyOp.Subtract:
					return value - amount;
				case ModifyOp.Multiply:
					return value * amount;
				case ModifyOp.Divide:
					return value / amount;
				default:
					throw new ArgumentOutOfRangeException(nameof(op), op, null);
			}
		}
	}
}
