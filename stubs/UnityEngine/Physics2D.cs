// Stand-in for UnityEngine's 2D colliders and their trigger messages (Unity is not rebuilt here); only box overlaps, no dynamics.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;

        public BoxCollider2D() { Physics2D.s_colliders.Add(this); }
    }

    // 3D colliders: src only switches them on and off.
    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider { }

    // Each frame every pair of active enabled box colliders (at least one a trigger, not on the same
    // object) whose world boxes overlap gets OnTriggerEnter2D on the first frame,
    // OnTriggerStay2D after, and OnTriggerExit2D when they part or one is disabled or destroyed.
    internal static class Physics2D
    {
        internal static readonly List<BoxCollider2D> s_colliders = new List<BoxCollider2D>();
        static Dictionary<(int, int), (BoxCollider2D, BoxCollider2D)> s_contacts = new Dictionary<(int, int), (BoxCollider2D, BoxCollider2D)>();

        struct Box { public BoxCollider2D c; public float x0, y0, x1, y1; }

        internal static void Reset()
        {
            s_colliders.Clear();
            s_contacts.Clear();
        }

        internal static void TriggerPass()
        {
            s_colliders.RemoveAll(c => c.m_destroyed);
            var boxes = new List<Box>();
            foreach (BoxCollider2D c in s_colliders)
            {
                if (c.m_go == null || !c.isActiveAndEnabled) continue;
                Vector3 p = c.transform.position, s = c.transform.lossyScale;
                float cx = p.x + c.offset.x * s.x, cy = p.y + c.offset.y * s.y;
                float hw = System.Math.Abs(c.size.x * s.x) / 2, hh = System.Math.Abs(c.size.y * s.y) / 2;
                boxes.Add(new Box { c = c, x0 = cx - hw, x1 = cx + hw, y0 = cy - hh, y1 = cy + hh });
            }
            boxes.Sort((a, b) => a.x0 != b.x0 ? a.x0.CompareTo(b.x0) : a.c.m_id.CompareTo(b.c.m_id));
            var now = new Dictionary<(int, int), (BoxCollider2D, BoxCollider2D)>();
            var events = new List<(BoxCollider2D, BoxCollider2D, string)>();
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count && boxes[j].x0 < boxes[i].x1; j++)
                {
                    Box a = boxes[i], b = boxes[j];
                    if (a.c.m_go == b.c.m_go || !(a.c.isTrigger || b.c.isTrigger)) continue;
                    if (!(a.y0 < b.y1 && b.y0 < a.y1 && a.x0 < b.x1)) continue;
                    if (a.c.m_id > b.c.m_id) { Box t = a; a = b; b = t; }
                    var key = (a.c.m_id, b.c.m_id);
                    now[key] = (a.c, b.c);
                    events.Add((a.c, b.c, s_contacts.ContainsKey(key) ? "OnTriggerStay2D" : "OnTriggerEnter2D"));
                }
            foreach (var kv in s_contacts)
                if (!now.ContainsKey(kv.Key)) events.Add((kv.Value.Item1, kv.Value.Item2, "OnTriggerExit2D"));
            s_contacts = now;
            events.Sort((x, y) => x.Item1.m_id != y.Item1.m_id ? x.Item1.m_id.CompareTo(y.Item1.m_id) : x.Item2.m_id.CompareTo(y.Item2.m_id));
            foreach (var e in events)
            {
                Notify(e.Item1, e.Item2, e.Item3);
                Notify(e.Item2, e.Item1, e.Item3);
            }
        }

        // Exits at once for contacts of colliders that are being destroyed, while their objects are still whole.
        internal static void Removed(System.Predicate<BoxCollider2D> gone)
        {
            var ended = new List<(int, int)>();
            foreach (var kv in s_contacts)
                if (gone(kv.Value.Item1) || gone(kv.Value.Item2)) ended.Add(kv.Key);
            foreach (var key in ended)
            {
                var pair = s_contacts[key];
                s_contacts.Remove(key);
                Notify(pair.Item1, pair.Item2, "OnTriggerExit2D");
                Notify(pair.Item2, pair.Item1, "OnTriggerExit2D");
            }
        }

        // Sends the message to the collider's object.
        static void Notify(BoxCollider2D self, BoxCollider2D other, string message)
        {
            if (self.m_go == null || self.m_go.m_destroyed) return;
            Messages.Send(self.m_go, message, other);
        }
    }
}
