/*
 * Draws an immediate-mode overlay of dialogue state while a UI toggle is on: active event ids,
 * companions with their visibility, usability and access point flags, and story progress per key.
 * DrawList gives each section its own scrollable column, and the three columns sit side by side
 * from the right edge of the screen.
 */
using System.Linq;
using BeastBreaker.Data;
using BeastBreaker.Dialogue;
using UnityEngine;
using UnityEngine.UI;

namespace BeastBreaker.DebugTools {

public class DialogueDataView : MonoBehaviour {

	[SerializeField]
	private Toggle toggle =  null;

	private Vector2 eventsScrollPosition, charactersScrollPosition, storiesScrollPosition;
	private Rect eventsRect, charactersRect, storiesRect;
	private GUIStyle windowStyle, dataTextStyle;

	private void Awake () {
		// Columns are sized once from the screen size in Awake. On a 1920x1080 screen, characters
		// start at x 1620, events at 1320 and stories at 1020, each 300 wide and 1020 tall from y
		// 50.
		charactersRect = new Rect(Screen.width - 300, 50, 300, Screen.height - 60);
		eventsRect = new Rect(Screen.width - 600, 50, 300, Screen.height - 60);
		storiesRect = new Rect(Screen.width - 900, 50, 300, Screen.height - 60);
	}

	private void OnGUI () {
		if (!toggle.isOn) return;

		// Styles are built on the first OnGUI because GUI.skin can only be used inside GUI calls.
		// The 2x2 texture gives the boxes a nearly opaque black background.
		if (windowStyle == null && dataTextStyle == null) {
			windowStyle = new GUIStyle(GUI.skin.box);
			var color = new Color(0f, 0f, 0f, 0.94f);
			var tex = new Texture2D(2, 2);
			tex.SetPixels(new Color[] { color, color, color, color });
			tex.Apply();
			windowStyle.normal.background = tex;

			dataTextStyle = new GUIStyle(GUI.skin.label) {
				richText = true
			};
		}

		DrawList("Active Events", DrawEvents, ref eventsScrollPosition, eventsRect);
		DrawList("Characters", DrawCharacters, ref charactersScrollPosition, charactersRect);
		DrawList("Story Progress", DrawStories, ref storiesScrollPosition, storiesRect);
	}

	private void DrawEvents () {
		foreach (var dialogueEvent in GlobalGameData.I.dialogueManager.activeEvents) {
			GUILayout.Label(dialogueEvent?.id ?? "null");
		}
	}

	private void DrawCharacters () {
		var avatarData = GlobalGameData.I.avatarData;
		var visibilityOverrideKeys = avatarData.companionVisibilityOverride.Keys;
		var usabilityOverrideKeys = avatarData.companionUsabilityOverride.Keys;

		// Union also drops duplicates, so a companion that is both unlocked and overridden is
		// listed once.
		var joinedKeys = avatarData.unlockedCompanions.Union(visibilityOverrideKeys).Union(usabilityOverrideKeys);
		foreach (var companion in joinedKeys) {
			GUILayout.BeginHorizontal();
			GUILayout.Label(companion.id.ToString(), GUILayout.ExpandWidth(true));
			GUILayout.FlexibleSpace();
			GUILayout.Label($"<color=grey>V</color>: {avatarData.GetCompanionVisibility(companion)}", dataTextStyle);
			GUILayout.FlexibleSpace();
			GUILayout.Label($"<color=grey>U</color>: {avatarData.GetCompanionUsability(companion)}", dataTextStyle);
			GUILayout.FlexibleSpace();
			GUILayout.Label($"<color=grey>AP</color>: {GlobalGameData.I.dialogueManager.IsAccessPointEnabled(companion.id)}", dataTextStyle);
			GUILayout.EndHorizontal();
		}
	}

	private void DrawStories () {
		var storyProgress = GlobalGameData.I.dialogueManager.storyProgress;
		foreach (var progress in storyProgress) {
			GUILayout.BeginHorizontal();
			GUILayout.Label(progress.Key, GUILayout.ExpandWidth(true));
			GUILayout.FlexibleSpace();
			// The phase is shown one-based, so a stored 0 reads as Phase: 1.
			GUILayout.Label($"<color=grey>Phase</color>: {progress.Value + 1}", dataTextStyle);
			GUILayout.EndHorizontal();
		}
	}

	private void DrawList (string title, System.Action draw, ref Vector2 scrollPosition, Rect windowRect) {
		GUILayout.BeginArea(windowRect);
		// The scroll offset is written back through ref so each column keeps its own scroll
		// between frames. Every Begin call here must be matched by the End calls below.
		scrollPosition = GUILayout.BeginScrollView(scrollPosition, false, false);
		GUILayout.BeginVertical(windowStyle);

		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label(title);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

		draw();

		GUILayout.EndVertical();
		GUILayout.EndScrollView();
		GUILayout.EndArea();
	}
}

}
