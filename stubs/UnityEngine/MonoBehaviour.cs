// Stand-in for UnityEngine's MonoBehaviour, coroutines and Invoke (Unity is not rebuilt here); the engine loop in Engine.cs drives them.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken, m_started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (m_destroyed || !m_go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_owner = this };
            co.m_stack.Push(routine);
            Engine.StartCoroutine(co);
            return co;
        }

        public void StopAllCoroutines() { Engine.StopCoroutines(this); }

        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    // A running coroutine: a stack of nested IEnumerators and what the top one waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal Coroutine m_waitFor;
        internal double m_resumeAt;   // engine time at which a WaitForSeconds ends
        internal int m_resumeFrame;   // frame from which a plain yield goes on
        internal bool m_done;
        internal Coroutine() { }
    }
}
