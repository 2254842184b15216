/*
 * Static registry of map scenes keyed by integer, with progress queries over PlayerData.
 * GetNextSceneUnlocked picks a still-locked scene whose UnlockAt threshold is met by the number of
 * scenes whose special items are all found. GetAreAllScenesUnlocked reports whether every
 * registered scene is unlocked.
 */
using System.Collections.Generic;
using System.Linq;
using GameKit;
using GameKit.MonoBehaviour;
using Scripts.Game;
using Scripts.UI;
using UnityEngine;

namespace Scripts.Scene
{
    public static class MapSceneInfo
    {
        static MapSceneInfo()
        {
            Scenes = new Dictionary<int, SceneButtonInfo>();
        }

        public static Dictionary<int, SceneButtonInfo> Scenes { get; private set; }

        public static SceneButtonInfo GetNextSceneUnlocked()
        {
            var specialItemCompleteCount = GetSpecialItemCompleteCount();
            // Dictionary enumeration order decides which qualifying scene wins. If none qualifies,
            // the default pair's Value is returned.
            return
                Scenes.Where(pair => PlayerData.GetIsSceneUnlocked(pair.Value.Name) == false)
                    .Where(pair => specialItemCompleteCount >= pair.Value.UnlockAt)
                    .FirstOrDefault().Value;
        }

        public static bool GetAreAllScenesUnlocked()
        {
            var unlockScenesCount = Scenes.Count(pair => PlayerData.GetIsSceneUnlocked(pair.Value.Name));
            // With no scenes registered, 0 >= 0 makes this true.
            return unlockScenesCount >= Scenes.Count;
        }

        private static  int GetSpecialItemCompleteCount()
        {
            return Scenes.Count(pair =>
            {
                var specialItemCount = PlayerData.GetSpecialItemCount(pair.Value.Name);
                // The current scene counts one extra item: with MaxSpecialItemCount 3 and 2 found
                // there, it already counts as complete.
                if (pair.Value.Name.Equals(PlayerData.CurrentSceneName))
                {
                    specialItemCount++;
                }
                return specialItemCount >= PlayerData.MaxSpecialItemCount;
            });
        }
    }
}
