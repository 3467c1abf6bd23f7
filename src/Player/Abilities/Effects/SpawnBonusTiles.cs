/*
 * Spawns bonus tiles of the configured bonus modifier on the current beast each time the ability
 * runs.
 */
using System.Threading.Tasks;
using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Player.Abilities.Events;
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class SpawnBonusTiles : UniversalBattleAbilityEffect
    {
        public BaseBonusModifier bonusTile;

        public AbilityVariableReference amount = new AbilityVariableReference(1);
        
        protected override async Task Execute()
        {
            // The count is read from the variable's current value at execution time, so a changed
            // variable changes how many tiles spawn.
            FightManager.I.beast.SpawnBonusTile(bonusTile, amount.currentValue);
        }
    }
}
