/*
 * Base class for a battle debug tool: each tool keeps the view controller it was built with and
 * reads cursor and click state through it. Execute and Update are empty hooks for subclasses to
 * override.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Galnefen;

namespace BeastBreaker.DebugTools
{
    public abstract class DebugTool
    {
        public abstract string name { get; }
        public abstract bool isToggle { get; }
        protected DebugToolViewController viewController;

        public Vector2 cursorPosition => viewController.cursorPosition;

        protected DebugTool(DebugToolViewController viewController)
        {
            this.viewController = viewController;
        }
        
        
        public virtual void Execute()
        {
        }

        public virtual void Update()
        {
        }

        

        public bool IsClicked()
        {
            return viewController.IsClicked();
        }

        /// <summary>
        /// With no mouse in use this always returns false; otherwise the result depends on whether
        /// the input system has no current pointer.
        /// </summary>
        public bool IsMouseOverUI()
        {
            if (PlatformState.isUsingMouse)
            {
                return GalnefenInput.I.currentPointer == null;
            }
            else
            {
                return false;
            }
        }
    }
}
