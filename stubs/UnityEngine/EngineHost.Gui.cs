// Stand-in for UnityEngine (Unity engine): host API for the GUI part (what OnGUI drew, clicks to deliver). Not the engine; for tests and the example only.
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        // One control drawn by GUI / GUILayout. rect is in GUI coordinates of the screen (origin top-left, y down).
        public class GuiRecord
        {
            public string kind;          // "Label", "Button", "Toggle", "Box", "DrawTexture"
            public Rect rect;
            public string text;          // "" when none (DrawTexture: the texture's name)
            public Texture texture;      // the texture drawn or the content's image, else null
            public bool value;           // Button: it returned true (was clicked); Toggle: the value it returned
            public Vector2 center { get { return new Vector2(rect.x + rect.width * 0.5f, rect.y + rect.height * 0.5f); } }
            public override string ToString() { return kind + " " + rect + " \"" + text + "\"" + (texture != null ? " tex " + texture.name : ""); }
        }

        // What the last OnGUI pass drew, in order (cleared when the next pass begins).
        public static List<GuiRecord> Gui { get { return GUI.records; } }

        // A click at a GUI position (origin top-left, y down), delivered to the next OnGUI pass: the first
        // GUI.Button / GUI.Toggle / GUILayout.Button drawn there returns true / flips. One click per pass, in order.
        public static void QueueClick(Vector2 guiPosition) { GUI.pendingClicks.Enqueue(guiPosition); }

        // Same, at the center of a recorded control.
        public static void QueueClick(GuiRecord control) { QueueClick(control.center); }

        // The recorded controls of a kind whose text contains the given text.
        public static List<GuiRecord> FindGui(string kind, string textContains = null)
        {
            var list = new List<GuiRecord>();
            foreach (var r in GUI.records)
                if ((kind == null || r.kind == kind) && (textContains == null || (r.text ?? "").Contains(textContains))) list.Add(r);
            return list;
        }

        internal static void ResetGuiInternal()
        {
            GUI.ResetInternal();
            GL.recorded.Clear();
            AudioSource.playHistory.Clear();
            AudioListener.volume = 1f;
            AudioListener.pause = false;
            Physics.queriesHitTriggers = true;
        }
    }
}
