// Stand-in for the Unity engine: Screen (size set by the host).
namespace UnityEngine
{
    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 640;
        public static int height { get; internal set; } = 960;
        /// <summary>
        /// Fixed at 326 in this stub; Unity reports the display's value, or 0 when unknown.
        /// </summary>
        public static float dpi { get { return 326f; } }
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }
}
