// Stand-in for the Unity engine: Time, advanced by the host's frames (see Engine.Frame).
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float timeScale { get; set; } = 1f;
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
        /// <summary>
        /// Here this is just deltaTime; Unity returns a smoothed value over recent frames.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = fixedTime = realtimeSinceStartup = timeSinceLevelLoad = 0f;
            fixedDeltaTime = 0.02f;
            maximumDeltaTime = 0.3333333f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}
