/*
 * Passive effect that adds recurring bonus tiles of one prefab to the battle beast at the start of
 * each battle. It removes the same prefab and amount at the end. Both hooks do their work
 * synchronously and return completed tasks.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Beasts.Battle;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Data;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Roguelike.Prototype
{
    public class BonusTileEffect : PassiveEffect
    {
        readonly List<BeastScale> scales = new ();
        [SerializeField] TileModifier tileModifierPrefab;
        [SerializeField] int amount = 1;

        public override Task OnStartBattle()
        {
            VoSingleton<FightManager>.I.beast.AddRecurringBonusTiles(tileModifierPrefab, amount);
            return Task.CompletedTask; 
        }

        public override Task OnEndBattle()
        {
            // Passes the same prefab and amount as the add, so the two calls undo each other.
            VoSingleton<FightManager>.I.beast.RemoveRecurringBonusTiles(tileModifierPrefab, amount);
            return Task.CompletedTask; 
        }
    }
}
