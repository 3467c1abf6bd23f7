/*
 * Deals a fixed amount of damage, credited to the avatar's entity, to each hit beast-scale entity,
 * then pauses for hitPause seconds.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Records;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Battle.Essences {
    public class ExplosiveEssence : Essence {
        [SerializeField] private int damage;
        [SerializeField] private float hitPause;

        protected override async Task OnAoeOverlap(List<Entity> hitEntities) {
            foreach (var entity in hitEntities) {
                if (entity.isBeastScale) {
                    // Each attack is awaited before the next starts, so hits resolve in list
                    // order.
                    await entity.AttackAndDamage(damage, avatar.entity);
                }
            }
            
            await Await.Seconds(hitPause);
        }
    }
}
