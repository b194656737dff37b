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
        public string tooltip = "";
        public static readonly GUIContent none = new GUIContent("");

        public GUIContent() { }
        public GUIContent(string text) { this.text = text ?? ""; }
        public GUIContent(Texture image) { this.image = image; }
        public GUIContent(string text, Texture image) { this.text = text ?? ""; this.image = image; }
        public GUIContent(string text, string tooltip) { this.text = text ?? ""; this.tooltip = tooltip ?? ""; }
        public GUIContent(Texture image, string tooltip) { this.image = image; this.tooltip = tooltip ?? ""; }
        public GUIContent(string text, Texture image, string tooltip) { this.text = text ?? ""; this.image = image; this.tooltip = tooltip ?? ""; }
        public GUIContent(GUIContent src) { text = src.text; image = src.image; tooltip = src.tooltip; }
    }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
        public Texture2D background;
    }

    public class GUIStyle
    {
        public string name = "";
        public int fontSize;
        public bool wordWrap;
        public bool richText = true;
        public bool stretchWidth = true;
        public bool stretchHeight;
        public float fixedWidth;      // used by GUILayout when > 0
        public float fixedHeight;     // used by GUILayout when > 0
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyleState hover = new GUIStyleState();
        public GUIStyleState active = new GUIStyleState();
        public GUIStyleState focused = new GUIStyleState();
        public GUIStyleState onNormal = new GUIStyleState();
        public GUIStyleState onHover = new GUIStyleState();
        public GUIStyleState onActive = new GUIStyleState();
        public GUIStyleState onFocused = new GUIStyleState();

        public static GUIStyle none { get { return new GUIStyle { name = "none" }; } }

        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            name = other.name; fontSize = other.fontSize; wordWrap = other.wordWrap; richText = other.richText;
            stretchWidth = other.stretchWidth; stretchHeight = other.stretchHeight; fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight;
            normal = Copy(other.normal); hover = Copy(other.hover); active = Copy(other.active); focused = Copy(other.focused);
            onNormal = Copy(other.onNormal); onHover = Copy(other.onHover); onActive = Copy(other.onActive); onFocused = Copy(other.onFocused);
        }
        static GUIStyleState Copy(GUIStyleState s) { return new GUIStyleState { textColor = s.textColor, background = s.background }; }

        // A style named by a string, as the engine looks it up in the current skin ("box", "button", "label" ...).
        public static implicit operator GUIStyle(string str) { return new GUIStyle { name = str ?? "" }; }

        public Vector2 CalcSize(GUIContent content)
        {
            string t = content != null ? content.text ?? "" : "";
            float size = fontSize > 0 ? fontSize : 12f;
            return new Vector2(t.Length * size * 0.6f, GUILayout.DefaultHeight);
        }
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
        public static string tooltip = "";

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
        internal static EngineHost.GuiRecord RecordAbs(string kind, Rect abs, string text, Texture texture, GUIStyle style)
        {
            var rec = new EngineHost.GuiRecord { kind = kind, rect = abs, text = text ?? "", texture = texture, style = style != null ? style.name : "" };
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

        internal static bool ButtonAbs(Rect abs, string text, Texture image, GUIStyle style)
        {
            var rec = RecordAbs("Button", abs, text, image, style);
            rec.value = TakeClick(abs);
            return rec.value;
        }

        internal static bool ToggleAbs(Rect abs, bool value, string text, Texture image, GUIStyle style)
        {
            var rec = RecordAbs("Toggle", abs, text, image, style);
            if (TakeClick(abs)) { value = !value; changed = true; rec.clicked = true; }
            rec.value = value;
            return value;
        }

        static string T(GUIContent c) { return c != null ? c.text : ""; }
        static Texture I(GUIContent c) { return c != null ? c.image : null; }

        public static void Label(Rect position, string text) { RecordAbs("Label", ToScreen(position), text, null, "label"); }
        public static void Label(Rect position, string text, GUIStyle style) { RecordAbs("Label", ToScreen(position), text, null, style); }
        public static void Label(Rect position, Texture image) { RecordAbs("Label", ToScreen(position), "", image, "label"); }
        public static void Label(Rect position, Texture image, GUIStyle style) { RecordAbs("Label", ToScreen(position), "", image, style); }
        public static void Label(Rect position, GUIContent content) { RecordAbs("Label", ToScreen(position), T(content), I(content), "label"); }
        public static void Label(Rect position, GUIContent content, GUIStyle style) { RecordAbs("Label", ToScreen(position), T(content), I(content), style); }

        public static void Box(Rect position, string text) { RecordAbs("Box", ToScreen(position), text, null, "box"); }
        public static void Box(Rect position, string text, GUIStyle style) { RecordAbs("Box", ToScreen(position), text, null, style); }
        public static void Box(Rect position, Texture image) { RecordAbs("Box", ToScreen(position), "", image, "box"); }
        public static void Box(Rect position, Texture image, GUIStyle style) { RecordAbs("Box", ToScreen(position), "", image, style); }
        public static void Box(Rect position, GUIContent content) { RecordAbs("Box", ToScreen(position), T(content), I(content), "box"); }
        public static void Box(Rect position, GUIContent content, GUIStyle style) { RecordAbs("Box", ToScreen(position), T(content), I(content), style); }

        public static bool Button(Rect position, string text) { return ButtonAbs(ToScreen(position), text, null, "button"); }
        public static bool Button(Rect position, string text, GUIStyle style) { return ButtonAbs(ToScreen(position), text, null, style); }
        public static bool Button(Rect position, Texture image) { return ButtonAbs(ToScreen(position), "", image, "button"); }
        public static bool Button(Rect position, Texture image, GUIStyle style) { return ButtonAbs(ToScreen(position), "", image, style); }
        public static bool Button(Rect position, GUIContent content) { return ButtonAbs(ToScreen(position), T(content), I(content), "button"); }
        public static bool Button(Rect position, GUIContent content, GUIStyle style) { return ButtonAbs(ToScreen(position), T(content), I(content), style); }

        public static bool Toggle(Rect position, bool value, string text) { return ToggleAbs(ToScreen(position), value, text, null, "toggle"); }
        public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return ToggleAbs(ToScreen(position), value, text, null, style); }
        public static bool Toggle(Rect position, bool value, Texture image) { return ToggleAbs(ToScreen(position), value, "", image, "toggle"); }
        public static bool Toggle(Rect position, bool value, Texture image, GUIStyle style) { return ToggleAbs(ToScreen(position), value, "", image, style); }
        public static bool Toggle(Rect position, bool value, GUIContent content) { return ToggleAbs(ToScreen(position), value, T(content), I(content), "toggle"); }
        public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style) { return ToggleAbs(ToScreen(position), value, T(content), I(content), style); }

        public static string TextField(Rect position, string text) { return TextField(position, text, -1, "textfield"); }
        public static string TextField(Rect position, string text, int maxLength) { return TextField(position, text, maxLength, "textfield"); }
        public static string TextField(Rect position, string text, GUIStyle style) { return TextField(position, text, -1, style); }
        public static string TextField(Rect position, string text, int maxLength, GUIStyle style)
        {
            RecordAbs("TextField", ToScreen(position), text, null, style);
            return text;
        }

        public static void DrawTexture(Rect position, Texture image) { DrawTexture(position, image, ScaleMode.StretchToFill, true, 0f); }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { DrawTexture(position, image, scaleMode, true, 0f); }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { DrawTexture(position, image, scaleMode, alphaBlend, 0f); }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect)
        {
            if (image == null) { Debug.LogError("Argument null: GUI.DrawTexture needs a texture"); return; }
            var rec = RecordAbs("DrawTexture", ToScreen(position), image.name, image, "");
            rec.scaleMode = scaleMode;
        }

        public static void BeginGroup(Rect position) { Rect a = ToScreen(position); PushOrigin(new Vector2(a.x, a.y)); }
        public static void BeginGroup(Rect position, string text) { GUI.Box(position, text); BeginGroup(position); }
        public static void BeginGroup(Rect position, GUIContent content, GUIStyle style) { GUI.Box(position, content, style); BeginGroup(position); }
        public static void EndGroup() { PopOrigin(); }
    }

    public static class GUILayout
    {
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
            public Vector2 scroll;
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

        static Vector2 SizeFor(GUIStyle style, GUILayoutOption[] options, float available)
        {
            float w = DefaultWidth, h = DefaultHeight;
            if (style != null && style.fixedWidth > 0f) w = style.fixedWidth;
            if (style != null && style.fixedHeight > 0f) h = style.fixedHeight;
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
                        case GUILayoutOption.Kind.ExpandHeight: break;
                    }
                }
            w = Math.Min(Math.Max(w, minW), maxW);
            h = Math.Min(Math.Max(h, minH), maxH);
            return new Vector2(w, h);
        }

        static Rect Place(GUIStyle style, GUILayoutOption[] options)
        {
            Group g = Top;
            Vector2 p = g.Next();
            float avail = g.horizontal ? g.availableWidth - (p.x - g.origin.x) : g.availableWidth;
            Vector2 s = SizeFor(style, options, avail);
            g.Commit(s.x, s.y);
            return new Rect(p.x, p.y, s.x, s.y);
        }

        static void BeginGroup(bool horizontal, GUIStyle style, GUILayoutOption[] options)
        {
            Group parent = Top;
            Vector2 p = parent.Next();
            float avail = parent.horizontal ? parent.availableWidth - (p.x - parent.origin.x) : parent.availableWidth;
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
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(GUILayoutOption.Kind.Height, height); }
        public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption(GUILayoutOption.Kind.MinWidth, minWidth); }
        public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption(GUILayoutOption.Kind.MaxWidth, maxWidth); }
        public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption(GUILayoutOption.Kind.MinHeight, minHeight); }
        public static GUILayoutOption MaxHeight(float maxHeight) { return new GUILayoutOption(GUILayoutOption.Kind.MaxHeight, maxHeight); }
        public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(GUILayoutOption.Kind.ExpandWidth, expand ? 1f : 0f); }
        public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(GUILayoutOption.Kind.ExpandHeight, expand ? 1f : 0f); }

        // --- controls ---
        static void LabelAt(string kind, string text, Texture image, GUIStyle style, GUILayoutOption[] options)
        {
            GUI.RecordAbs(kind, Place(style, options), text, image, style);
        }

        public static void Label(string text, params GUILayoutOption[] options) { LabelAt("Label", text, null, "label", options); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { LabelAt("Label", text, null, style, options); }
        public static void Label(Texture image, params GUILayoutOption[] options) { LabelAt("Label", "", image, "label", options); }
        public static void Label(Texture image, GUIStyle style, params GUILayoutOption[] options) { LabelAt("Label", "", image, style, options); }
        public static void Label(GUIContent content, params GUILayoutOption[] options) { LabelAt("Label", content.text, content.image, "label", options); }
        public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { LabelAt("Label", content.text, content.image, style, options); }

        public static void Box(string text, params GUILayoutOption[] options) { LabelAt("Box", text, null, "box", options); }
        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { LabelAt("Box", text, null, style, options); }
        public static void Box(Texture image, params GUILayoutOption[] options) { LabelAt("Box", "", image, "box", options); }
        public static void Box(Texture image, GUIStyle style, params GUILayoutOption[] options) { LabelAt("Box", "", image, style, options); }
        public static void Box(GUIContent content, params GUILayoutOption[] options) { LabelAt("Box", content.text, content.image, "box", options); }
        public static void Box(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { LabelAt("Box", content.text, content.image, style, options); }

        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.ButtonAbs(Place("button", options), text, null, "button"); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.ButtonAbs(Place(style, options), text, null, style); }
        public static bool Button(Texture image, params GUILayoutOption[] options) { return GUI.ButtonAbs(Place("button", options), "", image, "button"); }
        public static bool Button(Texture image, GUIStyle style, params GUILayoutOption[] options) { return GUI.ButtonAbs(Place(style, options), "", image, style); }
        public static bool Button(GUIContent content, params GUILayoutOption[] options) { return GUI.ButtonAbs(Place("button", options), content.text, content.image, "button"); }
        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GUI.ButtonAbs(Place(style, options), content.text, content.image, style); }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.ToggleAbs(Place("toggle", options), value, text, null, "toggle"); }
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.ToggleAbs(Place(style, options), value, text, null, style); }
        public static bool Toggle(bool value, Texture image, params GUILayoutOption[] options) { return GUI.ToggleAbs(Place("toggle", options), value, "", image, "toggle"); }
        public static bool Toggle(bool value, Texture image, GUIStyle style, params GUILayoutOption[] options) { return GUI.ToggleAbs(Place(style, options), value, "", image, style); }
        public static bool Toggle(bool value, GUIContent content, params GUILayoutOption[] options) { return GUI.ToggleAbs(Place("toggle", options), value, content.text, content.image, "toggle"); }
        public static bool Toggle(bool value, GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GUI.ToggleAbs(Place(style, options), value, content.text, content.image, style); }

        public static string TextField(string text, params GUILayoutOption[] options) { GUI.RecordAbs("TextField", Place("textfield", options), text, null, "textfield"); return text; }
        public static string TextField(string text, int maxLength, params GUILayoutOption[] options) { return TextField(text, options); }
        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.RecordAbs("TextField", Place(style, options), text, null, style); return text; }

        public static void Space(float pixels)
        {
            Group g = Top;
            if (g.horizontal) g.x += pixels; else g.y += pixels;
        }
        public static void FlexibleSpace() { }

        public static void BeginHorizontal(params GUILayoutOption[] options) { BeginGroup(true, null, options); }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { BeginGroup(true, style, options); }
        public static void EndHorizontal() { EndGroup(true); }
        public static void BeginVertical(params GUILayoutOption[] options) { BeginGroup(false, null, options); }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { BeginGroup(false, style, options); }
        public static void EndVertical() { EndGroup(false); }

        // An area is a GUI group too: GUI.* rects inside it are relative to it.
        public static void BeginArea(Rect screenRect) { BeginArea(screenRect, "", null, null); }
        public static void BeginArea(Rect screenRect, string text) { BeginArea(screenRect, text, null, "box"); }
        public static void BeginArea(Rect screenRect, Texture image) { BeginArea(screenRect, "", image, "box"); }
        public static void BeginArea(Rect screenRect, GUIContent content) { BeginArea(screenRect, content.text, content.image, "box"); }
        public static void BeginArea(Rect screenRect, GUIStyle style) { BeginArea(screenRect, "", null, style); }
        public static void BeginArea(Rect screenRect, string text, GUIStyle style) { BeginArea(screenRect, text, null, style); }
        static void BeginArea(Rect screenRect, string text, Texture image, GUIStyle style)
        {
            Rect abs = GUI.ToScreen(screenRect);
            if (!string.IsNullOrEmpty(text) || image != null) GUI.RecordAbs("Box", abs, text, image, style);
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
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options) { return BeginScroll(scrollPosition); }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) { return BeginScroll(scrollPosition); }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options) { return BeginScroll(scrollPosition); }
        static Vector2 BeginScroll(Vector2 scrollPosition)
        {
            Group parent = Top;
            Vector2 p = parent.Next();
            float avail = parent.horizontal ? parent.availableWidth - (p.x - parent.origin.x) : parent.availableWidth;
            stack.Add(new Group { origin = p - scrollPosition, availableWidth = avail, isScroll = true, scroll = scrollPosition });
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
