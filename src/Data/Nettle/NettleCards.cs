/*
 * Runtime card built from a NettleCardDefinition and saved as nothing but that definition's
 * address. Either the definition constructor, or the parameterless constructor followed by
 * LoadFrom, sets the definition and then clones its ability. The display properties and ability
 * are unusable until one of these paths has run. Dispose destroys the cloned ability's GameObject.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.Roguelike.Prototype.Data;
using Unity.Properties;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Galnefen;
using Galnefen.AssetManagement;
using Galnefen.State;

namespace Data.Nettle
{
	[System.Serializable]
	[GeneratePropertyBag]
	public class NettleCardSave
	{
		public string definition;
	}
	
	public class NettleCard : BaseGameStateData<NettleCardSave>, IDisposable
	{
		private NettleCardDefinition definition;
		
		public string                displayName     => definition.displayName;
		public string                effectDescription =>definition.effectDescription;
		public AssetReferenceSprite  icon              => definition.icon;
		public bool                  isRunEnder        => definition.isRunEnder;
		public NettleCardAbility     ability           { get; private set; }
		
		/// <summary>
		/// Used before LoadFrom; the card has no definition until that load completes.
		/// </summary>
		public NettleCard() { }

		public NettleCard(NettleCardDefinition definition)
		{
			this.definition = definition;
			
			InitAbility();
		}

		private void InitAbility()
		{
			if (definition.ability == null)
			{
				Debug.LogWarning("NettleCard " + displayName + " does not have an ability!");
				return;
			}
			
			// Each card gets its own clone, linked back to it and kept across scene loads, which
			// is why Dispose has to destroy it.
			ability = UnityEngine.Object.Instantiate(definition.ability);
			ability.Initialize(this);
			UnityEngine.Object.DontDestroyOnLoad(ability);
		}

		public override void WriteTo(NettleCardSave saveData)
		{
			saveData.definition = definition.address;
		}

		public override async Task LoadFrom(NettleCardSave saveData, GroupedAssetManager assetManager)
		{
			// The address must resolve to a NettleCardDefinition, because any other asset leaves
			// definition null before InitAbility reads it.
			var def = await assetManager.Load<UnityEngine.Object>(saveData.definition);
			definition = def as NettleCardDefinition;
			
			InitAbility();
		}

		public void Dispose()
		{
			if (ability != null)
			{
				GameObject.Destroy(ability.gameObject);
			}
		}
	}
}
