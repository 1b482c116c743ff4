// Stand-in for the Unity engine (legacy Animation with AnimationState and AnimationClip, and the
// Animator with its state info and controller). Nothing is animated: states, parameters and speeds
// are stored and read back. A clip has no length here, so a clip that is played is over at once
// and code waiting on isPlaying goes on.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
    }

    public class AnimationState
    {
        float m_Speed = 1;
        float m_Time;

        internal AnimationClip m_Clip;
        internal bool m_Playing;
        internal float m_StartTime;

        public float speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
        }

        public float time
        {
            get { return m_Time; }
            set { m_Time = value; }
        }

        // Clips carry no key frames here, so every clip is 0 seconds long.
        public float length
        {
            get { return 0; }
        }

        internal bool IsRunning()
        {
            if (!m_Playing)
                return false;
            if (length <= 0)
                return false;
            if (m_Speed == 0)
                return true;
            return (Time.time - m_StartTime) * System.Math.Abs(m_Speed) < length;
        }
    }

    public class Animation : Behaviour
    {
        // The clips of the animation, by name; one is made the first time a name is asked for, as
        // the animation set up in the scene would have held it.
        readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();
        AnimationClip m_Clip;

        AnimationState StateOf(string name)
        {
            AnimationState state;
            if (!m_States.TryGetValue(name, out state))
            {
                state = new AnimationState();
                state.m_Clip = new AnimationClip();
                state.m_Clip.name = name;
                m_States[name] = state;
            }
            return state;
        }

        public AnimationState this[string name]
        {
            get { return StateOf(name); }
        }

        public AnimationClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        public AnimationClip GetClip(string name)
        {
            return StateOf(name).m_Clip;
        }

        public bool isPlaying
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy)
                    return false;
                foreach (AnimationState state in m_States.Values)
                    if (state.IsRunning())
                        return true;
                return false;
            }
        }

        // Plays the default clip, or else the first clip the animation holds.
        public bool Play()
        {
            if (m_Clip != null)
                return Play(m_Clip.name);
            foreach (string name in m_States.Keys)
                return Play(name);
            return false;
        }

        // Plays one clip and stops the others, as Unity's default PlayMode.StopSameLayer.
        public bool Play(string animation)
        {
            AnimationState target = StateOf(animation);
            foreach (AnimationState state in m_States.Values)
                state.m_Playing = false;
            target.m_Playing = true;
            target.m_StartTime = Time.time;
            return true;
        }

        public void Stop()
        {
            foreach (AnimationState state in m_States.Values)
            {
                state.m_Playing = false;
                state.time = 0;
            }
        }
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public struct AnimatorStateInfo
    {
        string m_Name;
        float m_NormalizedTime;

        internal AnimatorStateInfo(string name, float normalizedTime)
        {
            m_Name = name;
            m_NormalizedTime = normalizedTime;
        }

        // Matches the state's name alone or with its layer, e.g. "Idle" or "Base Layer.Idle".
        public bool IsName(string name)
        {
            if (string.IsNullOrEmpty(m_Name) || name == null)
                return false;
            return name == m_Name || name == "Base Layer." + m_Name || "Base Layer." + name == m_Name;
        }

        public float normalizedTime
        {
            get { return m_NormalizedTime; }
        }
    }

    public class Animator : Behaviour
    {
        float m_Speed = 1;
        RuntimeAnimatorController m_Controller;
        string m_State = "";
        readonly Dictionary<string, int> m_Integers = new Dictionary<string, int>();
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly HashSet<string> m_Triggers = new HashSet<string>();

        public float speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set { m_Controller = value; }
        }

        public void SetInteger(string name, int value)
        {
            m_Integers[name] = value;
        }

        public void SetFloat(string name, float value)
        {
            m_Floats[name] = value;
        }

        public void SetTrigger(string name)
        {
            m_Triggers.Add(name);
        }

        public void ResetTrigger(string name)
        {
            m_Triggers.Remove(name);
        }

        public void Play(string stateName)
        {
            m_State = stateName ?? "";
        }

        // The state last played. Its clip has no length here, so it stays at its start.
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(m_State, 0);
        }
    }
}
