/*
 * Runtime enhancement that is attached to a weapon part. It wraps an EnhancementDefinition and,
 * when the definition has a behavior prefab, owns one scene instance of that prefab. Equip and
 * Unequip keep the part's enhancement list and the behavior's effects in step. Saving stores only
 * the definition's address. LoadFrom rebuilds the definition and a fresh behavior, but not the
 * equipped part.
 */
using System;
using System.Threading.Tasks;
using Unity.Properties;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Galnefen.AssetManagement;
using Galnefen.State;

namespace BeastBreaker.Roguelike.Prototype
{
    /// <summary>
    /// Persisted form of an Enhancement, holding only the definition asset's address.
    /// </summary>
    [Serializable]
    [GeneratePropertyBag]
    public class EnhancementSave
    {
        public string definition;
    }

    public class Enhancement : BaseGameStateData<EnhancementSave>, IDisposable
    {
        public EnhancementDefinition definition;

        public string displayName => definition.displayName;
        public AssetReferenceSprite icon => definition.icon;
        public string description => definition.description;
        public EnhancementBehavior behavior { get; private set; }

        public WeaponPart weaponPart { get; private set; }

        /// <summary>
        /// Used when loading: definition and behavior stay null until LoadFrom runs.
        /// </summary>
        public Enhancement() {}

        public Enhancement(EnhancementDefinition definition)
        {
            this.definition = definition;
            InitBehavior();
        }
        
        /// <summary>
        /// Creates the behavior instance, links it back to this enhancement and keeps it alive
        /// across scene loads. A definition with no behavior prefab leaves behavior null, and the
        /// null-conditional calls in Equip and Unequip then skip it.
        /// </summary>
        protected void InitBehavior()
        {
            if (definition.behaviorPrefab != null)
            {
                behavior = UnityEngine.Object.Instantiate(definition.behaviorPrefab);
                behavior.SetEnhancement(this);
                UnityEngine.Object.DontDestroyOnLoad(behavior);
            }
        }

        /// <summary>
        /// Records the part first, then adds this to the part's list, so effects that run in Apply
        /// already see the enhancement attached.
        /// </summary>
        public void Equip(WeaponPart weaponPart)
        {
            this.weaponPart = weaponPart;
            weaponPart.AddEnhancement(this);
            behavior?.Apply(weaponPart);
        }

        /// <summary>
        /// A mismatch with the recorded part is only logged: the field is still cleared and the
        /// given part is still used for removal and Unapply.
        /// </summary>
        public void Unequip(WeaponPart weaponPart)
        {
            if (weaponPart != this.weaponPart) Debug.LogError("Unequipping Enhancement from wrong weapon part?");
            this.weaponPart = null;
            weaponPart.RemoveEnhancement(this);
            behavior?.Unapply(weaponPart);
        }

        /// <summary>
        /// Destroys the behavior's whole GameObject, not just the component. Repeat calls do
        /// nothing once behavior is null.
        /// </summary>
        public void Dispose()
        {
            if (behavior != null)
            {
                UnityEngine.Object.Destroy(behavior.gameObject);
                behavior = null;
            }
        }
        
        public override void WriteTo(EnhancementSave saveData)
        {
            saveData.definition = definition.address;
        }

        /// <summary>
        /// The loaded asset is cast with as, so an asset of any other type leaves definition null
        /// before InitBehavior reads it.
        /// </summary>
        public override async Task LoadFrom(EnhancementSave saveData, GroupedAssetManager assetManager)
        {
            definition = await assetManager.Load<UnityEngine.Object>(saveData.definition) as EnhancementDefinition;
            InitBehavior();
        }
    }
}
