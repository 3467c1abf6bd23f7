/*
 * When the effect executes, moves a projectile's game object to the sorting layer chosen in the
 * inspector.
 */
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype.Abilities;
using System.Threading.Tasks;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class MoveToSortingLayer : UniversalBattleAbilityEffect
    {
        [SerializeField]
        [SortingLayer]
        private string sortingLayer;

        protected override async Task Execute(PlayerAbilityTrigger trigger, Projectile projectile = null, ImpactRecord impact = null, MovePath path = null, AreaOfEffect aoe = null, int stepCount = 0)
        {
            // When the trigger supplies no projectile, the effect falls back to the current
            // projectile of the fight manager's avatar.
            if (projectile == null)
            {
                projectile = FightManager.I.avatar.projectile;
            }
            projectile.gameObject.SetSortingLayer(sortingLayer);
        }
    }
}
