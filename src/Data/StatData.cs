/*
 * Mutable pair of a stat id and an amount that starts at 0 unless given.
 */
using BeastBreaker.Core.Save;

namespace BeastBreaker.Data
{
    public class StatData
    {
        public StatId id;
        public int amount;

        public StatData(StatId id, int amount = 0)
        {
            this.id = id;
            this.amount = amount;
        }
    }
}
