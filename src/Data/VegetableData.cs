/*
 * Serializable pairing of a name and a tastiness score, which defaults to -1. Clone returns a new
 * object with both fields copied.
 */
using System;

namespace BeastBreaker.Data
{
    [Serializable]
    public class VegetableData : ICloneable
    {
        public string commonName;

        public int tastiness = -1;

        public object Clone()
        {
            return new VegetableData
            {
                commonName = this.commonName,
                tastiness = this.tastiness
            };
        }
    }
}
