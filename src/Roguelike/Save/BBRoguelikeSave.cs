/*
 * Serializable save record holding the current scene and its state object, plus companion, snail
 * and vegetable data. numSnails starts at -1 and the list starts empty.
 */
using System;
using System.Collections.Generic;
using BeastBreaker.Data;
using Unity.Properties;
using Galnefen.SaveSystem;

namespace BeastBreaker.Roguelike.Save
{
    [Serializable, GeneratePropertyBag]
    public class BBRoguelikeSave : VoSave
    {
        public SceneID scene;
        /// <summary>
        /// Typed as object, so whatever state a scene has can be stored here.
        /// </summary>
        public object sceneState;

        public string favoriteCompanion;
        public int numSnails = -1;
        public List<string> unlockedCompanions = new();
        public VegetableData favoriteVegetable = new VegetableData();
    }
}
