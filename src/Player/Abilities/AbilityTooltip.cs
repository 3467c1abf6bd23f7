/*
 * Serializable pairing of an ability trigger with multi-line text edited in the inspector.
 */
using BeastBreaker.Data;
using BeastBreaker.Player.Traits;
using UnityEngine;

namespace BeastBreaker.Player.Abilities
{
    [System.Serializable]
    public class AbilityTooltip
    {
        public AbilityTrigger trigger;
        [TextArea]
        public string text;
    }

}
