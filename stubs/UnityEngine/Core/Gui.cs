// Stand-in for the Unity engine: immediate-mode GUI and Gizmos, which draw nothing here (GUI buttons are never pressed).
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
        public static bool Button(Rect position, string text) => false;
        public static string TextField(Rect position, string text) => text;
        public static void SetNextControlName(string name) { }
        public static void FocusControl(string name) { }
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) => scrollPosition;
        public static void EndScrollView() { }
        public static void FlexibleSpace() { }
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static bool Button(string text, params GUILayoutOption[] options) => false;
        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) => selected;
        public static GUILayoutOption Width(float width) => new GUILayoutOption();
        public static GUILayoutOption ExpandWidth(bool expand) => new GUILayoutOption();
        public static GUILayoutOption ExpandHeight(bool expand) => new GUILayoutOption();
    }
}
