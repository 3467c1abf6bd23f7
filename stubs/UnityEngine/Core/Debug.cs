// Stand-in for the Unity engine: Debug (log to the console, raising Application.logMessageReceived), Application, Screen and Cursor.
using System;
using System.IO;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>
        /// The context is ignored here, while Unity uses it to select the object in the editor.
        /// </summary>
        public static void Log(object message, Object context = null) => Write(LogType.Log, message);
        public static void LogWarning(object message, Object context = null) => Write(LogType.Warning, message);
        public static void LogError(object message, Object context = null) => Write(LogType.Error, message);
        public static void LogException(Exception exception, Object context = null) =>
            Application.Report(exception.GetType().FullName + ": " + exception.Message, exception.ToString(), LogType.Exception);
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }

        static void Write(LogType type, object message) =>
            Application.Report(message?.ToString() ?? "Null", new System.Diagnostics.StackTrace(2, false).ToString(), type);
    }

    public enum ThreadPriority { Normal = 2, High = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        /// <summary>
        /// Fixed at true here; Unity gives false in the editor outside Play mode.
        /// </summary>
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; }

        static string dataPath;
        /// <summary>A folder of this machine for saved data; tests may point it elsewhere (for example under the temp folder).</summary>
        public static string persistentDataPath
        {
            get => Directory.CreateDirectory(dataPath ??= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Game")).FullName;
            // Unity has no setter, so there the path is read-only.
            set => dataPath = value;
        }

        internal static void Report(string condition, string stackTrace, LogType type)
        {
            Console.WriteLine(type == LogType.Exception ? stackTrace : type == LogType.Log ? condition : type + ": " + condition);
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    public enum CursorMode { Auto }

    public static class Cursor
    {
        // No cursor is drawn.
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }
}
