/*
 * Shows a list of sparks one at a time in a view, keeping game input blocked for the whole
 * sequence. Each spark is set, opened, held until any input arrives, and closed before the next
 * one starts.
 */
using System.Threading.Tasks;
using Galnefen;
using Galnefen.Localization;
using BeastBreaker.Data;
using BeastBreaker.Roguelike.Prototype;
using System.Collections.Generic;
using BeastBreaker.Player;
using BeastBreaker.Shared;
using UnityEngine;
using UnityAsync;

namespace BeastBreaker.UI.Crafting
{
    public class DiscoverSparkController : MonoBehaviour
    {
        public DiscoverSparkView view;
        public Canvas canvas;

        private void Awake()
        {
            canvas.worldCamera = Camera.main;
        }

        public async Task PlayDiscoveryFanfare(List<SparkData> sparks)
        {
            // The disable request is removed only after the last spark closes, so input stays
            // blocked between sparks; an empty list adds and removes it at once.
            GalnefenInput.I.AddDisableRequest();

            foreach(var spark in sparks)
            {
                view.SetSpark(spark);

                await view.Open();

                await view.WaitForAnyInput();

                await view.Close();
            }
            
            GalnefenInput.I.RemoveDisableRequest();

        }
    }
}
