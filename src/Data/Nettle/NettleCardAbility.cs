/*
 * Base component for a card's behaviour: it keeps the card set by Initialize, and its Execute only
 * logs the card's name.
 */
using System.Threading.Tasks;
using UnityEngine;

namespace Data.Nettle
{
	public class NettleCardAbility : MonoBehaviour
	{
		private NettleCard card;
		
		public void Initialize(NettleCard card)
		{
			this.card = card;
		}
		
		public virtual async Task Execute()
		{
			Debug.Log("Using Nettle card " + card.displayName);
		}
	}
}
