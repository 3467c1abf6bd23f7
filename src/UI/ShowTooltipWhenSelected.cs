/*
 * Shows a detailed tooltip popup while a UI element is hovered or its toggle button is selected,
 * and hides it on pointer exit, deselection or disable. The tooltip view is created under an
 * anchor on first show and destroyed on hide, so each component holds at most one instance. A
 * linked peer can suppress this one: when the peer shows, this tooltip hides and remembers to
 * reopen once the peer hides. Update also closes an open tooltip when tooltips are turned off
 * globally or the button stops being interactable.
 */
using BeastBreaker.Data;
using BeastBreaker.UI.MenuScreen;
using UnityEngine;
using UnityEngine.EventSystems;
using Galnefen;
using Galnefen.Localization;

namespace BeastBreaker.UI
{
    public class ShowTooltipWhenSelected : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        // If there is no override provided, this will be used as a fallback.
        public TooltipData defaultTooltip;
        [SerializeField]
        private DetailedTooltipView tooltipPrefab;
        [SerializeField]
        private RectTransform tooltipAnchor;
        /// <summary>
        /// Peer whose visible tooltip blocks this one; its show and hide events are subscribed only
        /// when a ToggleButton was found in Awake.
        /// </summary>
        [SerializeField]
        private ShowTooltipWhenSelected disableIfTooltipVisible;

        public TooltipDetail tooltipOverride { get; set; }

        public event System.Action onShow;
        public event System.Action onHide;

        public ToggleButton button { get; protected set; }

        public bool isVisible
        {
            get { return selected; }
        }

        /// <summary>
        /// Set when a peer's tooltip forced this one closed; OnOtherTooltipHide reopens only while
        /// it is still true, and any plain deselection clears it.
        /// </summary>
        private bool restoreSelected;
        private bool selected;

        private DetailedTooltipView tooltip;

        protected virtual void Awake()
        {
            // The button is optional; without it only pointer events drive the tooltip and the
            // peer link is never subscribed.
            button = GetComponent<ToggleButton>();
        }

        private void Update()
        {
            if(selected)
            {
                // Checked every frame because these conditions can change while the tooltip is
                // open without any select or deselect event firing.
                if(TooltipData.disableTooltips || (button != null && !button.interactable))
                {
                    OnDeselected();
                }
            }
        }

        protected virtual void OnEnable()
        {
            if(button != null)
            {
                button.onSelect += OnSelected;
                button.onDeselect += OnDeselected;

                if(disableIfTooltipVisible != null)
                {
                    disableIfTooltipVisible.onShow += OnOtherTooltipShow;
                    disableIfTooltipVisible.onHide += OnOtherTooltipHide;
                }
            }
        }

        protected virtual void OnDisable()
        {
            // Hides before unsubscribing so no tooltip instance outlives the component being
            // disabled.
            OnDeselected();
            
            if(button != null)
            {
                button.onSelect -= OnSelected;
                button.onDeselect -= OnDeselected;

                if(disableIfTooltipVisible != null)
                {
                    disableIfTooltipVisible.onShow -= OnOtherTooltipShow;
                    disableIfTooltipVisible.onHide -= OnOtherTooltipHide;
                }
            }
        }

        protected void OnSelected()
        {
            if(TooltipData.disableTooltips)
            {
                return;
            }

            if(tooltipPrefab == null)
            {
                return;
            }

            if(button != null && !button.interactable)
            {
                return;
            }
            
            if(IsOtherTooltipVisible())
            {
                return;
            }

            var details = GetTooltipDetails();
            
            if (details == null)
                return;

            // Details are applied only when the instance is created, so a changed override takes
            // effect after the next hide and show.
            if(tooltip == null)
            {
                tooltip = Instantiate(tooltipPrefab, tooltipAnchor, false);
                tooltip.Show(details);
                tooltip.hoverPopup.AttachTo(tooltipAnchor);
            }

            tooltip.hoverPopup.Summon();
            onShow?.Invoke();
            // Set only once every guard has passed, so isVisible is true only while a tooltip was
            // actually summoned.
            selected = true;
        }

        protected void OnDeselected()
        {
            selected = false;
            restoreSelected = false;

            if(tooltip == null)
            {
                return;
            }
            
            tooltip.hoverPopup.Dismiss();
            tooltip.Clear();
            Destroy(tooltip.gameObject);
            tooltip = null;
            
            onHide?.Invoke();
        }

        private void OnOtherTooltipShow()
        {
            // Order matters here: OnDeselected clears restoreSelected, so the flag must be set
            // afterwards.
            OnDeselected();
            restoreSelected = true;
        }

        private void OnOtherTooltipHide()
        {
            if(restoreSelected)
            {
                // Goes through the same guards as a hover, so the tooltip stays hidden if tooltips
                // were turned off in the meantime.
                OnSelected();
            }
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            OnSelected();
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            OnDeselected();
        }

        /// <summary>
        /// The override wins over the default tooltip; when both are null, OnSelected shows
        /// nothing. Subclasses can supply details another way.
        /// </summary>
        protected virtual TooltipDetail GetTooltipDetails()
        {
            if(tooltipOverride != null)
            {
                return tooltipOverride;
            }
            
            if(defaultTooltip != null)
            {
                return defaultTooltip.details;
            }

            return null;
        }

        private bool IsOtherTooltipVisible()
        {
            return disableIfTooltipVisible != null && disableIfTooltipVisible.isVisible;
        }
    }
}
