using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityAsync;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

namespace Galnefen
{
    /// <summary>Which player an input is read for; the game has one.</summary>
    public enum PlayerIndex
    {
        Player1,
    }

    /// <summary>
    /// The game's input, read through named actions ("Map/Action") of the PlayerInput on the same
    /// object. Asking for an action that the asset lacks adds it, enabled, so every name resolves
    /// and a test can press it.
    ///
    /// Menu input is asked for per category ("Default", "Hotswap" ...): the category's action map
    /// ("Default" is the "UI" map) holds a Vector2 action "Navigate" for the four directions,
    /// "Submit" for confirm and "Cancel" for cancel; a button is down during the frame its action
    /// is triggered.
    ///
    /// Disable requests are counted: isDisabled holds while any is open. It is for callers to
    /// consult (pause menus do); the actions themselves keep working, so dialogue and popups that
    /// request it can still read their own input.
    ///
    /// The mouse gives the pointer: currentPointer while the mouse is the primary input and not
    /// over the UI. Also raises the PlatformState events.
    /// </summary>
    public class GalnefenInput : MonoBehaviour
    {
        /// <summary>A mouse pointer over the game world during one frame.</summary>
        public struct GenericPointer
        {
            public Vector2 screenPosition;
            /// <summary>Where the current press began (the current position while not pressed).</summary>
            public Vector2 startScreenPosition;
            /// <summary>The press began this frame.</summary>
            public bool isFirstFrame;
            /// <summary>The press ended this frame.</summary>
            public bool isLastFrame;
            /// <summary>The press has moved further than the drag threshold from where it began.</summary>
            public bool isDragging;
            /// <summary>The press ended this frame without having been a drag.</summary>
            public bool isClick;
        }

        public static GalnefenInput I { get; private set; }

        /// <summary>Screen pixels a press moves before it counts as a drag.</summary>
        const float dragThreshold = 10f;

        public PlayerInput playerInput { get; private set; }

        public bool isDisabled => disableRequests > 0;

        /// <summary>The pointer of this frame; null when the mouse is not the primary input or is over the UI.</summary>
        public GenericPointer? currentPointer
        {
            get
            {
                UpdatePointer();
                return pointer;
            }
        }

        public bool hasActivePointer => currentPointer != null;
        public bool isDragging => currentPointer?.isDragging ?? false;
        public bool didClick => currentPointer?.isClick ?? false;

        class Repeat
        {
            public float delay, interval, nextTime;
            public int dueFrame = -1, updatedFrame = -1;
        }

        int disableRequests;
        GenericPointer? pointer;
        int pointerFrame = -1;
        bool pressed;
        bool wasDragging;
        Vector2 pressStart;
        readonly Dictionary<InputAction, Repeat> repeatingActions = new Dictionary<InputAction, Repeat>();
        int screenWidth, screenHeight;
        string controlScheme;

        void Awake()
        {
            I = this;
            playerInput = GetComponent<PlayerInput>();
            if (playerInput == null)
            {
                playerInput = gameObject.AddComponent<PlayerInput>();
            }
            if (playerInput.actions == null)
            {
                playerInput.actions = ScriptableObject.CreateInstance<InputActionAsset>();
            }
            playerInput.actions.Enable();
            screenWidth = Screen.width;
            screenHeight = Screen.height;
            UpdatePrimaryInput(false);
        }

        void OnDestroy()
        {
            if (I == this)
            {
                I = null;
            }
        }

        // ---- Disable requests ----

        public void AddDisableRequest() => disableRequests++;

        /// <summary>Closes one request; extra removals are ignored.</summary>
        public void RemoveDisableRequest() => disableRequests = Mathf.Max(0, disableRequests - 1);

        // ---- Actions ----

        /// <summary>The action at "Map/Action", added (enabled) when the asset lacks it.</summary>
        public InputAction GetAction(string path)
        {
            var action = playerInput.actions.FindAction(path);
            if (action != null)
            {
                return action;
            }
            int slash = path.IndexOf('/');
            string mapName = slash >= 0 ? path.Substring(0, slash) : "Default";
            var map = playerInput.actions.FindActionMap(mapName) ?? playerInput.actions.AddActionMap(mapName);
            action = map.AddAction(slash >= 0 ? path.Substring(slash + 1) : path);
            action.Enable();
            return action;
        }

        /// <summary>Whether the action was performed for this frame.</summary>
        public bool IsActionTriggered(string path) => GetAction(path).triggered;

        /// <summary>The float value of the action (0 when released).</summary>
        public float GetActionFloat(string path) => GetAction(path).ReadValue<float>();

        /// <summary>
        /// Makes a held action repeat: IsActionRepeating is true on the press, then after delay
        /// seconds and every interval seconds while it stays held. A negative delay or interval
        /// stands for the default (0.4 s, then 0.05 s).
        /// </summary>
        public void StartProcessingAction(InputAction action, float delay, float interval)
        {
            repeatingActions[action] = new Repeat { delay = delay < 0f ? 0.4f : delay, interval = interval < 0f ? 0.05f : interval, nextTime = float.MaxValue };
        }

        public void StopProcessingAction(InputAction action)
        {
            repeatingActions.Remove(action);
        }

        /// <summary>
        /// True on the frame the action is pressed, and with repeat also on its repeats while held
        /// (see StartProcessingAction).
        /// </summary>
        public bool IsActionRepeating(string path, bool repeat)
        {
            var action = GetAction(path);
            if (action.triggered)
            {
                return true;
            }
            return repeat && repeatingActions.TryGetValue(action, out var timing) && UpdateRepeat(action, timing);
        }

