using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BeastBreaker.Dialogue
{
    /// <summary>
    /// A press-and-hold control: holding the pointer down on it for holdDuration seconds raises
    /// onCompleteHold once. Letting go or leaving it starts the hold over.
    /// </summary>
    public class HoldInteraction : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {
        [SerializeField] private float holdDuration = 1f;

        public event Action onCompleteHold;

        private bool isHeld;
        private float heldTime;

        public void OnPointerDown(PointerEventData eventData)
        {
            isHeld = true;
            heldTime = 0;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            isHeld = false;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            isHeld = false;
        }

        private void Update()
        {
            if (!isHeld)
                return;

            // Unscaled, so a paused or slowed game does not stretch the hold.
            heldTime += Time.unscaledDeltaTime;
            if (heldTime >= holdDuration)
            {
                isHeld = false;
                onCompleteHold?.Invoke();
            }
        }
    }
}
