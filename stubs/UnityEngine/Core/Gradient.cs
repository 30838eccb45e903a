// Stand-in for Unity's UnityEngine.Gradient: color and alpha keys blended linearly (or stepped in Fixed mode).
using System;

namespace UnityEngine
{
    public enum GradientMode { Blend = 0, Fixed = 1 }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha, time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys { get; set; } = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys { get; set; } = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        public GradientMode mode { get; set; }

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            if (colorKeys.Length > 0)
            {
                int i = Segment(colorKeys.Length, k => colorKeys[k].time, time, out float t);
                c = Color.LerpUnclamped(colorKeys[i].color, colorKeys[Math.Min(i + 1, colorKeys.Length - 1)].color, t);
            }
            if (alphaKeys.Length > 0)
            {
                int i = Segment(alphaKeys.Length, k => alphaKeys[k].time, time, out float t);
                c.a = Mathf.LerpUnclamped(alphaKeys[i].alpha, alphaKeys[Math.Min(i + 1, alphaKeys.Length - 1)].alpha, t);
            }
            return c;
        }

        // The key before the time and how far towards the next one (0 in Fixed mode, where a key holds until the next).
        private int Segment(int count, Func<int, float> timeOf, float time, out float t)
        {
            t = 0f;
            if (time <= timeOf(0)) return 0;
            for (int i = 0; i < count - 1; i++)
                if (time < timeOf(i + 1))
                {
                    if (mode == GradientMode.Fixed) return i + 1;
                    t = (time - timeOf(i)) / (timeOf(i + 1) - timeOf(i));
                    return i;
                }
            return count - 1;
        }
    }
}
