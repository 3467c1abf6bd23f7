/*
 * Maps each biome and beast species pair to the list of mote types that pair drops. The BiomeData
 * and BeastData overloads reject nulls and then unwrap to the enum overload, which does the
 * lookup. A zero enum value throws. An unknown pair logs a warning and falls back to a fixed
 * three-mote list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker.Data
{
    public class MoteDropRatesData : ScriptableObject
    {
        [Serializable]
        public class MoteDropRate
        {
            public Biome biome;
            public BeastSpecies beast;
            public List<Mote> motes;
        }

        /// <summary>
        /// Entries are searched in order; nothing prevents two entries for the same pair.
        /// </summary>
        [SerializeField] List<MoteDropRate> dropRates;

        public List<Mote> GetDroppedMoteTypes(Biome biome, BeastSpecies beast)
        {
            // Zero is treated as None and is rejected outright; MoteDataLookup filters these cases
            // before calling.
            if((int)biome == 0)
            {
                throw new Exception("Biome enum passed to MoteDropRatesData.GetDropRates must not be None");
            }

            if ((int)beast == 0) 
            {
                throw new Exception("BeastSpecies enum passed to MoteDropRatesData.GetDropRates must not be None");
            }

            // A linear scan, so the first matching entry wins if a pair is duplicated.
            foreach (var dropRate in dropRates)
            {
                if (dropRate.biome == biome && dropRate.beast == beast)
                {
                    // Callers receive the stored list itself, so adding to it would change the
                    // asset's entry.
                    return dropRate.motes;
                }
            }

            Debug.LogWarning(string.Format("No mote drop data defined for {0} in {1}, please add an entry to Data/Look/MoteDropRatesData if this is a combination we should support", beast, biome));
            // The fallback builds a new list on each call, so every unmatched pair still drops
            // three mote types.
            return new List<Mote>() { Mote.Blossom, Mote.Placid, Mote.Howl };
        }

        public List<Mote> GetDroppedMoteTypes(BiomeData biome, BeastIdentity beast)
        {
            if(biome == null)
            {
                throw new Exception("BiomeData passed to MoteDropRatesData.GetDropRates must not be null");
            }

            if (beast == null)
            {
                throw new Exception("BeastIdentity passed to MoteDropRatesData.GetDropRates must not be null");
            }

            // Unwraps both wrappers to their enums and reuses the enum overload's checks.
            return GetDroppedMoteTypes(biome.biome, beast.species);
        }

        public List<Mote> GetDroppedMoteTypes(BiomeData biome, BeastData beast)
        {
            if (biome == null)
            {
                throw new Exception("BiomeData passed to MoteDropRatesData.GetDropRates must not be null");
            }

            if (beast == null)
            {
                throw new Exception("BeastData passed to MoteDropRatesData.GetDropRates must not be null");
            }

            // Delegates through the BeastIdentity overload, so that overload's null check also
            // applies to the identity.
            return GetDroppedMoteTypes(biome, beast.identity);
        }
    }
}
