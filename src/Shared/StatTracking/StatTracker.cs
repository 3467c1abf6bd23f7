/*
 * Tracks an integer count for each StatId, starting at zero and never going below zero. A stat
 * must be registered before it can be changed, and registering the same id twice throws from
 * Dictionary.Add.
 */
using System.Collections.Generic;
using BeastBreaker.Data;
using UnityEngine;

namespace BeastBreaker.Shared.StatTracking {
    
    public class StatTracker {

        private Dictionary<StatId, StatData> stats = new Dictionary<StatId, StatData>();

        public IEnumerable<StatData> allStats => stats.Values;

        public void RegisterStat(StatId id) {
            stats.Add(id, new StatData(id, 0));
        }

        public void ModifyStat(StatId id, int amount) {
            StatData stat = GetStat(id);
            if (stat == null) {
                Debug.LogError($"Stat {id} is not registered!");
                return;
            }
            // Negative totals clamp to zero, so 3 plus -5 gives 0, not -2.
            stat.amount += amount;
            if (stat.amount < 0) {
                stat.amount = 0;
            }
        }

        public StatData GetStat(StatId id) {
            if (!stats.TryGetValue(id, out StatData stat)) {
                return null;
            }
            return stat;
        }
        
    }

}
