// Stand-in for UnityEngine (Unity engine): math types AnimationCurve, Keyframe, WrapMode. Not the engine; only what the project's scripts and the stand-in need.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8,
        Clamp = 1,
    }

    [Serializable]
    public struct Keyframe
    {
        float m_Time;
        float m_Value;
        float m_InTangent;
        float m_OutTangent;

        public Keyframe(float time, float value) { m_Time = time; m_Value = value; m_InTangent = 0f; m_OutTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent;
        }

        public float time { get => m_Time; set => m_Time = value; }
        public float value { get => m_Value; set => m_Value = value; }
        public float inTangent { get => m_InTangent; set => m_InTangent = value; }
        public float outTangent { get => m_OutTangent; set => m_OutTangent = value; }
        public override string ToString() => "Keyframe(" + m_Time + ", " + m_Value + ", " + m_InTangent + ", " + m_OutTangent + ")";
    }

    [Serializable]
    public class AnimationCurve : IEquatable<AnimationCurve>
    {
        Keyframe[] m_Keys;
        /// <summary>
        /// Unity exposes these as the preWrapMode and postWrapMode properties, but this stub gives
        /// no way to set them, so both stay ClampForever and Evaluate clamps any time outside the
        /// key range to the first or last value.
        /// </summary>
        WrapMode m_PreWrapMode = WrapMode.ClampForever;
        WrapMode m_PostWrapMode = WrapMode.ClampForever;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        // Copies in and out, sorted by time, as the engine.
        public Keyframe[] keys
        {
            get => (Keyframe[])(m_Keys ?? new Keyframe[0]).Clone();
            set
            {
                var list = new List<Keyframe>(value ?? new Keyframe[0]);
                StableSortByTime(list);
                m_Keys = list.ToArray();
            }
        }
        public int length => m_Keys == null ? 0 : m_Keys.Length;

        static void StableSortByTime(List<Keyframe> list)
        {
            var indexed = new List<KeyValuePair<int, Keyframe>>();
            for (int i = 0; i < list.Count; i++) indexed.Add(new KeyValuePair<int, Keyframe>(i, list[i]));
            indexed.Sort((a, b) => { int c = a.Value.time.CompareTo(b.Value.time); return c != 0 ? c : a.Key.CompareTo(b.Key); });
            list.Clear();
            foreach (var kv in indexed) list.Add(kv.Value);
        }

        public float Evaluate(float time)
        {
            if (m_Keys == null || m_Keys.Length == 0) return 0f;
            if (m_Keys.Length == 1) return m_Keys[0].value;
            Keyframe first = m_Keys[0], last = m_Keys[m_Keys.Length - 1];
            float start = first.time, end = last.time, span = end - start;
            if (time < start) time = Wrap(time, start, span, m_PreWrapMode);
            else if (time > end) time = Wrap(time, start, span, m_PostWrapMode);
            if (time <= start) return first.value;
            if (time >= end) return last.value;

            int i = 0;
            while (i < m_Keys.Length - 2 && time >= m_Keys[i + 1].time) i++;
            Keyframe k0 = m_Keys[i], k1 = m_Keys[i + 1];
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value; // stepped
            float t = (time - k0.time) / dt;
            float m0 = k0.outTangent * dt, m1 = k1.inTangent * dt;
            float t2 = t * t, t3 = t2 * t;
            float h00 = 2f * t3 - 3f * t2 + 1f;
            float h10 = t3 - 2f * t2 + t;
            float h01 = -2f * t3 + 3f * t2;
            float h11 = t3 - t2;
            return h00 * k0.value + h10 * m0 + h01 * k1.value + h11 * m1;
        }

        static float Wrap(float time, float start, float span, WrapMode mode)
        {
            if (span <= 0f) return start;
            switch (mode)
            {
                case WrapMode.Loop: return start + Mathf.Repeat(time - start, span);
                case WrapMode.PingPong: return start + Mathf.PingPong(time - start, span);
                default: return time; // clamped by the caller
            }
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public bool Equals(AnimationCurve other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            if (length != other.length || m_PreWrapMode != other.m_PreWrapMode || m_PostWrapMode != other.m_PostWrapMode) return false;
            for (int i = 0; i < length; i++)
                if (!m_Keys[i].Equals(other.m_Keys[i])) return false;
            return true;
        }
        public override bool Equals(object o) => o is AnimationCurve c && Equals(c);
        public override int GetHashCode() => length.GetHashCode();
    }
}
