// Stand-in for UnityEngine.Time: advanced by EngineLoop.RunFrame with the frame's length.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Derived from frame lengths here rather than the real clock that Unity reads.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        internal static float levelLoadTime;

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            // Not capped here, unlike Unity, which limits deltaTime by Time.maximumDeltaTime.
            deltaTime = dt * timeScale;
            unscaledTime += dt;
            time += deltaTime;
            frameCount++;
        }

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = levelLoadTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}
