// Stand-in for UnityEngine.AnimationCurve and UnityEngine.Keyframe (Unity's formulas, no engine):
// cubic Hermite segments between keys sorted by time, held at the end values outside the keys.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Keyframe, these properties cannot be set, and there are no weight or
    /// weighted-mode members, so every segment is evaluated as an unweighted Hermite curve.
    /// </summary>
    [Serializable]
    public struct Keyframe
    {
        float m_Time;
        float m_Value;
        float m_InTangent;
        float m_OutTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = inTangent;
            m_OutTangent = outTangent;
        }

        public float time => m_Time;
        public float value => m_Value;
        public float inTangent => m_InTangent;
        public float outTangent => m_OutTangent;
    }

    /// <summary>
    /// This stub has no keys, AddKey or wrap-mode members, so Evaluate always clamps outside the
    /// key range, whereas Unity follows preWrapMode and postWrapMode.
    /// </summary>
    [Serializable]
    public class AnimationCurve : IEquatable<AnimationCurve>
    {
        List<Keyframe> m_Curve = new List<Keyframe>();

        public AnimationCurve() { }

        public AnimationCurve(params Keyframe[] keys)
        {
            m_Curve = new List<Keyframe>(keys ?? Array.Empty<Keyframe>());
            Sort();
        }

        void Sort()
        {
            // Stable, so keys at equal times keep their given order.
            List<Keyframe> sorted = new List<Keyframe>(m_Curve.Count);
            foreach (Keyframe key in m_Curve)
            {
                int i = sorted.Count;
                while (i > 0 && sorted[i - 1].time > key.time) i--;
                sorted.Insert(i, key);
            }
            m_Curve = sorted;
        }

        public float Evaluate(float time)
        {
            int count = m_Curve.Count;
            if (count == 0) return 0f;
            if (time <= m_Curve[0].time || count == 1) return m_Curve[0].value;
            if (time >= m_Curve[count - 1].time) return m_Curve[count - 1].value;

            int rhs = 1;
            while (m_Curve[rhs].time <= time) rhs++;
            Keyframe a = m_Curve[rhs - 1], b = m_Curve[rhs];

            float dx = b.time - a.time;
            float t = 0f, m0 = 0f, m1 = 0f;
            if (dx != 0f)
            {
                t = (time - a.time) / dx;
                m0 = a.outTangent * dx;
                m1 = b.inTangent * dx;
            }
            // An infinite tangent makes the segment a step that holds the left key's value.
            if (float.IsInfinity(m0) || float.IsNaN(m0) || float.IsInfinity(m1) || float.IsNaN(m1)) return a.value;

            float t2 = t * t, t3 = t2 * t;
            float h00 = 2f * t3 - 3f * t2 + 1f;
            float h10 = t3 - 2f * t2 + t;
            float h01 = -2f * t3 + 3f * t2;
            float h11 = t3 - t2;
            return h00 * a.value + h10 * m0 + h11 * m1 + h01 * b.value;
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        public override bool Equals(object o) => o is AnimationCurve other && Equals(other);

        public bool Equals(AnimationCurve other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            if (other.m_Curve.Count != m_Curve.Count) return false;
            for (int i = 0; i < m_Curve.Count; i++) if (!m_Curve[i].Equals(other.m_Curve[i])) return false;
            return true;
        }

        public override int GetHashCode() => m_Curve.Count;
    }
}
