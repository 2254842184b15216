// Stands in for the Google Play Games plug-in (GooglePlayGames.PlayGamesPlatform) over the local Social stand-in.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : Local
    {
        public static readonly PlayGamesPlatform Instance = new PlayGamesPlatform();
        public readonly Dictionary<string, int> steps = new Dictionary<string, int>();

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            Log("IncrementAchievement {0} {1}", achievementID, steps);
            if (authenticated)
            {
                int old;
                this.steps.TryGetValue(achievementID, out old);
                this.steps[achievementID] = old + steps;
            }
            callback(authenticated);
        }
    }
}
