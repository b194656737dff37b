// Stand-in for UnityEngine (Unity engine): GL immediate-mode calls. Not the engine; calls are recorded in GL.recorded for the host, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GL
    {
        public const int TRIANGLES = 4;
        public const int TRIANGLE_STRIP = 5;
        public const int QUADS = 7;
        public const int LINES = 1;
        public const int LINE_STRIP = 2;

        // One recorded GL call. op: "Begin", "End", "Vertex", "Color", "PushMatrix", "PopMatrix",
        // "LoadOrtho"; mode for Begin; vector for Vertex; color for Color.
        public struct Command
        {
            public string op;
            public int mode;
            public Vector3 vector;
            public Color color;
            public override string ToString()
            {
                switch (op)
                {
                    case "Begin": return "Begin " + ModeName(mode);
                    case "Vertex": return op + " " + vector;
                    case "Color": return "Color " + color;
                    default: return op;
                }
            }
        }

        // The GL calls made since the current frame's OnGUI pass began (OnGUI, OnPostRender ...); cleared then and by EngineHost.Reset.
        public static readonly List<Command> recorded = new List<Command>();

        public static string ModeName(int mode)
        {
            switch (mode)
            {
                case TRIANGLES: return "TRIANGLES";
                case TRIANGLE_STRIP: return "TRIANGLE_STRIP";
                case QUADS: return "QUADS";
                case LINES: return "LINES";
                case LINE_STRIP: return "LINE_STRIP";
                default: return mode.ToString();
            }
        }

        static void Rec(string op) { recorded.Add(new Command { op = op }); }

        public static void Begin(int mode) { recorded.Add(new Command { op = "Begin", mode = mode }); }
        public static void End() { Rec("End"); }
        public static void Vertex3(float x, float y, float z) { recorded.Add(new Command { op = "Vertex", vector = new Vector3(x, y, z) }); }
        public static void Color(Color c) { recorded.Add(new Command { op = "Color", color = c }); }
        public static void PushMatrix() { Rec("PushMatrix"); }
        public static void PopMatrix() { Rec("PopMatrix"); }
        public static void LoadOrtho() { Rec("LoadOrtho"); }
    }
}
