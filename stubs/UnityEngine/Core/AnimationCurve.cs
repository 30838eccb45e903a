// Stand-in for Unity's UnityEngine.AnimationCurve and Keyframe: Hermite interpolation between keys, clamped at the ends.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        private List<Keyframe> points = new List<Keyframe>();

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) => this.keys = keys;

        public Keyframe[] keys
        {
            get => points.ToArray();
            set
            {
                points = new List<Keyframe>(value ?? new Keyframe[0]);
                points.Sort((a, b) => a.time.CompareTo(b.time));
            }
        }

        public float Evaluate(float time)
        {
            if (points.Count == 0) return 0f;
            if (time <= points[0].time) return points[0].value;
            Keyframe last = points[points.Count - 1];
            if (time >= last.time) return last.value;
            int i = 1;
            while (points[i].time < time) i++;
            Keyframe k0 = points[i - 1], k1 = points[i];
            float dt = k1.time - k0.time;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent) || dt <= 0f) return k0.value;
            float t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
            // Tangents are never weighted here, since this Keyframe has no in or out weights;
            // Unity's Keyframe has them, and weighted keys change the curve's shape.
            return (2 * t3 - 3 * t2 + 1) * k0.value + (t3 - 2 * t2 + t) * k0.outTangent * dt
                 + (-2 * t3 + 3 * t2) * k1.value + (t3 - t2) * k1.inTangent * dt;
        }
    }
}
