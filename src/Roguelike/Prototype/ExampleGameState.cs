/*
 * Serializable game-state data built on GameStateData over the roguelike save type and the asset
 * group enum, holding a scene id, nested scene state, companions, a snail count and a vegetable.
 * The companion fields are tagged with the Global asset group.
 */
using BeastBreaker.Data;
using System.Collections.Generic;
using UnityEngine;
using Galnefen.State;

using BeastBreaker.AssetManagement;

namespace BeastBreaker.Roguelike.Prototype
{
    [System.Serializable]
    public class ExampleGameState : GameStateData<Roguelike.Save.BBRoguelikeSave, BBAssetGroup>
    {
        public SceneID scene;
        public IGameStateData sceneState;
        
        [AssetGroup(BBAssetGroup.Global)]
        public CompanionData favoriteCompanion;
        
        public int numSnails = -1;
        [AssetGroup(BBAssetGroup.Global)]
        public List<CompanionData> unlockedCompanions = new List<CompanionData>();
        
        public VegetableData favoriteVegetable = new VegetableData();
        
        /// <summary>
        /// Passes the shared toolbox's asset manager to the two-argument LoadFrom overload and
        /// returns that task unawaited.
        /// </summary>
        public System.Threading.Tasks.Task LoadFrom(Roguelike.Save.BBRoguelikeSave saveData)
        {
            return LoadFrom(saveData, BBToolbox.I.assetManager);
        }
    }
}
