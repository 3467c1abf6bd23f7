/*
 * Holds a mutable integer value that Reset returns to the serialized baseValue.
 */
using UnityEngine;

namespace BeastBreaker.Player.Abilities
{
    public class AbilityCounter : MonoBehaviour
    {
        public int baseValue = 0;
        public int value { get; set; }

        public void Reset()
        {
            value = baseValue;
        }
    }
}
