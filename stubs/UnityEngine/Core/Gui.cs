// Stand-in for the Unity engine: immediate-mode GUI (GUI, GUILayout) and Gizmos. Nothing is drawn: each OnGUI pass records the texts
// of its labels, buttons, text fields and selection grids (GUI.drawn), and the start or a test acts as the user with GUI.Click and GUI.Type.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawGUITexture(Rect screenRect, Texture texture) { }
    }

    public class GUIStyleState
    {
        public Texture2D background;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public bool richText;
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { normal = new GUIStyleState { background = other.normal.background }; richText = other.richText; }
    }

    public sealed class GUISkin
    {
        public GUIStyle box = new GUIStyle(), label = new GUIStyle();
    }

    public sealed class GUILayoutOption { }

    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static GUISkin skin { get; } = new GUISkin();

        static readonly List<(string text, Color color)> drawnTexts = new List<(string, Color)>();
        static (int frame, object run) drawnPass, clickPass, typePass;
        static string clickText, typedText, nextControlName;
        static (string name, object run) focus;

        /// <summary>The OnGUI pass of this frame (or a later one), in this run of the engine (PlayerLoopRunner.Reset starts a new run).</summary>
        static (int frame, object run) Pass(int framesAhead = 0) => (Time.frameCount + framesAhead, SceneManagement.SceneManager.dontDestroyOnLoadScene);

        /// <summary>The texts the OnGUI pass of the current frame drew, in order, each with the GUI.color it was drawn in.</summary>
        public static IReadOnlyList<(string text, Color color)> drawn => drawnPass == Pass() ? drawnTexts : new List<(string, Color)>();

        /// <summary>The user clicks the button (or selection grid entry) showing this text, in the next frame's OnGUI pass.</summary>
        public static void Click(string text)
        {
            clickText = text;
            clickPass = Pass(1);
        }

        /// <summary>The user types this text, in the next frame's OnGUI pass, into the text field that has keyboard focus.</summary>
        public static void Type(string text)
        {
            typedText = text;
            typePass = Pass(1);
        }

        internal static void Draw(string text)
        {
            if (drawnPass != Pass()) drawnTexts.Clear();
            drawnPass = Pass();
            drawnTexts.Add((text, color));
        }

        /// <summary>Draws a clickable text: true once, for the first one drawn with the text the user clicks.</summary>
        internal static bool DrawClickable(string text)
        {
            Draw(text);
            if (clickPass != Pass() || clickText != text) return false;
            clickText = null;
            return true;
        }

        public static bool Button(Rect position, string text) => DrawClickable(text);

        public static string TextField(Rect position, string text)
        {
            bool focused = nextControlName != null && focus == (nextControlName, Pass().run);
            nextControlName = null;
            if (focused && typePass == Pass() && typedText != null)
            {
                text += typedText;
                typedText = null;
            }
            Draw(text ?? "");
            return text;
        }

        public static void SetNextControlName(string name) => nextControlName = name;
        public static void FocusControl(string name) => focus = (name, Pass().run);
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical) => scrollPosition;
        public static void EndScrollView() { }
        public static void FlexibleSpace() { }
        public static void Label(string text, params GUILayoutOption[] options) => GUI.Draw(text);
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Draw(text);
        public static bool Button(string text, params GUILayoutOption[] options) => GUI.DrawClickable(text);

        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options)
        {
            for (int i = 0; i < texts.Length; i++)
                if (GUI.DrawClickable(texts[i])) selected = i;
            return selected;
        }
        public static GUILayoutOption Width(float width) => new GUILayoutOption();
        public static GUILayoutOption ExpandWidth(bool expand) => new GUILayoutOption();
        public static GUILayoutOption ExpandHeight(bool expand) => new GUILayoutOption();
    }
}
