/*
 * On-screen log panel drawn with IMGUI. While enabled, it records each message Unity reports
 * through Application.logMessageReceived. It lists those messages in a scrollable column at the
 * right of the screen, coloured by severity, each with a button that shows or hides its stack
 * trace.
 */
using System.Collections.Generic;
using UnityEngine;

public class InGameLogView : MonoBehaviour
{
	private readonly List<LogEntry> log = new List<LogEntry>();

	private Vector2 scrollPosition;
	private GUIStyle windowStyle;

	void OnEnable()
	{
		Application.logMessageReceived += OnLogMessageReceived;
	}

	void OnDisable()
	{
		Application.logMessageReceived -= OnLogMessageReceived;
	}
	
	void OnGUI()
	{
		// GUI.skin can only be used inside OnGUI, so the dark, 94% opaque background texture is
		// built on the first call and reused after that.
		if (windowStyle == null)
		{
			windowStyle = new GUIStyle(GUI.skin.box);
			Color backgroundColor = new Color(0, 0, 0, 0.94f);
			Texture2D backgroundTexture = new Texture2D(2, 2);
			backgroundTexture.SetPixels(new Color[] {backgroundColor, backgroundColor, backgroundColor, backgroundColor});
			backgroundTexture.Apply();
			windowStyle.normal.background = backgroundTexture;
		}
				
		// The panel is 300 pixels wide against the right edge and starts 50 pixels from the top;
		// on a 1080-pixel screen it is 1020 tall, leaving 10 pixels below.
		GUILayout.BeginArea(new Rect(Screen.width - 300, 50, 300, Screen.height - 60));
		scrollPosition = GUILayout.BeginScrollView(scrollPosition, false, false);

		GUILayout.BeginVertical(windowStyle);
		{
			foreach (LogEntry entry in log)
			{
				Color color = Color.white;
				switch (entry.logType)
				{
					case LogType.Warning: color = Color.yellow; break;
					case LogType.Error:   color = Color.red; break;
					case LogType.Exception: color = Color.red; break;
					// leave it white
				}		
				
				GUI.color = color;
				GUILayout.BeginHorizontal();
				GUILayout.Label(entry.text);
				if (GUILayout.Button(entry.showStacktrace ? "-" : "+", GUILayout.Width(24)))
				{
					entry.showStacktrace = !entry.showStacktrace;
				}
				GUILayout.EndHorizontal();
				
				if (entry.showStacktrace)
				{
					GUILayout.Label(entry.stacktrace);
				}
				// Resets the tint so it does not carry over into later IMGUI drawing.
				GUI.color = Color.white;
			}
		}
		GUILayout.EndVertical();
		
		GUILayout.EndScrollView();
		GUILayout.EndArea();
	}
		
	void OnLogMessageReceived(string condition, string stacktrace, LogType type)
	{
		LogEntry entry = new LogEntry();
		entry.text = condition;
		entry.stacktrace = stacktrace;
		entry.logType = type;
		log.Add(entry);
	}
	
	private class LogEntry
	{
		public string text;
		public string stacktrace;
		public LogType logType;	
		public bool showStacktrace;
	}
}
