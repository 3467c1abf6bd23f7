/*
 * A named counter whose runtime value is not serialized, so it reads 0 until Reset copies
 * baseValue into it.
 */
using System;
using UnityEngine;

namespace BeastBreaker.Data
{
    [Serializable]
    public class LegacyAbilityCounter
    {
        public string id;
        public int baseValue;
        public int value { get; set; }

        public void Reset() => value = baseValue;
    }
}
