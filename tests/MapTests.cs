using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The map, its buttons and dialogs, and the saved progress, in the player.
    /// </summary>
    public class MapTests
    {
        /// <summary>What the n-th "screen" command printed (1-based).</summary>
        private static string Screen(string output, int n)
        {
            return PlayerRun.Screens(output)[n - 1];
        }

        [Fact]
        public void MapPagesLocksShieldsUnlockCloudUpdateAndCheats()
        {
            var run = new PlayerRun();
            run.Env["GAME_DEBUG"] = "1";
            var output = run.Run(PlayerRun.ToMap + "click exit; wait 1; screen; cloud beach.specialitems a,b,c,d,e; wait 0.5; screen; " +
                "click right; wait 3; screen; wait 3; screen; click reset; wait 1; screen; " +
                "click shield; click unlock; click rateme; click clear; click right; wait 3; screen");

            // Page 1: one button per scene with its preview; the first two open, left disabled at the end.
            var page1 = Screen(output, 1);
            Assert.Contains("image map_scene1: map_beach", page1);
            Assert.Contains("image map_scene2: map_grandcanyon", page1);
            Assert.Matches(@"button scene1\r?\n", page1);
            Assert.Contains("text lbl_shieldcount1: 0", page1);
            Assert.DoesNotContain("image lock1", page1);
            Assert.Contains("button left not-clickable", page1);
            Assert.Matches(@"button right\r?\n", page1);
            Assert.Contains("button rateme", page1);

            // Cloud.Update: five saved shields show the checkmark instead of the count.
            var cloud = Screen(output, 2);
            Assert.Contains("image checkmark1: checkmark", cloud);
            Assert.DoesNotContain("lbl_shieldcount1", cloud);

            // Page 2: scene 3 (unlock at one complete scene) plays its lock animation, then opens.
            var unlocking = Screen(output, 3);
            Assert.Contains("image map_scene3: map_yellowstone", unlocking);
            Assert.Contains("image lock3: lock", unlocking);
            Assert.Contains("button right not-clickable", unlocking);
            Assert.Contains("[ScreenMap] UnlockScene(3)", output);
            var unlocked = Screen(output, 4);
            Assert.DoesNotContain("image lock3", unlocked);
            Assert.Matches(@"button scene3\r?\n", unlocked);
            Assert.Matches(@"button left\r?\n", unlocked);

            // Cheats: reset returns to page 1 without shields; shield adds one, unlock opens all.
            var reset = Screen(output, 5);
            Assert.Contains("text lbl_shieldcount1: 0", reset);
            Assert.DoesNotContain("checkmark1", reset);
            Assert.Contains("[SocialManager] ResetAchievements()", output);
            Assert.Contains("[ads] loadAd AUTOMATIC", output);
            var cheats = Screen(output, 6);
            Assert.Matches(@"button scene3\r?\n", cheats);
            Assert.DoesNotContain("image lock3", cheats);
            Assert.Contains("IncrementAchievement ach_beach", output);

            // Clear cache: the next start downloads the scenes again.
            Assert.Matches(@"\[server\] GET \S*/beach\.scene", run.Run(PlayerRun.ToMap));
        }

        [Fact]
        public void OptionsLanguageAudioCreditsHelpAndReset()
        {
            var output = new PlayerRun().Run(PlayerRun.ToMap + "click exit; wait 1; cloud beach.specialitems a,b,c,d,e; wait 0.5; " +
                "click options; wait 1; click exit; wait 1; click options; wait 1; click sfx; click music; screen; " +
                "click next; click credits; wait 1; screen; click exit; wait 1; " +
                "click next; click next; click help; wait 1; screen; click contact; click knowledgebase; click exit; wait 1; " +
                "click next; click reset; wait 1; screen; click no; wait 1; screen; click reset; wait 1; click yes; wait 1; click exit; wait 1; screen; cloud music 1; click options; wait 1; screen");

            // One slider change acts once although the dialog was opened twice.
            var audio = output.Substring(output.IndexOf("> click sfx"));
            audio = audio.Substring(0, audio.IndexOf("> screen"));
            Assert.Equal(2, Regex.Matches(audio, @"PlayOneShot buttonClick on SfxPlayer \(muted\)").Count);
            Assert.Single(Regex.Matches(audio, @"Mute \S+ on SfxPlayer"));
            Assert.Single(Regex.Matches(audio, @"Mute music on MusicPlayer"));
            Assert.Contains("slider music 0", Screen(output, 1));
            Assert.Contains("[log] AudioSource.Play music on MusicPlayer\n", output);

            // Opening credits applies the French page; the map waits behind the dialogs.
            var credits = Screen(output, 2);
            Assert.Contains("[screen] dialog-credits", credits);
            Assert.Contains("text lbl_title: Crédits", credits);
            Assert.Contains("Thanks for playing!", credits);
            Assert.Contains("button options not-clickable", credits);
            Assert.Contains("[Locale] Load(Locale/fr.layout)", output);

            // Help, in German: its pages, the version line from the build manifest.
            var help = Screen(output, 3);
            Assert.Contains("[screen] dialog-help", help);
            Assert.Contains("text lbl_title: Hilfe", help);
            Assert.Contains("text lbl_help1:", help);
            Assert.Contains("text lbl_info: V1.0.0 built", help);
            Assert.Contains("[helpdesk] contact us", output);
            Assert.Contains("[helpdesk] knowledge base", output);
            Assert.DoesNotContain("no clickable", output);

            // Reset asks (in Spanish now); no keeps the progress, yes clears it and relocks; the map
            // keeps the language and the options dialog writes its sliders back.
            var ask = Screen(output, 4);
            Assert.Contains("[screen] dialog-confirmation", ask);
            Assert.Contains("text lbl_credits: Créditos", ask);
            Assert.Contains("image checkmark1", Screen(output, 5));
            var after = Screen(output, 6);
            Assert.Contains("text lbl_shieldcount1: 0", after);
            Assert.DoesNotContain("checkmark1", after);
            Assert.Matches(@"button options\r?\n", after);
            var kept = Screen(output, 7);
            Assert.Contains("text lbl_credits: Créditos", kept);
            Assert.Contains("slider sfx 0", kept);
            // Music turned on elsewhere moves the slider on opening, without the handler of an earlier opening.
            Assert.Contains("slider music 1", kept);
            Assert.DoesNotContain("Unmute music", output.Substring(output.LastIndexOf("> click options")));
        }

        [Fact]
        public void CartOpensFromTheMapAndCloses()
        {
            var output = new PlayerRun().Run(PlayerRun.ToMap + "click exit; wait 1; click cart; wait 1; screen; click exit; wait 1; screen");

            // A release build has no rate-me button on the map.
            Assert.DoesNotContain("button rateme", output);
            var cart = Screen(output, 1);
            Assert.Contains("[screen] dialog-cart", cart);
            Assert.Contains("button cart not-clickable", cart);
            var closed = Screen(output, 2);
            Assert.DoesNotContain("dialog-cart", closed);
            Assert.Matches(@"button cart\r?\n", closed);
        }

        [Fact]
        public void ProgressAndSettingsSurviveARestart()
        {
            var run = new PlayerRun();
            run.Run(PlayerRun.ToMap + "click exit; wait 1; cloud beach.specialitems a,b,c,d,e; cloud beach.relaxed.bestscore 1234; " +
                "click right; wait 6; click options; wait 1; click next; click sfx; click music; click exit; wait 1");
            Assert.True(File.Exists(Path.Combine(run.DataDir, "playerprefs.json")));

            var output = run.Run(PlayerRun.ToMap + "screen; click left; wait 3; click scene1; wait 1; screen");

            // Page 2 again, scene 3 open, no welcome dialog, music muted, French.
            var map = Screen(output, 1);
            Assert.Matches(@"button scene3\r?\n", map);
            Assert.DoesNotContain("image lock3", map);
            Assert.DoesNotContain("dialog-welcome", map);
            Assert.Contains("AudioSource.Play music on MusicPlayer (muted)", output);
            var enter = Screen(output, 2);
            Assert.Contains("image checkmark1", enter);
            Assert.Contains("text lbl_play: Jouer", enter);
            Assert.Contains("text lbl_scorecount: 1,234", enter);
            Assert.Contains("PlayOneShot buttonClick on SfxPlayer (muted)", output);

            // The language survives a quit with the back key, the sliders unmute, and the page shown
            // at a quit is saved.
            output = run.Run(PlayerRun.ToMap + "back");
            Assert.Contains("Application.Quit", output);
            output = run.Run(PlayerRun.ToMap + "click options; wait 1; screen; click music; click sfx; click next; back");
            Assert.Contains("text lbl_credits: Crédits", Screen(output, 1));
            Assert.Contains("> click music\n[log] AudioSource.Unmute music on MusicPlayer", output);
            Assert.Contains("> click sfx\n[log] AudioSource.Unmute (none) on SfxPlayer", output);
            Assert.Contains("\"language\":\"i:21\"", File.ReadAllText(Path.Combine(run.DataDir, "playerprefs.json")));
        }
    }
}
