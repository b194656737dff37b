// Stand-in for UnityEngine (Unity engine): GameObject, Component, Behaviour, MonoBehaviour. Not the engine; only what the project's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal bool m_ActiveSelf = true;
        internal bool m_LiveActive;          // active-in-hierarchy state that messages have reflected
        internal bool m_IsPrefabAsset;       // a host-made prefab: outside the scene
        internal bool m_Building;            // being cloned: outside the scene until finished
        internal bool m_Destroying;
        internal bool m_DontDestroyOnLoad;
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components) : this(name, false, false)
        {
            m_LiveActive = ComputeActive();
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool prefab, bool building)
        {
            this.name = name;
            m_IsPrefabAsset = prefab;
            m_Building = building;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            CoreLoop.s_Objects.Add(this);
        }

        public Transform transform => m_Transform;
        /// <summary>
        /// Any string is accepted here; Unity throws when the tag is not defined in the project's
        /// tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored here; Unity only accepts layers 0 to 31 and reports an error
        /// otherwise.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => ComputeActive();
        public bool isStatic { get; set; }
        public Camera camera => GetComponent<Camera>();

        internal bool ComputeActive()
        {
            if (!m_ActiveSelf || m_Destroyed || m_Destroying || m_Building) return false;
            var p = m_Transform.m_Parent;
            if ((object)p == null) return !m_IsPrefabAsset;
            return p.m_GameObject.ComputeActive();
        }

        public void SetActive(bool value)
        {
            if (m_Destroyed || m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            CoreLoop.RefreshActive(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) { Debug.LogError("Can't add component 'Transform' to " + name + " because such a component is already added."); return null; }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is MonoBehaviour mb && m_LiveActive) CoreLoop.Activate(mb);
            return c;
        }

        public T GetComponent<T>() { var c = GetComponent(typeof(T)); return c == null ? default : (T)(object)c; }
        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
            return null;
        }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) { var c = GetComponentInChildren(typeof(T), includeInactive); return c == null ? default : (T)(object)c; }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            var all = GetComponentsInChildren(type, includeInactive);
            return all.Length > 0 ? all[0] : null;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => CoreLoop.Cast<T>(GetComponentsInChildren(typeof(T), includeInactive));
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var l = new List<Component>();
            void Walk(GameObject g, bool top)
            {
                if (!top && !includeInactive && !g.m_ActiveSelf) return;
                foreach (var c in g.m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) l.Add(c);
                foreach (var ch in g.m_Transform.m_Children.ToArray()) Walk(ch.m_GameObject, false);
            }
            Walk(this, true);
            return l.ToArray();
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool got = CoreLoop.SendToObject(this, methodName, value);
            if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool got = false;
            void Walk(GameObject g)
            {
                if (!g.m_LiveActive && !ReferenceEquals(g, this)) return;
                got |= CoreLoop.SendToObject(g, methodName, parameter);
                foreach (var ch in g.m_Transform.m_Children.ToArray()) Walk(ch.m_GameObject);
            }
            Walk(this);
            if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains("/"))
            {
                bool rootOnly = name.StartsWith("/");
                var parts = name.Trim('/').Split(new[] { '/' }, 2);
                foreach (var g in CoreLoop.s_Objects.ToArray())
                {
                    if (!g.m_LiveActive || g.name != parts[0] || (rootOnly && (object)g.m_Transform.m_Parent != null)) continue;
                    var t = parts.Length > 1 ? g.m_Transform.Find(parts[1]) : g.m_Transform;
                    if ((object)t != null && t.m_GameObject.m_LiveActive) return t.m_GameObject;
                }
                return null;
            }
            foreach (var g in CoreLoop.s_Objects) if (g.m_LiveActive && g.name == name) return g;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.m_Transform;
        public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }
        internal override string GetNameInternal() => m_GameObject != null ? m_GameObject.name : "";
        internal override void SetNameInternal(string value) { if (m_GameObject != null) m_GameObject.name = value; }
        /// <summary>
        /// A plain string comparison here; Unity reports an error when the tag is not defined.
        /// </summary>
        public bool CompareTag(string t) => m_GameObject.tag == t;

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();

        public void SendMessage(string methodName) => m_GameObject.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => m_GameObject.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb) CoreLoop.EnabledChanged(mb);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_OnEnabled, m_Started;

        public Coroutine StartCoroutine(IEnumerator routine) => CoreLoop.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = CoreLoop.FindMethod(GetType(), methodName);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType) || m.GetParameters().Length > 1)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            if (m_GameObject == null || !m_GameObject.m_LiveActive) return CoreLoop.StartCoroutine(this, null, methodName);
            IEnumerator e;
            try { e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null); }
            catch (System.Reflection.TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex, this); return null; }
            return CoreLoop.StartCoroutine(this, e, methodName);
        }
        public void StopCoroutine(string methodName) => CoreLoop.StopCoroutines(this, c => c.m_MethodName == methodName);
        public void StopAllCoroutines() => CoreLoop.StopCoroutines(this, c => true);
    }
}
