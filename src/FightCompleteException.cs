/*
 * Signals that a fight has ended and carries its EndCondition, with a fixed message.
 */
using System;

namespace BeastBreaker
{
	public class FightCompleteException : Exception
	{
		public EndCondition endCondition;

		public FightCompleteException (EndCondition endCondition) : base("BeastBreaker Fight Complete")
		{
			this.endCondition = endCondition;
		}
	}
}
