/*
 * Wraps PlayerPrefs keys for settings and progress. Some keys are global, such as "music" or
 * "totalscore", some are per scene as "<scene>.<name>", and some are per scene and mode, built by
 * GetKey. Init has to run before the getters and setters that take no scene, because they read
 * CurrentSceneName and CurrentGameMode. Writes take effect in PlayerPrefs at once but reach
 * storage only through Save or Unity's own save on quit.
 */
using System;
using System.Linq;
using Scripts.Scene;
using UnityEngine;

namespace Scripts.Game
{
    /// <summary>
    /// The player's progress, kept in PlayerPrefs; the Current values and Accuracy describe the
    /// scene being played and are not stored. Getters without a scene use the current scene and
    /// its mode.
    /// </summary>
    public static class PlayerData
    {
        public const int MaxSpecialItemCount = 5;

        /// <summary>
        /// Set only by Init.
        /// </summary>
        public static string CurrentSceneName { get; private set; }

        public static GameMode CurrentGameMode { get; private set; }

        /// <summary>
        /// Reset to 0 by Init; callers update it during play.
        /// </summary>
        public static int CurrentScore { get; set; }

        public static float CurrentTime { get; set; }

        public static float Accuracy { get; set; }

        /// <summary>
        /// Each scene holds one max item.
        /// </summary>
        public static int TotalMaxCount
        {
            // Read from MapSceneInfo.Scenes, so it follows the scene list rather than anything
            // stored.
            get { return MapSceneInfo.Scenes.Count; }
        }

        public static SystemLanguage Language
        {
            // Stored as the enum's int value; English until a language is set.
            get { return (SystemLanguage)PlayerPrefs.GetInt("language", (int)SystemLanguage.English); }
            set { PlayerPrefs.SetInt("language", (int)value); }
        }

        public static bool IsMusicOn
        {
            // Both sound switches read as on until they are saved.
            get { return GetBool("music", true); }
            set { SetBool("music", value); }
        }

        public static bool IsSfxOn
        {
            get { return GetBool("sfx", true); }
            set { SetBool("sfx", value); }
        }

        public static int MapPage
        {
            // The map page starts at 1 when nothing is stored.
            get { return PlayerPrefs.GetInt("mappage", 1); }
            set { PlayerPrefs.SetInt("mappage", value); }
        }

        public static int TotalScore
        {
            get { return PlayerPrefs.GetInt("totalscore"); }
            set { PlayerPrefs.SetInt("totalscore", value); }
        }

        // The first-time flags are set once the thing has been shown or done.
        public static bool IsFirstTimeWelcome
        {
            get { return GetBool("firsttime.welcome", false); }
            set { SetBool("firsttime.welcome", value); }
        }

        public static bool IsFirstTimeScene
        {
            get { return GetBool("firsttime.scene", false); }
            set { SetBool("firsttime.scene", value); }
        }

        public static bool IsFirstTimeFinale
        {
            get { return GetBool("firsttime.finale", false); }
            set { SetBool("firsttime.finale", value); }
        }

        public static bool IsFirstTimeDownload
        {
            get { return GetBool("firsttime.download", false); }
            set { SetBool("firsttime.download", value); }
        }

        public static void Init(string sceneName)
        {
            // The mode comes from storage, so a mode saved with SetGameMode before Init is the one
            // this play uses.
            CurrentSceneName = sceneName;
            CurrentGameMode = GetGameMode(sceneName);
            CurrentScore = 0;
            CurrentTime = 0f;
            Accuracy = 0f;
        }

