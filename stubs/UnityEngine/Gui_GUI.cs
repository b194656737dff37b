// Stand-in for UnityEngine (Unity engine): immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIContent, ScaleMode). Not the engine; controls are recorded for the host (EngineHost.Gui) and clicks it queued are delivered, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ScaleMode { StretchToFill = 0, ScaleAndCrop = 1, ScaleToFit = 2 }

    public class GUIContent
    {
        public string text = "";
        public Texture image;
        public static readonly GUIContent none = new GUIContent("");

        public GUIContent(string text) { this.text = text ?? ""; }
        public GUIContent(Texture image) { this.image = image; }
    }

    public class GUIStyle
    {
        public static GUIStyle none { get { return new GUIStyle(); } }

        // A style named by a string ("box", "button", "label" ...); nothing is drawn, so styles change nothing here.
        public static implicit operator GUIStyle(string str) { return new GUIStyle(); }
    }

    public sealed class GUILayoutOption
    {
        internal enum Kind { Width, Height, MinWidth, MaxWidth, MinHeight, MaxHeight, ExpandWidth, ExpandHeight }
        internal Kind kind;
        internal float value;
        internal GUILayoutOption(Kind kind, float value) { this.kind = kind; this.value = value; }
    }

    public static class GUI
    {
        public static Color color = Color.white;
        public static Color backgroundColor = Color.white;
        public static Color contentColor = Color.white;
        public static bool enabled = true;
        public static bool changed;
        public static int depth;

        // --- pass state (stand-in) ---
        internal static readonly List<EngineHost.GuiRecord> records = new List<EngineHost.GuiRecord>();
        internal static readonly Queue<Vector2> pendingClicks = new Queue<Vector2>();
        static bool hasClick;            // a click is being delivered in this pass
        static Vector2 click;
        static readonly Stack<Vector2> groups = new Stack<Vector2>();   // origins of GUI groups / GUILayout areas

        internal static Vector2 Origin { get { return groups.Count > 0 ? groups.Peek() : Vector2.zero; } }
        internal static void PushOrigin(Vector2 absolute) { groups.Push(absolute); }
        internal static void PopOrigin() { if (groups.Count > 0) groups.Pop(); }

        // Called by the frame loop around the OnGUI pass.
        internal static void BeginFrameInternal()
        {
            records.Clear();
            GL.recorded.Clear();
            hasClick = pendingClicks.Count > 0;
            click = hasClick ? pendingClicks.Dequeue() : Vector2.zero;
            BeginOnGUIInternal();
        }

        // The click (if any) is consumed with the pass.
        internal static void EndFrameInternal()
        {
            hasClick = false;
            groups.Clear();
            GUILayout.ResetInternal();
        }

        // Resets GUI state and the layout as the engine does at the start of each behaviour's OnGUI (the frame loop may call it per behaviour).
        internal static void BeginOnGUIInternal()
        {
            color = Color.white; backgroundColor = Color.white; contentColor = Color.white;
            enabled = true; changed = false; depth = 0;
            groups.Clear();
            GUILayout.ResetInternal();
        }

        internal static void ResetInternal()
        {
            records.Clear();
            pendingClicks.Clear();
            hasClick = false;
            BeginOnGUIInternal();
        }

        internal static Rect ToScreen(Rect r)
        {
            Vector2 o = Origin;
            return new Rect(r.x + o.x, r.y + o.y, r.width, r.height);
        }

        // Records a control at an absolute (screen, top-left origin) rect.
        internal static EngineHost.GuiRecord RecordAbs(string kind, Rect abs, string text, Texture texture)
        {
            var rec = new EngineHost.GuiRecord { kind = kind, rect = abs, text = text ?? "", texture = texture };
            records.Add(rec);
            return rec;
        }

        // True (once per pass) when the click of this pass falls in the rect of an enabled control; the first control drawn there takes it.
        internal static bool TakeClick(Rect abs)
        {
            if (!hasClick || !enabled) return false;
            if (click.x >= abs.xMin && click.x < abs.xMax && click.y >= abs.yMin && click.y < abs.yMax)
            {
                hasClick = false;
                return true;
            }
            return false;
        }

        internal static bool ButtonAbs(Rect abs, string text, Texture image)
        {
            var rec = RecordAbs("Button", abs, text, image);
            rec.value = TakeClick(abs);
            return rec.value;
        }

        static string T(GUIContent c) { return c != null ? c.text : ""; }
        static Texture I(GUIContent c) { return c != null ? c.image : null; }

        public static void Label(Rect position, string text) { RecordAbs("Label", ToScreen(position), text, null); }

        public static void Box(Rect position, string text) { RecordAbs("Box", ToScreen(position), text, null); }

        public static bool Button(Rect position, string text) { return ButtonAbs(ToScreen(position), text, null); }
        public static bool Button(Rect position, GUIContent content, GUIStyle style) { return ButtonAbs(ToScreen(position), T(content), I(content)); }

        public static bool Toggle(Rect position, bool value, string text)
        {
            Rect abs = ToScreen(position);
            var rec = RecordAbs("Toggle", abs, text, null);
            if (TakeClick(abs)) { value = !value; changed = true; }
            rec.value = value;
            return value;
        }

        public static void DrawTexture(Rect position, Texture image) { DrawTexture(position, image, ScaleMode.StretchToFill, true, 0f); }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { DrawTexture(position, image, scaleMode, true, 0f); }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect)
        {
            if (image == null) { Debug.LogError("Argument null: GUI.DrawTexture needs a texture"); return; }
            RecordAbs("DrawTexture", ToScreen(position), image.name, image);
        }
    }

    public static class GUILayout
    {
        /// <summary>
        /// Every layout control gets this fixed 200 by 20 size, with 4 between items, unless a
        /// Width, Height or min/max option changes it, and is placed in a single pass; Unity
        /// instead measures each control from its content and style in a Layout event before the
        /// Repaint event.
        /// </summary>
        public const float DefaultWidth = 200f;
        public const float DefaultHeight = 20f;
        public const float Spacing = 4f;

        sealed class Group
        {
            public Vector2 origin;       // absolute position of the group's first item
            public bool horizontal;
            public float availableWidth;
            public float x, y, maxW, maxH;
            public bool any;
            public bool isArea;          // BeginArea: not placed in the parent
            public bool isScroll;
            public Vector2 Next() { return any ? (horizontal ? new Vector2(origin.x + x + Spacing, origin.y) : new Vector2(origin.x, origin.y + y + Spacing)) : new Vector2(origin.x + x, origin.y + y); }
            public void Commit(float w, float h)
            {
                if (horizontal) { x = (any ? x + Spacing : x) + w; maxH = Math.Max(maxH, h); }
                else { y = (any ? y + Spacing : y) + h; maxW = Math.Max(maxW, w); }
                any = true;
            }
            public Vector2 Size { get { return horizontal ? new Vector2(x, maxH) : new Vector2(maxW, y); } }
        }

        static readonly List<Group> stack = new List<Group>();

        internal static void ResetInternal() { stack.Clear(); }

        static Group Top
        {
            get
            {
                if (stack.Count == 0)
                {
                    Vector2 o = GUI.Origin;
                    stack.Add(new Group { origin = o, availableWidth = Screen.width - o.x });
                }
                return stack[stack.Count - 1];
            }
        }

        static Vector2 SizeFor(GUILayoutOption[] options, float available)
        {
            float w = DefaultWidth, h = DefaultHeight;
            float minW = 0f, maxW = float.MaxValue, minH = 0f, maxH = float.MaxValue;
            if (options != null)
                foreach (var o in options)
                {
                    if (o == null) continue;
                    switch (o.kind)
                    {
                        case GUILayoutOption.Kind.Width: w = o.value; break;
                        case GUILayoutOption.Kind.Height: h = o.value; break;
                        case GUILayoutOption.Kind.MinWidth: minW = o.value; break;
                        case GUILayoutOption.Kind.MaxWidth: maxW = o.value; break;
                        case GUILayoutOption.Kind.MinHeight: minH = o.value; break;
                        case GUILayoutOption.Kind.MaxHeight: maxH = o.value; break;
                        case GUILayoutOption.Kind.ExpandWidth: if (o.value != 0f && available > 0f) w = available; break;
                        // ExpandHeight changes nothing in this stub, unlike Unity, which stretches
                        // the control into free height; ExpandWidth widens only when its value is
                        // nonzero, to the width left in the group.
                        case GUILayoutOption.Kind.ExpandHeight: break;
                    }
                }
            w = Math.Min(Math.Max(w, minW), maxW);
            h = Math.Min(Math.Max(h, minH), maxH);
            return new Vector2(w, h);
        }

        static Rect Place(GUILayoutOption[] options)
        {
            Group g = Top;
            Vector2 p = g.Next();
            float avail = g.horizontal ? g.availableWidth - (p.x - g.origin.x) : g.availableWidth;
            Vector2 s = SizeFor(options, avail);
            g.Commit(s.x, s.y);
            return new Rect(p.x, p.y, s.x, s.y);
        }

        static void BeginGroup(bool horizontal, GUIStyle style, GUILayoutOption[] options)
        {
            Group parent = Top;
            Vector2 p = parent.Next();
            float avail = parent.horizontal ? parent.availableWidth - (p.x - parent.origin.x) : parent.availableWidth;
            // The style and options given to BeginHorizontal or BeginVertical are dropped here, so
            // the group's size is only the sum of its items and spacing, whereas Unity applies
            // Width and the other options and the style's padding to the group.
            stack.Add(new Group { origin = p, horizontal = horizontal, availableWidth = avail });
        }

        static void EndGroup(bool horizontal)
        {
            if (stack.Count == 0) { Debug.LogError("GUILayout: End" + (horizontal ? "Horizontal" : "Vertical") + " without Begin"); return; }
            Group g = stack[stack.Count - 1];
            if (g.isArea) { Debug.LogError("GUILayout: End" + (horizontal ? "Horizontal" : "Vertical") + " called inside an area without Begin"); return; }
            stack.RemoveAt(stack.Count - 1);
            Vector2 size = g.Size;
            if (stack.Count > 0) stack[stack.Count - 1].Commit(size.x, size.y);
        }

        // --- options ---
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(GUILayoutOption.Kind.Width, width); }

        // --- controls ---
        public static void Label(string text, params GUILayoutOption[] options) { GUI.RecordAbs("Label", Place(options), text, null); }

        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.ButtonAbs(Place(options), text, null); }

        public static void BeginHorizontal(params GUILayoutOption[] options) { BeginGroup(true, null, options); }
        public static void EndHorizontal() { EndGroup(true); }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { BeginGroup(false, style, options); }
        public static void EndVertical() { EndGroup(false); }

        // An area is a GUI group too: GUI.* rects inside it are relative to it.
        public static void BeginArea(Rect screenRect)
        {
            Rect abs = GUI.ToScreen(screenRect);
            GUI.PushOrigin(new Vector2(abs.x, abs.y));
            stack.Add(new Group { origin = new Vector2(abs.x, abs.y), availableWidth = abs.width, isArea = true });
        }
        public static void EndArea()
        {
            // close groups left open inside the area, then the area itself
            while (stack.Count > 0 && !stack[stack.Count - 1].isArea) stack.RemoveAt(stack.Count - 1);
            if (stack.Count == 0) { Debug.LogError("GUILayout: EndArea without BeginArea"); return; }
            stack.RemoveAt(stack.Count - 1);
            GUI.PopOrigin();
        }

        // A scroll view lays its content out top to bottom, shifted by the scroll position; nothing scrolls by itself.
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return BeginScroll(scrollPosition); }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style) { return BeginScroll(scrollPosition); }
        /// <summary>
        /// The scroll view's options and style are ignored and nothing is clipped: EndScrollView
        /// passes the full content size to the parent, while in Unity the view takes its own size
        /// from the options and hides what lies outside it.
        /// </summary>
        static Vector2 BeginScroll(Vector2 scrollPosition)
        {
            Group parent = Top;
            Vector2 p = parent.Next();
            float avail = parent.horizontal ? parent.availableWidth - (p.x - parent.origin.x) : parent.availableWidth;
            stack.Add(new Group { origin = p - scrollPosition, availableWidth = avail, isScroll = true });
            return scrollPosition;
        }
        public static void EndScrollView()
        {
            while (stack.Count > 0 && !stack[stack.Count - 1].isScroll && !stack[stack.Count - 1].isArea) stack.RemoveAt(stack.Count - 1);
            if (stack.Count == 0 || !stack[stack.Count - 1].isScroll) { Debug.LogError("GUILayout: EndScrollView without BeginScrollView"); return; }
            Group g = stack[stack.Count - 1];
            stack.RemoveAt(stack.Count - 1);
            Vector2 size = g.Size;
            if (stack.Count > 0) stack[stack.Count - 1].Commit(size.x, size.y);
        }
    }
}
