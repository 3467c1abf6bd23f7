/*
 * Plain serializable snapshot of a resource's amounts, cap and limit flags.
 */
using System;
using Unity.Properties;

namespace BeastBreaker.Resources
{
    [Serializable, GeneratePropertyBag]
    public class ResourceSave
    {
        public int startAmount;
        public int amount;

        public int max;
        public bool canGoPastMax;
        public bool canGoNegative;
    }
}
