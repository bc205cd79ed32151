// Stand-in for UnityEngine's Object (Unity is not rebuilt here): names, ids, null semantics of destroyed objects, Destroy and Instantiate.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;
        static readonly List<WeakReference<Object>> s_all = new List<WeakReference<Object>>();
        string m_name = "";
        internal int m_id;
        internal bool m_destroyed;

        public Object()
        {
            // Ids here count up from 1 for every object, scene or asset, so they are never
            // negative. In Unity, objects created at runtime get negative instance ids.
            m_id = ++s_nextId;
            Register(this);
        }

        static void Register(Object o)
        {
            if (s_all.Count > 1024 && s_all.Count == s_all.Capacity)
                s_all.RemoveAll(w => !w.TryGetTarget(out Object x) || x.m_destroyed);
            s_all.Add(new WeakReference<Object>(o));
        }

        // Every live object (scene objects, prefab templates, assets) whose type is t, for Resources.FindObjectsOfTypeAll.
        internal static Object[] AllOfType(Type t, bool sceneActiveOnly)
        {
            var list = new List<Object>();
            foreach (var w in s_all)
                if (w.TryGetTarget(out Object o) && !o.m_destroyed && t.IsInstanceOfType(o))
                {
                    if (sceneActiveOnly)
                    {
                        GameObject g = o as GameObject ?? (o as Component)?.m_go;
                        if (g == null || !g.activeInHierarchy) continue;
                    }
                    list.Add(o);
                }
            Array a = Array.CreateInstance(t, list.Count);
            for (int i = 0; i < list.Count; i++) a.SetValue(list[i], i);
            return (Object[])a;
        }

        public virtual string name { get { return m_name; } set { m_name = value; } }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // A component made with "new" (not AddComponent) has no object and is null too, as in Unity.
        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed || (o is Component c && c.m_go == null); }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other)
        {
            if (other == null) return IsNull(this);
            return other is Object o && this == o;
        }

        public override int GetHashCode() { return m_id; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj)) Engine.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj)) Engine.DestroyNow(obj);
        }

        // Nothing is unloaded between scenes here, so there is nothing to keep.
        public static void DontDestroyOnLoad(Object target) { }

        public static Object[] FindObjectsOfType(Type type) { return AllOfType(type, true); }

        public static Object Instantiate(Object original)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject g) return Prefab.Clone(g, null, null);
            if (original is Component c)
            {
                GameObject clone = Prefab.Clone(c.m_go, null, null);
                return clone.m_comps[c.m_go.m_comps.IndexOf(c)];
            }
            Object copy = (Object)original.MemberwiseClone();
            copy.m_id = ++s_nextId;
            copy.m_name = original.m_name + "(Clone)";
            Register(copy);
            return copy;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            if (original is GameObject g) return Prefab.Clone(g, position, rotation);
            Object o = Instantiate(original);
            if (o is Component c) { c.transform.position = position; c.transform.rotation = rotation; }
            return o;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }
    }
}
