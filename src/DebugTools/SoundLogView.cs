/*
 * Lists the sound controller's log entries in an on-screen box while a UI toggle is on, colouring
 * each entry by its age.
 */
using BeastBreaker.Dialogue;
using UnityEngine;
using UnityEngine.UI;
using Galnefen.SharedAssets;
using XNode;

namespace BeastBreaker.DebugTools {
public class SoundLogView : MonoBehaviour {

	[SerializeField]
	private Toggle toggle =  null;

	private Vector2 scrollPosition = Vector2.zero;
	private GUIStyle windowStyle;
	private readonly Color newColor = Color.white;
	private readonly Color oldColor = Color.gray;
	private readonly float fadeTime = 1f;

	private void OnGUI () {
		if (!toggle.isOn) return;

		if (windowStyle == null) {
			windowStyle = new GUIStyle(GUI.skin.box);
			var color = new Color(0f, 0f, 0f, 0.94f);
			var tex = new Texture2D(2, 2);
			tex.SetPixels(new Color[] { color, color, color, color });
			tex.Apply();
			windowStyle.normal.background = tex;
		}

		GUILayout.BeginArea(new Rect(Screen.width - 300, 50, 300, Screen.height - 60));
		scrollPosition = GUILayout.BeginScrollView(scrollPosition, false, false);
		GUILayout.BeginVertical(windowStyle);

		foreach (var logEntry in SoundController.I.ReadLog()) {
			// Entries fade from white to grey over fadeTime seconds, so an entry 0.5 s old is
			// halfway. Lerp clamps, so anything older than 1 s stays grey. The colour is reset
			// after each label so that later GUI drawing is unaffected.
			GUI.color = Color.Lerp(newColor, oldColor, (Time.time - logEntry.time) / fadeTime);
			GUILayout.Label(logEntry.text);
			GUI.color = Color.white;
		}

		GUILayout.EndVertical();
		GUILayout.EndScrollView();
		GUILayout.EndArea();
	}
}

}
