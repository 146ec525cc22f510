// Stand-in for the Unity engine (not rebuilt): IMGUI with no drawing. The texts drawn in the current OnGUI pass
// are kept in GUI.DrawnTexts (the loop calls GUI.BeginFrame() before each pass); GUI.ClickText(text) makes the
// next pass's GUI.Button with that text return true.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIContent
    {
        public string text = "";
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
    }

    public class GUIStyleState
    {
        public Color textColor = new Color(0f, 0f, 0f);
    }

    public class GUIStyle
    {
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyle() { }
        public GUIStyle(string styleName) { }

        // About 7 x 16 pixels a character at the default size.
        public Vector2 CalcSize(GUIContent content)
        {
            string[] lines = content.text.Split('\n');
            int widest = 0;
            foreach (var l in lines) widest = System.Math.Max(widest, l.Length);
            float k = fontSize > 0 ? fontSize / 13f : 1f;
            return new Vector2(widest * 7f * k, lines.Length * 16f * k);
        }
    }

    public class GUISkin
    {
        public GUIStyle GetStyle(string styleName) { return new GUIStyle(); }
    }

    public static class GUI
    {
        public static readonly List<string> DrawnTexts = new List<string>();
        public static GUISkin skin { get; } = new GUISkin();
        static string Pending, Clicked;

        public static void ClickText(string text) { Pending = text; }
        public static void BeginFrame() { DrawnTexts.Clear(); Clicked = Pending; Pending = null; }

        static void Draw(string text) { if (!string.IsNullOrEmpty(text)) DrawnTexts.Add(text); }

        public static void Label(Rect position, string text, GUIStyle style = null) { Draw(text); }
        public static void Box(Rect position, GUIContent content) { Draw(content.text); }
        public static bool Button(Rect position, string text, GUIStyle style = null) { Draw(text); return text == Clicked; }
    }
}
