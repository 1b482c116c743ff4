// Stand-in for the Unity engine (AnimationCurve and Keyframe). A curve is evaluated as Unity does
// for keys made with Keyframe(time, value), whose tangents are flat: between two keys the value
// eases along the cubic Hermite curve with zero tangents; before the first key and after the last
// it holds their values; a curve with no keys gives 0.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Keyframe
    {
        internal float m_Time;
        internal float m_Value;

        public Keyframe(float time, float value)
        {
            m_Time = time;
            m_Value = value;
        }
    }

    public class AnimationCurve
    {
        readonly Keyframe[] m_Keys;

        public AnimationCurve()
        {
            m_Keys = new Keyframe[0];
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            List<Keyframe> sorted = new List<Keyframe>(keys ?? new Keyframe[0]);
            sorted.Sort((a, b) => a.m_Time.CompareTo(b.m_Time));
            m_Keys = sorted.ToArray();
        }

        public float Evaluate(float time)
        {
            if (m_Keys.Length == 0)
                return 0;
            if (time <= m_Keys[0].m_Time)
                return m_Keys[0].m_Value;
            Keyframe last = m_Keys[m_Keys.Length - 1];
            if (time >= last.m_Time)
                return last.m_Value;
            for (int i = 1; i < m_Keys.Length; i++)
            {
                Keyframe a = m_Keys[i - 1];
                Keyframe b = m_Keys[i];
                if (time > b.m_Time)
                    continue;
                float span = b.m_Time - a.m_Time;
                if (span <= 0)
                    return b.m_Value;
                float s = (time - a.m_Time) / span;
                return a.m_Value + (b.m_Value - a.m_Value) * s * s * (3 - 2 * s);
            }
            return last.m_Value;
        }
    }
}
