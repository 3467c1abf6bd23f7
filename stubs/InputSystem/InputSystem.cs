// Stand-in for the Input System package (UnityEngine.InputSystem): actions, action maps and the mouse, driven by the start or a test (Press/Release/SetValue) instead of devices.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// An action. Press, Release and SetValue stand for device input: the value changes and performed is raised at once, and triggered is true during the next frame the loop runs (Unity handles input at the start
    /// of a frame), and only while the action is enabled.
    /// </summary>
    public class InputAction
    {
        object value;
        int performedFrame = -1;

        public InputAction(string name) { this.name = name; }

        public string name { get; }
        public bool enabled { get; private set; }
        public bool triggered => enabled && performedFrame == Time.frameCount;

        public event Action<CallbackContext> performed;

        public void Enable() => enabled = true;
        public void Disable() => enabled = false;

        public TValue ReadValue<TValue>() where TValue : struct => value is TValue v ? v : default;

        public void Press()
        {
            if (value is float f && f >= 0.5f) return;
            value = 1f;
            Perform();
        }

        public void Release() => value = 0f;

        /// <summary>A value (a Vector2 for a stick, a float for an axis ...) arrives: performs the action.</summary>
        public void SetValue<TValue>(TValue newValue) where TValue : struct
        {
            value = newValue;
            Perform();
        }

        void Perform()
        {
            if (!enabled) return;
            performedFrame = Time.frameCount + 1;
            performed?.Invoke(new CallbackContext(this));
        }

        public readonly struct CallbackContext
        {
            public InputAction action { get; }
            public CallbackContext(InputAction action) { this.action = action; }
            public TValue ReadValue<TValue>() where TValue : struct => action.ReadValue<TValue>();
        }
    }

    public sealed class InputActionMap
    {
        readonly List<InputAction> actionList = new List<InputAction>();

        public InputActionMap(string name) { this.name = name; }

        public string name { get; }
        public IReadOnlyList<InputAction> actions => actionList;
        public InputAction FindAction(string actionName) => actionList.FirstOrDefault(a => string.Equals(a.name, actionName, StringComparison.OrdinalIgnoreCase));

        public InputAction AddAction(string actionName)
        {
            var action = new InputAction(actionName);
            actionList.Add(action);
            return action;
        }

    }

    /// <summary>The action maps of a game; actions are found as "Map/Action" or by their own name.</summary>
    public sealed class InputActionAsset : ScriptableObject
    {
        readonly List<InputActionMap> maps = new List<InputActionMap>();

        public IReadOnlyList<InputActionMap> actionMaps => maps;

        public InputActionMap AddActionMap(string mapName)
        {
            var map = new InputActionMap(mapName);
            maps.Add(map);
            return map;
        }

        public InputActionMap FindActionMap(string mapName) => maps.FirstOrDefault(m => string.Equals(m.name, mapName, StringComparison.OrdinalIgnoreCase));

        public InputAction FindAction(string actionNameOrPath)
        {
            int slash = actionNameOrPath.IndexOf('/');
            return slash >= 0
                ? FindActionMap(actionNameOrPath.Substring(0, slash))?.FindAction(actionNameOrPath.Substring(slash + 1))
                : maps.Select(m => m.FindAction(actionNameOrPath)).FirstOrDefault(a => a != null);
        }

        public void Enable() { foreach (InputActionMap m in maps) foreach (InputAction a in m.actions) a.Enable(); }
    }

    /// <summary>Holds the game's actions and the control scheme in use (set by the start or a test).</summary>
    public class PlayerInput : MonoBehaviour
    {
        public InputActionAsset actions;
        public string currentControlScheme = "Keyboard&Mouse";
    }

    public class InputControl<TValue> where TValue : struct
    {
        protected TValue value;
        public TValue ReadValue() => value;
    }

    public sealed class Vector2Control : InputControl<Vector2>
    {
        public void SetValue(Vector2 newValue) => value = newValue;
    }

    /// <summary>A button: Press and Release stand for the device, wasPressedThisFrame/wasReleasedThisFrame hold during the next frame.</summary>
    public sealed class ButtonControl : InputControl<float>
    {
        int pressedFrame = -1, releasedFrame = -1;

        public bool isPressed => value >= 0.5f;
        public bool wasPressedThisFrame => pressedFrame == Time.frameCount;
        public bool wasReleasedThisFrame => releasedFrame == Time.frameCount;

        public void Press()
        {
            if (isPressed) return;
            value = 1f;
            pressedFrame = Time.frameCount + 1;
        }

        public void Release()
        {
            if (!isPressed) return;
            value = 0f;
            releasedFrame = Time.frameCount + 1;
        }
    }

    public sealed class Mouse
    {
        public static Mouse current { get; internal set; } = new Mouse();

        /// <summary>In screen pixels.</summary>
        public Vector2Control position { get; } = new Vector2Control();
        public ButtonControl leftButton { get; } = new ButtonControl();
    }
}

// Imported by src but nothing is named from it; a namespace of another assembly is seen only through a type in it.
namespace UnityEngine.InputSystem.UI { sealed class NamespacePlaceholder { } }
