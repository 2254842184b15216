// Stand-in for the Unity engine's API: Application, Debug, PlayerPrefs, Screen, SystemInfo, Handheld and enums (written for this project).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                // The folder is read from the GAME_DATA_DIR environment variable, or else taken as
                // "gamedata" under the working directory, and it is created on every read; Unity
                // gives a fixed per-application folder.
                var dir = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? "gamedata");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        /// <summary>
        /// These values are fixed in the stub: the code always runs as an Android player, outside
        /// the editor, with English as the system language.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isMobilePlatform => true;
        public static string unityVersion => "5.6.0f3";
        public static SystemLanguage systemLanguage => SystemLanguage.English;

        /// <summary>Sends OnApplicationQuit, saves PlayerPrefs and sets EngineLoop.QuitRequested.</summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            EngineLoop.QuitRequested = true;
            EngineLoop.SendToAll("OnApplicationQuit");
            PlayerPrefs.Save();
        }
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL " + url);
    }

    public static class Debug
    {
        public static bool isDebugBuild => Environment.GetEnvironmentVariable("GAME_DEBUG") == "1";
        static void Write(string kind, object message) => Console.Out.WriteLine("[" + kind + "] " + message);
        static void Error(string kind, object message)
        {
            lock (EngineLoop.Errors) EngineLoop.Errors.Add(message?.ToString());
            Write(kind, message);
        }
        public static void Log(object message) => Write("log", message);
        public static void LogWarning(object message) => Write("warning", message);
        public static void LogError(object message) => Error("error", message);
        public static void LogException(Exception exception) => Error("exception", exception);
    }

    /// <summary>Kept in GAME_DATA_DIR/playerprefs.json, written at the end of a frame after changes and on Save.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> data;
        static bool dirty;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");
        static Dictionary<string, string> Data => data ?? (data = File.Exists(FilePath)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>());

        static void Put(string key, char type, string value) { Data[key] = type + ":" + value; dirty = true; }
        static string Get(string key, char type) => Data.TryGetValue(key, out var v) && v.Length > 1 && v[0] == type ? v.Substring(2) : null;

        public static void SetInt(string key, int value) => Put(key, 'i', value.ToString(CultureInfo.InvariantCulture));
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) { var s = Get(key, 'i'); return s == null ? defaultValue : int.Parse(s, CultureInfo.InvariantCulture); }
        public static void SetFloat(string key, float value) => Put(key, 'f', value.ToString("R", CultureInfo.InvariantCulture));
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) { var s = Get(key, 'f'); return s == null ? defaultValue : float.Parse(s, CultureInfo.InvariantCulture); }
        public static void SetString(string key, string value) => Put(key, 's', value);
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, 's') ?? defaultValue;
        public static void DeleteAll() { Data.Clear(); dirty = true; }
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Data)); dirty = false; }
        internal static void Flush() { if (dirty) Save(); }
        internal static void Reset() { data = null; dirty = false; }
    }

    public static class Screen
    {
        static int w = 1280, h = 720;
        public static int width => w;
        public static int height => h;
        /// <summary>
        /// The fullscreen argument is ignored; only the stored width and height change, and Reset
        /// puts them back to 1280 by 720.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { w = width; h = height; }
        internal static void Reset() { w = 1280; h = 720; }
    }

    public static class SystemInfo
    {
        static readonly string gpu = Environment.GetEnvironmentVariable("GAME_GPU") ?? "OpenGL ES 3.0";
        /// <summary>
        /// Unlike Unity, which queries the device, the texture limit here depends only on whether
        /// the GAME_GPU text contains "3.".
        /// </summary>
        public static int maxTextureSize => gpu.Contains("3.") ? 4096 : 2048;
        public static string graphicsDeviceVersion => gpu + " (stand-in)";
        public static string graphicsDeviceName => "Stand-in GPU";
        public static string deviceModel => "Stand-in Device";
        public static string operatingSystem => "Android OS 7.0 / API-24 (stand-in)";
        public static int systemMemorySize => 2048;
    }

    public static class Handheld
    {
        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) => Debug.Log("Handheld.SetActivityIndicatorStyle " + style);
        public static void StartActivityIndicator() => Debug.Log("Handheld.StartActivityIndicator");
        public static void StopActivityIndicator() => Debug.Log("Handheld.StopActivityIndicator");
    }

    public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }
    public enum ThreadPriority { Low = 0 }
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French,
        German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese,
        Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified,
        ChineseTraditional, Unknown
    }
    public enum KeyCode
    {
        Escape = 27, Space = 32
    }
}
