/*
 * Drives the player through the scene-enter dialog and scene loading, and checks the printed
 * screens, logs and server requests. Each test builds a PlayerRun, usually seeded with saved prefs
 * through WithPrefs, sends one command script that starts with ToMap, and splits the output with
 * PlayerRun.Screens so each index follows the order of the screen commands. Some checks instead
 * search text cut at a command echo such as "> click play", which ties a log line to the step that
 * caused it.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class SceneEnterTests
    {
        /// <summary>
        /// Five special-item ids for beach; once stored in the prefs, they are shown as all five
        /// shields found.
        /// </summary>
        private const string Shields = "sc_beach_interstate1,sc_beach_interstate2,sc_beach_interstate3,sc_beach_interstate4,sc_beach_interstate5";

        private static PlayerRun WithPrefs(string prefs)
        {
            // The welcome pref is set so the map opens without the first-start welcome dialog; the
            // caller's entries follow after the comma.
            return new PlayerRun("\"firsttime.welcome\":\"i:1\"," + prefs);
        }

        [Fact]
        public void SceneDialogShowsBestsFillsShieldsAndUnlocksModesOnce()
        {
            // A best time of 61 seconds shows as 01:01 and 125.7 shows as 02:05, with the fraction
            // dropped; a best score of 1234 shows with a thousands separator.
            var run = WithPrefs("\"beach.specialitems\":\"s:" + Shields + "\",\"beach.relaxed.besttime\":\"f:61\",\"beach.relaxed.bestscore\":\"i:1234\"," +
                "\"beach.blitz.besttime\":\"f:125.7\",\"beach.blitz.bestscore\":\"i:2000\"");
            // Screens 0 to 4 are taken 0.8 s after opening the dialog, after 6 s more, after
            // picking blitz, after exit, and after reopening.
            var output = run.Run(PlayerRun.ToMap + "click scene1; wait 0.8; screen; wait 6; screen; click blitz; wait 0.5; screen; " +
                "click exit; wait 1; screen; click scene1; wait 6; screen");
            var screens = PlayerRun.Screens(output);

            Assert.Contains("text lbl_scenename: Beach", screens[0]);
            Assert.Contains("image map_scene: map_beach", screens[0]);
            // Just after opening, blitz still shows a lock and has no toggle, and only the first
            // shield fill has begun; six seconds later all five shields are filled and both modes
            // show as toggles that are switched off.
            Assert.Contains("image blitz_locked: lock", screens[0]);
            Assert.Contains("image check1_found: shield", screens[0]);
            Assert.Contains("toggle relaxed on", screens[0]);
            Assert.DoesNotContain("toggle blitz", screens[0]);
            Assert.Contains("text lbl_timecount: 01:01", screens[0]);
            Assert.Contains("text lbl_scorecount: 1,234", screens[0]);
            Assert.Contains("fill check1_found", screens[0]);
            Assert.DoesNotContain("fill check2_found", screens[0]);

            Assert.Contains("fill check5_found 1", screens[1]);
            Assert.Contains("toggle blitz off", screens[1]);
            Assert.Contains("toggle unlimited off", screens[1]);

            Assert.Contains("toggle blitz on", screens[2]);
            Assert.Contains("text lbl_timecount: 02:05", screens[2]);
            Assert.Contains("text lbl_scorecount: 2,000", screens[2]);

            // Exactly two unlock sounds appear in the whole output, so reopening the dialog does
            // not unlock the modes again; the blitz choice is saved in the beach.mode pref.
            Assert.DoesNotContain("dialog-sceneenter", screens[3]);
            Assert.Contains("toggle blitz on", screens[4]);
            Assert.Equal(2, Regex.Matches(output, "PlayOneShot unlock").Count);
            Assert.Contains("\"beach.mode\":\"i:1\"", File.ReadAllText(Path.Combine(run.DataDir, "playerprefs.json")));
        }

        [Fact]
        public void UncachedSceneChecksInternetThenDownloadsWithLoader()
        {
            var run = new PlayerRun();
            run.Env["GAME_DEBUG"] = "1";
            // With internet off, pressing play on an uncached scene opens the connection dialog;
            // after ok the game keeps checking until internet returns, and then play is offered
            // again.
            var output = run.Run(PlayerRun.ToMap + "click exit; wait 1; click clear; internet off; click scene1; wait 2; click play; wait 1; screen; " +
                "click ok; wait 2.5; internet on; wait 2.5; screen; click play; wait 2; screen; key; wait 2; screen");
            var screens = PlayerRun.Screens(output);

            Assert.Contains("[screen] dialog-internetconnection", screens[0]);
            // Only the output between the ok click and internet on is searched, and exactly three
            // failed connection checks are expected there.
            var polls = output.Substring(output.IndexOf("> click ok"));
            Assert.Equal(3, Regex.Matches(polls.Substring(0, polls.IndexOf("> internet on")), "status Mismatch").Count);

            Assert.DoesNotContain("dialog-internetconnection", screens[1]);
            Assert.Matches(@"\n  button play\n", screens[1]);

            // Only the output after the last play click is searched, so the GET is the one that
            // play caused; with debug on, the path is content-dev and the bundle is hd.
            Assert.Contains("GET /content-dev/unity5/android/hd/v1/beach.scene", output.Substring(output.LastIndexOf("> click play")));
            Assert.Contains("[screen] loader", screens[2]);
            Assert.Contains("text lbl_loading: Loading", screens[2]);
            Assert.Contains("text progress: 100%", screens[2]);
            Assert.Matches(@"text lbl_packing: \w", screens[2]);
            Assert.Contains("text continue: Tap to continue", screens[2]);

            Assert.DoesNotContain("[screen] loader", screens[3]);
            Assert.Contains("[screen] hud_scene", screens[3]);

            // A download that fails stops the activity indicator.
            output = run.Run(PlayerRun.ToMap + "click clear; click scene1; wait 2; click play; wait 0.2; internet off; wait 3");
            // The second run reuses the same data folder, and cutting the internet 0.2 s into the
            // download makes the content server answer 503.
            Assert.Contains("503 Service Unavailable", output);
            Assert.Contains("Handheld.StopActivityIndicator", output.Substring(output.IndexOf("> internet off")));
        }

        [Fact]
        public void CachedSceneLoadsWithoutAskingTheServer()
        {
            // A fresh folder gets its bundle cached by the preloader during ToMap, so play finds
            // the version cached and no server line follows it.
            var output = new PlayerRun().Run(PlayerRun.ToMap + "click exit; wait 1; click scene1; wait 2; click play; wait 2; key; wait 2; screen");
            var play = output.Substring(output.IndexOf("> click play"));

            Assert.Contains("isVersionCached True", play);
            Assert.DoesNotContain("[server]", play);
            Assert.Contains("[screen] hud_scene", play);
            Assert.Contains("[log] [analytics] event Loading {scene=beach, url=", output);
            Assert.Contains("[log] [analytics] timing Downloading ", output);
            Assert.Contains("ms beach Download Complete", output);
            Assert.Contains("[log] [analytics] event Start Scene {scene=beach, mode=Relaxed}", output);
        }

        [Fact]
        public void SceneIsSetUpForPlay()
        {
            // The stored language pref is expected to bring up the French strings, one grandcanyon
            // shield is already collected, and the screen is 1920x1080.
            var run = WithPrefs("\"language\":\"i:14\",\"grandcanyon.maxfound\":\"i:1\",\"grandcanyon.specialitems\":\"s:sc_grandcanyon_interstate1\"");
            run.Env["GAME_SCREEN"] = "1920x1080";
            var output = run.Run(PlayerRun.ToMap + "items; click scene2; wait 2; click play; wait 2; screen; key; wait 3; screen; items");
            var screens = PlayerRun.Screens(output);

            Assert.Contains("[Locale] fr.grandcanyon", output);
            Assert.Contains("ItemMode Word", output);
            Assert.Contains("splitSets 10", output);
            Assert.Contains("filteredSets 9", output);
            Assert.Contains("[screen] listA alpha 0", screens[0]);

            Assert.Contains("text lbl_item_count: 5", screens[1]);
            Assert.Contains("text lbl_shield_count: 1", screens[1]);
            Assert.Contains("text lbl_itemsleft: objets restants", screens[1]);
            // Ten item labels are shown, all taken from the French item names; one name carries
            // x2, so one label can stand for more than one item.
            var labels = Regex.Matches(screens[1], @"text lbl_item(\d)a: (.*)").Select(m => m.Groups[2].Value).ToList();
            Assert.Equal(10, labels.Count);
            Assert.All(labels, text => Assert.Contains(text, new[] { "Mule", "Cactus", "Gourde", "Chapeau", "Corde", "Boussole", "Lézard", "Plume x2" }));
            Assert.DoesNotContain("[screen] listB", screens[1]);
            Assert.DoesNotContain("[item]", output.Substring(0, output.IndexOf("> click scene2")));
            // The items command before the scene is entered prints no item lines; once play
            // starts, exactly one special sc_ item is placed, and it is not the one already
            // collected.
            var items = Regex.Matches(output, @"\[item\] (\w+)").Select(m => m.Groups[1].Value).ToList();
            Assert.Single(items, i => i.StartsWith("sc_"));
            Assert.DoesNotContain("sc_grandcanyon_interstate1", items);
            Assert.DoesNotContain("max", items);
        }

        [Fact]
        public void LowEndDeviceFetchesSdBundles()
        {
            var run = new PlayerRun();
            run.Env["GAME_GPU"] = "OpenGL ES 2.0";
            var output = run.Run(PlayerRun.ToMap + "click exit; wait 1; click scene1; wait 2; click play; wait 2");

            // An OpenGL ES 2.0 GPU selects sd bundles under the content path, and no hd path
            // appears anywhere in the output.
            Assert.Matches("Loading .*url=http://127.0.0.1:\\d+/content/unity5/android/sd/v1/beach.scene", output);
            Assert.DoesNotContain("/hd/", output);
        }
    }
}
