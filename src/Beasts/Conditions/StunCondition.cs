/*
 * Defines the Stun condition, which counts down at the beast's end of turn rather than at the
 * condition tick.
 */
using System.Threading.Tasks;
using BeastBreaker.Beasts;
using BeastBreaker.Data;
using UnityEngine;
using UnityAsync;
using DG.Tweening;
using Promises;

namespace BeastBreaker.Beasts.Conditions
{
    public class StunCondition : BeastCondition
    {
        public override BeastConditionType conditionType => BeastConditionType.Stun;
        public override bool fadesAtEndOfTurn => true;

        protected override void StartEvents() { }
        protected override void StopEvents() { }

        /// <summary>
        /// Attacks are hidden before the stun plays. The colliders are then repositioned and synced
        /// to physics, so the avatar's overlap check sees the updated colliders.
        /// </summary>
        public override async Task ApplyInstantEffect()
        {
            foreach (BeastAttack attack in beast.GetAllAttacks())
                attack.Hide();

            await beast.OnStunned();

            beast.PositionColliders();
            Physics2D.SyncTransforms();

            await FightManager.I.avatar.LeaveOverlap();
        }
    }
}
