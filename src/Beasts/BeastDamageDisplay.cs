/*
 * Shows a number as damage or healing, e.g. 5 as "-5" and -3 or 0 as "+3" or "+0", and keeps the
 * text upright every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace BeastBreaker.Beasts
{
    [SelectionBase]
    public class BeastDamageDisplay : MonoBehaviour
    {
        public TMP_Text text;

        private void Update()
        {
            transform.up = Vector3.up;
        }

        public void UpdateDisplay(int damageAmnt) {
            text.text = damageAmnt > 0 ? $"-{damageAmnt}" : $"+{Mathf.Abs(damageAmnt)}";
        }
    }
}
