/*
 * Unlock screen for the companion-count upgrade: the passthrough string picks which of two level
 * objects is shown and which of two texts goes into the text field.
 */
namespace BeastBreaker.UI
{
    using System.Threading.Tasks;
    using UnityEngine;
    using Galnefen.Localization;

    public class CompanionCountUnlockView : GenericUnlockView
    {
        public string level2Text;
        public string level3Text;

        public GameObject level2;
        public GameObject level3;

        public TextView textField;

        public override async Task SetData(string data)
        {
            if (data == "2")
            {
                level2.SetActive(true);
                level3.SetActive(false);
                textField.SetString(level2Text);
            }
            else if (data == "3")
            {
                level3.SetActive(true);
                level2.SetActive(false);
                textField.SetString(level3Text);
            }
            else
            {
                // Any other string, null included, only logs an error and leaves both level
                // objects and the text as they were.
                Debug.LogError("Passed unexpected data!");
            }
        }
    }
}
