/*
 * Status-field effect that attacks and damages the target's entity for a fixed amount, naming
 * itself as the damage dealer.
 */
using System.Threading.Tasks;
using BeastBreaker.Player;
using UnityEngine;

namespace BeastBreaker.Battle.StatusFields.Effects
{
    public class ReduceHealthEffect : StatusFieldEffect, IDamageDealer
    {
        [SerializeField] private int damage = 1;
        
        /// <summary>
        /// Reports this object's name as the source of the damage.
        /// </summary>
        public string damageDealerName => name;
        
        public override async Task Apply(Avatar target)
        {
            await target.entity.AttackAndDamage(damage, this);
        }
    }
}
