// Stand-in for UnityEngine's Animator (parameters, state played, clip timing on the engine clock), AnimationClip and the legacy Animation component.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
    }

    public class RuntimeAnimatorController : Object
    {
        public RuntimeAnimatorController(params AnimationClip[] clips) { animationClips = clips; }
        public AnimationClip[] animationClips { get; private set; }
    }

    public struct AnimatorClipInfo
    {
        public AnimatorClipInfo(AnimationClip clip) { this.clip = clip; }
        public AnimationClip clip { get; }
    }

    public struct AnimatorStateInfo
    {
        public AnimatorStateInfo(float normalizedTime) { this.normalizedTime = normalizedTime; }
        public float normalizedTime { get; }
    }

    // Each clip is a state of that name; before any Play the controller's first clip is the default state.
    public class Animator : Behaviour
    {
        string m_state;
        float m_start;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        // Prefab files give the controller as clips="name:seconds name:seconds ...".
        string clips
        {
            set
            {
                var list = new List<AnimationClip>();
                foreach (string c in value.Split(' ', System.StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] p = c.Split(':');
                    list.Add(new AnimationClip { name = p[0], length = p.Length > 1 ? float.Parse(p[1], CultureInfo.InvariantCulture) : 1f });
                }
                runtimeAnimatorController = new RuntimeAnimatorController(list.ToArray());
            }
        }

        // No state machine runs here, so nothing reads a parameter.
        public void SetBool(string name, bool value) { }

        public void Play(string stateName) { m_state = stateName; m_start = Time.time; }

        AnimationClip Current
        {
            get
            {
                if (runtimeAnimatorController != null)
                    foreach (AnimationClip c in runtimeAnimatorController.animationClips) if (m_state == null || c.name == m_state) return c;
                return null;
            }
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layer)
        {
            AnimationClip c = Current;
            return c == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo(c) };
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            AnimationClip c = Current;
            return new AnimatorStateInfo((Time.time - m_start) / (c == null || c.length <= 0 ? 1f : c.length));
        }
    }

    public class Animation : Behaviour { }
}
