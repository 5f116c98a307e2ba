// Stand-in for the Unity engine: IMGUI. Nothing is drawn; each call is recorded in GUIFrame,
// and a control answers the current Event as far as a stand-in with no layout can.
namespace UnityEngine
{
    public static class GUI
    {
        public static GUISkin skin { get; } = new GUISkin();
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;

        public static void DrawTexture(Rect position, Texture image) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }
        public static void Box(Rect position, GUIContent content) { GUIFrame.Record(content.text, position, false); }
        public static void Label(Rect position, string text, GUIStyle style) { GUIFrame.Record(text, position, false); }

        public static bool Button(Rect position, GUIContent content, GUIStyle style)
        {
            GUIFrame.Record(content.text, position, true);
            Event current = Event.current;
            // Answers the MouseDown itself, whereas Unity's GUI.Button returns true only when a
            // press that began on the button is released over it.
            if (!enabled || current.type != EventType.MouseDown || current.button != 0 || !position.Contains(current.mousePosition)) return false;
            current.Use();
            return true;
        }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUIFrame.Label(text); }
        public static void Label(Texture image, params GUILayoutOption[] options) { }
        public static void Box(string text, params GUILayoutOption[] options) { GUIFrame.Record(text, null, false); }
        public static bool Button(string text, params GUILayoutOption[] options) { return GUIFrame.Clicked(text); }
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return GUIFrame.Clicked(text) ? !value : value; }

        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options)
        {
            for (int i = 0; i < texts.Length; i++) if (GUIFrame.Clicked(texts[i])) selected = i;
            return selected;
        }

        public static string TextField(string text, int maxLength, params GUILayoutOption[] options) { return GUIFrame.Typed(text, maxLength); }

        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        /// <summary>
        /// Returns the position unchanged, whereas Unity's returns the position after any scrolling
        /// input.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
    }

    public sealed class GUILayoutOption
    {
        private readonly string type;
        private readonly float value;

        internal GUILayoutOption(string type, float value)
        {
            this.type = type;
            this.value = value;
        }
    }

    public sealed class GUIStyle
    {
        public GUIStyle() { }

        /// <summary>
        /// Copies only these five settings; Unity's copy constructor copies the whole style.
        /// </summary>
        public GUIStyle(GUIStyle other)
        {
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
            wordWrap = other.wordWrap;
            normal.textColor = other.normal.textColor;
        }

        public static GUIStyle none { get; } = new GUIStyle();
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public sealed class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public sealed class GUISkin
    {
        public GUIStyle label { get; } = new GUIStyle();
        public GUIStyle button { get; } = new GUIStyle();
        public GUIStyle box { get; } = new GUIStyle();
    }

    public sealed class GUIContent
    {
        public static GUIContent none { get; } = new GUIContent();
        /// <summary>
        /// Read-only and always empty here, while Unity's GUIContent text can be set or given to a
        /// constructor.
        /// </summary>
        public string text { get; } = "";
    }

    public sealed class Event
    {
        public static Event current { get; set; }
        public EventType type { get; set; }
        public int button { get; set; }
        public Vector2 mousePosition { get; set; }

        public void Use() { type = EventType.Used; }
    }

    public enum EventType { MouseDown, KeyDown, Repaint, Used }
    public enum FontStyle { Normal, Bold }
    public enum TextAnchor { UpperLeft, UpperCenter, MiddleLeft, MiddleCenter, LowerCenter }
    public enum ScaleMode { ScaleToFit }
}
