using UnityEngine;

using BeastBreaker.Data;
using BeastBreaker.Data.Equipment;

namespace BeastBreaker.Player.Armor
{
    /// <summary>
    /// Groups the ArmorEffect components on a charm's GameObject, collected in Awake.
    /// StartListeners binds each effect to the given avatar and starts it, and StopListeners stops
    /// each one. ArmorSet starts a charm once, through EquipTo, and stops it when the set is
    /// destroyed.
    /// </summary>
    public class SnailCharm : MonoBehaviour
    {
        public SnailCharmData data;
        
        private ArmorEffect[] effects;
        
        private void Awake()
        {
            effects = GetComponents<ArmorEffect>();
        }
        
        public void StartListeners(Avatar avatar)
        {
            foreach (var effect in effects)
            {
                effect.avatar = avatar;
                effect.StartListeners();
            }
        }
        
        public void StopListeners()
        {
            foreach (var effect in effects)
            {
                effect.StopListeners();
            }
        }
    }
}
