/*
 * Shows an activity's sprite and tint on a UI Image and renames the GameObject after the activity.
 * An activity set in the inspector is applied in Awake; otherwise callers pass one to SetActivity.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BeastBreaker.Roguelike.Prototype
{
    public class ActivityIconView : MonoBehaviour
    {
        [SerializeField]
        private ActivityData activity;
        [SerializeField]
        private Image icon;

        private void Awake()
        {
            if (activity != null)
            {
                SetActivity(activity);
            }
        }

        public void SetActivity(ActivityData activity)
        {
            name = activity.name + " Icon";
            icon.sprite = activity.icon;
            icon.color = activity.iconColor;
        }
    }
}
