// Stand-in for the Unity engine: Application (level loads at the end of the frame, OpenURL printed, paths set by the host).
using System;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum SystemLanguage { English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Korean = 23, Portuguese = 28, Russian = 30, Spanish = 34, Chinese = 6, Unknown = 42 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static string _pendingLevel;

        public static event LogCallback logMessageReceived;
        public static string persistentDataPath { get; internal set; } = ".";
        public static string temporaryCachePath { get { return persistentDataPath; } }
        public static string dataPath { get { return Resources.Root; } }
        public static string streamingAssetsPath { get { return Resources.Root; } }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.IPhonePlayer;
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return true; } }
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = 30;
        public static string version { get; set; } = "1.0";
        public static string bundleIdentifier { get; set; } = "com.example.game";
        public static string identifier { get { return bundleIdentifier; } }
        public static string unityVersion { get { return "5.0.0"; } }
        public static string productName { get; set; } = "Game";
        public static string companyName { get; set; } = "Studio";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string loadedLevelName { get; private set; } = "";
        /// <summary>
        /// Gives 0 only for a level named Boot and 1 for any other, unlike Unity, which gives the
        /// loaded scene's build index.
        /// </summary>
        public static int loadedLevel { get { return loadedLevelName == "Boot" ? 0 : 1; } }
        public static bool isLoadingLevel { get { return _pendingLevel != null; } }

        public static void LoadLevel(string name) { _pendingLevel = name; }
        /// <summary>
        /// Maps index 0 to Boot and any other index to "Level" plus the number, unlike Unity, which
        /// loads the scene at that index in the build settings.
        /// </summary>
        public static void LoadLevel(int index) { LoadLevel(index == 0 ? "Boot" : "Level" + index); }
        /// <summary>
        /// The operation reports done while the load is still pending, unlike Unity, where isDone
        /// stays false until loading finishes.
        /// </summary>
        public static AsyncOperation LoadLevelAsync(string name) { LoadLevel(name); return new AsyncOperation { isDone = true }; }
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
        public static void Quit() { PlayerPrefs.Save(); Host.QuitRequested = true; }
        public static void CaptureScreenshot(string file) { }
        public static void CaptureScreenshot(string file, int superSize) { }
        public static void RegisterLogCallback(LogCallback handler) { logMessageReceived += handler; }

        internal static void RaiseLog(string condition, string stack, LogType type)
        {
            logMessageReceived?.Invoke(condition, stack, type);
        }

        internal static void LoadPendingLevel()
        {
            string name = _pendingLevel;
            if (name == null)
            {
                return;
            }
            _pendingLevel = null;
            foreach (GameObject go in Engine.Objects.ToArray())
            {
                if (go._transform._parent == null && !go._keep)
                {
                    Engine.DestroyNow(go);
                }
            }
            loadedLevelName = name;
            Time.timeSinceLevelLoad = 0f;
            Host.SceneBuilder?.Invoke(name);
            Engine.Broadcast("OnLevelWasLoaded", loadedLevel);
        }

        internal static void Reset()
        {
            _pendingLevel = null;
            loadedLevelName = "";
            logMessageReceived = null;
            platform = RuntimePlatform.IPhonePlayer;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }
}
