/*
 * Tests the pause menu from inside a level: opening it with Start or a lost window focus, resuming
 * with Start or B, Retry, Back to Menu and the trial purchase offer. PauseAndChoose opens the
 * menu, waits for pauseGame, sets CurrentIndex directly and confirms with A; index 0 is Retry and
 * index 1 is Back to Menu. The awardment-saving test turns trial mode off so the file is written,
 * and a finally turns trial back on and locks the badge again.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static XboxGameTemplate.Tests.GameHost;

namespace XboxGameTemplate.Tests
{
    public class PauseTests
    {
        static void PauseAndChoose(int item)
        {
            Press(Buttons.Start);
            Until(() => Menu.pauseGame);
            SetField(Menu, "CurrentIndex", item);
            Press(Buttons.A);
        }

        [Fact]
        public void BackToMenuWritesTheAwardmentsAndGoesHome()
        {
            string file = Path.Combine(SaveFolder, Global.containerName, Global.achievements);
            PlayLevel(0, 0);
            Achievement badge = AchievementRoom.AchievementList[0];
            // Trial mode is turned off so the awardments file gets written.
            Guide.IsTrialMode = false;
            try
            {
                // The file is removed first, so the wait can pass only on a new write.
                if (File.Exists(file)) File.Delete(file);
                OnGame(() => { badge.UnLocked = true; ALevel.UNLOCKED_ACHIEVEMENTS = 1; });
                PauseAndChoose(1);
                Until(() => Menu.homeMenu && !Menu.LoadLevel);
                // Waits for all 15 lines so the file is complete before its first line is read.
                Until(() => File.Exists(file) && File.ReadAllLines(file).Length == 15);
                Assert.Equal("u", File.ReadAllLines(file)[0]);
                Assert.Equal(GameRoom.GameMode.InMap, Room.CurrentGameMode);
            }
            finally
            {
                Guide.IsTrialMode = true;
                OnGame(() => { badge.UnLocked = false; ALevel.UNLOCKED_ACHIEVEMENTS = 0; });
            }
        }

        [Fact]
        public void LosingTheWindowFocusPausesTheLevel()
        {
            PlayLevel(0, 0);
            // What the platform does when the window loses the focus, and then gets it back.
            object platform = Field<object>(Game1.game, "Platform");
            void SetActive(bool active) => OnGame(() => platform.GetType().GetProperty("IsActive").SetValue(platform, active));
            SetActive(false);
            Until(() => Menu.pauseGame);
            SetActive(true);
            Press(Buttons.B);
            Until(() => !Menu.pauseGame);
        }

        [Fact]
        public void RetryRebuildsTheLevelAndResumes()
        {
            ALevel before = PlayLevel(0, 1);
            PauseAndChoose(0);
            // Waits for a new ALevel at 1-2 with the menu closed; its clock must be back at the
            // full LevelTime.
            Until(() => LevelAt(0, 1) != before && !Menu.pauseGame);
            Assert.Equal(GameRoom.GameMode.InGame, Room.CurrentGameMode);
            Assert.Equal(ALevel.LevelTime, LevelAt(0, 1).TimeRemaining);
        }

        [Fact]
        public void StartPausesTheLevelAndStartOrBResumeAfterTheFade()
        {
            ALevel level = PlayLevel(0, 0);
            Press(Buttons.Start);
            Assert.True(Menu.pauseGame);
            double time = level.TimeRemaining;
            Assert.Contains("Sprites/Menu/retry", Drawn());
            // The clock read right after Start must not move while the game is paused.
            Assert.Equal(time, level.TimeRemaining);

            // Read in every update: the pause holds through the 500 ms fade after Start.
            var paused = EveryUpdate(() => Menu.pauseGame, () => { Press(Buttons.Start); Until(() => !Menu.pauseGame); });
            // At 16 ms an update, 31 updates are about 496 ms, which covers the 500 ms fade.
            Assert.True(paused.Count(x => x) >= 31);
            Until(() => level.TimeRemaining < time);

            Press(Buttons.Start);
            Press(Buttons.B);
            Until(() => !Menu.pauseGame);
        }

        [Fact]
        public void TrialShowsThePurchaseOfferAndTheMarketplaceSellsNothing()
        {
            ToHomeMenu();
            Assert.Contains("Sprites/Menu/purchaseSprite", Drawn());
            // Y on the offer leaves the game in trial mode.
            Press(Buttons.Y);
            Assert.True(Guide.IsTrialMode);

            PlayLevel(0, 0);
            // The offer is not drawn during play, only after Start opens the pause menu.
            Assert.DoesNotContain("Sprites/Menu/purchaseSprite", Drawn());
            Press(Buttons.Start);
            Assert.Contains("Sprites/Menu/purchaseSprite", Drawn());
            Press(Buttons.Y);
            Assert.True(Guide.IsTrialMode);
            Press(Buttons.B);
        }
    }
}
