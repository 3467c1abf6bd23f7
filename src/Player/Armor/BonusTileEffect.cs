/*
 * Puts a tile modifier on up to amount random scales of the current beast each time the beast
 * finishes setup. The modifiers this effect placed on the previous setup are removed first, so
 * each setup starts from a clean set. Candidates are the beast's scales that are not popped and
 * carry no tile modifier. For example, amount 1 with 10 scales, 3 popped and 2 already modified
 * leaves 5 candidates, and one of them gets the modifier.
 */
using System.Threading.Tasks;

using UnityEngine;
using Galnefen;

using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Beasts.Parts;

namespace BeastBreaker.Player.Armor
{
    public class BonusTileEffect : ArmorEffect
    {
        [SerializeField] private int amount = 1;
        [SerializeField] private TileModifier tileModifierPrefab;
        
        /// <summary>
        /// The scales modified on the last setup, kept so the next setup can remove exactly those
        /// modifiers.
        /// </summary>
        private readonly System.Collections.Generic.List<BeastScale> scales = new System.Collections.Generic.List<BeastScale>();

        public override void StartListeners()
        {
            FightManager.I.beast.onPostSetup += OnPostSetup;
        }

        public override void StopListeners()
        {
            // Stopping is skipped when either the fight manager or its beast is null.
            if (FightManager.I != null && FightManager.I.beast != null)
            {
                FightManager.I.beast.onPostSetup -= OnPostSetup;
            }
        }
        
        private async Task OnPostSetup()
        {
            foreach (var scale in scales)
            {
                // Removes by the prefab's type, so any modifier of that type on the scale is
                // removed.
                scale.RemoveTileModifier(tileModifierPrefab.GetType());
            }
            
            scales.Clear();
            
            if (FightManager.I.beast.allScales.Count > 0)
            {
                var available = new System.Collections.Generic.HashSet<BeastScale>(FightManager.I.beast.allScales);
                available.ExceptWith(FightManager.I.beast.poppedScales);
                // Runs after the cleanup above, so scales this effect tagged on the last setup can
                // be picked again.
                available.RemoveWhere(x => x.tileModifierCount > 0);
                
                // available shrinks each pass, so the loop stops after amount picks or once no
                // free scale remains.
                for (int i = 0; i < amount && available.Count > 0; i++)
                {
                    var scale = available.PickRandom();
                    available.Remove(scale);
                    
                    scale.AddTileModifier(tileModifierPrefab);
                    scales.Add(scale);
                }
            }
        }
    }
}
