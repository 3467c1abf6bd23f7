using System;

namespace Galnefen
{
    /// <summary>
    /// What the game runs on right now: whether the mouse or a gamepad is the primary input (from
    /// the PlayerInput's control scheme) and events for changes of it and of the screen size.
    /// GalnefenInput keeps it up to date.
    /// </summary>
    public static class PlatformState
    {
        public static bool isUsingGamepad { get; private set; }
        public static bool isUsingMouse => !isUsingGamepad;

        public static event Action onChangeScreenSize;
        public static event Action onChangePrimaryInput;

        internal static void SetPrimaryInput(bool gamepad, bool notify)
        {
            bool changed = gamepad != isUsingGamepad;
            isUsingGamepad = gamepad;
            if (changed && notify)
            {
                onChangePrimaryInput?.Invoke();
            }
        }

        internal static void RaiseChangeScreenSize() => onChangeScreenSize?.Invoke();
    }
}
