/*
 * Maps sets of sparks to crafting recipes held in an asset. Init must run first: through the
 * global asset group, it loads the spark data and equipment that each recipe names by reference
 * and has not yet loaded, with all loads running at once. FindMatch then compares the sparks it is
 * given, as a set, with each recipe's loaded sparks.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using UnityEngine;
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using BeastBreaker.Data.Equipment;

namespace BeastBreaker.Shared {
    [CreateAssetMenu(menuName = "Beast Breaker/Crafting Recipes")]
    public class CraftingRecipes : ScriptableObject {
        public TextAsset csvSource;
        public Recipe[] recipes;

        /// <summary>
        /// A recipe whose sparks or equipment are already set is skipped, so calling Init again
        /// starts no new loads for it; the index only labels the load.
        /// </summary>
        public async Task Init() {
            List<Task> tasks = new List<Task>();
            for (int i = 0; i < recipes.Length; i++) {
                var recipe = recipes[i];
                if (recipe.sparks == null)
                    tasks.Add(LoadSparks(recipe, i));
                if (recipe.equipment == null)
                    tasks.Add(LoadEquipment(recipe, i));
            }

            await Task.WhenAll(tasks);
        }

        private async Task LoadSparks(Recipe recipe, int index) {
            recipe.sparks = new List<SparkData>();

            List<Task<SparkData>> sparkTasks = new List<Task<SparkData>>();
            foreach (var sparkReference in recipe.sparkReferences)
                sparkTasks.Add(BBAssetManager.I.Load<SparkData>(sparkReference, BBAssetGroup.Global, $"spark data for recipe at index {index} in \"{name}\" crafting recipes"));

            // Results are added only after every load ends, in the order of sparkReferences.
            await Task.WhenAll(sparkTasks);
            foreach (Task<SparkData> task in sparkTasks)
                recipe.sparks.Add(task.Result);
        }

        private async Task LoadEquipment(Recipe recipe, int index) {
            LegacyEquipment equipment = await BBAssetManager.I.Load<LegacyEquipment>(recipe.equipmentReference, BBAssetGroup.Global, $"equipment data for recipe at index {index} in \"{name}\" crafting recipes");
            recipe.equipment = equipment;
        }

        /// <summary>
        /// Returns the first recipe, in array order, whose sparks equal the non-null arguments as a
        /// set, or null if none does; order and duplicates are ignored, so (A, null, B) matches
        /// sparks [B, A].
        /// </summary>
        public Recipe FindMatch(params SparkData[] sparks) {
            var sparkSet = new HashSet<SparkData>();
            return recipes.FirstOrDefault(x => {
                sparkSet.Clear();
                for (int i = 0; i < sparks.Length; i++) {
                    if (sparks[i] == null)
                        continue;

                    sparkSet.Add(sparks[i]);
                }
                return sparkSet.SetEquals(x.sparks);
            });
        }
    }
}
