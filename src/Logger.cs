/*
 * Wraps Unity's Debug logging so every message gets a trailing line naming its LogFilter, built in
 * one shared static StringBuilder and then sent to the console with the optional context object.
 */
using UnityEngine;
using System;
using System.Text;
using BeastBreaker.Data;

namespace BeastBreaker
{
	public class Logger
	{
		public static StringBuilder logStringBuilder = new StringBuilder();

		public static void Log(string text, LogFilter filter, UnityEngine.Object obj = null)
		{
			Debug.Log(BuildLogString(text, filter, obj), obj);
		}

		public static void LogWarning(string text, LogFilter filter, UnityEngine.Object obj = null)
		{
			Debug.LogWarning(BuildLogString(text, filter, obj), obj);
		}

		public static void LogError(string text, LogFilter filter, UnityEngine.Object obj = null)
		{
			Debug.LogError(BuildLogString(text, filter, obj), obj);
		}
		
		private static string BuildLogString(string text, LogFilter filter, UnityEngine.Object obj = null)
		{
			// Clearing first is needed because the builder is static and reused by every call.
			logStringBuilder.Clear();
			logStringBuilder.Append(text);
			// For text "hi" the result is "hi", a newline, then CPAPI:{"cmd":"Filter" "name":"X"},
			// where X is the filter's enum name.
			logStringBuilder.Append("\nCPAPI:{\"cmd\":\"Filter\" \"name\":\"");
			logStringBuilder.Append(filter.ToString());
			logStringBuilder.Append("\"}");
			return logStringBuilder.ToString();
		}
	}
}
