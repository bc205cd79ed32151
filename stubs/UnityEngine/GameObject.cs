// Stand-in for UnityEngine's GameObject (Unity is not rebuilt here): components, active flags, tags and scene look-ups.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_comps = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        internal bool m_template;   // part of a prefab template: never in the scene, never active
        internal bool m_wasActive;  // the activeInHierarchy state the components were last told about

        /// <summary>
        /// This stub keeps the tag as a plain field that takes any string, unlike Unity, which
        /// throws when the tag is not defined in the project's tag list.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool template)
        {
            this.name = name;
            m_template = template;
            m_transform = new Transform();
            m_transform.m_go = this;
            m_comps.Add(m_transform);
            if (!template) Engine.AddToScene(this);
            m_wasActive = activeInHierarchy;
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return m_activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!m_activeSelf || m_template || m_destroyed) return false;
                Transform p = m_transform.m_parent;
                return p == null || p.m_go.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            m_activeSelf = value;
            Engine.UpdateActive(this);
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject g in Engine.SceneObjects())
                if (g.name == name && g.activeInHierarchy) return g;
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            // A tag that is not defined gives null in this stub, unlike Unity, which throws.
            foreach (GameObject g in Engine.SceneObjects())
                if (g.tag == tag && g.activeInHierarchy) return g;
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (GameObject g in Engine.SceneObjects())
                if (g.tag == tag && g.activeInHierarchy) list.Add(g);
            return list.ToArray();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return m_transform;
            Component c = AddComponentRaw(type, true);
            if (c is MonoBehaviour mb && activeInHierarchy) Engine.Wake(mb);
            return c;
        }

        // Creates and attaches the component (and the ones it requires) without running Awake.
        internal Component AddComponentRaw(Type type, bool required)
        {
            if (required)
                foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                    foreach (Type r in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                        if (r != null && GetComponent(r) == null) AddComponent(r);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_go = this;
            m_comps.Add(c);
            if (c is MonoBehaviour mb) Engine.AddBehaviour(mb);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_comps)
                if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_comps)
                if (!c.m_destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in m_comps)
                if (!c.m_destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }

        // Depth first, on active objects only.
        Component GetComponentInChildren(Type type)
        {
            if (!activeInHierarchy) return null;
            Component c = GetComponent(type);
            if (c != null) return c;
            foreach (Transform child in m_transform.m_children)
            {
                c = child.m_go.GetComponentInChildren(type);
                if (c != null) return c;
            }
            return null;
        }

        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool got = Messages.Send(this, methodName, value);
            if (!got && options == SendMessageOptions.RequireReceiver && activeInHierarchy)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool got = Broadcast(methodName, parameter);
            if (!got && options == SendMessageOptions.RequireReceiver && activeInHierarchy)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        bool Broadcast(string methodName, object parameter)
        {
            bool got = Messages.Send(this, methodName, parameter);
            foreach (Transform child in m_transform.m_children.ToArray())
                got |= child.m_go.Broadcast(methodName, parameter);
            return got;
        }

        public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }

        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            bool got = false;
            for (Transform t = m_transform; t != null; t = t.m_parent) got |= Messages.Send(t.m_go, methodName, value);
            if (!got && options == SendMessageOptions.RequireReceiver && activeInHierarchy)
                Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
        }
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    // Calls a named method by reflection on every MonoBehaviour of an active object (Unity's messages).
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> s_cache = new Dictionary<(Type, string), MethodInfo[]>();

        internal static MethodInfo[] Find(Type type, string name)
        {
            if (s_cache.TryGetValue((type, name), out MethodInfo[] found)) return found;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition
                        && !list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition()))
                        list.Add(m);
            return s_cache[(type, name)] = list.ToArray();
        }

        // Picks the overload that takes the value (or none), as Unity does.
        internal static MethodInfo Pick(MethodInfo[] ms, object value)
        {
            MethodInfo none = null, other = null;
            foreach (MethodInfo m in ms)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) none = m;
                else if (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)) return m;
                else other = m;
            }
            return value == null ? none ?? other : other ?? none;
        }

        internal static bool Send(GameObject go, string name, object value)
        {
            if (go == null || !go.activeInHierarchy) return false;
            bool got = false;
            foreach (Component c in go.m_comps.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_destroyed) continue;
                MethodInfo m = Pick(Find(c.GetType(), name), value);
                if (m == null) continue;
                got = true;
                Engine.Call(m, c, value);
            }
            return got;
        }
    }
}
