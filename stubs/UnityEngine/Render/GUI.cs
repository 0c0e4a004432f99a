// Stand-in for the engine's immediate-mode GUI: labels and buttons are recorded for the host instead of drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyle { }

    public static class GUI
    {
        /// <summary>The text of each label and button drawn since the frame's OnGUI pass began, in order.</summary>
        internal static readonly List<string> Drawn = new List<string>();
        /// <summary>The button text the host clicked; the next button with that text returns true and clears it.</summary>
        internal static string PendingClick;

        internal static void BeginFrame() { Drawn.Clear(); }

        public static void Label(Rect position, string text) { Drawn.Add(text); }
        public static void Label(Rect position, string text, GUIStyle style) { Drawn.Add(text); }

        public static bool Button(Rect position, string text)
        {
            Drawn.Add(text);
            if (PendingClick == null || text != PendingClick) return false;
            PendingClick = null;
            return true;
        }
    }
}
