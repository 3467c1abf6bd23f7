/*
 * Hammer weapon part whose slot comes from its HammerPartDefinition. Because canEnhance is false,
 * GetTooltipMods returns an empty map for it even when enhancements are in its list.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;
using Galnefen.AssetManagement;
using Galnefen.State;
using Debug = FMOD.Debug;
using Object = UnityEngine.Object;

namespace BeastBreaker.Roguelike.Prototype
{
    public class HammerPart : WeaponPart<HammerPartDefinition, HammerAbility, HammerPartSlot>
    {
        public override HammerPartSlot slot => typedDefinition.slot;
        public override bool canEnhance => false;
        /// <summary>
        /// Chains to the generic constructor, which sets durability and instantiates the ability
        /// prefabs.
        /// </summary>
        public HammerPart(HammerPartDefinition definition) : base(definition) { }
        
        public override void WriteTo(object saveData)
        {
            throw new NotImplementedException();
        }

        public override async Task LoadFrom(object saveData, GroupedAssetManager assetManager)
        {
            throw new NotImplementedException();
        }

        public override Type GetSaveDataType()
        {
            throw new NotImplementedException();
        }
    }
}
