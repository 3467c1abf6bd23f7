/*
 * Rebuilds the current beast's bonus tiles in place: it clears them all, then spawns the same set
 * again.
 */
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Player.Abilities.Events;
using BeastBreaker.Records;
using BeastBreaker.Roguelike.Prototype.Abilities;

namespace BeastBreaker.Player.Abilities.Effects
{
    public class RespawnAllBonusTiles : UniversalBattleAbilityEffect
    {
        protected override async Task Execute()
        {
            var beast = FightManager.I.beast;
            // The clear must come first, because it returns the tiles that are then respawned.
            var bonusTiles = beast.ClearBonusTiles();
            // ToArray copies the cleared tiles into an array before spawning them.
            beast.SpawnBonusTiles(bonusTiles.ToArray());
        }
    }
}
