/*
 * Shows a detailed tooltip while the pointer is over an icon, picking one of four prefab and
 * anchor pairs from where the icon sits on screen. The instance is created on first hover,
 * summoned, and destroyed on pointer exit or when the component is disabled. Nothing is shown
 * until tooltipDetail is set, which only this class or a subclass can do.
 */
using BeastBreaker.Data;
using BeastBreaker.UI.MenuScreen;
using UnityEngine;
using UnityEngine.EventSystems;
using Galnefen;

namespace BeastBreaker.UI
{
    public class TooltipIcon : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public TooltipDetail tooltipDetail { get; protected set; }

        /// <summary>
        /// Fractions of screen height and width that OnSelected compares with the icon's screen
        /// position.
        /// </summary>
        public const float TOP_THRESHOLD = 0.8f;
        public const float BOTTOM_THRESHOLD = 0.25f;
        public const float RIGHT_THRESHOLD = 0.75f;

        [Header("Left Tooltip")]
        [SerializeField]
        private RectTransform leftTooltipPoint;
        [SerializeField]
        private DetailedTooltipView leftTooltipPrefab;
        [Header("Right Tooltip")]
        [SerializeField]
        private RectTransform rightTooltipPoint;
        [SerializeField]
        private DetailedTooltipView rightTooltipPrefab;
        [Header("Top Tooltip")]
        [SerializeField]
        private RectTransform topTooltipPoint;
        [SerializeField]
        private DetailedTooltipView topTooltipPrefab;
        [Header("Bottom Tooltip")]
        [SerializeField]
        private RectTransform bottomTooltipPoint;
        [SerializeField]
        private DetailedTooltipView bottomTooltipPrefab;

        private DetailedTooltipView tooltip;

        private void OnDisable()
        {
            OnDeselected();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            OnSelected();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            OnDeselected();
        }

        private void OnSelected()
        {
            if(tooltipDetail == null)
            {
                return;
            }
            
            if(tooltip == null)
            {
                // A screen-space position despite the variable name; the vertical checks run
                // first, so an icon near the top right corner gets a bottom tooltip.
                var worldPos = Camera.main.WorldToScreenPoint(transform.position);
                
                // On a 1080-pixel-tall screen, an icon above y 864 opens the tooltip below itself,
                // and one under y 270 opens it above.
                if (worldPos.y > Screen.height * TOP_THRESHOLD)
                {
                    tooltip = Instantiate(bottomTooltipPrefab, bottomTooltipPoint, false);
                    tooltip.Show(tooltipDetail);
                    tooltip.hoverPopup.AttachTo(bottomTooltipPoint);
                }
                else if (worldPos.y < Screen.height * BOTTOM_THRESHOLD)
                {
                    tooltip = Instantiate(topTooltipPrefab, topTooltipPoint, false);
                    tooltip.Show(tooltipDetail);
                    tooltip.hoverPopup.AttachTo(topTooltipPoint);
                }
                // Show to the left
                else if (worldPos.x > Screen.width * RIGHT_THRESHOLD)
                {
                    tooltip = Instantiate(leftTooltipPrefab, leftTooltipPoint, false);
                    tooltip.Show(tooltipDetail);
                    tooltip.hoverPopup.AttachTo(leftTooltipPoint);
                }
                // Show to the right
                else
                {
                    tooltip = Instantiate(rightTooltipPrefab, rightTooltipPoint, false);
                    tooltip.Show(tooltipDetail);
                    tooltip.hoverPopup.AttachTo(rightTooltipPoint);
                }
            }

            // Summon runs on every hover, including when an instance already exists.
            tooltip.hoverPopup.Summon();
        }

        /// <summary>
        /// Destroying the instance makes the next hover recompute placement from the icon's current
        /// position.
        /// </summary>
        private void OnDeselected()
        {
            if(tooltip == null)
            {
                return;
            }
            
            tooltip.hoverPopup.Dismiss();
            tooltip.Clear();
            Destroy(tooltip.gameObject);
            tooltip = null;
        }
    }
}
