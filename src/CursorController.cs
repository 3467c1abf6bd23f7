using UnityEngine;
using Galnefen;

namespace BeastBreaker
{
    public class CursorController : MonoBehaviour
    {
        /************  FIELDS AND PROPERTIES  ************/
        
        /// <summary>
        /// Cursor texture for the default small triangle.
        /// </summary>
        public Texture2D defaultCursor;
        
        /// <summary>
        /// Cursor texture for the closed clicking fist.
        /// </summary>
        public Texture2D clickCursor;
        
        /// <summary>
        /// Cursor texture for the aiming crosshair with a tail.
        /// </summary>
        public Texture2D aimCursor;
        
        /// <summary>
        /// Cursor texture for the aiming crosshair with a line through it.
        /// </summary>
        public Texture2D aimDisabledCursor;

        /// <summary>
        /// Get whether the cursor is in aiming mode.
        /// </summary>
        public bool isAiming { get; private set; }

        /// <summary>
        /// Get whether the cursor is in disabled aiming mode.
        /// </summary>
        public bool isDisabledAiming { get; private set; }

        /// <summary>
        /// Get whether the cursor is dragging with mouse input.
        /// </summary>
        public bool isDragging { get; private set; }
        
        /************  PUBLIC METHODS  ************/
        
        /// <summary>
        /// Set whether the cursor is in aiming mode.
        /// </summary>
        ///
        /// <param name="flag">new aiming state</param>
        public void SetAiming(bool flag)
        {
            // Entering or leaving normal aiming always clears disabled aiming, so the two modes
            // are never on at once.
            isAiming = flag;
            isDisabledAiming = false;
            
            if (isAiming)
            {
                // Hotspot 16,16 puts the click point at the crosshair centre, which assumes a 32
                // by 32 texture; the plain cursors use the top-left corner instead.
                Cursor.SetCursor(aimCursor, Vector2.one * 16, CursorMode.Auto);
            }
            else
            {
                Cursor.SetCursor(defaultCursor, Vector2.zero, CursorMode.Auto);
            }
        }

        /// <summary>
        /// Set whether the cursor is in disabled aiming mode.
        /// </summary>
        ///
        /// <param name="flag">new disabled aiming state.</param>
        public void SetAimingDisabled(bool flag)
        {
            // Mirror of SetAiming: this clears normal aiming so only one aim mode holds at a time.
            isDisabledAiming = flag;
            isAiming = false;
            if (isDisabledAiming)
            {
                Cursor.SetCursor(aimDisabledCursor, Vector2.one * 16, CursorMode.Auto);
            }
            else
            {
                Cursor.SetCursor(defaultCursor, Vector2.zero, CursorMode.Auto);
            }
        }

        /************  MONOBEHAVIOUR FUNCTIONS  ************/
        
        /// <summary>
        /// Set this object as somewhere in its hierarchy to not be destroyed when a new scene is loaded.
        /// </summary>
        private void Awake()
        {
            // Cursor state and textures persist across scene loads, so there should be only one of
            // these per session.
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Each frame, check mouse drag behaviour and change cursor appearance if necessary.
        /// </summary>
        private void Update()
        {
            // Aim modes own the cursor image; drag tracking is skipped so a drag cannot overwrite
            // the crosshair. isDragging is left as it was meanwhile.
            if (isAiming || isDisabledAiming) return;

            // The cursor only changes on a drag start or end edge, not every frame.
            if (!isDragging && GalnefenInput.I.isDragging)
            {
                Cursor.SetCursor(clickCursor, Vector2.zero, CursorMode.Auto);
                isDragging = true;
            }
            else if (isDragging && !GalnefenInput.I.isDragging)
            {
                Cursor.SetCursor(defaultCursor, Vector2.zero, CursorMode.Auto);
                isDragging = false;
            }
        }
    }
}
