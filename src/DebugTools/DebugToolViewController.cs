/*
 * Builds one button per debug tool, runs the tool that is clicked, keeps at most one toggle tool
 * active and calls that tool's Update every frame. While a toggle tool is active, the controller
 * holds one disable request on game input and shows a gamepad cursor. Clearing the active tool,
 * through cancel or by switching tools, removes that request. It also places the value and choice
 * popups near the mouse and gives tools the cursor's world position and the click action.
 */
using System.Collections.Generic;
using System.Linq;
using RSG;
using UnityEngine;
using UnityEngine.InputSystem;
using Galnefen;

namespace BeastBreaker.DebugTools {

public class DebugToolViewController : MonoBehaviour {

	public Vector2 cursorPosition {
		get {
			if (PlatformState.isUsingMouse) {
				var mousePosition = Mouse.current.position.ReadValue();
				// The depth is the camera's distance to z = 0, so a camera at z = -10 gives a
				// depth of 10 and the point lands on that plane when the camera faces along z.
				Vector3 mousePosition3 = new Vector3(mousePosition.x, mousePosition.y, -Camera.main.transform.position.z);
				return Camera.main.ScreenToWorldPoint(mousePosition3);
			} else {
				return cursor.transform.position;
			}
		}
	}

	[SerializeField]
	private DebugToolView buttonPrefab = null;
	[SerializeField]
	private RectTransform buttonParent = null;
	[SerializeField]
	private DebugToolValuePopup valuePopup = null;
	[SerializeField]
	private DebugToolChoicePopup choicePopup = null;
	[SerializeField]
	private ToggleButtonGroup toggleButtonGroup = null;
	[SerializeField]
	private GamepadCursor cursor = null;
	[SerializeField]
	private InputAction clickAction = null;
	[SerializeField]
	private InputAction cancelAction = null;

	private Canvas canvas;
	private readonly List<DebugToolView> toolViews = new List<DebugToolView>();
	private DebugTool activeTool;

	private void Awake () {
		canvas = GetComponent<Canvas>();
		buttonPrefab.gameObject.SetActive(false);
		// Hiding both popups at start leaves them inactive with no pending promise.
		valuePopup.Hide();
		choicePopup.Hide();
		cursor.gameObject.SetActive(false);
	}

	private void OnDestroy () {
		foreach (var toolView in toolViews) {
			toolView.onClicked -= OnToolViewClicked;
			toolView.onToggled -= OnToolViewToggled;
		}

		if (activeTool != null) GalnefenInput.I.RemoveDisableRequest();
		ToggleButtonGroup.UnregisterPendingFocus(toggleButtonGroup);
	}

	private void OnEnable () {
		clickAction.Enable();
		cancelAction.Enable();
	}

	private void OnDisable () {
		clickAction.Disable();
		cancelAction.Disable();
	}

	private void Update () {
		if (cursor.gameObject.activeSelf) {
			if (cancelAction.triggered) {
				// Cancel takes the same path as switching the active tool's button off.
				OnToolViewToggled(GetComponentsInChildren<DebugToolView>().FirstOrDefault(x => x.tool == activeTool), false);
			}
		}

		activeTool?.Update();
	}

	public void Initialize (IEnumerable<DebugTool> tools) {
		foreach (var tool in tools) {
			var toolView = Instantiate(buttonPrefab, buttonParent, false);
			toolView.Initialize(tool);
			toolView.gameObject.SetActive(true);
			toolView.onClicked += OnToolViewClicked;
			toolView.onToggled += OnToolViewToggled;
			toolViews.Add(toolView);
		}

		ToggleButtonGroup.RegisterPendingFocus(toggleButtonGroup, 999);
	}

	public Promise<int> ShowValuePopup (int? defaultValue = null) {
		var inputNormalizedPos = Vector2.zero;
		if (PlatformState.isUsingMouse) {
			var inputScreenPos = Mouse.current.position.ReadValue();
			// The mouse position becomes an offset from the screen centre in screen fractions,
			// then is scaled by the canvas size. At (1440, 810) on a 1920x1080 screen the offset
			// is (0.25, 0.25), which a 1920x1080 canvas turns into (480, 270). Without a mouse the
			// offset stays zero.
			inputNormalizedPos = new Vector2(inputScreenPos.x / Screen.width, inputScreenPos.y / Screen.height) - new Vector2(0.5f, 0.5f);
		}
		var canvasSize = (canvas.transform as RectTransform).sizeDelta;

		return valuePopup.Show(valuePopup.transform.TransformPoint(Vector2.Scale(inputNormalizedPos, canvasSize)), defaultValue);
	}

	public Promise<int> ShowChoicePopup (string[] choices) {
		var inputNormalizedPos = Vector2.zero;
		if (PlatformState.isUsingMouse) {
			var inputScreenPos = Mouse.current.position.ReadValue();
			inputNormalizedPos = new Vector2(inputScreenPos.x / Screen.width, inputScreenPos.y / Screen.height) - new Vector2(0.5f, 0.5f);
		}
		var canvasSize = (canvas.transform as RectTransform).sizeDelta;

		return choicePopup.Show(choicePopup.transform.TransformPoint(Vector2.Scale(inputNormalizedPos, canvasSize)), choices);
	}

	public bool IsClicked () {
		return clickAction.triggered;
	}

	private void OnToolViewClicked (DebugToolView toolView) {
		toolView.tool.Execute();

		if (toolView.tool.isToggle) {
			activeTool = toolView.tool;
			GalnefenInput.I.AddDisableRequest();
			cursor.gameObject.SetActive(true);
		}
	}

	private void OnToolViewToggled (DebugToolView toolView, bool isOn) {
		// A view that is switched on raises this event before its click event, so the previous
		// tool's disable request is removed before the new tool adds its own.
		if (isOn) {
			foreach (var otherToolView in toolViews) {
				if (otherToolView != toolView) {
					otherToolView.SetIsOn(false);
					if (otherToolView.tool == activeTool) {
						activeTool = null;
						GalnefenInput.I.RemoveDisableRequest();
					}
				}
			}
		} else if (toolView.tool == activeTool) {
			activeTool = null;
			GalnefenInput.I.RemoveDisableRequest();
			cursor.gameObject.SetActive(false);
		}
	}
}

}
