/*
 * Authoring asset for one Nettle card: text, rarity, icon reference and an ability prefab that
 * NettleCard clones at runtime. The run-ender flag makes NettleDeck keep the card at the bottom
 * after shuffling.
 */
using BeastBreaker.Roguelike.Prototype.Data;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Galnefen.AssetManagement;

namespace Data.Nettle
{
	[CreateAssetMenu(fileName = "NettleCardDef", menuName = "Beast Breaker/Roguelike/Prototype/Nettle Card")]
	public class NettleCardDefinition : AddressableScriptableObject
	{
		public string                displayName;
		public string                effectDescription;
		public bool                  isRunEnder;
		public NettleCardRarity      rarity;
		public AssetReferenceSprite  icon;
		public NettleCardAbility     ability;
	}
}
