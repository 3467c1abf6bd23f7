/*
 * Passive effect that, while a battle runs, spawns a new bonus tile on the beast each time one is
 * triggered, passing the triggered tile's modifier prefab and 1.
 */
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Battle;
using BeastBreaker.Battle.TileModifiers;
using System.Threading.Tasks;

namespace BeastBreaker.Roguelike.Prototype
{
    public class RespawnBonusTileEffect : PassiveEffect
    {
        public override async Task OnStartBattle()
        {
            FightManager.I.beast.onBonusTileTriggered += OnBonusTileTriggered;
        }
        
        public override async Task OnEndBattle()
        {
            FightManager.I.beast.onBonusTileTriggered -= OnBonusTileTriggered;
        }
        
        public async Task OnBonusTileTriggered(BeastBreakable beastPart, TileModifier tileModifierPrefab)
        {
            // The spawn call is not awaited, so the handler returns right after requesting it.
            FightManager.I.beast.SpawnBonusTile(tileModifierPrefab, 1);
        }
    }
}
