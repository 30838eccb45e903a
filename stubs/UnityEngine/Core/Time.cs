// Stand-in for Unity's UnityEngine.Time: game time advanced by Engine.Frame a fixed step a frame.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static double timeAsDouble { get; internal set; }
        public static float time => (float)timeAsDouble;
        public static float unscaledTime { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            deltaTime = step * timeScale;
            unscaledTime += step;
            // Advances by the same fixed step, not by wall-clock time as in Unity.
            realtimeSinceStartup += step;
            timeAsDouble += deltaTime;
            timeSinceLevelLoad += deltaTime;
        }

        internal static void Reset()
        {
            timeAsDouble = 0;
            deltaTime = unscaledDeltaTime = unscaledTime = timeSinceLevelLoad = realtimeSinceStartup = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
