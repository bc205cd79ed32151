// Stand-in for Unity's prefab assets and Instantiate (Unity is not rebuilt here): reads the XML prefab files of DESIGN.md
// into inactive template objects and deep-clones object trees.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml.Linq;

namespace UnityEngine
{
    internal static class Prefab
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

        // A component class by name, in any loaded assembly (global namespace first, then UnityEngine).
        internal static Type FindType(string name)
        {
            if (s_types.TryGetValue(name, out Type found)) return found;
            foreach (string n in new[] { name, "UnityEngine." + name })
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type t = a.GetType(n);
                    if (t != null && typeof(Component).IsAssignableFrom(t)) return s_types[name] = t;
                }
            return null;
        }

        // ---- Loading a prefab file into an inactive template ----

        internal static GameObject Load(string file)
        {
            XElement root = XDocument.Load(file).Root;
            var fixups = new List<Action>();
            GameObject go = Build(root, null, fixups, null);
            go.name = System.IO.Path.GetFileNameWithoutExtension(file);
            foreach (Action a in fixups) a();
            return go;
        }

        static GameObject Build(XElement e, Transform parent, List<Action> fixups, GameObject root)
        {
            var go = new GameObject((string)e.Attribute("name") ?? "GameObject", true);
            if (root == null) root = go;
            go.tag = (string)e.Attribute("tag") ?? "Untagged";
            go.m_activeSelf = ((string)e.Attribute("active") ?? "true").ToLowerInvariant() != "false";
            if (parent != null) { go.m_transform.m_parent = parent; parent.m_children.Add(go.m_transform); }
            var claimed = new HashSet<Component>();
            foreach (XElement x in e.Elements())
            {
                if (x.Name.LocalName == "gameobject") { Build(x, go.m_transform, fixups, root); continue; }
                if (x.Name.LocalName != "component") continue;
                string typeName = (string)x.Attribute("type");
                Type t = FindType(typeName);
                if (t == null) { Debug.LogError("Prefab " + root.name + ": unknown component type " + typeName); continue; }
                // A component added before through [RequireComponent] is the one the file describes.
                Component c = go.m_comps.Find(k => k.GetType() == t && !claimed.Contains(k)) ?? go.AddComponentRaw(t, true);
                claimed.Add(c);
                foreach (XAttribute at in x.Attributes())
                    if (at.Name.LocalName != "type")
                    {
                        string n = at.Name.LocalName, v = at.Value;
                        fixups.Add(() => SetMember(c, n, v, null, root));
                    }
                foreach (XElement f in x.Elements("field"))
                {
                    XElement field = f;
                    fixups.Add(() => SetMember(c, (string)field.Attribute("name"), null, field, root));
                }
            }
            return go;
        }

        static void SetMember(Component c, string name, string text, XElement field, GameObject root)
        {
            Type mt = null;
            Action<object> set = null;
            for (Type t = c.GetType(); t != null && set == null; t = t.BaseType)
            {
                FieldInfo fi = t.GetField(name, All);
                if (fi != null) { mt = fi.FieldType; set = v => fi.SetValue(c, v); break; }
                PropertyInfo pi = t.GetProperty(name, All);
                if (pi != null && pi.CanWrite) { mt = pi.PropertyType; set = v => pi.SetValue(c, v); }
            }
            if (set == null) { Debug.LogError("Prefab " + root.name + ": " + c.GetType().Name + " has no field " + name); return; }
            if (field == null) { set(Parse(text, mt)); return; }
            if (field.Attribute("value") != null || field.Attribute("asset") != null || field.Attribute("ref") != null)
            {
                set(Value(field, mt, root));
                return;
            }
            Type et = mt.IsArray ? mt.GetElementType() : mt.GetGenericArguments()[0];
            var items = new List<object>();
            foreach (XElement item in field.Elements("item")) items.Add(Value(item, et, root));
            set(MakeCollection(mt, et, items));
        }

        static object MakeCollection(Type t, Type et, IList<object> items)
        {
            if (t.IsArray)
            {
                Array a = Array.CreateInstance(et, items.Count);
                for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                return a;
            }
            var list = (IList)Activator.CreateInstance(t);
            foreach (object o in items) list.Add(o);
            return list;
        }

        static object Value(XElement e, Type t, GameObject root)
        {
            string v = (string)e.Attribute("value"), asset = (string)e.Attribute("asset"), r = (string)e.Attribute("ref");
            if (v != null) return Parse(v, t);
            if (asset != null)
            {
                if (asset.StartsWith("Resources/", StringComparison.OrdinalIgnoreCase)) asset = asset.Substring(10);
                return Resources.Load(asset, t);
            }
            if (r != null)
            {
                GameObject target = r == "" || r == "." || r == root.name ? root : FindInTree(root, r);
                if (target == null) { Debug.LogError("Prefab " + root.name + ": no child " + r); return null; }
                if (t == typeof(GameObject) || t == typeof(Object)) return target;
                return target.GetComponent(t);
            }
            return null;
        }

        static GameObject FindInTree(GameObject g, string name)
        {
            if (name.Contains("/")) return g.m_transform.Find(name)?.m_go;
            if (g.name == name) return g;
            foreach (Transform c in g.m_transform.m_children)
            {
                GameObject f = FindInTree(c.m_go, name);
                if (f != null) return f;
            }
            return null;
        }

        static object Parse(string s, Type t)
        {
            if (t == typeof(string)) return s;
            if (t == typeof(bool)) return bool.Parse(s.Trim());
            if (t.IsEnum) return Enum.Parse(t, s.Trim(), true);
            if (t.IsPrimitive) return Convert.ChangeType(s.Trim(), t, CultureInfo.InvariantCulture);
            string[] parts = s.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            var nums = Array.ConvertAll(parts, p => float.Parse(p, CultureInfo.InvariantCulture));
            // Vector2/3/4, Color, Rect, Quaternion: the all-float constructor that takes the most of the given numbers.
            ConstructorInfo best = null;
            int bestScore = int.MaxValue;
            foreach (ConstructorInfo ci in t.GetConstructors())
            {
                ParameterInfo[] ps = ci.GetParameters();
                if (ps.Length == 0 || !Array.TrueForAll(ps, p => p.ParameterType == typeof(float))) continue;
                int score = ps.Length >= nums.Length ? ps.Length - nums.Length : 100 + nums.Length - ps.Length;
                if (score < bestScore) { best = ci; bestScore = score; }
            }
            if (best == null) throw new FormatException("Prefab: cannot read \"" + s + "\" as " + t.Name);
            var args = new object[best.GetParameters().Length];
            for (int i = 0; i < args.Length; i++) args[i] = i < nums.Length ? nums[i] : (t == typeof(Color) && i == 3 ? 1f : 0f);
            return best.Invoke(args);
        }

        // ---- Instantiate: a deep clone of an object tree ----

        internal static GameObject Clone(GameObject original, Vector3? position, Quaternion? rotation)
        {
            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone = CloneTree(original, null, map, pairs);
            clone.name = original.name + "(Clone)";
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
            if (position.HasValue) clone.m_transform.localPosition = position.Value;
            if (rotation.HasValue) clone.m_transform.localRotation = rotation.Value;
            MakeLive(clone);
            Engine.UpdateActive(clone);
            return clone;
        }

        static GameObject CloneTree(GameObject o, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var c = new GameObject(o.name, true) { tag = o.tag };
            c.m_activeSelf = o.m_activeSelf;
            Transform ot = o.m_transform, ct = c.m_transform;
            ct.localPosition = ot.localPosition;
            ct.localRotation = ot.localRotation;
            ct.localScale = ot.localScale;
            if (parent != null) { ct.m_parent = parent; parent.m_children.Add(ct); }
            map[o] = c;
            map[ot] = ct;
            foreach (Component oc in o.m_comps)
            {
                if (oc is Transform || oc.m_destroyed) continue;
                Component nc = c.AddComponentRaw(oc.GetType(), false);
                if (oc is Behaviour ob) ((Behaviour)nc).m_enabled = ob.m_enabled;
                map[oc] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(oc, nc));
            }
            foreach (Transform child in ot.m_children) CloneTree(child.m_go, ct, map, pairs);
            return c;
        }

        static void MakeLive(GameObject g)
        {
            g.m_template = false;
            g.m_wasActive = false;
            Engine.AddToScene(g);
            foreach (Transform c in g.m_transform.m_children) MakeLive(c.m_go);
        }

        // Scripts: public and [SerializeField] fields of the types Unity serializes. Engine components
        // (the stand-ins that are not scripts): all their own fields.
        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            bool script = !(from is Component) || from is MonoBehaviour;
            for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(All))
                {
                    if (script && (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || !Serialized(f.FieldType))) continue;
                    if (f.IsLiteral) continue;
                    f.SetValue(to, Copy(f.GetValue(from), f.FieldType, map, script, depth));
                }
        }

        static bool Serialized(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsValueType && t.Namespace == "UnityEngine") return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serialized(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serialized(t.GetGenericArguments()[0]);
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;
        }

        static object Copy(object v, Type t, Dictionary<Object, Object> map, bool script, int depth)
        {
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (v == null)
            {
                // Unity's serializer never leaves a serialized string, array, list or class field null.
                if (!script || depth > 6 || typeof(Object).IsAssignableFrom(t)) return null;
                if (t == typeof(string)) return "";
                if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
                if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
                object fresh = Activator.CreateInstance(t, true);
                if (!(fresh is IList)) CopyFields(fresh, fresh, map, depth + 1);   // its own null fields get the same defaults
                return fresh;
            }
            if (v is string || t.IsPrimitive || t.IsEnum || v.GetType().IsValueType) return v;
            if (v is Array a)
            {
                Type et = a.GetType().GetElementType();
                Array na = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), et, map, script, depth + 1), i);
                return na;
            }
            Type vt = v.GetType();
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = vt.GetGenericArguments()[0];
                var nl = (IList)Activator.CreateInstance(vt);
                foreach (object x in (IList)v) nl.Add(Copy(x, et, map, script, depth + 1));
                return nl;
            }
            if (!script)
            {
                // Other collections of an engine component get their own copy; anything else is shared.
                if (v is IDictionary || (vt.IsGenericType && vt.Namespace == "System.Collections.Generic"))
                    try { return Activator.CreateInstance(vt, v); } catch (MissingMethodException) { }
                return v;
            }
            // Nested class copies stop at a fixed depth here, and anything deeper becomes null;
            // Unity's serializer has its own depth limit of ten levels.
            if (depth > 6) return null;
            object copy = Activator.CreateInstance(vt, true);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }
}
