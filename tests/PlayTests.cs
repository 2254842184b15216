/*
 * Plays the beach scene in the player through whole runs and checks the printed screen dumps, log
 * lines and saved playerprefs.json. Each test joins the shared steps (Enter, Pass, Complete) with
 * its own commands, runs them in a PlayerRun, sometimes seeded with prefs entries in the same
 * "i:"/"s:" format the tests read back, and then indexes the screen dumps in the order the screen
 * commands occur. Tests seeded with Prefs leave out the "click exit" before Enter and the extra
 * "click play" after it, which the tests starting from empty prefs need. Count checks that a
 * message was handled once per event, comparing how often two log lines appear.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Playing the beach scene to its end, in the player, with taps at the item positions of its
    /// bundle (a 5 x 2 grid; which sets are dealt is random, so a pass taps every item).
    /// </summary>
    public class PlayTests
    {
        // Scene-enter dialog, loader, HUD sliding in (and the help dialog on the first play).
        private const string Enter = "click scene1; wait 1; click play; wait 8; key; wait 4; ";
        /// <summary>
        /// Nine world-space taps: a row of five at y 4.5 (x from -10 to 10 in steps of 5) and four
        /// at y 1.5 (x from -10 to 5). Program turns each tap into a screen point through the main
        /// camera and runs one engine step after it. A tap on a set that has not been dealt yet
        /// finds nothing, so Complete repeats the pass.
        /// </summary>
        private const string Pass = "tap -10 4.5; tap -5 4.5; tap 0 4.5; tap 5 4.5; tap 10 4.5; tap -10 1.5; tap -5 1.5; tap 0 1.5; tap 5 1.5; ";
        // A word list deals 3 of the 5 sets, then the other 2 once their labels fade in.
        private const string Complete = Pass + "wait 1.2; " + Pass + "wait 1.2; " + Pass;
        /// <summary>
        /// Marks the welcome and first-scene screens as already seen. The trailing comma lets more
        /// entries follow, as the blitz and finale tests append them, and the shield test cuts the
        /// firsttime.scene entry out with Replace to bring the scene help dialog back.
        /// </summary>
        private const string Prefs = "\"firsttime.welcome\":\"i:1\",\"firsttime.scene\":\"i:1\",";

        /// <summary>
        /// The text is escaped so brackets, parentheses and plus signs match literally; unescaped,
        /// "[Scene] OnItemClicked" would read as a character class. Matches are counted without
        /// overlap.
        /// </summary>
        private static int Count(string output, string text)
        {
            return Regex.Matches(output, Regex.Escape(text)).Count;
        }

        [Fact]
        public void TapsFindItemsScoreWithSpeedBonusAndAMissIsAMiss()
        {
            // With empty prefs, "click exit" closes the welcome dialog and the "click play" after
            // Enter closes the scene help. The tap at (0, -6) hits no item, and one pass then
            // finds the three sets dealt first.
            var output = new PlayerRun().Run(PlayerRun.ToMap + "click exit; wait 1; " + Enter + "click play; wait 1; tap 0 -6; wait 0.3; screen; " + Pass + "wait 0.3; screen");
            // screens[0] follows the miss and screens[1] follows the pass.
            var screens = PlayerRun.Screens(output);

            Assert.Contains("[HudScene] Miss Click", output);
            Assert.Contains("missclick@Scene", screens[0]);
            // The 3 sets dealt first are found, so 2 of 5 are left.
            Assert.Contains("lbl_item_count: 2", screens[1]);
            // The popups line joins every FloatingText text with " | ", so this holds if any one
            // popup reads +100.
            Assert.Contains("[screen] popups: +100", screens[1]);
            Assert.Contains("Speed bonus <color=yellow>++10</color>", screens[1]);
            // Effects print as name@parent, so itemfound@ accepts any parent, while itemlist must
            // sit under CameraUI.
            Assert.Contains("itemfound@", screens[1]);
            Assert.Contains("itemlist@CameraUI", screens[1]);
            // Equal counts show that each item click reaches both the scene handler and the HUD
            // handler, and neither handles it twice.
            Assert.Equal(Count(output, "[Scene] OnItemClicked"), Count(output, "[HudScene] OnItemClicked"));
        }

        [Fact]
        public void HintShowsOnAnItemAndCoolsDownAndTheTipShowsOnTheShield()
        {
            // The three screens come after 0.5, 10.5 and 31.5 seconds of waiting from the hint
            // click.
            var output = new PlayerRun().Run(PlayerRun.ToMap + "click exit; wait 1; " + Enter + "click play; wait 1; click hint; wait 0.5; screen; wait 10; screen; wait 21; screen");
            var screens = PlayerRun.Screens(output);

            Assert.Contains("[Scene] OnShowHintItem(", output);
            Assert.Contains("hint@Scene", screens[0]);
            Assert.Contains("button hint not-clickable", screens[0]);
            // Fill amounts print with up to two decimals, so the pattern accepts anything from 0.9
            // to 0.99 this soon after the cooldown starts.
            Assert.Matches(@"fill hint_timer_overlay 0\.9", screens[0]);
            Assert.Matches(@"button hint\r?\n", screens[1]);
            Assert.DoesNotContain("hint@Scene", screens[1]);
            Assert.DoesNotContain("tip@", screens[1]);
            // The tip effect sits on sc_beach_interstate4, the same shield object the shield test
            // finds with the tap at (0, -1.5).
            Assert.Contains("tip@sc_beach_interstate4", screens[2]);
        }

        [Fact]
        public void ShieldFliesToTheHudThenDialogsShowShieldsMaxAndTheUnlockedScene()
        {
            // Three beach shields are already saved and the scene help is not marked seen, so the
            // first screen shows dialog-scenehelp. The shield at (0, -1.5) then makes four: the
            // count reads 3 while the shield flies and 4 once it lands.
            var run = new PlayerRun(Prefs.Replace("\"firsttime.scene\":\"i:1\",", "") + "\"beach.specialitems\":\"s:sc_beach_interstate1,sc_beach_interstate2,sc_beach_interstate3\"");
            var output = run.Run(PlayerRun.ToMap + Enter + "screen; click play; wait 1; tap 0 -1.5; wait 0.5; screen; wait 1.5; screen; click ok; wait 1; tap 10 -1.5; wait 1; screen; click ok; wait 1; "
                + Complete + "wait 9; click return; wait 3; " + Enter + "tap 5 -1.5; wait 2; screen");
            // The screens show, in order, the scene help, the shield in flight, the shield dialog,
            // the result of the tap at (10, -1.5), and the next play's tap at (5, -1.5).
            var screens = PlayerRun.Screens(output);

            Assert.Contains("[screen] dialog-scenehelp", screens[0]);
            Assert.Contains("image shield: shield-beach", screens[0]);
            Assert.Contains("shieldfound@sc_beach_interstate4", screens[1]);
            Assert.Contains("lbl_shield_count: 3", screens[1]);
            Assert.Contains("lbl_shield_count: 4", screens[2]);
            Assert.Contains("[screen] dialog-shieldfound", screens[2]);
            Assert.Contains("text lbl_data: You found a shield!", screens[2]);
            Assert.Contains("image check4_found: shield", screens[2]);
            Assert.DoesNotContain("check5_found", screens[2]);

            // The gallery request goes through http_proxy, so the server logs the absolute URI
            // before it strips the host for routing.
            Assert.Contains("[server] GET http://storage.example/gallery/max/max", output);
            Assert.Contains("[screen] dialog-maxfound", screens[3]);
            Assert.Contains("image max:", screens[3]);

            // The fifth shield, on the next play, unlocks Yellowstone.
            Assert.Contains("[screen] dialog-sceneunlocked", screens[4]);
            Assert.Contains("text lbl_title: Yellowstone unlocked!", screens[4]);
        }

        [Fact]
        public void BlitzCountsCombosAndDownToTheFailDialogThenReturnsToTheMap()
        {
            // Seeds an unlocked blitz and beach.mode 1 together with Prefs, so Enter leads
            // straight into a timed play.
            var run = new PlayerRun(Prefs + "\"beach.blitz.unlocked\":\"i:1\",\"beach.mode\":\"i:1\"");
            var output = run.Run(PlayerRun.ToMap + Enter + Pass + "screen; wait 92; screen; wait 30; screen; click return; wait 3; screen");
            var screens = PlayerRun.Screens(output);

            Assert.Contains("Combo x2 <color=yellow>++5</color>", screens[0]);
            // The timer is checked by prefix. After one pass, 01:5 accepts 01:50 to 01:59, and 92
            // seconds later 00:2 accepts 00:20 to 00:29, so the clock falls with the waits and
            // reads 00:00 at the fail dialog.
            Assert.Contains("lbl_scene_timer: 01:5", screens[0]);
            Assert.Contains("lbl_scene_timer: 00:2", screens[1]);
            // One alert at 30 seconds, two during the one at 5.
            Assert.Equal(3, Count(output, "PlayOneShot timerAlert"));
            Assert.Contains("[screen] dialog-scenefail", screens[2]);
            Assert.Contains("lbl_scene_timer: 00:00", screens[2]);
            Assert.Contains("[ads] showAd", output);
            Assert.StartsWith("[screen] map", screens[3]);
            Assert.DoesNotContain("hud_scene", screens[3]);
        }

        [Fact]
        public void PauseHidesTheHudResumesAndQuitsToTheMapOnYes()
        {
            // Prefs lets the first play start right after Enter. The tap at (0, -1.5) finds the
            // shield, and "click ok" closes its dialog before the menu opens.
            var output = new PlayerRun(Prefs).Run(PlayerRun.ToMap + Enter + "tap 0 -1.5; wait 2; click ok; wait 1; click menu; wait 1; screen; click resume; wait 3; screen; click menu; wait 1; click map; wait 1; screen; click yes; wait 3; screen; "
                + Enter + Pass + "wait 1.2; click menu; wait 1; click resume; wait 1.5; " + Pass + "wait 1.5; screen; wait 9; screen");
            // The screens show, in order, paused, resumed, the leave dialog, the map after yes,
            // the HUD sliding back in after the second resume, and the summary 9 seconds later.
            var screens = PlayerRun.Screens(output);

            Assert.Contains("[screen] hud_pause", screens[0]);
            Assert.Contains("button menu not-clickable", screens[0]);
            Assert.DoesNotContain("hud_pause", screens[1]);
            Assert.Matches(@"button menu\r?\n", screens[1]);
            Assert.Contains("text lbl_data: Leave this scene and return to the map?", screens[2]);
            Assert.StartsWith("[screen] map", screens[3]);
            Assert.DoesNotContain("hud_scene", screens[3]);

            // The last items found while the HUD slides back in complete the scene, and its input stays off.
            Assert.Contains("button menu not-clickable", screens[4]);

            // The shield found in the play that was left does not count in the next play's summary.
            Assert.DoesNotContain("[exception]", output);
            Assert.Contains("text lbl_newhighscore: New high score!", screens[5]);
            Assert.DoesNotContain("lbl_shieldfound", screens[5]);
        }

        [Fact]
        public void CompleteDialogCountsUpRecordsBestsAndTheScenePlaysAgain()
        {
            var run = new PlayerRun();
            // Starts from empty prefs: "click exit" closes the welcome dialog and "click play"
            // closes the scene help. The shield at (0, -1.5) is found before Complete, so the
            // first summary shows it and the map afterwards counts one shield.
            var output = run.Run(PlayerRun.ToMap + "click exit; wait 1; " + Enter + "click play; wait 1; tap 0 -1.5; wait 2; click ok; wait 1; "
                + Complete + "wait 4; screen; wait 5; screen; click return; wait 3; screen; "
                + Enter + Pass + "wait 9; screen; click return; wait 3; screen");
            var screens = PlayerRun.Screens(output);

            // The screens show the summary 4 seconds after the last pass, the same summary 5
            // seconds later with the records shown, the map, the second play's summary and the map
            // again.
            Assert.Contains("[screen] dialog-scenecomplete", screens[0]);
            Assert.Contains("text lbl_shieldfound: Shield found!", screens[0]);
            Assert.Contains("shieldfound@CameraUI", screens[0]);
            Assert.Contains("stars@CameraUI", screens[0]);
            Assert.Contains("image check1_found: shield", screens[0]);
            Assert.Contains("text lbl_newhighscore: New high score!", screens[1]);
            Assert.Contains("text lbl_newbesttime: New best time!", screens[1]);
            Assert.Matches(@"lbl_accuracycount: \d+%", screens[1]);
            Assert.Contains("[social] ReportScore lb_beach_relaxed", output);
            Assert.Contains("ach_beach", output);
            Assert.StartsWith("[screen] map", screens[2]);
            Assert.Contains("text lbl_shieldcount1: 1", screens[2]);
            Assert.DoesNotContain("stars@", screens[2]);

            // The second play (silhouettes) completes as the first: each message handled once.
            Assert.Contains("[screen] dialog-scenecomplete", screens[3]);
            Assert.Contains("text lbl_newbesttime: New best time!", screens[3]);
            // Two plays give exactly two completions and two score reports; a higher count would
            // show a message handled more than once in a play.
            Assert.Equal(2, Count(output, "[SceneState] OnSceneComplete()"));
            Assert.Equal(2, Count(output, "[social] ReportScore lb_beach_relaxed"));
            Assert.Equal(Count(output, "[Scene] OnItemClicked"), Count(output, "[HudScene] OnItemClicked"));
            Assert.StartsWith("[screen] map", screens[4]);
            // The saved prefs count both relaxed plays and keep only the one shield found,
            // interstate4.
            var prefs = File.ReadAllText(Path.Combine(run.DataDir, "playerprefs.json"));
            Assert.Contains("\"beach.relaxed.played\":\"i:2\"", prefs);
            Assert.Contains("\"beach.specialitems\":\"s:sc_beach_interstate4\"", prefs);
        }

        [Fact]
        public void FinaleShowsWithAllShieldsThenContinuesOrRestarts()
        {
            // The beach has four of its five shields (interstate4 is missing), the other scenes
            // have all five and Yellowstone is unlocked, so the shield at (0, -1.5) is the last
            // one left in the game.
            const string all = "\"beach.specialitems\":\"s:sc_beach_interstate1,sc_beach_interstate2,sc_beach_interstate3,sc_beach_interstate5\","
                + "\"grandcanyon.specialitems\":\"s:a,b,c,d,e\",\"yellowstone.specialitems\":\"s:a,b,c,d,e\",\"yellowstone.unlocked\":\"i:1\"";
            // Both runs use this: find the last shield, close its dialog, complete the scene and
            // return to the map. Its two screens come first, and the appended steps add the rest.
            const string play = PlayerRun.ToMap + Enter + "tap 0 -1.5; wait 2; screen; click ok; wait 1; " + Complete + "wait 9; click return; wait 4; screen; ";

            var output = new PlayerRun(Prefs + all).Run(play + "click continue; wait 2; screen");
            var screens = PlayerRun.Screens(output);
            Assert.Contains("text lbl_data: You found all the shields!", screens[0]);
            Assert.Contains("[screen] finale", screens[1]);
            Assert.Contains("text lbl_congrats: Congratulations!", screens[1]);
            Assert.StartsWith("[screen] map", screens[2]);
            Assert.Contains("image checkmark1: checkmark", screens[2]);

            // The restart clears all player data, the muted music too.
            var run = new PlayerRun(Prefs + "\"music\":\"i:0\"," + all);
            // This is a new PlayerRun with music saved as 0. screens[2] follows the restart click
            // and screens[3] follows the yes.
            output = run.Run(play + "click restart; wait 1; screen; click yes; wait 2; screen");
            screens = PlayerRun.Screens(output);
            Assert.Contains("text lbl_data: All progress will be lost. Are you sure?", screens[2]);
            Assert.StartsWith("[screen] map", screens[3]);
            Assert.Contains("text lbl_shieldcount1: 0", screens[3]);
            Assert.DoesNotContain("\"music\"", File.ReadAllText(Path.Combine(run.DataDir, "playerprefs.json")));
        }
    }
}
