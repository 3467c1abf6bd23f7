/*
 * Defines a companion whose Execute returns at once without acting or setting isUsed.
 */
using System.Threading.Tasks;
using BeastBreaker.Player.Infustion;
using UnityEngine;

namespace BeastBreaker.Battle.Companions
{
    public class NettleBattleCompanion : BattleCompanion
    {
        public override async Task Execute()
        {

        }
    }   
}
