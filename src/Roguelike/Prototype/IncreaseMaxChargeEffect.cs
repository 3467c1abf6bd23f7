using BeastBreaker.Battle;
using BeastBreaker.Resources;
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype
{
    /// <summary>
    /// Raises the avatar's max charge while applied; Unapply lowers it by the same amount.
    /// </summary>
    public class IncreaseMaxChargeEffect : PassiveEffect
    {
        [SerializeField] int amount = 5;
        public override void Apply()
        {
            // NoChange passes the same behaviour as in Unapply, so the two calls stay symmetric.
            FightManager.I.avatar.charge.GainMax(amount, ResourceMaxBehaviour.NoChange);
        }

        public override void Unapply()
        {
            FightManager.I.avatar.charge.LoseMax(amount, ResourceMaxBehaviour.NoChange);
        }
    }
}
