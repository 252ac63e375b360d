/*
 * Drives the world map and levels through the GameHost helpers and checks how a level starts and
 * ends. Flow maps a flat index 0..15 to zone index/4 and level index%4, and Beaten, BeatenFlags
 * and Kept all use that zone-major order. Kept takes a snapshot of the beaten flags, the awardment
 * state and the levels and awardments save files when it is built, and its Dispose writes them
 * back, so a test that changes them must run inside a using block. The three tests cover the
 * banner, story and countdown, leaving or retrying partway through, and winning at the gem.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using HarmonyLib;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static XboxGameTemplate.Tests.GameHost;

namespace XboxGameTemplate.Tests
{
    /// <summary>Helpers for the world map and level flow tests.</summary>
    internal static class Flow
    {
        /// <summary>
        /// Reads a named field of o with Field, wrapped in OnGame the same way the other helpers
        /// here read game state.
        /// </summary>
        public static T Get<T>(object o, string name) { return OnGame(() => Field<T>(o, name)); }

        /// <summary>Marks the first count levels (zone-major order) beaten and the rest not.</summary>
        public static void Beaten(int count) { OnGame(() => { for (int i = 0; i < 16; i++) LevelAt(i / 4, i % 4).IsBeaten = i < count; }); }

        /// <summary>
        /// Returns the 16 beaten flags in the same zone-major order that Beaten writes, so index 5
        /// is LevelAt(1, 1), which is level 2-2.
        /// </summary>
        public static bool[] BeatenFlags() { return OnGame(() => Enumerable.Range(0, 16).Select(i => LevelAt(i / 4, i % 4).IsBeaten).ToArray()); }

        /// <summary>
        /// Turns the zero-based zone and level into the map label, so zone 0 and level 1 give
        /// "1-2"; Point parses labels of the same form.
        /// </summary>
        public static string Marker() { return OnGame(() => (Room.CurrentPlayerZone + 1) + "-" + (Room.CurrentPlayerLevel + 1)); }

        /// <summary>Walks the map marker back to 1-1 with the Left key.</summary>
        public static void MarkerHome()
        {
            // The loop stops after 16 presses, so a marker that never reaches 1-1 fails the assert
            // below instead of looping forever.
            for (int i = 0; i < 16 && Marker() != "1-1"; i++) Press(Keys.Left);
            Assert.Equal("1-1", Marker());
        }

        /// <summary>The map point of a "zone-level" label.</summary>
        public static Vector2 Point(string label) { return Get<List<List<Vector2>>>(Room, "LevelPointsList")[label[0] - '1'][label[2] - '1']; }

        public static bool Banner() { return Get<bool>(Room, "CanDrawSplashScreen"); }

        /// <summary>
        /// Both conditions are needed because test A shows the mode is already InGame while the
        /// banner rests and slides out.
        /// </summary>
        public static void UntilPlaying() { Until(() => Room.CurrentGameMode == GameRoom.GameMode.InGame && !Field<bool>(Room, "CanDrawSplashScreen"), 15); }

        /// <summary>Puts the player (and camera) just right of the gem, then walks it in with Left.</summary>
        public static void WalkIntoTheGem(ALevel level)
        {
            OnGame(() =>
            {
                var p = level.PlayerList[0];
                // Puts the player four pixels right of the gem, with its bottom one pixel above
                // the gem's bottom, so walking left meets the gem on the same row.
                p.Position = new Vector2(level.FinalGem.Rect.Right + 4, level.FinalGem.Rect.Bottom - p.BoundingRectangle.Height - 1);
                level.gameCamera.SetPosition(p.Position, true);
                level.gameCamera.Update(0);
            });
            HoldKeys(Keys.Left);
            // The finally releases Left even when the 5-unit wait for the pickup fails, so no key
            // stays held into later steps.
            try { Until(() => level.FinalGem.IsPickedUp, 5); } finally { HoldKeys(); }
        }

        public static string SaveFile(string name) { return Path.Combine(SaveFolder, Global.containerName, name); }

        /// <summary>From the home menu; puts back trial, beaten levels, awardments and save files after.</summary>
        public sealed class Kept : IDisposable
        {
            /// <summary>
            /// Taken in list order: beaten in zone-major order, unlocked and isChecked by awardment
            /// index.
            /// </summary>
            readonly bool[] beaten, unlocked, isChecked;
            readonly int unlockedCount;
            /// <summary>
            /// Maps each save file name to its bytes, or to null when the file was absent; Dispose
            /// turns a null into a delete.
            /// </summary>
            readonly Dictionary<string, byte[]> files;

            public Kept()
            {
                ToHomeMenu();
                beaten = BeatenFlags();
                unlocked = OnGame(() => AchievementRoom.AchievementList.Select(a => a.UnLocked).ToArray());
                isChecked = OnGame(() => AchievementRoom.AchievementList.Select(a => a.IsChecked).ToArray());
                unlockedCount = OnGame(() => ALevel.UNLOCKED_ACHIEVEMENTS);
                files = new[] { Global.levels, Global.achievements }.ToDictionary(f => f, f => File.Exists(SaveFile(f)) ? File.ReadAllBytes(SaveFile(f)) : null);
            }

            public void Dispose()
            {
                System.Threading.Thread.Sleep(300); // a write still on its way
                OnGame(() =>
                {
                    // Trial mode is set on, not restored, because the constructor records no trial
                    // value.
                    Guide.IsTrialMode = true;
                    for (int i = 0; i < 16; i++) LevelAt(i / 4, i % 4).IsBeaten = beaten[i];
                    // Restores by index, so the awardment list must have the same length it had
                    // when captured.
                    for (int i = 0; i < unlocked.Length; i++) { AchievementRoom.AchievementList[i].UnLocked = unlocked[i]; AchievementRoom.AchievementList[i].IsChecked = isChecked[i]; }
                    ALevel.UNLOCKED_ACHIEVEMENTS = unlockedCount;
                });
                // Rewrites each captured file, and deletes any file that did not exist before but
                // was written during the test.
                foreach (var f in files)
                    if (f.Value != null) File.WriteAllBytes(SaveFile(f.Key), f.Value);
                    else if (File.Exists(SaveFile(f.Key))) File.Delete(SaveFile(f.Key));
            }
        }
    }

    /// <summary>Jobs 8 and 10: a level's start, with its banner, story and countdown, and its end.</summary>
    public class LevelFlowTests
    {
        [Fact]
        public void A_TheBannerSlidesInAndOutThen1_1TellsItsStoryThenTheCountdownFreesThePlayer()
        {
            ToWorldMap();
            Flow.MarkerHome();
            ALevel level = LevelAt(0, 0);
            List<string> drawn = null;
            // Records the banner flag, pause flag, banner X, story Y and mode on every update
            // while Enter starts 1-1 and the banner runs, and collects the names drawn meanwhile.
            var splash = EveryUpdate(() => (on: Field<bool>(Room, "CanDrawSplashScreen"), pause: Field<bool>(Room, "pauseWoosh"),
                    banner: Field<Vector2>(Room, "ZoneBgTexturePosition").X, story: Field<Vector2>(level, "IntroTextPosition").Y, mode: Room.CurrentGameMode),
                () => drawn = Drawing(() => { Press(Keys.Enter); Until(() => !Field<bool>(Room, "CanDrawSplashScreen"), 10); }).Select(d => d.name).ToList());
            Assert.Contains("Sprites/HUD/zonebg1", drawn);
            Assert.Contains("Sprites/HUD/zonenumber11", drawn);
            // In over the map, a second of game time at rest with the level not yet updated, then
            // out while the story starts to scroll.
            var slideIn = splash.SkipWhile(s => !s.on).TakeWhile(s => !s.pause).ToList();
            var pause = splash.SkipWhile(s => !s.pause).TakeWhile(s => s.pause).ToList();
            // The slide-out starts with the first sample after the pause and ends when the banner
            // stops drawing.
            var slideOut = splash.SkipWhile(s => !s.pause).SkipWhile(s => s.pause).TakeWhile(s => s.on).ToList();
            Assert.True(slideIn.Count > 100);
            // Skip(1).Zip pairs each sample (First) with the one before it (Second), so the
            // banner's X must rise on every update while it slides in over the map.
            Assert.All(slideIn.Skip(1).Zip(slideIn), s => Assert.True(s.First.banner > s.Second.banner && s.First.mode == GameRoom.GameMode.InMap));
            Assert.InRange(pause.Count, 60, 64);
            // Throughout the pause the banner holds one X that is not below 0, and the story text
            // stays at 700 although the mode is already InGame.
            Assert.All(pause, s => Assert.True(s.banner == pause[0].banner && s.banner >= 0 && s.story == 700 && s.mode == GameRoom.GameMode.InGame));
            Assert.NotEmpty(slideOut);
            // Here each X is lower than the one before, so the banner leaves in the opposite
            // direction from its entry.
            Assert.All(slideOut.Skip(1).Zip(slideOut), s => Assert.True(s.First.banner < s.Second.banner));
            Assert.True(splash.Last().story < 700);

            Assert.True(Flow.Get<bool>(level, "ShowIntro"));
            Assert.Contains("Sprites/Menu/skipSprite", Drawn());
            // B skips the story; then 4-3-2-1-GO, the player held back all along though Right is held.
            float startX = OnGame(() => level.PlayerList[0].Position.X);
            HoldKeys(Keys.Right);
            List<(bool, float)> moves = null;
            var countdown = Drawing(() => moves = EveryUpdate(() => (Field<bool>(level, "CanStartGame"), level.PlayerList[0].Position.X), () =>
            {
                Press(Buttons.B);
                Until(() => Field<bool>(level, "CanStartGame"), 20);
                Frames(20);
            }));
            HoldKeys();
            // Intersect keeps the order of first appearance in the drawn names and drops repeats,
            // so this checks that the countdown draws 4, 3, 2, 1, GO! in that order.
            Assert.Equal(new[] { "4", "3", "2", "1", "GO!" }, countdown.Select(d => d.name).Intersect(new[] { "4", "3", "2", "1", "GO!" }));
            // Every sample taken before CanStartGame keeps the start X although Right is held; the
            // last one, 20 frames later, is further right.
            Assert.All(moves.Where(m => !m.Item1), m => Assert.Equal(startX, m.Item2));
            Assert.True(moves.Last().Item2 > startX);
        }

        [Fact]
        public void B_LeavingDuringTheBannerDropsItTheStoryGoesOnWithAOnlyAtItsEndARetrySkipsIt()
        {
            ToWorldMap();
            Flow.MarkerHome();
            // Enter on 1-1 starts the banner; leaving during it checks that the map does not show
            // the banner again.
            Press(Keys.Enter);
            Assert.True(Flow.Banner());
            ToWorldMap(); // by the pause menu's Back to Menu
            Frames(150);
            Assert.Equal(GameRoom.GameMode.InMap, Room.CurrentGameMode);
            // After 150 frames the game is still on the map with no banner, so the dropped banner
            // does not return by itself.
            Assert.False(Flow.Banner());

            Press(Keys.Enter);
            Flow.UntilPlaying();
            ALevel level = LevelAt(0, 0);
            // Enter and A are pressed during the story; ShowIntro stays true, so neither skips the
            // story before its end.
            Press(Keys.Enter);
            Press(Buttons.A);
            Assert.True(Flow.Get<bool>(level, "ShowIntro"));
            // Moved on to near its end rather than waiting the ~96 s it scrolls.
            OnGame(() => SetField(level, "IntroTextPosition", new Vector2(0, -735)));
            // With the text near its end, CanContinuePastIntro turns on within 2 and the continue
            // prompt is drawn.
            Until(() => Field<bool>(level, "CanContinuePastIntro"), 2);
            Assert.Contains("Sprites/Menu/continueSprite", Drawn(1));
            Press(Buttons.A);
            Assert.False(Flow.Get<bool>(level, "ShowIntro"));
            Assert.True(Flow.Get<int>(level, "skipIntroTime") > 0); // A, not the 2 s timeout
            Until(() => Field<bool>(level, "CanStartGame"), 20);

            // Retry (pause menu) rebuilds 1-1 and goes straight to the countdown.
            Press(Buttons.Start);
            Until(() => Menu.pauseGame);
            // Index 0 of the pause menu is Retry.
            SetField(Menu, "CurrentIndex", 0);
            Press(Buttons.A);
            Until(() => !Menu.pauseGame);
            ALevel retried = LevelAt(0, 0);
            // Retry puts a new ALevel object at 1-1, with the intro off and the countdown not yet
            // done.
            Assert.NotSame(level, retried);
            Assert.False(Flow.Get<bool>(retried, "ShowIntro"));
            Assert.False(Flow.Get<bool>(retried, "CanStartGame"));
            Until(() => Field<bool>(retried, "CanStartGame"), 20);
        }

        [Fact]
        public void C_TheGemWinsTheSummaryComesAfter2sAndEnterOpensTheNextLevelButTrialWritesNothing()
        {
            using (new Flow.Kept())
            {
                Flow.Beaten(0);
                // All awardments locked, so winning unlocks some that could be written.
                OnGame(() => AchievementRoom.AchievementList.ForEach(a => { a.UnLocked = false; a.IsChecked = false; }));
                // Gives the last write time of each of the two save files, or DateTime.MinValue
                // when a file is absent, so comparing before with after shows any write or
                // creation.
                DateTime[] Written() => new[] { Global.levels, Global.achievements }.Select(f => File.Exists(Flow.SaveFile(f)) ? File.GetLastWriteTimeUtc(Flow.SaveFile(f)) : DateTime.MinValue).ToArray();
                var before = Written();
                ALevel level = PlayLevel(0, 0);
                Flow.WalkIntoTheGem(level);
                Assert.True(OnGame(() => level.PlayerList[0].HasWon));
                OnGame(() => level.TimeRemaining = 540); // as if the clock stopped with 9:00 of 10:00 left
                // Polls until the prompt shows, and on each read checks that it shows exactly when
                // CompleteTime has reached 2000.
                while (true)
                {
                    var (waited, shown) = OnGame(() => (Field<int>(level, "CompleteTime"), level.MyHUD.ShowCompletionPrompt));
                    Assert.Equal(waited >= 2000, shown);
                    if (shown) break;
                }
                var drawn = Drawn();
                Assert.Contains("Sprites/HUD/completionSprite", drawn);
                // With 540 s left, the time spent is 600 - 540 = 60 s, which the summary shows as
                // 1:00.
                Assert.Contains(drawn, s => s.StartsWith("Final Score: ") && s.Contains("Time Spent: 1:00"));
                Assert.True(OnGame(() => ALevel.UNLOCKED_ACHIEVEMENTS) > 0);

                Press(Keys.Enter);
                Until(() => Room.CurrentGameMode == GameRoom.GameMode.InMap && !Room.CanDrawTransition);
                // After the win only index 0, level 1-1, is beaten.
                Assert.Equal(Enumerable.Range(0, 16).Select(i => i == 0), Flow.BeatenFlags());
                var locks = Drawing(() => DrawFrames(2)).Where(d => d.name == "Sprites/HUD/miniLock").Select(d => d.at).ToList();
                // Locks are drawn 5 px right of a level's point, so 1-2 is now open while 1-3
                // stays locked.
                Assert.DoesNotContain(Flow.Point("1-2") + new Vector2(5, 0), locks);
                Assert.Contains(Flow.Point("1-3") + new Vector2(5, 0), locks);
                Press(Keys.Right);
                Assert.Equal("1-2", Flow.Marker());
                // Waits half a second for any save write to land, then checks that trial mode
                // wrote neither file.
                System.Threading.Thread.Sleep(500);
                Assert.Equal(before, Written());
            }
        }
    }
}
