/*
 * Asks for an integer in a positioned input window and returns a promise for it. The promise is
 * resolved either when editing finishes or when the button is confirmed, and two key actions step
 * the typed number up or down while the popup is enabled. Hide rejects any pending promise, so
 * closing the popup ends an open request with a rejection.
 */
using System;
using RSG;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Galnefen;

namespace BeastBreaker.DebugTools {

public class DebugToolValuePopup : MonoBehaviour {

	[SerializeField]
	private InputField input = null;
	[SerializeField]
	private RectTransform window = null;
	[SerializeField]
	private ToggleButton toggleButton = null;
	[SerializeField]
	private ToggleButtonGroup toggleButtonGroup = null;
	[SerializeField]
	private InputAction incrementKey = null;
	[SerializeField]
	private InputAction decrementKey = null;

	private Promise<int> promise;

	private void Awake () {
		incrementKey.performed += OnIncrement;
		decrementKey.performed += OnDecrement;
	}

	private void OnDestroy () {
		incrementKey.performed -= OnIncrement;
		decrementKey.performed -= OnDecrement;
	}

	/// <summary>
	/// The key actions are enabled only while the popup object is active, and Show and Hide switch
	/// that on and off.
	/// </summary>
	private void OnEnable () {
		toggleButton.onConfirm += OnButtonClick;
		incrementKey.Enable();
		decrementKey.Enable();
	}

	private void OnDisable () {
		toggleButton.onConfirm -= OnButtonClick;
		incrementKey.Disable();
		decrementKey.Disable();
	}

	private void OnIncrement (InputAction.CallbackContext context) {
		// Text that is not a whole number counts as 0, so pressing increment on an empty field
		// gives "1" and decrement gives "-1".
		if (!int.TryParse(input.text, out int value)) value = 0;
		value++;
		input.text = value.ToString();
	}

	private void OnDecrement (InputAction.CallbackContext context) {
		if (!int.TryParse(input.text, out int value)) value = 0;
		value--;
		input.text = value.ToString();
	}

	public Promise<int> Show (Vector2 position, int? defaultValue) {
		gameObject.SetActive(true);

		window.anchoredPosition = position;
		input.text = defaultValue.HasValue ? defaultValue.Value.ToString() : string.Empty;
		// With a mouse control scheme, the input field is selected directly and the group's
		// automatic focus is turned off.
		if (GalnefenInput.I.playerInput.currentControlScheme.Contains("Mouse")) {
			toggleButtonGroup.autoFocus = false;
			input.Select();
		}

		Galnefen.ToggleButtonGroup.LoseFocusAll("Default");
		Galnefen.ToggleButtonGroup.RegisterPendingFocus(toggleButtonGroup, 99999);

		promise = new Promise<int>();
		return promise;
	}

	public void Hide () {
		Galnefen.ToggleButtonGroup.UnregisterPendingFocus(toggleButtonGroup);

		gameObject.SetActive(false);
		promise?.Reject(new Exception());
	}

	public void OnInputEndEdit (string inputString) {
		ResolvePromise(inputString);
	}

	public void OnButtonClick () {
		ResolvePromise(input.text);
	}

	private void ResolvePromise (string valueString) {
		// An empty string leaves the popup open and the promise pending, so finishing an edit on a
		// blank field does nothing.
		if (string.IsNullOrEmpty(valueString)) return;

		if (int.TryParse(valueString, out int value)) {
			// Clear and hide before resolving so Hide finds no promise to reject.
			Promise<int> resolved = promise;
			promise = null;
			Hide();
			resolved.Resolve(value);
		} else {
			Debug.LogError("Failed to parse string \"" + valueString + "\"!");
		}
	}
}

}
