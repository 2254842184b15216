/*
 * Exercises game rules in process rather than through the player: the level parameters chosen by
 * mode and play count, a set's countdown text, and locale lookup. The constructor gives each test
 * a fresh temporary data folder, resets the engine loop and registers a message service, so each
 * test starts from its own saved data. The assembly attribute turns off parallel runs because
 * these tests share static state and the process environment.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GameKit.DependencyInjection;
using GameKit.Services;
using Scripts.Game;
using Scripts.Scene;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Game rules: level choice, sets and locale strings.
    /// </summary>
    public class RulesTests
    {
        public RulesTests()
        {
            // Environment variables are process-wide, so a new folder for each test keeps one
            // test's saved prefs out of the next.
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", Directory.CreateTempSubdirectory("rules").FullName);
            EngineLoop.Reset();
            IoC.Register<IMessageService>(new MessageService());
        }

        [Fact]
        public void LevelIsPickedByModeAndPlayCountAndCycles()
        {
            // Blitz is stored for beach before Init, and the play count starts at zero, so the
            // first LoadLevel picks the word level.
            PlayerData.SetGameMode("beach", GameMode.Blitz);
            PlayerData.Init("beach");

            SceneLevels.LoadLevel("beach", GameMode.Blitz);
            Assert.Equal(ItemMode.Word, SceneLevels.ItemMode);
            Assert.Equal(5, SceneLevels.ItemCount);
            Assert.Equal(120f, SceneLevels.BlitzTime);
            Assert.Equal(0.25f, SceneLevels.AltTextWeighting);
            Assert.Equal(0f, SceneLevels.SplitSetsWeighting);

            // The second play takes the silhouette level, which splits every set by default.
            PlayerData.SetScenePlayedCount(1);
            SceneLevels.LoadLevel("beach", GameMode.Blitz);
            Assert.Equal(ItemMode.Silhouette, SceneLevels.ItemMode);
            Assert.Equal(1f, SceneLevels.SplitSetsWeighting);

            // A play count of 2 returns to the word level, so the level cycles with the play
            // count.
            PlayerData.SetScenePlayedCount(2);
            SceneLevels.LoadLevel("beach", GameMode.Blitz);
            Assert.Equal(ItemMode.Word, SceneLevels.ItemMode);

            // Reset clears the weightings and time but keeps the item mode and count.
            SceneLevels.Reset();
            Assert.Equal(0f, SceneLevels.BlitzTime);
            Assert.Equal(0f, SceneLevels.AltTextWeighting);
            Assert.Equal(ItemMode.Word, SceneLevels.ItemMode);
            Assert.Equal(5, SceneLevels.ItemCount);

            // Unlimited mode on the same scene gives a split weighting of 0.5, where the Blitz
            // levels gave 0 and 1.
            SceneLevels.LoadLevel("beach", GameMode.Unlimited);
            Assert.Equal(0.5f, SceneLevels.SplitSetsWeighting);
        }

        [Fact]
        public void SetCountsDownItsTextAsItemsAreFound()
        {
            // Three items linked both ways with the set: each item's Set field points at the set,
            // and the set's Items list holds the item.
            var set = new Set { Id = "key", Items = new List<Item>() };
            for (var i = 0; i < 3; i++)
            {
                var go = new GameObject("key" + i);
                go.AddComponent<SpriteRenderer>();
                var item = go.AddComponent<Item>();
                item.Set = set;
                set.Items.Add(item);
            }

            // The text is the set's Id followed by the number of items still to find, so three
            // unfound items give key3; the alt text appends Alt.
            Assert.Equal("key3", set.GetText());
            Assert.Equal("key3Alt", set.GetAltText());
            Assert.False(set.IsCompleted);

            // OnMouseDown is called directly to find an item, so one find takes key3 to key2.
            set.Items[0].OnMouseDown();
            Assert.Equal("key2", set.GetText());
            set.Items[1].OnMouseDown();
            set.Items[2].OnMouseDown();
            // The count never drops below one, and the set is then complete.
            Assert.Equal("key1", set.GetText());
            Assert.True(set.IsCompleted);

            // Reset restores the full count and clears each item's found flag.
            set.Reset();
            Assert.Equal("key3", set.GetText());
            Assert.False(set.Items[0].IsFound);

            // A set of a single item shows the bare Id with no count, and a Set with no items does
            // not count as completed.
            var single = new Set { Id = "hat", Items = new List<Item> { set.Items[0] } };
            Assert.Equal("hat", single.GetText());
            Assert.Equal("hatAlt", single.GetAltText());
            Assert.False(new Set().IsCompleted);
        }

        [Fact]
        public void LocaleGivesTextsFormatsAndKeysForMissingOnes()
        {
            // Before any Load, a key is returned unchanged.
            var locale = new GameObject("UILocale").AddComponent<Scripts.Locale.Locale>();
            Assert.Equal("@preloader", locale.GetText("@preloader"));

            // Load reads the layout strings for the current language, and GetFormatText puts its
            // argument into the string, so 5 gives the 5s wait message.
            locale.Load("layout");
            Assert.Equal("Updating scenes", locale.GetText("@preloader"));
            Assert.Equal("Waiting for connection... 5s", locale.GetFormatText("@preloader3", 5));
            Assert.Equal("@nosuchkey", locale.GetText("@nosuchkey"));
            Assert.False(locale.HasText("@nosuchkey"));

            // After switching to French and loading again, the same key gives a different string
            // and still counts as present.
            locale.language = SystemLanguage.French;
            locale.Load("layout");
            Assert.NotEqual("Updating scenes", locale.GetText("@preloader"));
            Assert.True(locale.HasText("@preloader"));

            // A language with no strings file fails instead of keeping the old table.
            locale.language = SystemLanguage.Portuguese;
            Assert.Throws<IOException>(() => locale.Load("layout"));
        }
    }
}
