// Stand-in for Unity's UnityEngine: only the members that the plug-ins call. Unity's engine and
// renderer are not rebuilt: during a Repaint event each GUILayout control prints one console line.
using System;

namespace UnityEngine
{
    public class MonoBehaviour { }

    public enum KeyCode { None, F4 }

    public enum EventType { KeyDown, KeyUp, MouseUp, Repaint, Used }

    public class Event
    {
        public static Event current;
        public EventType type;
        public KeyCode keyCode;
        /// <summary>The stand-in's own: the label of the button clicked, or the text typed.</summary>
        public string text;

        public bool isKey => type == EventType.KeyDown || type == EventType.KeyUp;

        public void Use() { type = EventType.Used; }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color white => new Color(1, 1, 1, 1);
    }

    public struct Rect
    {
        public Rect(float x, float y, float width, float height) { }
    }

    public static class GL
    {
        public static void PushMatrix() { }
        public static void PopMatrix() { }
    }

    public class GUIStyle { }

    public class GUISkin
    {
        public GUIStyle box = new GUIStyle();
    }

    public class GUILayoutOption { }

    public static class GUI
    {
        public static Color color = Color.white;
        public static Color backgroundColor = Color.white;
        public static GUISkin skin = new GUISkin();
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect, GUIStyle style) { }
        public static void EndArea() { }
        public static void BeginHorizontal() { }
        public static void EndHorizontal() { }
        public static GUILayoutOption Height(float height) => new GUILayoutOption();

        public static void Label(string text) => Draw(text);

        public static string TextField(string text, int maxLength)
        {
            Draw("[" + text + "]");
            if (Event.current.type != EventType.KeyDown) return text;
            Event.current.Use();
            // On a KeyDown this stub replaces the whole field text with the typed text, cut to
            // maxLength, whereas Unity's field edits its text at the cursor.
            return Event.current.text.Length > maxLength ? Event.current.text.Substring(0, maxLength) : Event.current.text;
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            Draw("(" + text + ")");
            // The stub matches a click by the button's label, while Unity matches it by the mouse
            // position over the button.
            if (Event.current.type != EventType.MouseUp || Event.current.text != text) return false;
            Event.current.Use();
            return true;
        }

        private static void Draw(string line)
        {
            if (Event.current.type == EventType.Repaint) Console.WriteLine(line);
        }
    }
}
