using System;
using UnityEngine;
using Galnefen;

namespace BeastBreaker
{
    public class GamepadCursor : MonoBehaviour
    {

        /************  FIELDS AND PROPERTIES  ************/
        
        /// <summary>
        /// Speed at which the gamepad cursor moves.
        /// </summary>
        [SerializeField]
        private float moveSpeed = 10f;

        /// <summary>
        /// Action to read in for gamepad cursor movement.
        /// </summary>
        [SerializeField]
        private string inputAction = "Tracking/Cursor";

        /// <summary>
        /// Action that is invoked when the gamepad cursor is pushed against the left wall.
        /// </summary>
        public Action onPushLeftExtent;

        /// <summary>
        /// Action that is invoked when the gamepad cursor is pushed against the right wall.
        /// </summary>
        public Action onPushRightExtent;

        /// <summary>
        /// Action that is invoked when the gamepad cursor is pushed against the top wall.
        /// </summary>
        public Action onPushTopExtent;

        /// <summary>
        /// Action that is invoked when the gamepad cursor is pushed against the bottom wall.
        /// </summary>
        public Action onPushBottomExtent;

        /// <summary>
        /// The hand at the top of the cursor.
        /// </summary>
        [SerializeField]
        private GameObject hand;

        /// <summary>
        /// The reticle at the center of the cursor.
        /// </summary>
        [SerializeField]
        private GameObject reticle;

        /// <summary>
        /// The reticle at the center of the cursor for disabled aiming.
        /// </summary>
        [SerializeField]
        private GameObject reticleDisabled;

        /// <summary>
        /// The camera used to determine viewport space.
        /// </summary>
        [SerializeField]
        private Camera regionCamera;

            /// <summary>
        /// Get whether the gamepad cursor can move around.
        /// </summary>
        public bool isEnabled { get; private set; }

        /// <summary>
        /// Get whether the cursor has extents that clamp its position.
        /// </summary>
        public bool hasExtents { get; private set; }

        /// <summary>
        /// Get the top wall position for the cursor.
        /// </summary>
        public float topExtent { get; private set; }

        /// <summary>
        /// Get the bottom wall position for the cursor.
        /// </summary>
        public float bottomExtent { get; private set; }

        /// <summary>
        /// Get the left wall position for the cursor.
        /// </summary>
        public float leftExtent { get; private set; }

        /// <summary>
        /// Get the right wall position for the cursor.
        /// </summary>
        public float rightExtent { get; private set; }
       
        /************  MONOBEHAVIOUR FUNCTIONS  ************/
        
        /// <summary>
        /// Add event listeners for input changing events.
        /// </summary>
        private void OnEnable()
        {
            // Call once right away so the enabled state matches the current input before any
            // change event fires.
            PlatformState.onChangePrimaryInput += OnChangeInput;
            OnChangeInput();
        }

        /// <summary>
        /// Remove event listeners for input changing events.
        /// </summary>
        private void OnDisable()
        {
            PlatformState.onChangePrimaryInput -= OnChangeInput;
        }

        /// <summary>
        /// Every frame, check for input and move the cursor.
        /// </summary>
        private void Update()
        {
            // isEnabled is only true while a gamepad is the primary input.
            if (!isEnabled) { return; }

            // While a "Default" toggle group has focus or a pending focus, the cursor is hidden.
            // Nothing moves that frame.
            if (ToggleButtonGroup.IsAnythingFocusedOrPending("Default"))
            {
                Hide();
                return;
            }

            // The visuals follow CursorController each frame. Only one of hand, reticle and
            // disabled reticle is shown, since the two aim flags are never both set.
            hand.SetActive(!BBToolbox.I.cursor.isAiming && !BBToolbox.I.cursor.isDisabledAiming);
            reticle.SetActive(BBToolbox.I.cursor.isAiming);
            reticleDisabled.SetActive(BBToolbox.I.cursor.isDisabledAiming);

            // Movement is in units per second along the local axes. With moveSpeed 10 and full
            // stick, it moves 10 units a second.
            var value = BBToolbox.I.input.GetAction(inputAction).ReadValue<Vector2>();
            if (value != Vector2.zero)
            {
                transform.Translate(value * moveSpeed * Time.deltaTime);
                // The push events fire every frame the stick drives past a wall, before the clamp
                // pulls the cursor back, so holding against a wall keeps firing.
                if (hasExtents)
                {
                    if (transform.position.x > rightExtent)
                    {
                        onPushRightExtent?.Invoke();
                    }

                    if (transform.position.x < leftExtent)
                    {
                        onPushLeftExtent?.Invoke();
                    }

                    if (transform.position.y > topExtent)
                    {
                        onPushTopExtent?.Invoke();
                    }

                    if (transform.position.y < bottomExtent)
                    {
                        onPushBottomExtent?.Invoke();
                    }

                    var newPos = transform.position;
                    // Mathf.Clamp assumes left <= right and bottom <= top; EnableExtents does not
                    // check this.
                    newPos.x = Mathf.Clamp(newPos.x, leftExtent, rightExtent);
                    newPos.y = Mathf.Clamp(newPos.y, bottomExtent, topExtent);
                    transform.position = newPos;
                }
            }
        }

        /// <summary>
        /// Callback invoked on input changing event.
        /// </summary>
        private void OnChangeInput()
        {
            if (PlatformState.isUsingGamepad)
            {
                isEnabled = true;
            }
            else
            {
                // Hide before disabling, because Update stops touching the visuals once isEnabled
                // is false.
                Hide();
                isEnabled = false;                
            }
        }

        /// <summary>
        /// Hide the gamepad cursor.
        /// </summary>
        private void Hide()
        {
            hand.SetActive(false);
            reticle.SetActive(false);
            reticleDisabled.SetActive(false);
        }

        /// <summary>
        /// Enable extents for the gamepad cursor.
        /// </summary>
        ///
        /// <param name="top">vertical position of the ceiling</param>
        /// <param name="bottom">vertical position of the floor</param>
        /// <param name="left">horizontal position of the left wall</param>
        /// <param name="right">horizontal position of the right wall</param>
        public void EnableExtents(float top, float bottom, float left, float right)
        {
            // The extents are in world units, compared against transform.position and not against
            // the viewport.
            topExtent = top;
            bottomExtent = bottom;
            leftExtent = left;
            rightExtent = right;
            hasExtents = true;
        }
        
        /// <summary>
        /// Disable extents for the gamepad cursor.
        /// </summary>
        public void DisableExtents()
        {
            hasExtents = false;
        }
    }
}