        public static void Save()
        {
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Clears all player data.
        /// </summary>
        public static void Reset()
        {
            // DeleteAll removes every PlayerPrefs key of the app, including keys this class does
            // not know about.
            PlayerPrefs.DeleteAll();
        }

        public static DateTime GetDownloadDateTime()
        {
            // With nothing stored, "0" parses to 0 and FromBinary(0) is DateTime.MinValue, so that
            // is the result before the first download date is saved.
            return DateTime.FromBinary(long.Parse(PlayerPrefs.GetString("download.datetime", "0")));
        }

        public static void SetDownloadDateTime(DateTime dateTime)
        {
            // ToBinary stores the Kind along with the ticks, and FromBinary restores both.
            PlayerPrefs.SetString("download.datetime", dateTime.ToBinary().ToString());
        }

        public static int GetSceneDownloadVersion(string sceneName)
        {
            // For scene "S1" the key is "S1.version"; 0 until a version is set.
            return PlayerPrefs.GetInt(sceneName + ".version");
        }

        public static void SetSceneDownloadVersion(string sceneName, int version)
        {
            PlayerPrefs.SetInt(sceneName + ".version", version);
        }

        public static bool GetIsSceneUnlocked(string sceneName)
        {
            // A scene reads as locked until it is unlocked.
            return GetBool(sceneName + ".unlocked", false);
        }

        public static void SetIsSceneUnlocked(string sceneName, bool isUnlocked)
        {
            SetBool(sceneName + ".unlocked", isUnlocked);
        }

        public static bool GetIsBlitzGameModeUnlocked(string sceneName)
        {
            return GetBool(sceneName + ".blitz.unlocked", false);
        }

        public static void SetIsBlitzGameModeUnlocked(string sceneName, bool isUnlocked)
        {
            SetBool(sceneName + ".blitz.unlocked", isUnlocked);
        }

        public static bool GetIsUnlimitedGameModeUnlocked(string sceneName)
        {
            return GetBool(sceneName + ".unlimited.unlocked", false);
        }

        public static void SetIsUnlimitedGameModeUnlocked(string sceneName, bool isUnlocked)
        {
            SetBool(sceneName + ".unlimited.unlocked", isUnlocked);
        }

        /// <summary>
        /// The mode last chosen for the scene, Relaxed until one is chosen.
        /// </summary>
        public static GameMode GetGameMode(string sceneName)
        {
            return (GameMode)PlayerPrefs.GetInt(sceneName + ".mode", (int)GameMode.Relaxed);
        }

        public static void SetGameMode(string sceneName, GameMode gameMode)
        {
            PlayerPrefs.SetInt(sceneName + ".mode", (int)gameMode);
        }

        /// <summary>
        /// The ids of the special items found in the scene, comma separated.
        /// </summary>
        public static string GetSpecialItems(string sceneName)
        {
            return PlayerPrefs.GetString(sceneName + ".specialitems", string.Empty);
        }

        public static int GetSpecialItemCount(string sceneName)
        {
            // With nothing stored the count is 0, and "a,b" counts 2.
            return GetSpecialItems(sceneName).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Length;
        }

        public static void AddSpecialItem(string specialItemId)
        {
            // Uses the current scene, so Init must have run.
            AddSpecialItem(CurrentSceneName, specialItemId);
        }

        public static void AddSpecialItem(string sceneName, string specialItemId)
        {
            var ids = GetSpecialItems(sceneName).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            // Whole ids are compared, so adding "1" to "10" gives "10,1"; an id already present is
            // not added again and nothing is written.
            if (!ids.Contains(specialItemId))
            {
                ids.Add(specialItemId);
                PlayerPrefs.SetString(sceneName + ".specialitems", string.Join(",", ids));
            }
        }

        public static bool GetIsMaxFound(string sceneName)
        {
            return GetBool(sceneName + ".maxfound", false);
        }

        /// <summary>
        /// Only the setter uses the current scene; the getter takes a scene name.
        /// </summary>
        public static void SetIsMaxFound(bool isMaxFound)
        {
            SetBool(CurrentSceneName + ".maxfound", isMaxFound);
        }

        public static int GetMaxFoundCount()
        {
            // A single global count, 0 until set.
            return PlayerPrefs.GetInt("maxfoundcount");
        }

        public static void SetMaxFoundCount(int count)
        {
            PlayerPrefs.SetInt("maxfoundcount", count);
        }

        public static int GetScenePlayedCount()
        {
            return GetScenePlayedCount(CurrentSceneName, CurrentGameMode);
        }

        public static int GetScenePlayedCount(string sceneName, GameMode gameMode)
        {
            return PlayerPrefs.GetInt(GetKey(sceneName, gameMode, "played"));
        }

        public static void SetScenePlayedCount(int count)
        {
            PlayerPrefs.SetInt(GetKey(CurrentSceneName, CurrentGameMode, "played"), count);
        }

        /// <summary>
        /// In seconds; 0 means no time yet.
        /// </summary>
        public static float GetBestTime()
        {
            return GetBestTime(CurrentSceneName, CurrentGameMode);
        }

        public static float GetBestTime(string sceneName, GameMode gameMode)
        {
            return PlayerPrefs.GetFloat(GetKey(sceneName, gameMode, "besttime"));
        }

        public static void SetBestTime(float time)
        {
            PlayerPrefs.SetFloat(GetKey(CurrentSceneName, CurrentGameMode, "besttime"), time);
        }

        public static int GetBestScore()
        {
            return GetBestScore(CurrentSceneName, CurrentGameMode);
        }

        public static int GetBestScore(string sceneName, GameMode gameMode)
        {
            return PlayerPrefs.GetInt(GetKey(sceneName, gameMode, "bestscore"));
        }

        public static void SetBestScore(int score)
        {
            // Stores the value as given; comparing it with the old best is up to the caller.
            PlayerPrefs.SetInt(GetKey(CurrentSceneName, CurrentGameMode, "bestscore"), score);
        }

        /// <summary>
        /// Progress from 0 to 100.
        /// </summary>
        public static void SetAchievement(string id, long percent)
        {
            // The long is cast to int; within 0 to 100 nothing is lost.
            PlayerPrefs.SetInt("achievement." + id, (int)percent);
        }

        private static string GetKey(string sceneName, GameMode gameMode, string name)
        {
            // Scene "S1" in GameMode.Relaxed with name "bestscore" gives "S1.relaxed.bestscore".
            return string.Format("{0}.{1}.{2}", sceneName, gameMode.ToString().ToLower(), name);
        }

        private static bool GetBool(string key, bool defaultValue)
        {
            // Any stored value other than 1 reads as false.
            return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
        }

        private static void SetBool(string key, bool value)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
        }
    }
}
