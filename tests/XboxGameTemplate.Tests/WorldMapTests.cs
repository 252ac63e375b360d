using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static XboxGameTemplate.Tests.GameHost;

namespace XboxGameTemplate.Tests
{
    /// <summary>Jobs 7 and 15 and the saved progress of job 10: the world map, trial and purchase.</summary>
    public class WorldMapTests
    {
        /// <summary>Asserts the lock sprite is drawn on exactly the levels from..to (zone-major, 0-15).</summary>
        static void AssertLocked(int from, int to, int except = -1)
        {
            var expected = Enumerable.Range(from, to - from + 1).Where(i => i != except).Select(i => Flow.Point((i / 4 + 1) + "-" + (i % 4 + 1)) + new Vector2(5, 0));
            var drawn = Drawing(() => DrawFrames(2)).Where(d => d.name == "Sprites/HUD/miniLock").Select(d => d.at).Distinct();
            Assert.Equal(expected.OrderBy(v => v.X), drawn.OrderBy(v => v.X));
        }

        /// <summary>Asserts the marker is drawn on the level and the label names it.</summary>
        static void AssertOn(string label)
        {
            var drawn = Drawing(() => DrawFrames(2));
            Assert.Contains((label, new Vector2(1073, 546)), drawn);
            Assert.Contains(("Sprites/Menu/mapPlayer", Flow.Point(label)), drawn);
        }

        static void Go(int times, params object[] keysOrButtons)
        {
            for (int i = 0; i < times; i++)
                foreach (var k in keysOrButtons)
                    if (k is Keys key) Press(key); else Press((Buttons)k);
        }

        [Fact]
        public void A_TheMapFadesInAndTheMarkerGoesRightOnlyPastBeatenLevelsAndStopsAtTheEnds()
        {
            using (new Flow.Kept())
            {
                // The marker is where it was left: on 1-2, after 1-1 was beaten.
                Flow.Beaten(1);
                OnGame(() => { Room.CurrentPlayerZone = 0; Room.CurrentPlayerLevel = 1; });
                SetField(Menu, "CurrentIndex", 0);
                // A second of fading in from black, the keys held back meanwhile.
                var fade = EveryUpdate(() => (Menu.LoadLevel && Room.CanDrawTransition, Field<float>(Room, "TransitionAlpha"), Room.CurrentPlayerLevel), () =>
                {
                    Press(Buttons.A);
                    HoldKeys(Keys.Left);
                    Until(() => !Room.CanDrawTransition, 5);
                    HoldKeys();
                });
                var fading = fade.SkipWhile(f => !f.Item1).TakeWhile(f => f.Item1).ToList();
                Assert.InRange(fading.Count, 58, 63);
                Assert.All(fading.Skip(1).Zip(fading), f => Assert.True(f.First.Item2 < f.Second.Item2 && f.First.Item3 == 1));

                // Nothing beaten: a lock on every level but 1-1; Right stays, Left stops at 1-1.
                Flow.Beaten(0);
                Go(2, Keys.Left);
                AssertOn("1-1");
                AssertLocked(1, 15);
                Go(1, Keys.Right);
                AssertOn("1-1");

                // 1-1..2-1 beaten: the locks up to 2-2 go, and Right (key or d-pad) crosses into
                // zone 2 and stops at 2-2; Left crosses back.
                Flow.Beaten(5);
                AssertLocked(6, 15);
                Go(2, Keys.Right, Buttons.DPadRight);
                AssertOn("2-1");
                Go(2, Keys.Right);
                AssertOn("2-2");
                Go(1, Buttons.DPadLeft, Keys.Left);
                AssertOn("1-4");

                // All beaten: no locks, and Right stops at 4-4.
                Flow.Beaten(16);
                AssertLocked(1, 0);
                Go(7, Keys.Right, Buttons.DPadRight);
                AssertOn("4-4");
            }
        }

        [Fact]
        public void B_TrialStartsOnly1_1And1_2OtherLevelsShowThePurchasePromptAndYSellsNothing()
        {
            using (new Flow.Kept())
            {
                Assert.True(Guide.IsTrialMode);
                Assert.Contains("Sprites/Menu/purchaseSprite", Drawn());
                Press(Buttons.Y);
                Flow.Beaten(4);
                ToWorldMap();
                Flow.MarkerHome();

                // 1-3 with Enter: the prompt holds the marker; Y asks the marketplace; Backspace closes.
                Go(2, Keys.Right);
                Press(Keys.Enter);
                Assert.True(Room.CanShowMarketPlace);
                Assert.Contains("Sprites/Menu/purchaseSprite2", Drawn());
                Go(1, Keys.Right, Buttons.Y, Keys.Back);
                Assert.False(Room.CanShowMarketPlace);
                Assert.Equal("1-3", Flow.Marker());
                // 2-1 with A: the prompt again, B closes it.
                Go(2, Keys.Right);
                Press(Buttons.A);
                Assert.True(Room.CanShowMarketPlace);
                Press(Buttons.B);
                Assert.False(Room.CanShowMarketPlace);
                Assert.False(Flow.Banner());
                Assert.True(Guide.IsTrialMode);

                // 1-2 with Enter starts; while its banner slides in Right can't carry it on to 1-3.
                Go(3, Keys.Left);
                Press(Keys.Enter);
                Assert.True(Flow.Banner());
                Press(Keys.Right);
                Flow.UntilPlaying();
                Assert.Equal("1-2", Flow.Marker());
                Press(Buttons.Start);
                Until(() => Menu.pauseGame);
                Assert.Contains("Sprites/Menu/purchaseSprite", Drawn());

                // 1-1 with A starts.
                ToWorldMap();
                Press(Keys.Left);
                Press(Buttons.A);
                Assert.True(Flow.Banner());
                Assert.False(Room.CanShowMarketPlace);
            }
        }

        [Fact]
        public void C_OutsideTrialAnyLevelStartsAndFinishingOneSavesProgressThatANewStartReads()
        {
            using (new Flow.Kept())
            {
                OnGame(() => Guide.IsTrialMode = false); // set back by Kept
                Flow.Beaten(0);
                string saved = Flow.SaveFile(Global.levels);
                if (File.Exists(saved)) File.Delete(saved);
                PlayLevel(3, 3);
                ALevel level = PlayLevel(1, 2);
                Assert.False(Room.CanShowMarketPlace);
                Flow.WalkIntoTheGem(level);
                Until(() => level.MyHUD.ShowCompletionPrompt, 10);
                Press(Buttons.A);
                Until(() => File.Exists(saved), 5);
                Assert.Equal(Enumerable.Range(0, 16).Select(i => i == 6 ? "u" : "l"), File.ReadAllLines(saved));

                // A new start, the device just selected, reads it back: 2-4 opens.
                Flow.Beaten(0);
                OnGame(() => GameRoom.LoadSavedZones());
                Assert.Equal(Enumerable.Range(0, 16).Select(i => i == 6), Flow.BeatenFlags());
                Until(() => !Room.CanDrawTransition);
                AssertLocked(1, 15, except: 7);
            }
        }
    }
}
