// Stand-in for the Unity engine: Debug (log lines go to standard error and to Application.logMessageReceived).
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>
        /// Always true in this stub, unlike Unity, where it is true only in the Editor and in
        /// development builds.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }

        internal static void Write(LogType type, object message, string stack)
        {
            string text = message == null ? "Null" : message.ToString();
            if (Host.LogToConsole || type == LogType.Exception || type == LogType.Error)
            {
                Console.Error.WriteLine((type == LogType.Log ? "" : type + ": ") + text + (type == LogType.Exception ? "\n" + stack : ""));
            }
            Application.RaiseLog(text, stack, type);
        }

        public static void Log(object message) { Write(LogType.Log, message, ""); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, ""); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Write(LogType.Error, message, ""); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception e) { Write(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace); }
        public static void LogException(Exception e, Object context) { LogException(e); }
        public static void Assert(bool condition) { if (!condition) { Write(LogType.Assert, "Assertion failed", ""); } }
        public static void Assert(bool condition, object message) { if (!condition) { Write(LogType.Assert, message, ""); } }
        /// <summary>
        /// Draw calls and Break do nothing here, unlike Unity, which draws in the Scene view and
        /// pauses the Editor.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void Break() { }
    }
}
