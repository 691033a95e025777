// Plain stand-in for Unity's engine: Application, Screen, Debug, Input, KeyCode and the platform/language enums.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { Android = 11, LinuxPlayer = 13 }

    public enum SystemLanguage { Chinese = 6, English = 10, ChineseSimplified = 40, ChineseTraditional = 41 }

    public static class Application
    {
        /// <summary>
        /// Fixed at LinuxPlayer in this stub, unlike Unity, which reports the platform it is
        /// running on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static string dataPath => AppContext.BaseDirectory;
        public static string persistentDataPath { get { Directory.CreateDirectory(EngineHost.DataFolder); return EngineHost.DataFolder; } }
        /// <summary>
        /// Only logs the URL here; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => EngineHost.Write("[app] OpenURL " + url);
        /// <summary>OnApplicationQuit to the scene, PlayerPrefs saved, EngineHost.QuitRequested set.</summary>
        public static void Quit() => EngineHost.ApplicationQuit();
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 by 1920 here; Unity reports the actual screen size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1, SystemSetting = -2;
    }

    public static class Debug
    {
        static string Text(object message) => message?.ToString() ?? "Null";
        public static void Log(object message) => EngineHost.Write(Text(message));
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => EngineHost.Write(Text(message));
        public static void LogError(object message) => EngineHost.Write("ERROR: " + Text(message));
        public static void LogException(Exception exception) => EngineHost.Write("ERROR: " + exception);
    }

    public enum KeyCode { Escape = 27 }

    /// <summary>Keys come from EngineHost.KeyDown: down during the next frame only.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }
}
