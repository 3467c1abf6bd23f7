/*
 * Asset holding an array of battle rewards; PickRandom returns one entry chosen by
 * VoHelp.PickRandomFromArray.
 */
using Data;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Roguelike.Prototype
{
    [CreateAssetMenu(fileName = "BattleRewardsTable", menuName = "Beast Breaker/Roguelike/Prototype/BattleRewardsTable", order = 0)]
    public class BattleRewardsTable : ScriptableObject
    {
        public BattleReward[] rewards;

        public BattleReward PickRandom()
        {
            return VoHelp.PickRandomFromArray(rewards);
        }
    }
}
