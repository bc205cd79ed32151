// Stand-in for UnityEngine's Transform (Unity is not rebuilt here): the parent/child tree with local and world position and scale; rotations are kept as values.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        Vector3 m_localPosition = new Vector3(0, 0, 0);
        Vector3 m_localScale = new Vector3(1, 1, 1);
        Quaternion m_localRotation = Quaternion.identity;

        internal Transform() { }

        public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
        public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
        public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }

        public Vector3 localEulerAngles
        {
            get { return m_localRotation.eulerAngles; }
            set { m_localRotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return m_parent == null ? m_localScale : Mul(m_parent.lossyScale, m_localScale); }
        }

        // World position: the parent's world position plus the local position scaled by the parent's world scale
        // and turned by the parent's world rotation.
        public Vector3 position
        {
            get { return m_parent == null ? m_localPosition : Add(m_parent.position, m_parent.rotation * Mul(m_parent.lossyScale, m_localPosition)); }
            set
            {
                if (m_parent == null) { m_localPosition = value; return; }
                Vector3 p = m_parent.position, s = m_parent.lossyScale, v = Inverse(m_parent.rotation) * Add(value, -1f * p);
                m_localPosition = new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
            }
        }

        // World rotation: the parents' rotations composed with the local one.
        public Quaternion rotation
        {
            get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
            set { m_localRotation = m_parent == null ? value : Inverse(m_parent.rotation) * value; }
        }

        static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

        static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        static Vector3 Add(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        /// <summary>
        /// Adds the translation to the world position, so the move ignores this transform's
        /// rotation; Unity's Translate(Vector3) defaults to Space.Self and moves along the object's
        /// local axes.
        /// </summary>
        public void Translate(Vector3 translation)
        {
            Vector3 p = position;
            position = Add(p, translation);
        }

        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == m_parent) return;
            Vector3 wp = position, ws = lossyScale;
            if (m_parent != null) m_parent.m_children.Remove(this);
            m_parent = newParent;
            if (newParent != null) newParent.m_children.Add(this);
            // Only the world position and scale are kept here. The local rotation is left as it
            // was, so the world rotation changes with the new parent, whereas Unity with
            // worldPositionStays also keeps the world rotation.
            if (worldPositionStays)
            {
                position = wp;
                Vector3 ps = newParent == null ? new Vector3(1, 1, 1) : newParent.lossyScale;
                m_localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            Engine.UpdateActive(m_go);
        }

        public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }

        public int childCount { get { return m_children.Count; } }

        public Transform GetChild(int index) { return m_children[index]; }

        // Finds a child by name, or a descendant by a "a/b" path.
        public Transform Find(string name)
        {
            Transform cur = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in cur.m_children)
                    if (c.m_go.name == part) { next = c; break; }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }

        public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }
    }
}
