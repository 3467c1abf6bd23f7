/*
 * Shows one rubble log entry by passing the amount as the argument of a localized text view.
 */
using TMPro;
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype
{
	public class RubbleActivityLogMessageView : MonoBehaviour
	{
		[SerializeField]
		private Galnefen.Localization.TextView textView;
		
		public void SetText( int amount )
		{
			textView.SetArguments(amount);
		}
	}
}
