/*
 * Shows or hides the abandon button by turning its game object on or off.
 */
using UnityEngine;

namespace BeastBreaker
{
	public class BBPauseMenuController : MonoBehaviour
	{
		[SerializeField]
		private Galnefen.ToggleButton abandonButton;

		public void ToggleAbandonButton(bool isEnabled)
		{
			abandonButton.gameObject.SetActive(isEnabled);
		}
	}
}
