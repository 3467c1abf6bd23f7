/*
 * Rolls a beast's power as its dice total plus a flat bonus.
 */
using System;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.ProgressionPrototype.StsMapPrototype {
    
    [Serializable]
    public struct BeastStats {

        public int basePower;
        public Dice dice;

        public int Roll(bool isElite) {
            if (!isElite) {
                return dice.Roll() + basePower;
            }
            else {
                // Elites roll one extra die with the same sides before the bonus is added.
                return new Dice(dice.sides, dice.count + 1).Roll() + basePower;

            }
        }

    }

}
