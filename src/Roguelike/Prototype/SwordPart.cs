/*
 * Sword weapon part with a working save path. SwordPartSave maps saved data back to the SwordPart
 * type. The untyped WriteTo and LoadFrom cast their argument and call the typed versions. Loading
 * restores the upgrade flag, definition and durability, and then instantiates abilities.
 * Enhancements, modifiers and abilities are not saved, and only hilt parts accept enhancements.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.Resources;
using BeastBreaker.Roguelike.Prototype.Abilities;
using Unity.Properties;
using Galnefen.AssetManagement;
using Galnefen.State;

namespace BeastBreaker.Roguelike.Prototype
{
    [Serializable]
    [GeneratePropertyBag]
    public class SwordPartSave : WeaponPartSave, ISaveData
    {
        /// <summary>
        /// Tells the state system which runtime type to construct for this save.
        /// </summary>
        public Type GetGameStateType()
        {
            return typeof(SwordPart);
        }
    }

    public class SwordPart : WeaponPart<SwordPartDefinition, SwordAbility, SwordPartSlot>, IGameStateData<SwordPartSave>
    {
        public override SwordPartSlot slot => typedDefinition.slot;

        /// <summary>
        /// Used when loading: no definition or abilities exist until LoadFrom completes.
        /// </summary>
        public SwordPart() {}

        public SwordPart(SwordPartDefinition definition) : base(definition) { }

        public override void WriteTo(object saveData)
        {
            // The as-cast gives null for any other save type, and the typed method then fails when
            // it writes fields.
            WriteTo(saveData as SwordPartSave);
        }

        public override async Task LoadFrom(object saveData, GroupedAssetManager assetManager)
        {
            await LoadFrom(saveData as SwordPartSave, assetManager);
        }

        public override Type GetSaveDataType()
        {
            return typeof(SwordPartSave);
        }

        /// <summary>
        /// Only the Hilt slot accepts enhancements. For other slots GetTooltipMods returns an empty
        /// map.
        /// </summary>
        public override bool canEnhance => slot == SwordPartSlot.Hilt;

        public void WriteTo(SwordPartSave saveData)
        {
            saveData.definition = definition.address;
            saveData.isUpgraded = isUpgraded;
            // Creates the nested durability save when the caller supplies a fresh object.
            saveData.durability ??= new ResourceSave();
            durability.WriteTo(saveData.durability);
        }

        /// <summary>
        /// The definition must be loaded before InitAbilities, which reads its prefabs through
        /// typedDefinition. Each load creates new ability instances.
        /// </summary>
        public async Task LoadFrom(SwordPartSave saveData, GroupedAssetManager assetManager)
        {
            isUpgraded = saveData.isUpgraded;
            definition = await assetManager.Load<UnityEngine.Object>(saveData.definition) as SwordPartDefinition;
            await durability.LoadFrom(saveData.durability, assetManager);
            InitAbilities();
        }
    }
}
