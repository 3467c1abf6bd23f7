using System;

namespace BeastBreaker.Roguelike.Prototype
{
    /// <summary>
    /// An entry of a BattleRewardsTable.
    /// </summary>
    [Serializable]
    public class BattleReward
    {
    }
}