        /// <summary>Advances the repeat timing once a frame; true when a repeat is due this frame.</summary>
        bool UpdateRepeat(InputAction action, Repeat timing)
        {
            if (timing.updatedFrame != Time.frameCount)
            {
                timing.updatedFrame = Time.frameCount;
                if (action.triggered)
                {
                    timing.nextTime = Time.unscaledTime + timing.delay;
                }
                else if (action.ReadValue<float>() < 0.5f)
                {
                    timing.nextTime = float.MaxValue;
                }
                else if (Time.unscaledTime >= timing.nextTime)
                {
                    timing.dueFrame = Time.frameCount;
                    timing.nextTime += timing.interval;
                }
            }
            return timing.dueFrame == Time.frameCount;
        }

        // ---- Menu buttons ----

        static string MapOf(string category) => category == "Default" ? "UI" : category;

        public bool IsConfirmButtonDown(string category = "Default") => IsActionTriggered(MapOf(category) + "/Submit");

        public bool IsCancelButtonDown(string category = "Default") => IsActionTriggered(MapOf(category) + "/Cancel");

        public bool IsUpButtonDown(string category, PlayerIndex player = PlayerIndex.Player1) => IsDirectionDown(category, Vector2.up);
        public bool IsDownButtonDown(string category, PlayerIndex player = PlayerIndex.Player1) => IsDirectionDown(category, Vector2.down);
        public bool IsLeftButtonDown(string category, PlayerIndex player = PlayerIndex.Player1) => IsDirectionDown(category, Vector2.left);
        public bool IsRightButtonDown(string category, PlayerIndex player = PlayerIndex.Player1) => IsDirectionDown(category, Vector2.right);

        bool IsDirectionDown(string category, Vector2 direction)
        {
            var action = GetAction(MapOf(category) + "/Navigate");
            return action.triggered && Vector2.Dot(action.ReadValue<Vector2>(), direction) >= 0.5f;
        }

        /// <summary>Completes on the first frame with any input: an action, a mouse click, or the button confirmed.</summary>
        public Task WaitForAnyInput(ToggleButton button) => WaitFor(button, () => Mouse.current.leftButton.wasPressedThisFrame
            || playerInput.actions.actionMaps.Any(m => m.actions.Any(a => a.triggered)));

        /// <summary>Completes on the first frame the confirm input is down or the button is confirmed.</summary>
        public Task WaitForConfirm(ToggleButton button) => WaitFor(button, () => IsConfirmButtonDown());

        async Task WaitFor(ToggleButton button, System.Func<bool> input)
        {
            bool confirmed = false;
            void OnConfirm() => confirmed = true;
            if (button != null) button.onConfirm += OnConfirm;
            await Await.NextUpdate();
            await Await.Until(() => confirmed || input());
            if (button != null) button.onConfirm -= OnConfirm;
        }

        // ---- Pointer ----

        /// <summary>The world point under the screen point on the z = 0 plane, seen by camera (the main camera when null).</summary>
        public static Vector3 WorldPos(Vector2 screenPosition, Camera camera)
        {
            if (camera == null)
            {
                camera = Camera.main;
            }
            return camera.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, -camera.transform.position.z));
        }

        /// <summary>Whether a raycast target of the UI lies under the screen point.</summary>
        public static bool IsOverlappingCanvas(Vector2 screenPosition)
        {
            var eventSystem = EventSystem.current;
            if (eventSystem == null)
            {
                return false;
            }
            var hits = new List<RaycastResult>();
            eventSystem.RaycastAll(new PointerEventData(eventSystem) { position = screenPosition }, hits);
            return hits.Any(hit => hit.gameObject.GetComponentInParent<Canvas>() != null);
        }

        void Update()
        {
            if (Screen.width != screenWidth || Screen.height != screenHeight)
            {
                screenWidth = Screen.width;
                screenHeight = Screen.height;
                PlatformState.RaiseChangeScreenSize();
            }
            UpdatePrimaryInput(true);
            UpdateRepeats();
            UpdatePointer();
        }

        void UpdatePrimaryInput(bool notify)
        {
            if (playerInput.currentControlScheme == controlScheme)
            {
                return;
            }
            controlScheme = playerInput.currentControlScheme ?? "";
            PlatformState.SetPrimaryInput(controlScheme.Contains("Gamepad"), notify);
        }

        void UpdateRepeats()
        {
            foreach (var pair in repeatingActions.ToList())
            {
                UpdateRepeat(pair.Key, pair.Value);
            }
        }

        /// <summary>Works out this frame's pointer from the mouse, once a frame.</summary>
        void UpdatePointer()
        {
            if (pointerFrame == Time.frameCount)
            {
                return;
            }
            pointerFrame = Time.frameCount;

            var mouse = Mouse.current;
            Vector2 position = mouse.position.ReadValue();
            bool isFirstFrame = mouse.leftButton.wasPressedThisFrame;
            bool isLastFrame = mouse.leftButton.wasReleasedThisFrame;
            if (isFirstFrame)
            {
                pressed = true;
                wasDragging = false;
                pressStart = position;
            }
            if (pressed && (position - pressStart).magnitude > dragThreshold)
            {
                wasDragging = true;
            }

            var framePointer = new GenericPointer
            {
                screenPosition = position,
                startScreenPosition = pressed ? pressStart : position,
                isFirstFrame = isFirstFrame,
                isLastFrame = isLastFrame,
                isDragging = pressed && wasDragging,
                isClick = isLastFrame && !wasDragging,
            };
            if (!mouse.leftButton.isPressed)
            {
                pressed = false;
            }

            pointer = PlatformState.isUsingMouse && !IsOverlappingCanvas(position) ? framePointer : (GenericPointer?)null;
        }
    }
}
