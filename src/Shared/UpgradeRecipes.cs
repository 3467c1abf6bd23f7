/*
 * An asset that lists equipment upgrade recipes, each being an equipment reference with its spark
 * costs. Init requests the equipment and spark assets for every recipe into the Global asset
 * group, and each load's callback fills the matching runtime field. FindMatch then finds a recipe
 * by those loaded equipment objects.
 */
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using BeastBreaker.Data.Equipment;
using System;
using System.Linq;
using UnityEngine;

namespace BeastBreaker.Shared {
    [CreateAssetMenu(menuName = "Beast Breaker/Upgrade Recipes", order = 0)]
    public class UpgradeRecipes : ScriptableObject {

        [Serializable]
        public class Recipe {
            public SparkCost[] sparkCosts;
            public AssetReferenceEquipment equipmentRef;
            /// <summary>
            /// Runtime-only, filled by Init's load callback and not saved into the asset.
            /// </summary>
            [NonSerialized] public LegacyEquipment equipment;
        }

        [Serializable]
        public class SparkCost {
            public AssetReferenceSparkData sparkRef;
            public int amount;
            [NonSerialized] public SparkData spark;
        }

        public TextAsset csvSource;
        public Recipe[] recipes;

        public void Init() {
            foreach (Recipe recipe in recipes) {
                BBAssetManager.I.Load(
                    recipe.equipmentRef,
                    delegate (LegacyEquipment asset) {
                        recipe.equipment = asset;
                    },
                    BBAssetGroup.Global,
                    $"equipment data for recipe in \"{name}\" upgrade recipes"
                    );
                // Costs are loaded per recipe, each into the SparkCost entry captured by its
                // callback.
                foreach (SparkCost sparkCost in recipe.sparkCosts) {
                    BBAssetManager.I.Load(
                        sparkCost.sparkRef,
                        delegate (SparkData asset) {
                            sparkCost.spark = asset;
                        },
                        BBAssetGroup.Global,
                        $"spark data for recipe cost in \"{name}\" upgrade recipes"
                        );
                }
            }

        }

        public Recipe FindMatch(LegacyEquipment baseEquipment) {
            // Compares by reference against the loaded equipment and returns null if no recipe
            // matches.
            return recipes.FirstOrDefault((x) => x.equipment == baseEquipment);
        }

    }

}
