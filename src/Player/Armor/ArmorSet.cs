/*
 * Parents an armor set and its snail charms to an avatar and starts their effects. The set's own
 * ArmorEffect components are collected in Awake and started on the first EquipTo only. Snail
 * charms added with AddSnail are started by the next EquipTo, each exactly once. OnDestroy stops
 * the set's effects and every added snail.
 */
using System.Collections.Generic;

using UnityEngine;

using BeastBreaker.Data;
using BeastBreaker.Data.Equipment;

namespace BeastBreaker.Player.Armor
{
    public class ArmorSet : MonoBehaviour
    {
        public LegacyArmorSetData data;
        
        private readonly List<SnailCharm> snails = new List<SnailCharm>();

        private ArmorEffect[] effects;

        /// <summary>
        /// Guards against starting the set's effects twice when EquipTo runs again.
        /// </summary>
        private bool effectsStarted;

        /// <summary>
        /// Index of the first snail not yet started; snails below it have been started already.
        /// </summary>
        private int startedSnails;
        
        private void Awake()
        {
            effects = GetComponents<ArmorEffect>();
        }
        
        public void EquipTo(Avatar avatar)
        {
            transform.SetParent(avatar.transform);
            
            if (!effectsStarted)
            {
                foreach (var effect in effects)
                {
                    effect.avatar = avatar;
                    effect.StartListeners();
                }
                effectsStarted = true;
            }
            
            // Example: two snails start on the first equip and the counter becomes 2; a third
            // added later is the only one started by the next equip.
            for (; startedSnails < snails.Count; startedSnails++)
            {
                snails[startedSnails].StartListeners(avatar);
            }
        }
        
        private void OnDestroy()
        {
            foreach (var effect in effects)
            {
                effect.StopListeners();
            }
            
            foreach (var snail in snails)
            {
                snail.StopListeners();
            }
        }
        
        public void AddSnail(SnailCharm snailCharm)
        {
            // The charm is reparented so that it moves and is destroyed along with the set.
            snailCharm.transform.SetParent(transform);
            snails.Add(snailCharm);
        }
    }
}
