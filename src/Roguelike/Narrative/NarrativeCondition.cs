/*
 * One serializable check on a narrative bucket. The controller passes it when the checked fact
 * (the node is unlocked, or the current tier equals tierNumber) equals isTrue.
 */
using System;

namespace BeastBreaker.Roguelike.Narrative
{
    [Serializable]
    public class NarrativeCondition
    {
        public Type type;
        [ShowIfEnum("type", nameof(Type.MindmapNodeUnlocked))]
        public string node;
        [ShowIfEnum("type", nameof(Type.OnTier))]
        public int tierNumber = 1;

        /// <summary>
        /// Set this to false to invert the check.
        /// </summary>
        public bool isTrue = true; 

        public enum Type
        {
            None,
            MindmapNodeUnlocked,
            OnTier
        }
    }
}
