// Stand-in for the Unity engine: the stand-in's own addition, which Unity does not have. It records what each
// frame shows, and lets an event name the GUILayout control that it is for, by its text or the start of it,
// or the text field after a label, since a stand-in with no layout has no positions for those controls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUIFrame
    {
        public sealed record Drawn(string Text, Rect? Rect, bool Button);

        public static readonly List<Drawn> Items = new List<Drawn>();
        public static string Named;
        public static string Text;
        private static string lastLabel = "";

        public static void Clear()
        {
            Items.Clear();
            lastLabel = "";
        }

        internal static void Record(string text, Rect? rect, bool button) { Items.Add(new Drawn(text, rect, button)); }

        internal static void Label(string text)
        {
            Record(text, null, false);
            lastLabel = text;
        }

        internal static bool Clicked(string text)
        {
            Record(text, null, false);
            return Answers(text, EventType.MouseDown);
        }

        internal static string Typed(string text, int maxLength)
        {
            if (Answers(lastLabel, EventType.KeyDown)) text = Text.Length > maxLength ? Text.Substring(0, maxLength) : Text;
            Record(text, null, false);
            return text;
        }

        private static bool Answers(string text, EventType type)
        {
            Event current = Event.current;
            if (!GUI.enabled || current.type != type || current.button != 0 || Named == null || !text.StartsWith(Named, StringComparison.Ordinal)) return false;
            current.Use();
            return true;
        }
    }
}
