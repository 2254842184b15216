/*
 * Holds the current scene's level settings as static properties read elsewhere, for example by
 * Scene. Each loader parses JSON whose top-level keys are lowercase game mode names, each holding
 * an array of levels, and picks one level by how often the player has played that scene in that
 * mode. The loaders differ only in source: the levels resource read synchronously or
 * asynchronously, or a per-scene levels_ asset in a bundle.
 */
using System.Collections;
using System.Linq;
using GameKit.IO;
using Scripts.Game;
using Scripts.Scene;
using UnityEngine;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Reflection;
using GameKit.Logging;

namespace Scripts.Scene
{
    public static class SceneLevels
    {
        static readonly ILog log = new UnityLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static int ItemCount { get; set; }
        public static float AltTextWeighting { get; set; }
        public static float SplitSetsWeighting { get; set; }
        public static ItemMode ItemMode { get; set; }
        public static float BlitzTime { get; set; }

        public static void Reset()
        {
            AltTextWeighting = 0;
            SplitSetsWeighting = 0;
            BlitzTime = 0;
        }
        
        public static void LoadLevel(string sceneName, GameMode gameMode)
        {
            var text = ResourcesHelper.LoadText("levels");
            if (!string.IsNullOrEmpty(text))
            {
                LoadFromText(text, gameMode, PlayerData.GetScenePlayedCount(sceneName, gameMode));
            }
        }

        public static IEnumerator LoadLevelAsync(string sceneName, GameMode gameMode)
        {
            ResourceRequest request = Resources.LoadAsync<TextAsset>("levels");
            // Yielding the request resumes once the resource has loaded; a missing resource leaves
            // every property unchanged.
            yield return request;
            
            if (request.asset != null)
            {
                LoadFromText(((TextAsset) request.asset).text, gameMode, PlayerData.GetScenePlayedCount(sceneName, gameMode));
            }
        }

        public static void LoadLevel(AssetBundle assetBundle, string sceneName, GameMode gameMode)
        {
            var textAsset = assetBundle.Load(string.Format("levels_{0}", sceneName)) as TextAsset;
            if (textAsset != null)
            {
                LoadFromText(textAsset.text, gameMode, PlayerData.GetScenePlayedCount(sceneName, gameMode));
            }
        }

        private static void LoadFromText(string text, GameMode gameMode, int playedCount)
        {
            using (var sr = new StringReader(text))
            using (var reader = new JsonTextReader(sr))
            {
                var jObject = JObject.Load(reader);
                if (jObject == null)
                {
                    return;
                }
                // GameMode.Blitz looks up "blitz"; a missing key leaves the settings unchanged.
                var gameModeString = gameMode.ToString().ToLower();
                if (jObject[gameModeString] != null)
                {
                    var levels = jObject[gameModeString].Children().ToList();
                    // Levels cycle with play count: with 3 levels and 7 plays, index 1 is used; an
                    // empty array makes the modulo divide by zero.
                    var index = playedCount%levels.Count;
                    ProcessData(levels[index]);
                }
            }
        }
        
        private static void ProcessData(JToken jToken)
        {
            var mode = jToken["mode"].GetValue("word");
            // The mode is parsed case-insensitively and an unknown name throws; it must be set
            // before the splitsets line, whose fallback depends on it.
            ItemMode = (ItemMode)System.Enum.Parse(typeof(ItemMode), mode, true);
            ItemCount = jToken["itemcount"].GetValue(10);
            // Percentages become fractions: alttext 25 gives 0.25, and splitsets in silhouette
            // mode falls back to 100, giving 1.
            AltTextWeighting = jToken["alttext"].GetValue(0f)/100f;
            SplitSetsWeighting = jToken["splitsets"].GetValue(ItemMode == ItemMode.Silhouette ? 100f : 0f)/100f;
            BlitzTime = jToken["time"].GetValue(0f);

            log.DebugFormat("ItemCount {0} AltTextWeighting {1} SplitSetsWeighting {2} Time {3} ItemMode {4}",
                ItemCount, AltTextWeighting, SplitSetsWeighting, BlitzTime, ItemMode);
        }
    }
}
