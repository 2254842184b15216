using System;
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Start-up through the game's own start class, in the player.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void StartShowsSplashTitlePreloaderThenTheMapWithItsSceneButtons()
        {
            var output = new PlayerRun().Run("wait 1.5; screen; wait 2; screen; wait 1; screen; " + PlayerRun.ToMap + "screen; click exit; wait 1; screen; click scene1; wait 1; screen");

            var splash = output.IndexOf("[screen] splash");
            var title = output.IndexOf("[screen] title");
            var preloader = output.IndexOf("[screen] preloader");
            var map = output.IndexOf("[screen] map");
            Assert.True(splash >= 0 && splash < title && title < preloader && preloader < map, output);

            // The welcome dialog opens over the map on the first start.
            Assert.Contains("[screen] dialog-welcome", output.Substring(map));

            // One button per entry of scenes.json; the first page holds the first two.
            var mapScreen = PlayerRun.Screens(output)[4];
            Assert.Matches(@"button scene1\r?\n", mapScreen);
            Assert.Matches(@"button scene2\r?\n", mapScreen);

            // Balloon help shows once the welcome is closed and closes when a scene is picked.
            Assert.Contains("[screen] balloonhelp alpha 1\n  text lbl_balloon: Tap a scene to play it.", mapScreen);
            Assert.Contains("[screen] dialog-sceneenter", PlayerRun.Screens(output)[5]);
            Assert.DoesNotContain("balloonhelp", PlayerRun.Screens(output)[5]);
        }

        [Fact]
        public void PreloaderDownloadsBundlesNotCachedAndSkipsCachedOnes()
        {
            var run = new PlayerRun();
            var first = run.Run(PlayerRun.ToMap);
            Assert.Matches(@"\[server\] GET \S*/v1/beach\.scene", first);
            Assert.True(File.Exists(Path.Combine(run.DataDir, "cache", "beach.scene", "1")), first);

            var second = run.Run(PlayerRun.ToMap + "screen; click exit; wait 1; screen");
            Assert.Contains("manifest.json", second);
            Assert.DoesNotMatch(@"\[server\] GET \S*\.scene", second);
            Assert.Contains("[screen] map", second);
            Assert.DoesNotContain("balloonhelp", second);

            // Offline, the start goes on to the map and keeps the cache.
            Assert.Contains("[screen] map", run.Run("internet off; " + PlayerRun.ToMap + "screen"));
            Assert.True(File.Exists(Path.Combine(run.DataDir, "cache", "beach.scene", "1")));

            // Bundles that fail while the check finds no connection show the wait for it.
            var waiting = PlayerRun.Screens(new PlayerRun().Run("wait 4.4; internet off; wait 1.5; screen"))[0];
            Assert.Contains("text connection: No internet connection", waiting);
            Assert.Contains("text wait: Waiting for connection...", waiting);

            // A newer version in the manifest cleans the cache and fetches the bundle again.
            var version = Path.Combine(AppContext.BaseDirectory, "content", "beach", "version");
            File.WriteAllText(version, "2");
            try
            {
                Assert.Matches(@"\[server\] GET \S*/v2/beach\.scene", run.Run(PlayerRun.ToMap));
            }
            finally
            {
                File.Delete(version);
            }
            Assert.True(File.Exists(Path.Combine(run.DataDir, "cache", "beach.scene", "2")));
        }
    }
}
