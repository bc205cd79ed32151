// Stand-in for Unity's player loop and Time (Unity is not rebuilt here): the host calls Engine.Step() once per 1/60 s frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// This is fixed at 1/60 s in this stub, while Unity measures each frame's real duration,
        /// so frame-rate hitches never show up here.
        /// </summary>
        public static float deltaTime { get { return 1f / 60f; } }
        public static float smoothDeltaTime { get { return 1f / 60f; } }
        public static float time { get { return (float)Engine.s_time; } }
        /// <summary>
        /// This never resets here and always equals time, while Unity restarts it from zero when a
        /// scene loads.
        /// </summary>
        public static float timeSinceLevelLoad { get { return (float)Engine.s_time; } }
        public static int frameCount { get { return Engine.s_frame; } }
    }

    // The frame loop. Each Step: Start (for components enabled since the last frame, in the order they
    // were added, see RunFirst), Update, due Invokes, coroutines, LateUpdate, the 2D trigger pass,
    // deferred destroys, then the one-frame input edges are cleared.
    public static class Engine
    {
        public static bool QuitRequested;
        public static Exception LastException;   // the last exception a script threw (logged, as Unity does)

        internal static double s_time;
        internal static int s_frame;
        static readonly List<GameObject> s_scene = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<Invocation> s_invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, double>> s_destroyQueue = new List<KeyValuePair<Object, double>>();
        const double Eps = 1e-6;

        class Invocation { public MonoBehaviour mb; public string name; public double due; public bool done; }

        public static void Step()
        {
            s_frame++;
            s_time = s_frame / 60.0;
            for (int i = 0; i < s_behaviours.Count; i++)
            {
                MonoBehaviour mb = s_behaviours[i];
                if (!mb.m_started && mb.m_awoken && mb.isActiveAndEnabled)
                {
                    mb.m_started = true;
                    if (CallLife(mb, "Start") is IEnumerator e) mb.StartCoroutine(e);
                }
            }
            for (int i = 0; i < s_behaviours.Count; i++)
                if (s_behaviours[i].m_started && s_behaviours[i].isActiveAndEnabled) CallLife(s_behaviours[i], "Update");
            RunInvokes();
            RunCoroutines();
            for (int i = 0; i < s_behaviours.Count; i++)
                if (s_behaviours[i].m_started && s_behaviours[i].isActiveAndEnabled) CallLife(s_behaviours[i], "LateUpdate");
            // Trigger messages come once per frame here, after LateUpdate, while Unity sends them
            // in the physics step before Update, so scripts see contacts one phase later than in
            // Unity.
            Physics2D.TriggerPass();
            RunDestroys();
            s_scene.RemoveAll(g => g.m_destroyed);
            s_behaviours.RemoveAll(b => b.m_destroyed);
            Input.NextFrame();
        }

        // Runs b's Start (and then its Update) ahead of the components added before it; the host uses it
        // for scripts whose Start others' Starts rely on (Game before MenuManager and ControlsLayout).
        public static void RunFirst(MonoBehaviour b)
        {
            s_behaviours.Remove(b);
            s_behaviours.Insert(0, b);
        }

        // Leaves the app as a mobile player does: OnApplicationPause(true), then OnApplicationQuit, to
        // every live behaviour, once; the host loop then ends.
        public static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            foreach (string message in new[] { "OnApplicationPause", "OnApplicationQuit" })
                foreach (GameObject g in s_scene.ToArray()) Messages.Send(g, message, true);
        }

        // Forgets the whole scene, the asset cache, the input and the clock (a fresh start for each test).
        public static void Reset()
        {
            foreach (GameObject g in s_scene) MarkDestroyed(g);
            s_scene.Clear();
            s_behaviours.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            s_destroyQueue.Clear();
            Physics2D.Reset();
            Input.Reset();
            Resources.ClearCache();
            s_frame = 0;
            s_time = 0;
            QuitRequested = false;
            LastException = null;
        }

        internal static void MarkDestroyed(GameObject g)
        {
            g.m_destroyed = true;
            foreach (Component c in g.m_comps) c.m_destroyed = true;
            foreach (Transform t in g.m_transform.m_children) MarkDestroyed(t.m_go);
        }

        internal static void AddToScene(GameObject g) { s_scene.Add(g); }
        internal static List<GameObject> SceneObjects() { return s_scene; }
        internal static void AddBehaviour(MonoBehaviour mb) { s_behaviours.Add(mb); }

        internal static object Call(MethodInfo m, object target, object value)
        {
            object[] args = null;
            ParameterInfo[] ps = m.GetParameters();
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                if (value == null) value = pt.IsValueType ? Activator.CreateInstance(pt) : null;
                else if (!pt.IsInstanceOfType(value))
                {
                    try { value = pt.IsEnum ? (value is string s ? Enum.Parse(pt, s) : Enum.ToObject(pt, value)) : Convert.ChangeType(value, pt); }
                    catch (Exception) { Debug.LogError("Failed to call function " + m.Name + " of class " + m.DeclaringType.Name + ": wrong parameter type"); return null; }
                }
                args = new[] { value };
            }
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e)
            {
                LastException = e.InnerException;
                Debug.LogError(e.InnerException.ToString());
                return null;
            }
        }

        internal static object CallLife(MonoBehaviour mb, string name)
        {
            foreach (MethodInfo m in Messages.Find(mb.GetType(), name))
                if (m.GetParameters().Length == 0) return Call(m, mb, null);
            return null;
        }

        internal static void Wake(MonoBehaviour mb)
        {
            mb.m_awoken = true;
            CallLife(mb, "Awake");
            if (mb.m_enabled && !mb.m_destroyed && mb.m_go.activeInHierarchy) CallLife(mb, "OnEnable");
        }

        // Tells the components of go and its children that their activeInHierarchy changed
        // (Awake the first time, OnEnable / OnDisable, coroutines stop on deactivation).
        internal static void UpdateActive(GameObject go)
        {
            bool now = go.activeInHierarchy;
            if (now != go.m_wasActive)
            {
                go.m_wasActive = now;
                foreach (Component c in go.m_comps.ToArray())
                {
                    if (go.m_wasActive != now) break;
                    if (!(c is MonoBehaviour mb) || mb.m_destroyed) continue;
                    if (now)
                    {
                        if (!mb.m_awoken) Wake(mb);
                        else if (mb.m_enabled) CallLife(mb, "OnEnable");
                    }
                    else
                    {
                        if (mb.m_awoken && mb.m_enabled) CallLife(mb, "OnDisable");
                        StopCoroutines(mb);
                    }
                }
            }
            foreach (Transform child in go.m_transform.m_children.ToArray()) UpdateActive(child.m_go);
        }

        internal static void StartCoroutine(Coroutine co)
        {
            s_coroutines.Add(co);
            Advance(co);
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in s_coroutines) if (co.m_owner == (object)mb) co.m_done = true;
        }

        // Runs the coroutine up to its next yield and notes what it waits for.
        static void Advance(Coroutine co)
        {
            while (!co.m_done)
            {
                if (co.m_stack.Count == 0)
                {
                    co.m_done = true;
                    // A coroutine waiting on this one goes on at once, as in Unity.
                    foreach (Coroutine w in s_coroutines.ToArray())
                        if (w.m_waitFor == co && !w.m_done) Advance(w);
                    return;
                }
                IEnumerator top = co.m_stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    LastException = e;
                    Debug.LogError(e.ToString());
                    co.m_done = true;
                    return;
                }
                if (!moved) { co.m_stack.Pop(); continue; }
                object y = top.Current;
                co.m_waitFor = null;
                co.m_resumeFrame = s_frame + 1;
                co.m_resumeAt = s_time;
                if (y is IEnumerator nested) { co.m_stack.Push(nested); continue; }
                if (y is Coroutine other) co.m_waitFor = other;
                else if (y is WaitForSeconds w) co.m_resumeAt = s_time + w.m_Seconds;
                return;
            }
        }

        static void RunCoroutines()
        {
            for (int i = 0; i < s_coroutines.Count; i++)
            {
                Coroutine co = s_coroutines[i];
                if (co.m_done) continue;
                if (co.m_owner.m_destroyed || !co.m_owner.m_go.activeInHierarchy) { co.m_done = true; continue; }
                if (co.m_waitFor != null ? !co.m_waitFor.m_done : s_frame < co.m_resumeFrame || s_time + Eps < co.m_resumeAt) continue;
                Advance(co);
            }
            s_coroutines.RemoveAll(c => c.m_done);
        }

        internal static void AddInvoke(MonoBehaviour mb, string name, float time)
        {
            s_invokes.Add(new Invocation { mb = mb, name = name, due = s_time + time });
        }

        static void RunInvokes()
        {
            for (int i = 0; i < s_invokes.Count; i++)
            {
                Invocation inv = s_invokes[i];
                if (inv.done) continue;
                if (inv.mb.m_destroyed) { inv.done = true; continue; }
                if (s_time + Eps < inv.due) continue;
                inv.done = true;
                MethodInfo m = null;
                foreach (MethodInfo x in Messages.Find(inv.mb.GetType(), inv.name))
                    if (x.GetParameters().Length == 0) m = x;
                if (m == null) Debug.LogError("Trying to Invoke method: " + inv.mb.GetType().Name + "." + inv.name + " couldn't be called.");
                else Call(m, inv.mb, null);
            }
            s_invokes.RemoveAll(inv => inv.done);
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            s_destroyQueue.Add(new KeyValuePair<Object, double>(obj, s_time + delay));
        }

        static void RunDestroys()
        {
            for (int i = 0; i < s_destroyQueue.Count; i++)
            {
                if (s_time + Eps < s_destroyQueue[i].Value) continue;
                Object o = s_destroyQueue[i].Key;
                s_destroyQueue.RemoveAt(i--);
                DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.m_destroyed) return;
            if (o is GameObject g)
            {
                var all = new List<GameObject>();
                Collect(g, all);
                Physics2D.Removed(c => all.Contains(c.m_go));
                if (g.activeInHierarchy)
                {
                    g.m_activeSelf = false;   // OnDisable for the whole tree, as on deactivation
                    UpdateActive(g);
                    g.m_activeSelf = true;
                }
                foreach (GameObject x in all)
                    foreach (Component c in x.m_comps.ToArray())
                        if (c is MonoBehaviour mb && mb.m_awoken && !mb.m_destroyed) CallLife(mb, "OnDestroy");
                MarkDestroyed(g);
                if (g.m_transform.m_parent != null) g.m_transform.m_parent.m_children.Remove(g.m_transform);
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (o is Component c)
            {
                if (c is BoxCollider2D bc) Physics2D.Removed(x => x == bc);
                if (c is MonoBehaviour mb && mb.m_awoken)
                {
                    if (mb.m_enabled && mb.m_go.activeInHierarchy) CallLife(mb, "OnDisable");
                    StopCoroutines(mb);
                    CallLife(mb, "OnDestroy");
                }
                c.m_destroyed = true;
                c.m_go.m_comps.Remove(c);
            }
            else o.m_destroyed = true;
        }

        static void Collect(GameObject g, List<GameObject> all)
        {
            all.Add(g);
            foreach (Transform t in g.m_transform.m_children) Collect(t.m_go, all);
        }
    }
}
