// Stands in for the Google Play Games plug-in (GooglePlayGames.PlayGamesPlatform) over the local Social stand-in.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : Local
    {
        public static readonly PlayGamesPlatform Instance = new PlayGamesPlatform();

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            Log("IncrementAchievement {0} {1}", achievementID, steps);
            callback(authenticated);
        }
    }
}
