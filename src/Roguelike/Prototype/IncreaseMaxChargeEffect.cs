using System.Threading.Tasks;
using BeastBreaker.Battle;
using BeastBreaker.Resources;
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype
{
    /// <summary>
    /// Raises the avatar's max charge for each battle; the battle's end lowers it by the same amount.
    /// </summary>
    public class IncreaseMaxChargeEffect : PassiveEffect
    {
        [SerializeField] int amount = 5;
        public override Task OnStartBattle()
        {
            // NoChange passes the same behaviour as in OnEndBattle, so the two calls stay symmetric.
            return FightManager.I.avatar.charge.GainMax(amount, ResourceMaxBehaviour.NoChange);
        }

        public override Task OnEndBattle()
        {
            return FightManager.I.avatar.charge.LoseMax(amount, ResourceMaxBehaviour.NoChange);
        }
    }
}
