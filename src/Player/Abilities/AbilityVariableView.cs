/*
 * Shows an ability variable's current value in a text label and refreshes it every frame, so the
 * label follows the value without any event. SetVariable binds the variable and refreshes at once.
 * When changeColor is set, the label takes one of three colours from the variable's relative
 * value. When autoHide is set, the display container is hidden while both the current and base
 * values are zero.
 */
using TMPro;
using UnityEngine;
using Galnefen;
using Galnefen.Attributes;

using BeastBreaker.Roguelike.Prototype.Abilities;

namespace BeastBreaker.Player.Abilities
{
    public class AbilityVariableView : MonoBehaviour
    {
        [Cached]
        [SerializeField] private TMP_Text label;
        
        public GameObject displayContainer;
        
        public bool autoHide;
        public bool changeColor;
        
        [ShowIfBool("changeColor")]
        public Color defaultColor;
        [ShowIfBool("changeColor")]
        public Color betterColor;
        [ShowIfBool("changeColor")]
        public Color worseColor;
        
        /// <summary>
        /// Stays null until SetVariable is called; until then UpdateDisplay does nothing.
        /// </summary>
        public AbilityVariable variable { get; private set; }

        private void Update()
        {
            UpdateDisplay();
        }

        public void SetVariable(AbilityVariable variable)
        {
            this.variable = variable;
            UpdateDisplay();
        }

        private void UpdateDisplay()
        {
            if (variable == null)
            {
                return;
            }
            
            label.text = variable.currentValue.ToString();

            if (changeColor)
            {
                // For values other than these three cases the label keeps its previous colour.
                switch (variable.relativeValue)
                {
                    case RelativeValue.Neutral:
                        label.color = defaultColor;
                        break;
                    
                    case RelativeValue.Better:
                        label.color = betterColor;
                        break;
                    
                    case RelativeValue.Worse:
                        label.color = worseColor;
                        break;
                }
            }

            if (autoHide)
            {
                // Shown when either value is non-zero, for example current 0 and base 2 stays
                // visible; hidden only at 0 and 0.
                displayContainer.SetActive(variable.currentValue != 0 || variable.baseValue != 0);
            }
        }
    }
}
