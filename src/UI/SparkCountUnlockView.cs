/*
 * Shows a spark count unlock for level 2 or 3. SetData takes the level as the string "2" or "3",
 * shows the matching object, hides the other one and sets the matching text.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Galnefen.Localization;

namespace BeastBreaker.UI {
	public class SparkCountUnlockView : GenericUnlockView
	{
		public string level2Text;
		public string level3Text;

		public GameObject level2;
		public GameObject level3;
		
		[Header("References")]
		public TextView textField;

		public override async Task SetData(string data)
		{
			if (data == "2") {
				level2.SetActive(true);
				level3.SetActive(false);
				textField.SetString(level2Text);
			}
			else if (data == "3") {
				level3.SetActive(true);
				level2.SetActive(false);
				textField.SetString(level3Text);
			} else {
				// Any other string leaves both objects and the text unchanged.
				Debug.LogError("Passed unexpected data!");
			}
		}
	}
}
