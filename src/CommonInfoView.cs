using System.Threading.Tasks;
using BeastBreaker.Resources;
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Roguelike.Prototype.Views;
using BeastBreaker.UI;
using BeastBreaker.Utilities.Extensions;
using UnityEngine;

namespace BeastBreaker
{
	public class CommonInfoView : BaseView<CommonInfoView.Data>
	{
		[SerializeField] private ResourceLabelView sparks;
		[SerializeField] private ResourceLabelView coins;
		[SerializeField] private RelicListView     relicList;

		private Resource sparksResource;

		/*
		 * Resource has a big problem. Whenever you call SetField on it, it mutates the resource.
		 * The problem is that the reference is the same, so the data won't be marked as different, so the view won't update 
		 */
		protected override void OnDataChanged()
		{
			// Unsubscribe from the previous resource so each gain triggers only one pop, even
			// after the data is replaced.
			if (sparksResource != null)
			{
				sparksResource.onGain -= OnGainSparks;
			}
			
			sparksResource = data.state.avatar.sparks;
			sparksResource.onGain += OnGainSparks;
			
			sparks.SetResource(data.state.avatar.sparks);
			coins.SetResource(data.state.avatar.coins);
			
			relicList.SetRelics(data.state.inventory.relics);
		}

		/// <summary>
		/// Only visual feedback; the label's value is set by SetResource.
		/// </summary>
		private async Task OnGainSparks(ResourceChangeRecord record)
		{
			sparks
				.GetComponent<CanvasPopper>()
				.Pop();
		}
		
		public record Data(RunState state);
	}
}
