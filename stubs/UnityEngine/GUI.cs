// Stand-in for Unity's engine API: the immediate-mode GUI, recorded line by line instead of drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FontStyle { Normal, Bold }
    public enum TextAnchor { MiddleLeft, MiddleCenter }
    public enum ScaleMode { StretchToFill }

    public class GUIStyleState
    {
        public Color textColor;
        public Texture2D background;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState();
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool wordWrap, stretchWidth;
        public RectOffset margin = new RectOffset(), padding = new RectOffset(), border = new RectOffset(), overflow = new RectOffset();
        public Vector2 clipOffset;

        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            normal = Copy(other.normal);
            hover = Copy(other.hover);
            active = Copy(other.active);
            focused = Copy(other.focused);
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
            wordWrap = other.wordWrap;
            stretchWidth = other.stretchWidth;
            margin = other.margin;
            padding = other.padding;
            border = other.border;
            overflow = other.overflow;
            clipOffset = other.clipOffset;
        }

        static GUIStyleState Copy(GUIStyleState s) => new GUIStyleState { textColor = s.textColor, background = s.background };

        /// <summary>
        /// Size is estimated, not measured: 0.6 × fontSize wide per character and 1.2 × fontSize
        /// high, so 10 characters at size 12 give 72 by 14.4; Unity measures the font's glyphs.
        /// </summary>
        public Vector2 CalcSize(GUIContent content) => new Vector2(content.text.Length * fontSize * 0.6f, fontSize * 1.2f);
    }

    public class GUIContent
    {
        public string text;
        public GUIContent(string text) => this.text = text;
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle { fontSize = 12 }, box = new GUIStyle { fontSize = 12 },
            button = new GUIStyle { fontSize = 12 }, textField = new GUIStyle { fontSize = 12 };
    }

    public static class GUI
    {
        public static GUISkin skin { get; } = new GUISkin();
        public static bool enabled { get; set; } = true;
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        internal static readonly List<string> record = new List<string>();
        internal static string click, focus, typed;
        static string nextName;
        internal static Rect lastRect;

        public static void SetNextControlName(string name) => nextName = name;
        public static string GetNameOfFocusedControl() => focus ?? "";
        public static void Label(Rect position, string text, GUIStyle style) => Record("Label", text);
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode = ScaleMode.StretchToFill) =>
            Record("Texture", $"{image.name} {image.width}x{image.height}");

        internal static void Record(string kind, string text)
        {
            record.Add($"{kind}{(nextName == null ? "" : "[" + nextName + "]")}: {text}{(enabled ? "" : " (disabled)")}");
            lastRect = new Rect(0, record.Count * 20, 300, 20);
            nextName = null;
        }

        internal static bool Pressed(string text)
        {
            Record("Button", text);
            if (!enabled || click == null || !text.Contains(click)) return false;
            click = null;
            return true;
        }

        internal static string Field(string kind, string text, char? mask)
        {
            if (nextName != null && nextName == focus && typed != null)
            {
                text = typed;
                typed = null;
            }
            Record(kind, mask == null ? text : new string(mask.Value, text.Length));
            return text;
        }

        internal static void BeginPass()
        {
            enabled = true;
            color = backgroundColor = Color.white;
            record.Clear();
        }

        internal static void EndPass() => click = typed = null;
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) => new GUILayoutOption();
        public static GUILayoutOption Height(float height) => new GUILayoutOption();
        public static GUILayoutOption ExpandWidth(bool expand) => new GUILayoutOption();
        /// <summary>
        /// Areas and groups here do nothing and layout options are ignored, unlike Unity, where
        /// they place the controls.
        /// </summary>
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        /// <summary>
        /// Returns the position unchanged; Unity returns it updated when the user scrolls.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition) => scrollPosition;
        public static void EndScrollView() { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void Space(float pixels) { }
        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Record("Box", text);
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Record("Label", text);
        public static bool Button(string text, params GUILayoutOption[] options) => GUI.Pressed(text);
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Pressed(text);
        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Field("TextField", text, null);
        public static string PasswordField(string password, char maskChar, GUIStyle style, params GUILayoutOption[] options) =>
            GUI.Field("PasswordField", password, maskChar);
    }

    public static class GUILayoutUtility
    {
        /// <summary>
        /// Gives a made-up 300 by 20 rect stacked 20 units per recorded line, not the control's
        /// laid-out rect as in Unity.
        /// </summary>
        public static Rect GetLastRect() => GUI.lastRect;
    }
}
