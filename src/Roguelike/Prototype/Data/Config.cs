/*
 * Serializable settings; currently only the number of relic options.
 */
using System;
using UnityEngine;
namespace BeastBreaker.Roguelike.Prototype.Data{
    [Serializable]
    public class Config {
        [Header("Activities")]
        public int numRelicOptions = 2;
    }
}
