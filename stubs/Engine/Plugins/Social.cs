// Stands in for Unity's Social API: a local player signs in (GAME_SIGNIN_FAIL=N makes the first N sign-ins fail).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }

    public class Local : ISocialPlatform, ILocalUser
    {
        static int failures = int.TryParse(Environment.GetEnvironmentVariable("GAME_SIGNIN_FAIL"), out var n) ? n : 0;

        public ILocalUser localUser { get { return this; } }
        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            // Compares before decrementing: with GAME_SIGNIN_FAIL=2, the first two calls see 2 and
            // 1 and fail, and the third sees 0 and succeeds; Unity's local platform reads no such
            // variable.
            authenticated = failures-- <= 0;
            Log("Authenticate -> {0}", authenticated);
            callback(authenticated);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Log("ReportScore {0} {1}", board, score);
            callback(authenticated);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Log("ReportProgress {0} {1}", achievementID, progress);
            callback(authenticated);
        }

        public void ShowAchievementsUI()
        {
            Log("ShowAchievementsUI");
        }

        public void ShowLeaderboardUI()
        {
            Log("ShowLeaderboardUI");
        }

        protected static void Log(string format, params object[] args)
        {
            Console.WriteLine("[social] " + format, args);
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active { get; set; } = new Local();
        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }

        public static void ShowAchievementsUI()
        {
            Active.ShowAchievementsUI();
        }

        public static void ShowLeaderboardUI()
        {
            Active.ShowLeaderboardUI();
        }
    }
}
