/*
 * Deck of Nettle cards whose save record names NettleDeck as its runtime type. Shuffling uses the
 * base deck and then returns the run-ender card to the bottom.
 */
using System.Linq;
using BeastBreaker;
using Unity.Properties;
using UnityEngine;
using Galnefen.State;

namespace Data.Nettle
{
	[System.Serializable]
	[GeneratePropertyBag]
	public partial class NettleDeckSave : DeckSave<NettleCardSave>, ISaveData
	{
		public System.Type GetGameStateType()
		{
			return typeof(NettleDeck);
		}
	}
	
	public class NettleDeck : Deck<NettleCard, NettleDeckSave>
	{
		public NettleDeck() { }
		public NettleDeck(int randomness = 1) : base(randomness) { }
		public NettleDeck(System.Collections.Generic.IEnumerable<NettleCard> items, int randomness = 1) : base(items, randomness) { }

		public override void Shuffle()
		{
			base.Shuffle();
			
			// always put the run ender back at the bottom
			NettleCard runEnder = items.FirstOrDefault(x => x.isRunEnder);
			if (runEnder != null)
			{
				PutBackAtBottom(runEnder);
			}
		}
	}
}
