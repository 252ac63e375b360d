using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static XboxGameTemplate.Tests.GameHost;

namespace XboxGameTemplate.Tests
{
    public class AwardmentTests
    {
        static readonly string AchFile = Path.Combine(SaveFolder, "JT3", "ach");

        static void DeleteSave()
        {
            if (File.Exists(AchFile)) File.Delete(AchFile);
        }

        /// <summary>The badges the level's tracker popped up in this run.</summary>
        static List<string> PoppedUp(ALevel level)
        {
            return OnGame(() => Field<List<Achievement>>(Field<AchievementTracker>(level, "MyTracker"), "UnlockedAchievements").Select(a => a.Name).ToList());
        }

        /// <summary>Touches the gem of a world-1 level (tile 4,97) and waits for the summary.</summary>
        static void FinishAtTheGem(ALevel level)
        {
            PutPlayer(level, 128, 3090);
            Until(() => level.MyHUD.ShowCompletionPrompt);
        }

        [Fact]
        public void AllCoinsAndAFinishWithoutADeathUnlockTheirBadgesWithPopUps()
        {
            ALevel level = PlayLevel(0, 0);
            LockBadges();
            // A hop onto every coin, from a little to its left (clear of the lava and the
            // blowfish); the last one lies at the gem.
            foreach (Coin coin in level.CoinList.OrderBy(c => c.BoundingRect.Intersects(level.FinalGem.Rect)).ToList())
                PutPlayer(level, coin.position.X - 8, coin.position.Y, 2);
            Assert.Equal(level.CoinList.Count, level.PlayerList[0].CoinCount);
            Until(() => { ICollection<string> drawn = Drawn(10); return drawn.Contains("Sprites/Achievements/nodeath") && drawn.Contains("Immortal"); });
            Assert.True(Badge("Leprechaun").UnLocked);
            Assert.True(Badge("Immortal").UnLocked);
            Assert.Equal(0, level.PlayerList[0].DeathCount);
            List<string> popped = PoppedUp(level);
            Assert.Contains("Leprechaun", popped);
            Assert.Contains("Immortal", popped);
            Until(() => Drawn(10).Any(s => s.EndsWith("Awardments Unlocked: " + popped.Count)));
        }

        [Fact]
        public void ADeathWithholdsImmortalAndABadgeAlreadyUnlockedDoesNotComeAgain()
        {
            ALevel level = PlayLevel(0, 0);
            LockBadges();
            // As read from a save.
            OnGame(() => Badge("Just that good!").UnLocked = true);
            Press(Keys.Q);
            Until(() => level.PlayerList[0].DeathCount == 1);
            FinishAtTheGem(level);
            Assert.False(Badge("Immortal").UnLocked);
            List<string> popped = PoppedUp(level);
            Assert.DoesNotContain("Immortal", popped);
            Assert.DoesNotContain("Just that good!", popped);
            Assert.Contains("Woooosh!", popped);
            Assert.Equal(popped.Count, ALevel.UNLOCKED_ACHIEVEMENTS);
        }

        [Fact]
        public void OutsideTrialTheFileIsWrittenWhenALevelIsFinishedOrLeftAndReadBackInTrialNot()
        {
            OutsideTrial(() =>
            {
                ALevel level = PlayLevel(0, 0);
                DeleteSave();
                LockBadges();
                FinishAtTheGem(level);
                Press(Keys.Enter);
                Until(() => File.Exists(AchFile));
                string[] lines = File.ReadAllLines(AchFile);
                Assert.Equal(15, lines.Length);
                // One line a badge in the list's order: Leprechaun second, Immortal fifth.
                Assert.Equal("l", lines[1]);
                Assert.Equal("u", lines[4]);
                // Read back as the next start does (ReadAchievements -> LoadSavedAchieves, with
                // the lines of a fresh process).
                LockBadges();
                OnGame(() => { SetField(typeof(AchievementRoom), "AchList", new List<string>()); AchievementRoom.LoadSavedAchieves(); });
                Assert.True(Badge("Immortal").UnLocked);
                Assert.False(Badge("Leprechaun").UnLocked);

                // Leaving by Back to Menu after a badge came writes it too.
                level = PlayLevel(0, 1);
                DeleteSave();
                LockBadges();
                PutPlayer(level, 128, 3090);
                Until(() => Badge("Immortal").UnLocked);
                ToHomeMenu();
                Until(() => File.Exists(AchFile));
            });

            ALevel trial = PlayLevel(0, 0);
            DeleteSave();
            LockBadges();
            FinishAtTheGem(trial);
            Press(Keys.Enter);
            ToHomeMenu();
            Assert.True(Badge("Immortal").UnLocked);
            Assert.False(File.Exists(AchFile));
        }
    }
}
