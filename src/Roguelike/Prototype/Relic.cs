/*
 * Runtime relic owned by the player. It wraps a RelicDefinition and a Resource counter,
 * currentValue, and owns one instance of the definition's passive prefab when there is one. Equip,
 * Unequip and the battle triggers forward to that Passive and do nothing without it. As an
 * IDamageDealer it reports its display name. Saves hold the definition address and the counter,
 * and LoadFrom rebuilds the passive afterwards.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.Resources;
using BeastBreaker.Roguelike.Prototype.Data;
using Unity.Properties;
using UnityEngine;
using Galnefen.AssetManagement;
using UnityEngine.AddressableAssets;
using Galnefen.State;
using Object = UnityEngine.Object;

namespace BeastBreaker.Roguelike.Prototype
{
    /// <summary>
    /// Persisted relic data: the definition address plus the counter's own save form.
    /// </summary>
    [Serializable]
    [GeneratePropertyBag]
    public class RelicSave
    {
        public ResourceSave currentValue;
        public string definition;
    }
    
    public class Relic : BaseGameStateData<RelicSave>, IDisposable, IDamageDealer
    {
        /// <summary>
        /// Saved and loaded with the relic, and not read anywhere else in this class.
        /// </summary>
        public Resource currentValue = new Resource(0, -1);
        public RelicDefinition definition;

        public string displayName => definition.displayName;
        public AssetReferenceSprite icon => definition.icon;
        public string description => definition.description;
        public RelicRarity rarity => definition.rarity;
        public int shopCost => definition.shopCost;

        public Passive passiveEffect { get; private set; }

        public string damageDealerName => displayName;
        /// <summary>
        /// Reads the definition's displayValue flag.
        /// </summary>
        public bool doDisplayValue => definition.displayValue;

        /// <summary>
        /// Used when loading: definition and passive stay null until LoadFrom.
        /// </summary>
        public Relic() {}

        public Relic(RelicDefinition definition)
        {
            this.definition = definition;
            InitPassiveEffect();
        }
        
        /// <summary>
        /// Instantiates the passive, hands it this relic (which reaches every effect), and keeps it
        /// alive across scene loads. Dispose is what destroys it.
        /// </summary>
        protected void InitPassiveEffect()
        {
            if (definition.passivePrefab != null)
            {
                passiveEffect = Object.Instantiate(definition.passivePrefab);
                passiveEffect.SetRelic(this);
                Object.DontDestroyOnLoad(passiveEffect);
            }
        }

        public void Equip()
        {
            passiveEffect?.Apply();
        }

        public void Unequip()
        {
            passiveEffect?.Unapply();
        }

        /// <summary>
        /// A relic with no passive returns a completed task, so callers can await every relic the
        /// same way.
        /// </summary>
        public async Task TriggerStartOfBattleEffects()
        {
            if (passiveEffect != null) await passiveEffect.OnStartBattle();
        }

        public async Task TriggerEndOfBattleEffects()
        {
            if (passiveEffect != null) await passiveEffect.OnEndBattle();
        }

        /// <summary>
        /// Destroys the passive's whole GameObject. Later calls find null and do nothing.
        /// </summary>
        public void Dispose()
        {
            if (passiveEffect != null)
            {
                Object.Destroy(passiveEffect.gameObject);
                passiveEffect = null;
            }
        }
        
        public override void WriteTo(RelicSave saveData)
        {
            saveData.definition = definition.address;
            // Creates the nested save object if the caller passed a fresh RelicSave, so the
            // counter always has somewhere to write.
            saveData.currentValue ??= new ResourceSave();
            currentValue.WriteTo(saveData.currentValue);
        }

        /// <summary>
        /// Order matters: the definition must be loaded before InitPassiveEffect reads its prefab.
        /// The as-cast yields null for a non-RelicDefinition asset.
        /// </summary>
        public override async Task LoadFrom(RelicSave saveData, GroupedAssetManager assetManager)
        {
            definition = await assetManager.Load<Object>(saveData.definition) as RelicDefinition;
            await currentValue.LoadFrom(saveData.currentValue, assetManager);
            InitPassiveEffect();
        }
    }
}
