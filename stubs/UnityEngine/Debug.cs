// Stand-in for Unity's UnityEngine.Debug, Time and Application (see README): console logging, virtual clock, app info.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Debug
    {
        /// <summary>Stand-in only: raised for every message logged.</summary>
        public static event Action<LogType, string> onLog;

        static void Write(LogType type, object message)
        {
            string text = message is string s ? s : message?.ToString() ?? "Null";
            if (type == LogType.Log)
            {
                Console.Out.WriteLine(text);
            }
            else
            {
                Console.Error.WriteLine(text);
            }
            onLog?.Invoke(type, text);
        }

        public static void Log(object message) => Write(LogType.Log, message);
        /// <summary>
        /// The context object is ignored; Unity uses it to point at the object in the editor.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
        public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogErrorFormat(Object context, string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
    }

    /// <summary>The virtual clock: each frame step adds a fixed 1/60 s (scaled by timeScale).</summary>
    public static class Time
    {
        public const float frameLength = 1f / 60f;
        static float scale = 1f;

        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float deltaTime => frameLength * scale;
        public static float unscaledDeltaTime => frameLength;

        public static float timeScale
        {
            get => scale;
            set => scale = Math.Max(0f, value);
        }
    }

    public static class Application
    {
        public static bool isPlaying => true;
        /// <summary>
        /// Unity returns a per-application persistent folder; this stub returns the system
        /// temporary folder.
        /// </summary>
        public static string persistentDataPath => System.IO.Path.GetTempPath();

        public static void Quit() => Host.quitRequested = true;

        /// <summary>
        /// Unity opens the URL with the system's handler; this stub only prints it.
        /// </summary>
        public static void OpenURL(string url) => Console.Out.WriteLine("Application.OpenURL: " + url);
    }
}
