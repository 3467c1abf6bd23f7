/*
 * Base class for armor components that act on one avatar: the owning armor set or snail charm
 * assigns avatar and then calls StartListeners, and calls StopListeners when it is torn down.
 */
using UnityEngine;

using BeastBreaker.Data.Equipment;

namespace BeastBreaker.Player.Armor
{
    public abstract class ArmorEffect : MonoBehaviour
    {
        public Avatar avatar { get; set; }
        
        public abstract void StartListeners();
        public abstract void StopListeners();
    }
}
