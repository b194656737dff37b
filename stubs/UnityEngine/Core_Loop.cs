// Stand-in for UnityEngine (Unity engine): the scene, messages, coroutines, destruction and the frame loop behind EngineHost. Not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class CoreLoop
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Object> s_PendingDestroy = new List<Object>();
        static readonly List<KeyValuePair<Object, double>> s_Delayed = new List<KeyValuePair<Object, double>>();
        internal static bool s_InFrame;
        internal static int s_Phase;                    // 0 outside; 1..8 frame phases; 7 = end of frame
        const int PhaseEndOfFrame = 7;
        internal static long s_FixedStep;
        static int s_PendingLevel = -1, s_PendingAsyncLevel = -1;
        static AsyncOperation s_PendingLevelOp;

        // ---------------- messages ----------------
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        internal const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static bool IsCoreBase(Type t) => t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
            || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform);

        internal static MethodInfo FindMethod(Type type, string name)
        {
            lock (s_Methods)
            {
                if (s_Methods.TryGetValue((type, name), out var m)) return m;
                for (var t = type; m == null && !IsCoreBase(t); t = t.BaseType)
                    foreach (var mi in t.GetMethods(Declared))
                        if (mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length <= 1) { m = mi; break; }
                s_Methods[(type, name)] = m;
                return m;
            }
        }

        // Calls a message on one object if it has it; exceptions are logged. Returns whether a receiver existed.
        internal static bool SendMessageTo(Object target, string name, object arg, bool hasArg)
        {
            var m = FindMethod(target.GetType(), name);
            if (m == null) return false;
            var ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                object a = arg;
                var pt = ps[0].ParameterType;
                if (a == null && pt.IsValueType) a = Activator.CreateInstance(pt);
                else if (a != null && !pt.IsInstanceOfType(a) && a is IConvertible && typeof(IConvertible).IsAssignableFrom(pt))
                    try { a = Convert.ChangeType(a, pt); } catch { }
                args = new[] { a };
            }
            object result = null;
            try { result = m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); }
            catch (Exception e) { Debug.LogException(e, target); }
            if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine, name);
            return true;
        }

        internal static bool SendToObject(GameObject g, string name, object arg)
        {
            bool got = false;
            foreach (var c in g.m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed) got |= SendMessageTo(mb, name, arg, true);
            return got;
        }

        static void Call(MonoBehaviour mb, string name) => SendMessageTo(mb, name, null, false);

        // ---------------- activation ----------------
        internal static void Activate(MonoBehaviour mb)
        {
            var g = mb.m_GameObject;
            if (!mb.m_Awoken) { mb.m_Awoken = true; Call(mb, "Awake"); }
            if (mb.m_Enabled && !mb.m_OnEnabled && !mb.m_Destroyed && g.m_LiveActive) { mb.m_OnEnabled = true; Call(mb, "OnEnable"); }
        }

        static void Deactivate(MonoBehaviour mb)
        {
            if (mb.m_OnEnabled) { mb.m_OnEnabled = false; Call(mb, "OnDisable"); }
            StopCoroutines(mb, c => true);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            var g = mb.m_GameObject;
            if (g == null || !g.m_LiveActive || !mb.m_Awoken || mb.m_Destroyed) return;
            if (mb.m_Enabled && !mb.m_OnEnabled) { mb.m_OnEnabled = true; Call(mb, "OnEnable"); }
            else if (!mb.m_Enabled && mb.m_OnEnabled) { mb.m_OnEnabled = false; Call(mb, "OnDisable"); }
        }

        internal static void RefreshActive(GameObject g)
        {
            bool now = g.ComputeActive();
            if (now == g.m_LiveActive) return;
            g.m_LiveActive = now;
            foreach (var c in g.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
                if (now) { if (!g.m_LiveActive) break; Activate(mb); }
                else Deactivate(mb);
            }
            foreach (var ch in g.m_Transform.m_Children.ToArray()) RefreshActive(ch.m_GameObject);
        }

        // ---------------- finding ----------------
        internal static List<Object> FindLive(Type type)
        {
            var l = new List<Object>();
            foreach (var g in s_Objects)
            {
                if (!g.m_LiveActive) continue;
                if (type.IsInstanceOfType(g)) l.Add(g);
                foreach (var c in g.m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) l.Add(c);
            }
            return l;
        }

        internal static T[] Cast<T>(Component[] cs)
        {
            var r = new T[cs.Length];
            for (int i = 0; i < cs.Length; i++) r[i] = (T)(object)cs[i];
            return r;
        }

        static List<MonoBehaviour> Snapshot()
        {
            var l = new List<MonoBehaviour>();
            foreach (var g in s_Objects)
                if (g.m_LiveActive) foreach (var c in g.m_Components) if (c is MonoBehaviour mb) l.Add(mb);
            return l;
        }

        static bool Runnable(MonoBehaviour mb, bool started) =>
            !mb.m_Destroyed && !mb.m_PendingDestroy && mb.m_OnEnabled && mb.m_Started == started
            && mb.m_GameObject.m_LiveActive && !mb.m_GameObject.m_PendingDestroy;

        // ---------------- destruction ----------------
        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t > 0f) { s_Delayed.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + t)); return; }
            if (obj.m_PendingDestroy) return;
            obj.m_PendingDestroy = true;
            s_PendingDestroy.Add(obj);
        }

        static void ProcessDestroys()
        {
            for (int i = s_Delayed.Count - 1; i >= 0; i--)
                if (s_Delayed[i].Value <= Time.s_Time + 1e-9)
                {
                    var o = s_Delayed[i].Key;
                    s_Delayed.RemoveAt(i);
                    if (!o.m_Destroyed) ScheduleDestroy(o, 0f);
                }
            for (int guard = 0; guard < 100 && s_PendingDestroy.Count > 0; guard++)
            {
                var list = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.m_Destroyed) return;
            o.m_PendingDestroy = false;
            switch (o)
            {
                case GameObject g: DestroyGameObject(g); break;
                case Transform t:
                    Debug.LogError("Can't destroy Transform component of '" + t.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                    break;
                case Component c:
                    if (c is MonoBehaviour mb)
                    {
                        Deactivate(mb);
                        if (mb.m_Awoken) Call(mb, "OnDestroy");
                    }
                    c.m_GameObject?.m_Components.Remove(c);
                    c.m_Destroyed = true;
                    break;
                default:
                    if (o is ScriptableObject)
                    {
                        SendMessageTo(o, "OnDisable", null, false);
                        SendMessageTo(o, "OnDestroy", null, false);
                    }
                    o.m_Destroyed = true;
                    break;
            }
        }

        static void DestroyGameObject(GameObject g)
        {
            g.m_Destroying = true;
            RefreshActive(g);
            var all = new List<GameObject>();
            void Collect(GameObject x) { all.Add(x); foreach (var ch in x.m_Transform.m_Children) Collect(ch.m_GameObject); }
            Collect(g);
            foreach (var x in all)
                foreach (var c in x.m_Components.ToArray())
                    if (c is MonoBehaviour mb && !mb.m_Destroyed) { StopCoroutines(mb, _ => true); if (mb.m_Awoken) Call(mb, "OnDestroy"); }
            var t = g.m_Transform;
            if ((object)t.m_Parent != null) { t.m_Parent.m_Children.Remove(t); t.m_Parent = null; }
            var set = new HashSet<GameObject>(all);
            foreach (var x in all)
            {
                x.m_Destroyed = true;
                x.m_LiveActive = false;
                foreach (var c in x.m_Components) c.m_Destroyed = true;
            }
            s_Objects.RemoveAll(set.Contains);
        }

        // ---------------- coroutines ----------------
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (owner.m_Destroyed || owner.m_GameObject == null || !owner.m_GameObject.m_LiveActive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            if (routine == null) throw new NullReferenceException("routine is null");
            var c = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
            s_Coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (var c in s_Coroutines)
                if (!c.m_Done && ReferenceEquals(c.m_Owner, owner) && which(c)) c.m_Done = true;
        }

        static void Step(Coroutine c)
        {
            while (true)
            {
                if (c.m_Done) return;
                var owner = c.m_Owner;
                if (owner.m_Destroyed || owner.m_GameObject == null || !owner.m_GameObject.m_LiveActive) { c.m_Done = true; return; }
                bool more;
                try { more = c.m_Routine.MoveNext(); }
                catch (Exception e) { c.m_Done = true; Debug.LogException(e, owner); return; }
                if (c.m_Done) return;
                if (!more) { Finish(c); return; }
                if (!SetWait(c, c.m_Routine.Current)) return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.m_Done = true;
            if (c.m_Waiters == null) return;
            foreach (var w in c.m_Waiters.ToArray())
                if (!w.m_Done && w.m_Wait == Coroutine.Wait.Nested) Step(w);
        }

        static readonly Dictionary<Type, PropertyInfo> s_IsDone = new Dictionary<Type, PropertyInfo>();

        // Returns true when the coroutine should go on at once.
        static bool SetWait(Coroutine c, object y)
        {
            int f = Time.frameCount;
            c.m_ResumeFrame = f + 1;
            c.m_Wait = Coroutine.Wait.Frame;
            switch (y)
            {
                case null: return false;
                case WaitForSeconds ws: c.m_Wait = Coroutine.Wait.Time; c.m_ResumeTime = Time.s_Time + ws.m_Seconds; return false;
                case WaitForEndOfFrame _:
                    c.m_Wait = Coroutine.Wait.EndOfFrame;
                    c.m_ResumeFrame = s_InFrame && s_Phase < PhaseEndOfFrame ? f : f + 1;
                    return false;
                case WaitForFixedUpdate _: c.m_Wait = Coroutine.Wait.Fixed; c.m_ResumeFixedStep = s_FixedStep + 1; return false;
                case Coroutine inner: return WaitFor(c, inner);
                case AsyncOperation op: c.m_Wait = Coroutine.Wait.Poll; c.m_Poll = () => op.isDone; return false;
                case IEnumerator ie:
                    var nested = StartCoroutine(c.m_Owner, ie, null);
                    return nested == null || WaitFor(c, nested);
            }
            PropertyInfo p;
            lock (s_IsDone)
            {
                var t = y.GetType();
                if (!s_IsDone.TryGetValue(t, out p))
                {
                    p = t.GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
                    if (p != null && p.PropertyType != typeof(bool)) p = null;
                    s_IsDone[t] = p;
                }
            }
            // Any other yielded object with a public bool isDone is polled until it is true; Unity
            // does not look for isDone on arbitrary objects and resumes after one frame for a
            // yield it does not know.
            if (p != null) { c.m_Wait = Coroutine.Wait.Poll; c.m_Poll = () => (bool)p.GetValue(y); }
            return false;
        }

        static bool WaitFor(Coroutine c, Coroutine inner)
        {
            if (inner.m_Done) return true;
            c.m_Wait = Coroutine.Wait.Nested;
            (inner.m_Waiters ??= new List<Coroutine>()).Add(c);
            return false;
        }

        static void ResumeCoroutines(bool endOfFrame, bool fixedStep)
        {
            int f = Time.frameCount;
            foreach (var c in s_Coroutines.ToArray())
            {
                if (c.m_Done) continue;
                bool ready;
                switch (c.m_Wait)
                {
                    case Coroutine.Wait.Frame: ready = !endOfFrame && !fixedStep && f >= c.m_ResumeFrame; break;
                    case Coroutine.Wait.Time: ready = !endOfFrame && !fixedStep && f >= c.m_ResumeFrame && Time.s_Time + 1e-7 >= c.m_ResumeTime; break;
                    case Coroutine.Wait.EndOfFrame: ready = endOfFrame && f >= c.m_ResumeFrame; break;
                    case Coroutine.Wait.Fixed: ready = fixedStep && s_FixedStep >= c.m_ResumeFixedStep; break;
                    case Coroutine.Wait.Poll:
                        ready = false;
                        if (!endOfFrame && !fixedStep && f >= c.m_ResumeFrame)
                            try { ready = c.m_Poll(); } catch (Exception e) { Debug.LogException(e, c.m_Owner); c.m_Done = true; }
                        break;
                    default: ready = false; break;
                }
                if (ready) Step(c);
            }
        }

        // ---------------- levels ----------------
        internal static void LoadLevel(int index, AsyncOperation op)
        {
            if (index < 0 || index >= EngineHost.levelCount)
            {
                Debug.LogError("Level '" + index + "' couldn't be loaded because it has not been added to the build settings.");
                op?.Complete();
                return;
            }
            if (op != null) { s_PendingAsyncLevel = index; s_PendingLevelOp = op; return; }
            if (s_InFrame) { s_PendingLevel = index; return; }
            DoLoadLevel(index);
        }

        static void DoLoadLevel(int index)
        {
            foreach (var g in s_Objects.ToArray())
                if (!g.m_Destroyed && (object)g.m_Transform.m_Parent == null && !g.m_IsPrefabAsset && !g.m_Building && !g.m_DontDestroyOnLoad)
                    DestroyNow(g);
            Application.s_LoadedLevel = index;
            if (EngineHost.s_Levels.TryGetValue(index, out var build) && build != null)
                try { build(); } catch (Exception e) { Debug.LogException(e); }
            foreach (var g in s_Objects.ToArray())
                if (g.m_LiveActive) SendToObject(g, "OnLevelWasLoaded", index);
        }

        internal static void SendToAllLive(string message, object arg)
        {
            foreach (var g in s_Objects.ToArray())
                if (g.m_LiveActive && !g.m_Destroyed) SendToObject(g, message, arg);
        }

        // ---------------- the frame ----------------
        internal static void RunFrame(float dt)
        {
            if (s_InFrame) throw new InvalidOperationException("EngineHost.RunFrame called from inside a frame.");
            s_InFrame = true;
            try
            {
                Input.BeginFrameInternal();
                Time.AdvanceInternal(dt);
                if (s_PendingAsyncLevel >= 0)
                {
                    int i = s_PendingAsyncLevel; var op = s_PendingLevelOp;
                    s_PendingAsyncLevel = -1; s_PendingLevelOp = null;
                    DoLoadLevel(i);
                    op.Complete();
                }

                s_Phase = 1;
                foreach (var mb in Snapshot())
                    if (Runnable(mb, false)) { mb.m_Started = true; Call(mb, "Start"); }

                s_Phase = 2;
                while (Time.s_FixedTime < Time.s_Time - 1e-5 && Time.fixedDeltaTime > 0f)
                {
                    Time.s_FixedTime += Time.fixedDeltaTime;
                    s_FixedStep++;
                    Time.s_InFixed = true;
                    try
                    {
                        foreach (var mb in Snapshot()) if (Runnable(mb, true)) Call(mb, "FixedUpdate");
                        ResumeCoroutines(false, true);
                    }
                    finally { Time.s_InFixed = false; }
                }

                s_Phase = 3;
                foreach (var mb in Snapshot()) if (Runnable(mb, true)) Call(mb, "Update");
                s_Phase = 4;
                ResumeCoroutines(false, false);
                s_Phase = 5;
                foreach (var mb in Snapshot()) if (Runnable(mb, true)) Call(mb, "LateUpdate");

                s_Phase = 6;
                GUI.BeginFrameInternal();
                // Each OnGUI is called once per frame here; Unity calls OnGUI several times per
                // frame, once per GUI event such as Layout and Repaint.
                try { foreach (var mb in Snapshot()) if (Runnable(mb, true) && FindMethod(mb.GetType(), "OnGUI") != null) { GUI.BeginOnGUIInternal(); Call(mb, "OnGUI"); } }
                finally { GUI.EndFrameInternal(); }
                // OnPostRender runs after OnGUI here; in Unity's frame order, camera rendering,
                // and so OnPostRender, comes before OnGUI.
                foreach (var mb in Snapshot())
                    if (Runnable(mb, true) && mb.m_GameObject.GetComponent(typeof(Camera)) is Behaviour cam && cam.enabled)
                        Call(mb, "OnPostRender");

                s_Phase = PhaseEndOfFrame;
                ResumeCoroutines(true, false);

                s_Phase = 8;
                // Destroy requests are carried out here, after OnGUI, OnPostRender and
                // WaitForEndOfFrame coroutines have run; Unity carries them out after the Update
                // loop and before rendering, so those callbacks can still find objects here that
                // Unity has already removed.
                ProcessDestroys();
                if (s_PendingLevel >= 0) { int i = s_PendingLevel; s_PendingLevel = -1; DoLoadLevel(i); }
                s_Coroutines.RemoveAll(c => c.m_Done);
            }
            finally
            {
                Input.EndFrameInternal();
                s_Phase = 0;
                s_InFrame = false;
            }
        }

        internal static void Reset()
        {
            if (s_InFrame) throw new InvalidOperationException("EngineHost.Reset called from inside a frame.");
            // OnDisable/OnDestroy may make new objects (auto-instantiating singletons): repeat, then drop any left.
            for (int guard = 0; guard < 10 && s_Objects.Count > 0; guard++)
                foreach (var g in s_Objects.ToArray())
                    if (!g.m_Destroyed && (object)g.m_Transform.m_Parent == null) DestroyNow(g);
            foreach (var g in s_Objects)
            {
                g.m_Destroyed = true; g.m_LiveActive = false;
                foreach (var c in g.m_Components) c.m_Destroyed = true;
            }
            s_Objects.Clear();
            foreach (var c in s_Coroutines) c.m_Done = true;
            s_Coroutines.Clear();
            s_PendingDestroy.Clear();
            s_Delayed.Clear();
            s_PendingLevel = s_PendingAsyncLevel = -1;
            s_PendingLevelOp = null;
            s_FixedStep = 0;
        }
    }

    // Instantiate: clones a hierarchy (or a plain Object) and its field values, pointing references inside the clone at the clones.
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Vector3? position, bool hasPos, Quaternion? rotation, Transform parent, bool worldSpace)
        {
            if ((object)original == null || original.m_Destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject srcRoot = original as GameObject ?? (original as Component)?.m_GameObject;
            if (srcRoot == null)
            {
                var clone = original.CloneShallowInternal();
                clone.NewIdentityInternal();
                clone.name = original.name + "(Clone)";
                map[original] = clone;
                CopyFields(original, clone, map);
                return clone;
            }

            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject CloneGo(GameObject src, Transform cloneParent)
            {
                var g = new GameObject(src.name, false, (object)cloneParent == null);
                g.tag = src.tag; g.layer = src.layer; g.isStatic = src.isStatic; g.hideFlags = src.hideFlags;
                g.m_ActiveSelf = src.m_ActiveSelf;
                map[src] = g; map[src.m_Transform] = g.m_Transform;
                Transform st = src.m_Transform, ct = g.m_Transform;
                ct.m_LocalPosition = st.m_LocalPosition; ct.m_LocalRotation = st.m_LocalRotation; ct.m_LocalScale = st.m_LocalScale;
                if ((object)cloneParent != null) { ct.m_Parent = cloneParent; cloneParent.m_Children.Add(ct); }
                foreach (var comp in src.m_Components)
                {
                    if (comp is Transform || comp.m_Destroyed) continue;
                    var nc = (Component)Activator.CreateInstance(comp.GetType(), true);
                    nc.m_GameObject = g;
                    g.m_Components.Add(nc);
                    map[comp] = nc;
                    pairs.Add(new KeyValuePair<Component, Component>(comp, nc));
                }
                foreach (var ch in st.m_Children) CloneGo(ch.m_GameObject, ct);
                return g;
            }
            var root = CloneGo(srcRoot, null);
            root.name = srcRoot.name + "(Clone)";
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map);

            var rt = root.m_Transform;
            var srcT = srcRoot.m_Transform;
            if ((object)parent != null && !parent.m_Destroyed)
            {
                rt.m_Parent = parent; parent.m_Children.Add(rt);
                if (hasPos) { rt.position = position.Value; rt.rotation = rotation.Value; }
                else if (worldSpace) { rt.position = srcT.position; rt.rotation = srcT.rotation; }
            }
            else
            {
                rt.m_LocalPosition = hasPos ? position.Value : srcT.position;
                rt.m_LocalRotation = hasPos ? rotation.Value : srcT.rotation;
            }
            root.m_Building = false;
            CoreLoop.RefreshActive(root);
            return original is GameObject ? root : (Object)map[original];
        }

        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, bool> s_Plain = new Dictionary<Type, bool>();
        static readonly Dictionary<Type, bool> s_Deep = new Dictionary<Type, bool>();

        static FieldInfo[] FieldsOf(Type type, bool stopAtCore)
        {
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(type, out var fs)) return fs;
                var l = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(object) && !(stopAtCore && CoreLoop.IsCoreBase(t)); t = t.BaseType) l.AddRange(t.GetFields(CoreLoop.Declared));
                return s_Fields[type] = l.ToArray();
            }
        }

        static void CopyFields(Object src, Object dst, Dictionary<object, object> map)
        {
            if (src is Behaviour sb) ((Behaviour)dst).m_Enabled = sb.m_Enabled;
            dst.hideFlags = src.hideFlags;
            // Every instance field declared below the engine base classes is offered for copying,
            // private and [NonSerialized] ones included; Unity copies only serialized fields and
            // leaves the others at the values a newly created instance gets.
            foreach (var f in FieldsOf(src.GetType(), true))
                if (TryCopy(f.GetValue(src), map, out var v)) f.SetValue(dst, v);
        }

        static bool IsFramework(Type t)
        {
            var n = t.Assembly.GetName().Name;
            return n == "System.Private.CoreLib" || n == "System" || n.StartsWith("System.") || n.StartsWith("Microsoft.") || n == "netstandard" || n == "mscorlib";
        }

        static bool IsPlain(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (!t.IsValueType) return false;
            lock (s_Plain)
            {
                if (s_Plain.TryGetValue(t, out var b)) return b;
                s_Plain[t] = false;
                b = true;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!IsPlain(f.FieldType)) { b = false; break; }
                return s_Plain[t] = b;
            }
        }

        static readonly HashSet<string> s_UnityValueClasses = new HashSet<string> { "AnimationCurve", "Gradient", "GUIStyle", "RectOffset", "GUIContent" };

        static bool IsDeepCopyClass(Type t)
        {
            lock (s_Deep)
            {
                if (s_Deep.TryGetValue(t, out var b)) return b;
#pragma warning disable SYSLIB0050
                b = !t.IsAbstract && !IsFramework(t) && !typeof(Delegate).IsAssignableFrom(t) && !typeof(YieldInstruction).IsAssignableFrom(t)
                    && ((t.Attributes & TypeAttributes.Serializable) != 0
                        || (t.Assembly == typeof(Object).Assembly && s_UnityValueClasses.Contains(t.Name)));
#pragma warning restore SYSLIB0050
                return s_Deep[t] = b;
            }
        }

        // Copies a field value for a clone. False: the value is not copied (the clone keeps its own initial value), as the engine does for unserialized types.
        static bool TryCopy(object v, Dictionary<object, object> map, out object r)
        {
            r = v;
            if (v == null) return true;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return true;
            if (v is Object uo) { if (map.TryGetValue(uo, out var m)) r = m; return true; }
            if (v is Delegate) return false;
            if (t.IsValueType)
            {
                if (IsPlain(t)) return true;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (TryCopy(f.GetValue(v), map, out var fv)) f.SetValue(v, fv);
                return true;
            }
            if (map.TryGetValue(v, out var done)) { r = done; return true; }
            if (v is Array a)
            {
                var na = (Array)a.Clone();
                map[v] = na;
                // Arrays of more than one dimension are cloned here too, with their elements
                // copied as they are; Unity does not serialize them, so its clone keeps a new
                // instance's value.
                if (a.Rank == 1 && !IsPlain(t.GetElementType()))
                    for (int i = 0; i < a.Length; i++)
                        if (TryCopy(a.GetValue(i), map, out var e)) na.SetValue(e, i);
                r = na;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (var e in (IList)v) nl.Add(TryCopy(e, map, out var ne) ? ne : e);
                r = nl;
                return true;
            }
            if (IsDeepCopyClass(t))
            {
                object n;
                try { n = Activator.CreateInstance(t, true); }
                catch (Exception) { n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
                // A shared instance is cloned once and then shared again in the clone through the
                // map; Unity serializes such classes by value, so each field referring to the same
                // object gets its own copy.
                map[v] = n;
                foreach (var f in FieldsOf(t, false))
                    if (TryCopy(f.GetValue(v), map, out var fv)) f.SetValue(n, fv);
                r = n;
                return true;
            }
            return false;
        }
    }
}
