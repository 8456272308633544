// Stand-in for Unity's Time, Debug, Application, Screen, SystemInfo.deviceName and PlayerPrefs. Time is advanced by Engine.Tick;
// Debug writes to Application.logMessageReceived (and the console); PlayerPrefs lives in memory and can be
// saved to and loaded from a file by the host.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static partial class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = timeSinceLevelLoad = 0f;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static partial class Debug
    {
        public static bool writeToConsole = true;

        // The host plays as a release build, so development-only shortcuts stay off.
        public static bool isDebugBuild => false;

        public static void Log(object message) => Write(LogType.Log, message);

        public static void LogWarning(object message) => Write(LogType.Warning, message);

        public static void LogError(object message) => Write(LogType.Error, message);

        // The context object only selects it in Unity's editor.
        public static void LogWarning(object message, Object context) => LogWarning(message);

        public static void LogError(object message, Object context) => LogError(message);

        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);

        private static void Write(LogType type, object message, string stackTrace = "")
        {
            string text = message == null ? "Null" : message.ToString();
            if (writeToConsole)
                Console.WriteLine(type == LogType.Log ? text : $"[{type}] {text}");
            Application.RaiseLog(text, stackTrace, type);
        }
    }

    public enum RuntimePlatform { WindowsPlayer, OSXPlayer, LinuxPlayer, Android, IPhonePlayer, WindowsEditor }

    public static partial class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static bool isPlaying => true;

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
    }

    public static partial class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public static partial class SystemInfo
    {
        public static string deviceName => System.Environment.MachineName;
    }

    public static partial class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;

        public static void SetInt(string key, int value) => values[key] = value;

        public static float GetFloat(string key, float defaultValue = 0f) => values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;

        public static void SetFloat(string key, float value) => values[key] = value;

        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static void SetString(string key, string value) => values[key] = value;

        public static bool HasKey(string key) => values.ContainsKey(key);

        public static void DeleteAll() => values.Clear();

        /// <summary>Set by the host: where Save writes and LoadFrom reads.</summary>
        public static string filePath;

        public static void Save()
        {
            if (filePath == null)
                return;
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> pair in values)
            {
                string kind = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
                string value = pair.Value is float f ? f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) : pair.Value.ToString();
                lines.Add(kind + "\t" + pair.Key + "\t" + value.Replace("\\", "\\\\").Replace("\n", "\\n"));
            }
            File.WriteAllLines(filePath, lines);
        }

        public static void LoadFrom(string path)
        {
            filePath = path;
            values.Clear();
            if (!File.Exists(path))
                return;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split('\t', 3);
                if (parts.Length < 3)
                    continue;
                string text = parts[2].Replace("\\n", "\n").Replace("\\\\", "\\");
                if (parts[0] == "i")
                    values[parts[1]] = int.Parse(text);
                else if (parts[0] == "f")
                    values[parts[1]] = float.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
                else
                    values[parts[1]] = text;
            }
        }
    }
}
