/*
 * Loads every TooltipData asset with the "TooltipData" label and looks up tooltip details by asset
 * name. Init must finish before GetTooltip is used.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityAsync;
using BeastBreaker.Data;

namespace BeastBreaker.Shared {
    public class TooltipManager {
        private List<TooltipData> allTooltips;

        public async Task Init() {
            var handle = Addressables.LoadAssetsAsync<TooltipData>("TooltipData", null);
            await handle.Task;
            allTooltips = handle.Result as List<TooltipData>;
        }

        /// <summary>
        /// Linear, case-sensitive match on the asset name; returns null when none matches.
        /// </summary>
        public TooltipDetail GetTooltip(string id) {
            foreach (var tooltip in allTooltips) {
                if (tooltip.name.Equals(id))
                    return tooltip.details;
            }

            return null;
        }
    }
}
