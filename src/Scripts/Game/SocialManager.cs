/*
 * Connects the game's message service to Unity's Social API backed by Google Play Games.
 * AchievementInfo and ScoreInfo are the payloads other code sends with Social.ReportAchievement
 * and Social.ReportScore. Awake resolves the message service; Start, outside the editor, loads the
 * gameservices mapping from game ids to service ids, activates the platform and registers the
 * handlers. Showing achievements or leaderboards goes through OnCheckAuthenticated, which stores
 * an action and a failure message for the asynchronous OnAuthenticate callback to run, so these
 * two fields are state shared between a request and its answer.
 */
using GameKit.IO;
using GameKit.Logging;
using GameKit.MonoBehaviour;
using GameKit.Services;
using GooglePlayGames;
using Newtonsoft.Json;
using Scripts.Scene;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Scripts.Game
{
    /// <summary>
    /// Achievement id with a progress value; ReportAchievement treats 100 or more as complete.
    /// </summary>
    public class AchievementInfo
    {
        public AchievementInfo(string id, long percent)
        {
            this.Id = id;
            this.Percent = percent;
        }

        public string Id { get; set; }

        public long Percent { get; set; }
    }

    /// <summary>
    /// Score for one scene and game mode, which is turned into a leaderboard id when reported.
    /// </summary>
    public class ScoreInfo
    {
        public ScoreInfo(string sceneName, int score, GameMode gameMode)
        {
            this.SceneName = sceneName;
            this.Score = score;
            this.GameMode = gameMode;
        }

        public string SceneName { get; set; }

        public int Score { get; set; }

        public GameMode GameMode { get; set; }
    }

    public class SocialManager : MonoBehaviourSingleton<SocialManager>
    {
        private static readonly ILog log = new UnityLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private Scripts.Locale.Locale locale;
        private System.Action checkAuthenticatedAction;
        private IMessageService messageService;
        private System.Action onAuthenticationFailAction;
        private Dictionary<string, string> gameServicesData;

        /// <summary>
        /// Awake runs before Start, so the message service is ready when Start registers the
        /// handlers.
        /// </summary>
        public void Awake()
        {
            this.messageService = GameKit.DependencyInjection.IoC.Resolve<IMessageService>();
        }

        public void Start()
        {
            log.Method();

            // In the editor nothing is loaded or registered, so Social messages sent there find no
            // handler here, and gameServicesData stays null.
            if (Application.isEditor)
            {
                return;
            }

            this.locale = GameObject.Find("UILocale").GetComponent<Scripts.Locale.Locale>();
            var content = ResourcesHelper.LoadText("gameservices");
            if (string.IsNullOrEmpty(content))
            {
                throw new System.IO.IOException(string.Format("Unable to load {0}", "gameservices"));
            }

            this.gameServicesData = JsonConvert.DeserializeObject<Dictionary<string, string>>(content);
            // Play Games logging follows the build type: on in development builds, off in release
            // builds.
            PlayGamesPlatform.DebugLogEnabled = Debug.isDebugBuild;
            PlayGamesPlatform.Activate();

            messageService.Register("Social.Authenticate", Authenticate);
            messageService.Register("Social.ResetAchievements", ResetAchievements);
            messageService.Register("Social.ShowAchievements", ShowAchievements);
            messageService.Register<string>("Social.ShowLeaderBoard", ShowLeaderBoard);
            messageService.Register<AchievementInfo>("Social.ReportAchievement", ReportAchievement);
            // Leaderboard ids take the form "scene.mode" with the mode lower-cased, e.g. scene
            // "beach" in mode Blitz gives "beach.blitz".
            messageService.Register<ScoreInfo>("Social.ReportScore", (scoreInfo) => ReportScore(string.Format("{0}.{1}", scoreInfo.SceneName, scoreInfo.GameMode.ToString().ToLower()), scoreInfo.Score));
        }

        private void Authenticate()
        {
            log.Method();

            // Clearing both pending actions means this plain sign-in runs neither a leftover UI
            // action nor the failure message when OnAuthenticate fires.
            this.checkAuthenticatedAction = null;
            this.onAuthenticationFailAction = null;

            Social.localUser.Authenticate(OnAuthenticate);
        }

        private void ReportScore(string leaderBoardId, int score)
        {
            log.Method(leaderBoardId);

            // Scores are dropped, not queued, when the player is not signed in or the leaderboard
            // id has no service mapping.
            if (!Social.localUser.authenticated)
            {
                return;
            }

            var gameServiceId = this.GetGameServiceId(leaderBoardId);
            if (gameServiceId != null)
            {
                Social.ReportScore(score, gameServiceId, (result) => log.Debug(result ? "success" : "fail"));
            }
        }

        private void ShowAchievements()
        {
            log.Method();

            this.OnCheckAuthenticated(() =>
            {
                Social.ShowAchievementsUI();
            });
        }

        private void ShowLeaderBoard(string leaderBoardId)
        {
            log.Method(leaderBoardId);

            this.OnCheckAuthenticated(() =>
            {
                Social.ShowLeaderboardUI();
            });
        }

        /// <summary>
        /// Stores the action and a localized failure message. When not signed in, it starts sign-in
        /// and lets OnAuthenticate run one of them; when already signed in, it runs the action at
        /// once. A second request made before the first answer replaces the stored action, so only
        /// the latest one runs.
        /// </summary>
        private void OnCheckAuthenticated(System.Action onCheckAuthenticatedAction)
        {
            this.checkAuthenticatedAction = onCheckAuthenticatedAction;

            this.onAuthenticationFailAction = () =>
            {
                new MobileNativeMessage(this.locale.GetText("@gamecenter.title"), this.locale.GetText("@gamecenter.message"));
            };

            if (!Social.localUser.authenticated)
            {
                Social.localUser.Authenticate(OnAuthenticate);
                return;
            }

            if (this.checkAuthenticatedAction != null)
            {
                this.checkAuthenticatedAction();
            }
        }

        private void ResetAchievements()
        {
            log.Method();

            if (!Social.localUser.authenticated)
            {
                return;
            }
        }

        private void ReportAchievement(AchievementInfo achievementInfo)
        {
            log.Method(achievementInfo.Id);

            // The local record is written first, even when the id has no service mapping.
            PlayerData.SetAchievement(achievementInfo.Id, achievementInfo.Percent);

            var gameServiceId = this.GetGameServiceId(achievementInfo.Id);
            if (gameServiceId != null)
            {
                // Partial progress adds one increment per report whatever the percent, so reports
                // of 30 and 60 each add one step. A percent of 0 reports nothing, and 100 or more
                // is sent as progress and tracked in analytics.
                if (achievementInfo.Percent < 100)
                {
                    if (achievementInfo.Percent > 0)
                    {
                        PlayGamesPlatform.Instance.IncrementAchievement(gameServiceId, 1, (result) => log.Debug(result ? "success" : "fail"));
                    }
                }
                else
                {
                    Analytics.TrackAchievement(achievementInfo.Id);

                    Social.ReportProgress(gameServiceId, achievementInfo.Percent, (result) => log.Debug(result ? "success" : "fail"));
                }
            }
        }

        /// <summary>
        /// Runs whichever action was stored last: the failure action after a failed sign-in, the
        /// requested action after a successful one. After Authenticate, both are null and nothing
        /// runs.
        /// </summary>
        private void OnAuthenticate(bool success)
        {
            log.Method(success);

            if (!success)
            {
                if (this.onAuthenticationFailAction != null)
                {
                    this.onAuthenticationFailAction();
                }

                return;
            }

            if (this.checkAuthenticatedAction != null)
            {
                this.checkAuthenticatedAction();
            }
        }

        /// <summary>
        /// Returns null when the mapping was never loaded, as in the editor, or when it lacks the
        /// id; callers then report nothing.
        /// </summary>
        private string GetGameServiceId(string id)
        {
            return (this.gameServicesData != null && this.gameServicesData.ContainsKey(id)) ? this.gameServicesData[id] : null;
        }
    }
}
