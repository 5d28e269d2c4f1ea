// Stand-in for UnityEngine.Time (Unity engine): frame time advanced by the Player's frames, and real time.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        private static readonly Stopwatch RealTime = Stopwatch.StartNew();

        public static float realtimeSinceStartup => (float)RealTime.Elapsed.TotalSeconds;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }
        /// <summary>
        /// No range check here, while Unity rejects a negative timeScale.
        /// </summary>
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float unscaledDelta)
        {
            unscaledDeltaTime = unscaledDelta;
            unscaledTime += unscaledDelta;
            deltaTime = unscaledDelta * timeScale;
            time += deltaTime;
            frameCount++;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
