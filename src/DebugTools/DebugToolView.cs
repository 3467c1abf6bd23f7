/*
 * A button for a single debug tool that shows the tool's name and turns confirms into events for
 * the controller. Every confirm reports the button's current on state. A confirm also counts as a
 * click when the tool is not a toggle, or when the toggle has just been switched on.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Galnefen;

namespace BeastBreaker.DebugTools {

public class DebugToolView : MonoBehaviour {

	public DebugTool tool { get; private set; }

	[SerializeField]
	private Text nameLabel = null;
	[SerializeField]
	private ToggleButton toggleButton = null;

	public event Action<DebugToolView, bool> onToggled;
	public event Action<DebugToolView> onClicked;

	private void OnEnable () {
		toggleButton.onConfirm += OnClicked;
	}

	private void OnDisable () {
		toggleButton.onConfirm -= OnClicked;
	}

	public void Initialize (DebugTool tool) {
		this.tool = tool;
		nameLabel.text = tool.name;
		toggleButton.behavior = tool.isToggle ? ToggleButton.Behavior.Toggle : ToggleButton.Behavior.Interact;
	}

	public void SetIsOn (bool isOn) {
		toggleButton.SetIsOnWithoutNotify(isOn);
	}

	private void OnClicked () {
		onToggled?.Invoke(this, toggleButton.isOn);
		if (!tool.isToggle || toggleButton.isOn) {
			onClicked?.Invoke(this);
		}
	}
}

}
