// Stand-in for Unity's immediate-mode GUI (UnityEngine.IMGUIModule): each drawn call of a frame is recorded as a
// text line with its screen rectangle; the host clicks a button by its text.
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    /// <summary>
    /// Each GUI and GUILayout call appends a line to the frame's list, which BeginFrame replaces. A
    /// text set by Click is matched against each button's tag-free text until one button takes it
    /// or EndFrame drops it. GUI scroll views shift later rectangles by their stored offsets.
    /// </summary>
    public enum TextAnchor
    {
        UpperCenter,
        MiddleCenter,
        MiddleRight
    }

    public enum FontStyle
    {
        Normal,
        Bold
    }

    public enum ImagePosition
    {
        ImageLeft,
        TextOnly
    }

    public enum ScaleMode
    {
        StretchToFill
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public ImagePosition imagePosition;
        public FontStyle fontStyle;
        public bool richText;
        public bool wordWrap;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyleState hover = new GUIStyleState();

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            alignment = other.alignment;
            imagePosition = other.imagePosition;
            fontStyle = other.fontStyle;
            richText = other.richText;
            wordWrap = other.wordWrap;
            fontSize = other.fontSize;
            normal.textColor = other.normal.textColor;
            hover.textColor = other.hover.textColor;
        }
    }

    public class GUISkin
    {
        public GUIStyle box = new GUIStyle();
        public GUIStyle button = new GUIStyle();
    }

    public class GUIContent
    {
        public string text;

        public GUIContent(string text)
        {
            this.text = text;
        }
    }

    public sealed class GUILayoutOption
    {
        internal bool m_width;
        internal float m_value;
    }

    public static class GUI
    {
        private static List<string> s_current = new List<string>();
        private static readonly List<Vector2> s_offsets = new List<Vector2>();
        private static string s_click;
        internal static float s_layoutY;

        public static GUISkin skin = new GUISkin();

        // Lines of the frame drawn last (complete once the frame's OnGUI pass is over).
        public static List<string> Recorded
        {
            get { return s_current; }
        }

        public static void BeginFrame()
        {
            s_current = new List<string>();
            s_offsets.Clear();
            s_layoutY = 0f;
        }

        // Host-facing: the player clicks the button with that text in the next frame (a click on nothing is lost).
        public static void Click(string text)
        {
            s_click = text;
        }

        internal static void EndFrame()
        {
            s_click = null;
        }

        internal static string Plain(string text)
        {
            return Regex.Replace(text ?? "", "<[^>]*>", "").Trim();
        }

        internal static void Record(string kind, Rect r, string text)
        {
            foreach (Vector2 o in s_offsets)
            {
                r.x += o.x;
                r.y += o.y;
            }
            s_current.Add(string.Format(CultureInfo.InvariantCulture, "{0} [{1:0.#},{2:0.#},{3:0.#},{4:0.#}] {5}",
                kind, r.x, r.y, r.width, r.height, text));
        }

        internal static bool Pressed(Rect r, string text)
        {
            string plain = Plain(text);
            Record("Button", r, plain);
            if (s_click != null && s_click == plain)
            {
                s_click = null;
                return true;
            }
            return false;
        }

        public static void Label(Rect position, string text)
        {
            Record("Label", position, Plain(text));
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            Color c = style.normal.textColor;
            Record("Label", position, Plain(text) + string.Format(CultureInfo.InvariantCulture, " colour {0:0.##},{1:0.##},{2:0.##}", c.r, c.g, c.b));
        }

        public static void Box(Rect position, string text)
        {
            Record("Box", position, Plain(text));
        }

        public static void Box(Rect position, string text, GUIStyle style)
        {
            Record("Box", position, Plain(text));
        }

        public static void Box(Rect position, GUIContent content, GUIStyle style)
        {
            Record("Box", position, Plain(content.text));
        }

        /// <summary>
        /// The style is ignored here, unlike Unity, which draws the button with it; only the
        /// rectangle and the text matter.
        /// </summary>
        public static bool Button(Rect position, string text, GUIStyle style)
        {
            return Pressed(position, text);
        }

        public static bool Button(Rect position, GUIContent content, GUIStyle style)
        {
            return Pressed(position, content.text);
        }

        public static void DrawTexture(Rect position, Texture image)
        {
            Record("Texture", position, image == null ? "null" : image.name);
        }

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect,
            Color color, float borderWidth, float borderRadius)
        {
            string tint = string.Format(CultureInfo.InvariantCulture, "{0:0.##},{1:0.##},{2:0.##}", color.r, color.g, color.b);
            Record("Texture", position, (image == null ? "null" : image.name) + (tint == "1,1,1" ? "" : " tint " + tint));
        }

        /// <summary>
        /// Returns scrollPosition unchanged, unlike Unity, which returns the position as the user
        /// has scrolled it.
        /// </summary>
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal,
            bool alwaysShowVertical)
        {
            Record("ScrollView", position, "");
            s_offsets.Add(new Vector2(position.x - scrollPosition.x, position.y - scrollPosition.y));
            return scrollPosition;
        }

        public static void EndScrollView()
        {
            if (s_offsets.Count > 0)
            {
                s_offsets.RemoveAt(s_offsets.Count - 1);
            }
        }
    }

    // Layout: items are stacked top to bottom from the top left corner, 20 px high.
    public static class GUILayout
    {
        private static float s_width = 200f;

        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption { m_width = true, m_value = width };
        }

        /// <summary>
        /// The height is stored but never read, so layout buttons stay 20 px high, unlike Unity,
        /// which applies it.
        /// </summary>
        public static GUILayoutOption Height(float height)
        {
            return new GUILayoutOption { m_value = height };
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            foreach (GUILayoutOption option in options)
            {
                if (option.m_width)
                {
                    s_width = option.m_value;
                }
            }
            return scrollPosition;
        }

        public static void EndScrollView()
        {
            s_width = 200f;
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            var r = new Rect(0f, GUI.s_layoutY, s_width, 20f);
            GUI.s_layoutY += 20f;
            return GUI.Pressed(r, text);
        }
    }
}
