/*
 * Pairs the battle part of the game state with its save form. The live state holds beast identity
 * references, while the save data holds them as strings. Both keep the same victory counter,
 * starting at -1, and the same vegetable data.
 */
using System;
using System.Collections.Generic;
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using BeastBreaker.Roguelike.Save;
using Unity.Properties;
using UnityEngine;
using Galnefen.State;

namespace BeastBreaker.Roguelike.Prototype
{
    [Serializable]
    public class BattleGameState : GameStateData<BattleSaveData, BBAssetGroup>
    {
        /// <summary>
        /// Tagged with the Battle asset group, as are the unlocked beasts.
        /// </summary>
        [AssetGroup(BBAssetGroup.Battle)]
        public BeastIdentity rivalBeast;
        public int numVictories = -1;
        
        [AssetGroup(BBAssetGroup.Battle)]
        public List<BeastIdentity> unlockedBeasts = new();
        public VegetableData rivalVegetable = new VegetableData();
    }
    
    [Serializable, GeneratePropertyBag]
    public class BattleSaveData : SaveData<BattleGameState>
    {
        public string rivalBeast;
        public int numVictories = -1;
        public List<string> unlockedBeasts = new List<string>();
        public VegetableData rivalVegetable = new VegetableData();
    }
}
