/*
 * Builds a layer mask from a list of add and remove modifiers and recomputes it whenever a
 * modifier is added or removed. For each layer, the modifier with the highest priority decides
 * whether the layer is in the mask. On equal priority the first one in the list wins. Layers that
 * no modifier mentions stay out of the mask.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker
{
    public class CollisionValue
    {
        public LayerMask layerMask { get; private set; }

        public void AddModifier(CollisionModifier mod)
        {
            modifiers.Add(mod);
            RecalculateLayerMask();
        }

        public void RemoveModifier(CollisionModifier mod)
        {
            modifiers.Remove(mod);
            RecalculateLayerMask();
        }

        List<CollisionModifier> modifiers = new List<CollisionModifier>();

        private void RecalculateLayerMask()
        {
            Dictionary<GameLayer, LayerMath> dic = new Dictionary<GameLayer, LayerMath>();

            foreach (CollisionModifier mod in modifiers)
            {
                var enabled = mod.type == CollisionModifier.Type.Add;

                foreach (GameLayer layer in mod.layers)
                {
                    if (!dic.ContainsKey(layer))
                    {
                        dic[layer] = new LayerMath();
                    }

                    // For example, an Add at priority 1 and a Remove at priority 5 on the same
                    // layer leave it out of the mask, whatever their order.
                    if (mod.priority > dic[layer].priority)
                    {
                        dic[layer].enabled = enabled;
                        dic[layer].priority = mod.priority;
                    }
                }
            }

            List<string> layerNames = new List<string>();
            foreach (var layer in dic)
            {
                if (layer.Value.enabled)
                {
                    layerNames.Add(LayerMask.LayerToName((int)layer.Key));
                }
            }

            layerMask = LayerMask.GetMask(layerNames.ToArray());
        }

        private class LayerMath
        {
            public bool enabled = false;
            public int priority = int.MinValue;
        }

    }
}
