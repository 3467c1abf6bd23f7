using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Galnefen
{
    /// <summary>
    /// A button that is confirmed by a click or, while its ToggleButtonGroup has focus and it is
    /// the selected button, by the confirm input. An Interact button only raises onConfirm; a
    /// Toggle button also flips isOn first (raising onToggle). Selection comes from group
    /// navigation and raises onSelect / onDeselect.
    /// </summary>
    public class ToggleButton : MonoBehaviour, IPointerClickHandler
    {
        public enum Behavior
        {
            Interact,
            Toggle,
        }

        public Behavior behavior = Behavior.Interact;

        /// <summary>The group that navigates this button; found among the parents when not set.</summary>
        public ToggleButtonGroup group;

        /// <summary>False when disabled by its own flag or by a non-interactable CanvasGroup above it.</summary>
        public bool interactable
        {
            get
            {
                if (!isInteractable)
                {
                    return false;
                }
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var canvasGroup = t.GetComponent<CanvasGroup>();
                    if (canvasGroup != null && !canvasGroup.interactable)
                    {
                        return false;
                    }
                }
                return true;
            }
            set => isInteractable = value;
        }

        /// <summary>
        /// Whether what the button stands for can be used now (shown dimmed otherwise). An
        /// unusable button still confirms; its listeners decide what that means.
        /// </summary>
        public bool isUsable = true;

        [SerializeField] private bool isInteractable = true;
        [SerializeField] private bool _isOn;

        public Action onConfirm;
        public event Action onSelect;
        public event Action onDeselect;
        public event Action<bool> onToggle;

        public bool isSelected { get; private set; }

        public bool isOn
        {
            get => _isOn;
            set
            {
                if (_isOn == value)
                {
                    return;
                }
                _isOn = value;
                onToggle?.Invoke(value);
            }
        }

        public void SetIsOnWithoutNotify(bool value)
        {
            _isOn = value;
        }

        void Awake()
        {
            if (group == null)
            {
                group = GetComponentInParent<ToggleButtonGroup>();
            }
        }

        void OnDisable()
        {
            Deselect();
        }

        /// <summary>Presses the button, as a click or the confirm input does; ignored while not interactable.</summary>
        public void Confirm()
        {
            if (!interactable)
            {
                return;
            }
            if (behavior == Behavior.Toggle)
            {
                isOn = !isOn;
            }
            onConfirm?.Invoke();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            Confirm();
        }

        internal void Select()
        {
            if (isSelected)
            {
                return;
            }
            isSelected = true;
            onSelect?.Invoke();
        }

        internal void Deselect()
        {
            if (!isSelected)
            {
                return;
            }
            isSelected = false;
            onDeselect?.Invoke();
        }
    }
}
