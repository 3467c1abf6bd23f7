/*
 * Defines the run inventory (equipped weapons, side weapons, consumables, relics and enhancements)
 * and its save shape. An empty slot is a null entry, so freeWeaponSlot and freeConsumableSlot give
 * the index of the first null entry in their list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Properties;
using Galnefen;
using Galnefen.State;

namespace BeastBreaker.Roguelike.Prototype
{
    [Serializable]
    [GeneratePropertyBag]
    public class InventoryStateSave
    {
        public List<WeaponPartSave> equippedWeapons;
        public List<WeaponPartSave> sideWeapons;
        public List<ConsumableSave> consumables;
        public List<RelicSave> relics;
        public List<EnhancementSave> enhancements;
    }

    [Serializable]
    public class InventoryState : GameStateData<InventoryStateSave>
    {
        public VoList<WeaponPart> equippedWeapons = new VoList<WeaponPart>();
        public VoList<WeaponPart> sideWeapons = new VoList<WeaponPart>();
        public VoList<Consumable> consumables = new VoList<Consumable>();
        public VoList<Relic> relics = new VoList<Relic>();
        public List<Enhancement> enhancements = new List<Enhancement>();

        /// <summary>
        /// Equipped weapons come first, then side weapons, and null slots are included.
        /// </summary>
        public IEnumerable<WeaponPart> allWeapons => equippedWeapons.Concat(sideWeapons);

        public int freeWeaponSlot => equippedWeapons.IndexOf(null);
        public int freeConsumableSlot => consumables.IndexOf(null);
    }
}
