using System.Collections.Generic;

namespace BeastBreaker.Data
{
    /// <summary>
    /// What a finished battle hands to the next scene through SceneData: how it ended, the tracked
    /// stats and the motes collected per spark.
    /// </summary>
    public class BattleEndData
    {
        public EndCondition endCondition;
        public StatData[] stats;
        public Dictionary<SparkData, int> motes;
    }
}
