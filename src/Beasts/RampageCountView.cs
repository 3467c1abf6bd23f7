/*
 * Shows a rampage countdown Resource. SetResource subscribes to its amount changes, and every
 * change, and every re-enable, rebuilds the label, toggles the warning and imminent objects, and
 * sets the animator's Amount integer.
 */
using BeastBreaker.Resources;
using FMODUnity;
using JetBrains.Annotations;
using UnityEngine;
using Galnefen.Attributes;
using Galnefen.Localization;

namespace BeastBreaker.Beasts
{
    public class RampageCountView : MonoBehaviour
    {
        [Cached]
        public Animator animator;

        [Cached]
        public TextView label;

        public GameObject warnGameObject;
        public GameObject imminentGameObject;

        public string oneString   = "Rampage in <style=\"Rampage\">1</style> round";
        public string valueString = "Rampage in <style=\"Rampage\">{0}</style> rounds";

        private Resource rampage;

        private void OnEnable()
        {
            // Before SetResource there is no resource to read, so enabling the view does nothing.
            if (rampage != null)
            {
                UpdateDisplay();
            }
        }

        public void SetResource([NotNull] Resource rampage)
        {
            this.rampage              =  rampage;
            // Each call adds another handler to the given resource, and nothing in this class
            // removes one.
            rampage.onChangeAmount += OnChangeAmount;
            UpdateDisplay();
        }

        private void OnChangeAmount(ResourceChangeRecord record)
        {
            UpdateDisplay();
        }

        private void UpdateDisplay()
        {
            string text = null;

            // An amount of 0 gives null text and 1 uses the singular string. Any other value,
            // negatives included, uses the plural template, which takes the amount as its
            // argument.
            switch (rampage.amount)
            {
                case 0:
                    text = null;
                    break;
                case 1:
                    text = oneString;
                    break;
                default:
                    text = valueString;
                    break;
            }

            // The warning object shows only for positive amounts and the imminent object only at
            // exactly zero, so a negative amount shows neither.
            warnGameObject.SetActive(rampage.amount > 0);
            imminentGameObject.SetActive(rampage.amount == 0);

            label.SetString(text, rampage.amount);
            animator.SetInteger("Amount", rampage.amount);
        }
    }
}
