/*
 * Answers battle queries about motes: how many a beast of a given level drops, which mote types it
 * drops in a biome, and the SparkData for each mote type. Amount and type queries choose between
 * the standard assets and the NGP assets by the isNewGamePlus flag. Type queries return an empty
 * list, rather than reaching the rates asset, for beasts that drop nothing or have a zero species
 * or biome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BeastBreaker.Data
{
    [CreateAssetMenu(menuName = "Beast Breaker/Mote Data Lookup")]
    public class MoteDataLookup : ScriptableObject
    {
        /// <summary>
        /// Standard and NGP sources come in matching pairs: one for mote types, one for amount by
        /// level.
        /// </summary>
        [SerializeField] MoteDropRatesData moteDropRatesData;
        [SerializeField] LinearTable moteDropAmountTable;
        [SerializeField] MoteDropRatesData moteDropRatesDataNGP;
        [SerializeField] LinearTable moteDropAmountTableNGP;

        [Serializable]
        class MoteAndData
        {
            public Mote mote;
            public SparkData data;
        }

        [SerializeField] List<MoteAndData> motes;

        public int GetMoteDropAmount(int beastLevel, bool isNewGamePlus)
        {
            // The beast level is the lookup key into the chosen table.
            return isNewGamePlus ? moteDropAmountTableNGP.GetValue(beastLevel) : moteDropAmountTable.GetValue(beastLevel);
        }

        public SparkData GetMoteData(Mote mote)
        {
            // First throws if the mote has no entry, so every mote type that can drop needs a row
            // in motes.
            return motes.First(x => x.mote == mote).data;
        }

        public List<Mote> GetDroppedMoteTypes(BiomeData biome, BeastData beast, bool isNewGamePlus)
        {
            // Unwraps the BeastData to its identity so both overloads share one path.
            return GetDroppedMoteTypes(biome, beast.identity, isNewGamePlus);
        }

        public List<Mote> GetDroppedMoteTypes(BiomeData biome, BeastIdentity beast, bool isNewGamePlus)
        {
            if(!beast.dropsMotes)
			{
                return new List<Mote>();
			}

            // The rates asset throws on a zero species or biome. Returning an empty list with a
            // warning here lets the battle continue without drops instead.
            if ((int)beast.species == 0)
            {
                Debug.LogWarning("Beast data " + beast.displayName + " has a species of \"None\"! No motes will be dropped");
                return new List<Mote>();
            }

            if((int)biome.biome == 0)
            {
                Debug.LogWarning("Biome data " + biome.displayName + " has a biome enum of \"None\"! No motes will be dropped");
                return new List<Mote>();
            }

            // Reached only for a beast that drops motes and has non-zero species and biome values.
            return isNewGamePlus ? moteDropRatesDataNGP.GetDroppedMoteTypes(biome, beast) : moteDropRatesData.GetDroppedMoteTypes(biome, beast);
        }
    }
}
