using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Galnefen
{
    /// <summary>
    /// Keyboard and gamepad navigation over the ToggleButtons below it. In each category ("Default",
    /// "Category" ...) at most one group has focus; the focused group reads the direction, confirm
    /// and cancel inputs of its category from GalnefenInput: directions move the selection,
    /// confirm presses the selected button, cancel drops the focus.
    ///
    /// Focus comes from Focus() or from a pending registration: while nothing in the category was
    /// focused by hand, the active registered group with the highest sortZ takes the focus, and a
    /// registered group of higher sortZ takes it from a lower one. A registration lasts until it is
    /// unregistered.
    /// </summary>
    public class ToggleButtonGroup : MonoBehaviour
    {
        public string category = "Default";

        /// <summary>Whether gaining focus also selects a button (the last selected or the first usable one).</summary>
        public bool autoFocus = true;

        public bool isFocused => focusedGroups.TryGetValue(category, out var group) && group == this;

        public ToggleButton selectedToggleButton { get; private set; }

        readonly List<ToggleButton> sortedToggles = new List<ToggleButton>();

        /// <summary>The focused group of each category.</summary>
        static readonly Dictionary<string, ToggleButtonGroup> focusedGroups = new Dictionary<string, ToggleButtonGroup>();
        /// <summary>The sortZ each focused group was focused with (int.MaxValue when by hand).</summary>
        static readonly Dictionary<ToggleButtonGroup, int> focusedPriority = new Dictionary<ToggleButtonGroup, int>();
        static readonly List<(ToggleButtonGroup group, int sortZ)> pendingGroups = new List<(ToggleButtonGroup, int)>();
        static int lastResolvedFrame = -1;

        // ---- Registry ----

        public static void RegisterPendingFocus(ToggleButtonGroup group, int sortZ)
        {
            UnregisterPendingFocus(group);
            pendingGroups.Add((group, sortZ));
        }

        public static void UnregisterPendingFocus(ToggleButtonGroup group)
        {
            pendingGroups.RemoveAll(x => ReferenceEquals(x.group, group));
        }

        public static bool IsRegisteredPendingFocus(ToggleButtonGroup group) => pendingGroups.Any(x => ReferenceEquals(x.group, group));

        public static bool IsAnythingFocused(string category) => GetFocusedGroup(category) != null;

        public static ToggleButtonGroup GetFocusedGroup(string category)
        {
            if (focusedGroups.TryGetValue(category, out var group) && group != null)
            {
                return group;
            }
            return null;
        }

        public static bool IsAnythingFocusedOrPending(string category) =>
            IsAnythingFocused(category) || pendingGroups.Any(x => x.group != null && x.group.category == category && x.group.isActiveAndEnabled);

        public static void LoseFocusAll(string category)
        {
            GetFocusedGroup(category)?.LoseFocus();
        }

        /// <summary>Gives each category's focus to its top pending group when that one outranks the focused group.</summary>
        static void ResolvePendingFocus()
        {
            if (lastResolvedFrame == Time.frameCount)
            {
                return;
            }
            lastResolvedFrame = Time.frameCount;
            pendingGroups.RemoveAll(x => x.group == null);

            var top = pendingGroups
                .Where(x => x.group.isActiveAndEnabled)
                .GroupBy(x => x.group.category)
                .Select(g => g.Aggregate((best, x) => x.sortZ >= best.sortZ ? x : best));
            foreach (var (group, sortZ) in top.ToList())
            {
                var focused = GetFocusedGroup(group.category);
                if (focused == group)
                {
                    continue;
                }
                if (focused == null || focusedPriority[focused] < sortZ)
                {
                    group.Focus(null, sortZ);
                }
            }
        }

        // ---- Focus ----

        /// <summary>Takes the focus of the category and selects button (or, with autoFocus, the last or first usable one).</summary>
        public void Focus(ToggleButton button = null) => Focus(button, int.MaxValue);

        void Focus(ToggleButton button, int priority)
        {
            var previous = GetFocusedGroup(category);
            if (previous != null && previous != this)
            {
                previous.LoseFocus();
            }
            focusedGroups[category] = this;
            focusedPriority[this] = priority;

            BuildSortedToggleList();
            if (button == null && autoFocus)
            {
                button = selectedToggleButton != null && sortedToggles.Contains(selectedToggleButton)
                    ? selectedToggleButton
                    : sortedToggles.FirstOrDefault(x => x.isUsable && x.interactable) ?? sortedToggles.FirstOrDefault();
            }
            Select(button);
        }

        /// <summary>Drops the focus and deselects the button; with forgetSelection the next focus starts from the first button.</summary>
        public void LoseFocus(bool forgetSelection = false)
        {
            if (isFocused)
            {
                focusedGroups.Remove(category);
            }
            focusedPriority.Remove(this);
            if (selectedToggleButton != null)
            {
                selectedToggleButton.Deselect();
            }
            if (forgetSelection)
            {
                selectedToggleButton = null;
            }
        }

        /// <summary>Collects the active ToggleButtons under root (this group when null), top row first, left to right.</summary>
        public void BuildSortedToggleList(RectTransform root = null)
        {
            sortedToggles.Clear();
            sortedToggles.AddRange((root != null ? root : transform).GetComponentsInChildren<ToggleButton>()
                .OrderByDescending(x => Mathf.Round(x.transform.position.y * 100f))
                .ThenBy(x => x.transform.position.x));
        }

        void Select(ToggleButton button)
        {
            if (selectedToggleButton != null && selectedToggleButton != button)
            {
                selectedToggleButton.Deselect();
            }
            selectedToggleButton = button;
            if (button != null && isFocused)
            {
                button.Select();
            }
        }

        // ---- Navigation ----

        public void NavigateUp() => Navigate(Vector2.up);
        public void NavigateDown() => Navigate(Vector2.down);
        public void NavigateLeft() => Navigate(Vector2.left);
        public void NavigateRight() => Navigate(Vector2.right);

        /// <summary>Selects the nearest button that lies in the direction of the selected one.</summary>
        void Navigate(Vector2 direction)
        {
            BuildSortedToggleList();
            if (selectedToggleButton == null || !sortedToggles.Contains(selectedToggleButton))
            {
                Select(sortedToggles.FirstOrDefault());
                return;
            }

            Vector2 from = selectedToggleButton.transform.position;
            ToggleButton best = null;
            float bestScore = float.MaxValue;
            foreach (var toggle in sortedToggles)
            {
                Vector2 offset = (Vector2)toggle.transform.position - from;
                float along = Vector2.Dot(offset, direction);
                if (toggle == selectedToggleButton || along <= 0.001f)
                {
                    continue;
                }
                // Straight ahead beats off to the side: sideways distance counts double.
                float score = along + 2f * Mathf.Abs(Vector2.Dot(offset, new Vector2(-direction.y, direction.x)));
                if (score < bestScore)
                {
                    bestScore = score;
                    best = toggle;
                }
            }
            if (best != null)
            {
                Select(best);
            }
        }

        void Update()
        {
            ResolvePendingFocus();
            if (!isFocused)
            {
                return;
            }

            var input = GalnefenInput.I;
            if (input == null)
            {
                return;
            }
            if (input.IsUpButtonDown(category)) NavigateUp();
            else if (input.IsDownButtonDown(category)) NavigateDown();
            else if (input.IsLeftButtonDown(category)) NavigateLeft();
            else if (input.IsRightButtonDown(category)) NavigateRight();
            else if (input.IsConfirmButtonDown(category) && selectedToggleButton != null) selectedToggleButton.Confirm();
            else if (input.IsCancelButtonDown(category)) LoseFocus();
        }

        void OnDisable()
        {
            LoseFocus();
        }
    }
}
