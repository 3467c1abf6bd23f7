/*
 * Shows a list of choice buttons at a given position and returns a promise that resolves with the
 * index of the button confirmed. Show clones a hidden button template once per choice and takes
 * focus. Hide deactivates the popup, destroys the clones and rejects any promise still pending, so
 * each Show ends in either a confirm or a Hide.
 */
using System;
using RSG;
using UnityEngine;
using UnityEngine.UI;

namespace BeastBreaker.DebugTools {

public class DebugToolChoicePopup : MonoBehaviour {

	[SerializeField]
	private RectTransform buttonParent = null;
	[SerializeField]
	private RectTransform window = null;
	[SerializeField]
	private Galnefen.ToggleButton buttonPrefab = null;
	[SerializeField]
	private Galnefen.ToggleButtonGroup toggleButtonGroup = null;
	private Promise<int> promise;

	public Promise<int> Show (Vector2 position, string[] choices) {
		buttonPrefab.gameObject.SetActive(false);
		gameObject.SetActive(true);
		window.anchoredPosition = position;

		for (int i = 0; i < choices.Length; i++) {
			var view = Instantiate(buttonPrefab, buttonParent, false);
			view.gameObject.SetActive(true);
			view.GetComponentInChildren<Text>().text = choices[i];
			// Copy the loop index so each handler resolves with its own choice instead of the
			// loop's final value.
			int index = i;
			view.onConfirm += () => ResolvePromise(index);
		}

		Galnefen.ToggleButtonGroup.LoseFocusAll("Default");
		Galnefen.ToggleButtonGroup.RegisterPendingFocus(toggleButtonGroup, 9999);

		promise = new Promise<int>();
		return promise;
	}

	public void Hide () {
		Galnefen.ToggleButtonGroup.UnregisterPendingFocus(toggleButtonGroup);

		gameObject.SetActive(false);
		foreach (Transform child in buttonParent) {
			if (child.gameObject != buttonPrefab.gameObject) {
				Destroy(child.gameObject);
			}
		}

		promise?.Reject(new Exception());
	}

	private void ResolvePromise (int choice) {
		var tempPromise = promise;
		promise = null;
		Hide();
		tempPromise.Resolve(choice);
	}
}

}
