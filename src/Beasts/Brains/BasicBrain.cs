/*
 * Declares a brain holding a serializable list of turn entries; the entry type declares no fields.
 */
using System.Collections.Generic;
using UnityEngine;
using Galnefen;
using BeastBreaker.Beasts.Tiles;
using Random = UnityEngine.Random;

namespace BeastBreaker.Beasts.Brains
{
    public class BasicBrain : BeastBrain
    {
        [System.Serializable]
        public class Turn
        {
        }

        public List<Turn> turnOrder;
    }
}
