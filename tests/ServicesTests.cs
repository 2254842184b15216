/*
 * Checks the platform services end to end: social sign-in and the reporting of scores and
 * achievements, ads and the back key through player runs, and ticket creation through the helpdesk
 * component run in process against the content server. The player tests chain ToMap, exit and
 * CompleteBeach, then search output cut at command echoes so each service call is tied to the
 * command before it. The helpdesk test instead starts the engine loop itself and reads the tickets
 * back from the server's JSON API.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json.Linq;
using Scripts;
using Scripts.Game;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The services: sign-in, scores and achievements, ads and the back key, and the helpdesk.
    /// </summary>
    public class ServicesTests
    {
        /// <summary>
        /// Nine taps on two rows of screen points, one second apart; CompleteBeach plays the
        /// sequence twice, so 18 taps in all.
        /// </summary>
        private const string Taps = "tap -10 4.5; wait 1; tap -5 4.5; wait 1; tap 0 4.5; wait 1; tap 5 4.5; wait 1; tap 10 4.5; wait 1; " +
            "tap -10 1.5; wait 1; tap -5 1.5; wait 1; tap 0 1.5; wait 1; tap 5 1.5; wait 1; ";

        /// <summary>
        /// From the map (welcome closed), plays beach in its selected mode to the end.
        /// </summary>
        private const string CompleteBeach = "click scene1; wait 2; click play; wait 5; key; wait 3; click play; wait 1; " + Taps + Taps + "wait 5; ";

        [Fact]
        public void SocialSignsInReportsScoresAndAchievements()
        {
            // The sign-in at start and the first one from a button fail.
            var run = new PlayerRun();
            // A value of 2 makes the first two sign-ins fail, so the next one, from the
            // achievements button, succeeds.
            run.Env["GAME_SIGNIN_FAIL"] = "2";
            run.Env["GAME_DEBUG"] = "1";
            var output = run.Run(PlayerRun.ToMap + "click exit; wait 1; " + CompleteBeach + "click return; wait 3; " +
                "click scores; wait 1; click achievements; wait 1; click scores; wait 1; " +
                "click shield; click shield; click shield; click shield; click shield; wait 1");

            Assert.Contains("[social] Authenticate -> False", output);
            Assert.Contains("[SocialManager] ReportScore(beach.relaxed)", output);
            // While the player is signed out, the score is only logged by the manager and never
            // reported to the social layer.
            Assert.DoesNotContain("[social] ReportScore", output);
            var board = output.Substring(output.IndexOf("> click scores"));
            Assert.Contains("[native] Sign in: Unable to sign in to game services.", board.Substring(0, board.IndexOf("> click achievements")));
            Assert.Contains("[social] Authenticate -> True\n[log] [SocialManager] OnAuthenticate(True)\n[social] ShowAchievementsUI", board);
            Assert.Contains("ShowLeaderBoard(leaderboard.relaxed)\n[social] ShowLeaderboardUI", board);
            // Four increments of one are counted after the first scores click, and the achievement
            // is then reported at 100 and saved as achievement.beach.
            Assert.Equal(4, board.Split("[social] IncrementAchievement ach_beach 1").Length - 1);
            Assert.Contains("[log] [analytics] achievement beach\n[social] ReportProgress ach_beach 100", board);
            Assert.Contains("\"achievement.beach\":\"i:100\"", File.ReadAllText(Path.Combine(run.DataDir, "playerprefs.json")));
        }

        [Fact]
        public void AdsShowAndInterstitialsReturnToMapAndBackQuits()
        {
            var run = new PlayerRun();
            run.Env["GAME_DEBUG"] = "1";
            // The second play picks blitz once it is unlocked and waits 130 s, so the blitz level
            // runs out of time before return is clicked.
            var output = run.Run(PlayerRun.ToMap + "click exit; wait 1; click moregames; click rateme; wait 1; " + CompleteBeach +
                "click return; wait 3; screen; click unlock; wait 1; click scene1; wait 2; click blitz; wait 1; click play; wait 5; key; wait 130; " +
                "click return; wait 3; screen; back; wait 1; screen");

            // The banner is added during start-up, before the first exit click, and removed by the
            // key press that starts play.
            Assert.Contains("[ads] addBanner AUTOMATIC BOTTOM", output.Substring(0, output.IndexOf("> click exit")));
            Assert.Contains("> click moregames\n[log] [AdsManager] ShowAd(OFFERWALL)\n[ads] loadAd OFFERWALL\n[ads] showAd", output);
            Assert.Contains("> click rateme\n[log] [AdsManager] ShowAd(AUTOMATIC)\n[ads] loadAd AUTOMATIC\n[ads] showAd", output);
            Assert.Contains("> key\n[ads] removeBanner BOTTOM", output);

            // Each interstitial's callback takes the player back to the map.
            var complete = output.Substring(output.IndexOf("> click return"));
            Assert.StartsWith("> click return\n[log] [AdsManager] ShowAd(AUTOMATIC)\n[ads] loadAd AUTOMATIC\n[ads] showAd", complete);
            // Nine characters skip the "> screen" echo and its newline, so the next line must be
            // the map screen.
            Assert.StartsWith("[screen] map", complete.Substring(complete.IndexOf("> screen") + 9));
            var fail = output.Substring(output.LastIndexOf("> click return"));
            Assert.StartsWith("> click return\n[log] [AdsManager] ShowAd(FULLPAGE)\n[ads] loadAd FULLPAGE\n[ads] showAd", fail);
            Assert.StartsWith("[screen] map", fail.Substring(fail.IndexOf("> screen") + 9));

            // The ad plugin declines the back key, so the game quits and the rest is not run.
            Assert.Contains("> back\n[ads] onBackPressed StartAppBackPlugin\n[log] Application.Quit", output);
            // After back, the following wait and screen echoes must not appear, because the
            // process has already quit.
            Assert.DoesNotContain("> wait 1\n> screen", output.Substring(output.LastIndexOf("> back")));
        }

        [Fact]
        public void ZendeskUploadsAndPostsTickets()
        {
            // A free port is found with a listener that is stopped again, and the in-process
            // content server is then started on that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var server = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // These variables are process-wide, so the data folder and server URL apply to the
            // Startup component created next.
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", Directory.CreateTempSubdirectory("zendesk").FullName);
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", server);
            EngineLoop.Reset();
            ContentServer.Start(new Uri(server).Port, Path.Combine(AppContext.BaseDirectory, "content"));
            new GameObject("Game").AddComponent<Startup>();
            // Each EngineLoop.Run advances the loop by one second, which gives the coroutine
            // started before it time to finish.
            EngineLoop.Run(1f);

            var zendesk = GameObject.Find("Zendesk").GetComponent<Zendesk>();
            zendesk.Init();
            // The attachment is uploaded first, so the first ticket is expected to carry its token
            // upload1.
            zendesk.StartCoroutine(zendesk.UploadAttachment(Encoding.ASCII.GetBytes("log"), "log.txt", "text/plain"));
            EngineLoop.Run(1f);
            zendesk.StartCoroutine(zendesk.CreateTicket("It froze", "at Scene.Update()"));
            EngineLoop.Run(1f);
            // The overload taking a DateTime produces a CrashReport subject and puts the message
            // at the end of the body.
            zendesk.StartCoroutine(zendesk.CreateTicket("Crash", new DateTime(2016, 5, 1, 12, 0, 0, DateTimeKind.Utc)));
            EngineLoop.Run(1f);

            // Tickets are read back in creation order, and each subject starts with a fixed title
            // and a dash.
            var tickets = (JArray)JObject.Parse(new HttpClient().GetStringAsync(server + "/api/v2/tickets.json").Result)["tickets"];
            Assert.Equal(2, tickets.Count);
            Assert.Equal("Hidden Objects - It froze", (string)tickets[0]["subject"]);
            var body = (string)tickets[0]["comment"]["body"];
            Assert.Contains("Platform Android", body);
            Assert.Contains("Device ", body);
            // Carriage returns are removed so the check holds with either line ending; the body
            // ends in a blank line followed by the text that was passed.
            Assert.EndsWith("\n\nat Scene.Update()", body.Replace("\r", ""));
            Assert.Equal(new[] { "upload1" }, tickets[0]["comment"]["uploads"].ToObject<string[]>());
            Assert.StartsWith("Hidden Objects - CrashReport ", (string)tickets[1]["subject"]);
            Assert.EndsWith("\n\nCrash", ((string)tickets[1]["comment"]["body"]).Replace("\r", ""));
        }
    }
}
