/*
 * Describes one weighted beast entry in a biome, which names up to four identities by element,
 * each with its own weight.
 */
using UnityEngine;

namespace BeastBreaker.Data
{
    [System.Serializable]
    public class BiomeBeastData
    {
        [Header("Identities")]
        public BeastIdentity shardIdentity;
        public BeastIdentity growthIdentity;
        public BeastIdentity forgeIdentity;
        /// <summary>
        /// AvatarData.areArcaneBeastsAvailable becomes true as soon as any biome entry sets this.
        /// </summary>
        public BeastIdentity arcaneIdentity;
        public int weight = 1;
        
        [Header("Element Weights")]
        public int shardWeight = 1;
        public int growthWeight = 1;
        public int forgeWeight = 1;
        public int arcaneWeight = 1;
        
        [Header("Deprecated")]
        public int minRenownLevel = 1;
    }
}
