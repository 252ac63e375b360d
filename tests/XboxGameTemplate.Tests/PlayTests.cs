using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using XboxGameTemplate.Classes.Player;
using Xunit;
using static XboxGameTemplate.Tests.GameHost;

namespace XboxGameTemplate.Tests
{
    /// <summary>
    /// Play (job 9) in the levels as GameRoom builds them. 1-1 has, on its floor (row 118) and
    /// left of the start, FastRun, HighJump, Invulnurable, TimeStop at x 32..224; to the right the
    /// block (12,117), switch S1 (14,118), unstable platforms (15..16,114), lava (17,118), shock
    /// (20,118), door D1 (32,117) and a falling block over x 1088; a gun fires along y 3404.
    /// </summary>
    public class PlayTests
    {
        static void Put(Player p, float x, float y, int frames = 20)
        {
            OnGame(() => p.Position = new Vector2(x, y));
            Frames(frames);
        }

        /// <summary>Where the player is between two frames.</summary>
        static Vector2 Where(Player p)
        {
            return OnGame(() => p.Position);
        }

        static Platform At(ALevel level, int x, int y)
        {
            return OnGame(() => level.GetPlatformAtPosition(x, y));
        }

        /// <summary>The player meets a hazard, dies and is back, no longer blinking.</summary>
        static void Kills(Player p, Action meet)
        {
            int deaths = p.DeathCount;
            meet();
            // Dying lasts only 500 ms, so the death is waited for by its count.
            Until(() => p.DeathCount > deaths, 5);
            Frames(1);
            Until(() => !p.BlinkingFromDeath);
            Frames(1);
        }

        static string Effects(Player p)
        {
            return FormattableString.Invariant($"{Field<float>(p, "MaxMoveSpeed")} {Field<float>(p, "MoveAcceleration")} {Field<float>(p, "MaxJumpTime")} {p.IsInvulnurable} {p.HasStoppdTime}");
        }

        [Fact]
        public void RunningAndJumpingTakesACoinShownOnTheHudUntilTimeRunsOutAndPauses()
        {
            ALevel level = PlayLevel(0, 0);
            Player p = level.PlayerList[0];
            HoldKeys(Keys.Right);
            Frames(30);
            Assert.Equal(340, Where(p).X);
            // Over the block onto the unstable platforms, where a coin lies.
            HoldKeys(Keys.Right, Keys.Up);
            Until(() => p.CoinCount == 1);
            HoldKeys();
            Frames(1);
            Assert.Equal(10, p.Points);
            Assert.Equal(10, Assert.Single(Field<List<PlayerPoint>>(level, "PlayerPointList")).Point);
            var hud = Drawn(40);
            Assert.Contains("10", hud);
            Assert.Contains("1/12", hud);
            Assert.Contains(hud, s => s.StartsWith("9:5"));
            Assert.Contains("Sprites/HUD/miniPlayer", hud);
            Assert.Contains("Sprites/HUD/powerupBorder", hud);
            // Right of the middle of the screen the camera follows the player across the map.
            PutPlayer(level, 900, 3700, 30);
            Assert.InRange(OnGame(() => level.gameCamera.currentPosition.X), 880, 920);
            OnGame(() => level.TimeRemaining = 0.05);
            Until(() => Menu.pauseGame);
            Assert.True(Room.TimeIsUp);
            var end = Drawn(40);
            Assert.Contains("Sprites/HUD/timesup", end);
            Assert.Contains("0:00", end);
        }

        [Fact]
        public void PowerUpsAreTakenWithXUsedWithSOrRBAndWearOffAfterThreeSeconds()
        {
            ALevel level = PlayLevel(0, 0);
            Player p = level.PlayerList[0];
            string normal = Effects(p);
            string[] boosted = { "4000 28000 0.4 False False", "2000 14000 0.8 False False", "2000 14000 0.4 True False", "2000 14000 0.4 False True" };
            for (int i = 0; i < 4; i++)
            {
                Put(p, 32 + 64 * i, 3700);
                if (i % 2 == 0) Press(Keys.X); else Press(Buttons.X);
                PowerUp taken = Assert.Single(p.PowerupList);
                Assert.Equal(taken.Position.X, p.ResetPosition.X);
                Assert.Equal("Sprites/PowerUps/" + taken.POWERUP_TYPE, Field<Texture2D>(level.MyHUD, "PowerupSprite").Name);
                Assert.Equal(normal, Effects(p));
                // The effect, the HUD bar and the clock, read in every update while it lasts.
                var used = EveryUpdate(() => (effects: Effects(p), bar: Field<Rectangle>(level.MyHUD, "powerupBarInner").Width, clock: level.TimeRemaining), () =>
                {
                    if (i % 2 == 0) Press(Keys.S); else Press(Buttons.RightShoulder);
                    Frames(200);
                });
                var boost = used.SkipWhile(u => u.effects == normal).TakeWhile(u => u.effects != normal).ToList();
                // 3 s of 16 ms updates, the bar running down from full to empty.
                Assert.InRange(boost.Count, 186, 190);
                Assert.All(boost, u => Assert.Equal(boosted[i], u.effects));
                Assert.True(boost[0].bar > boost[100].bar && boost[100].bar > 0);
                Assert.Equal(i == 3, boost[0].clock == boost.Last().clock);
                Assert.Empty(p.PowerupList);
                Assert.Equal((normal, 0), (used.Last().effects, used.Last().bar));
            }
        }

        [Fact]
        public void LavaShockFireBulletsAndFallingBlocksKillUnlessInvulnerable()
        {
            ALevel level = PlayLevel(0, 0);
            Player p = level.PlayerList[0];
            // Fireballs set platforms burning in world 4; here the floor tile at (18,118) is set so.
            Platform floor = At(level, 18, 118);
            Action burn = () => OnGame(() => floor.IsOnFire = true);
            Gun gun = Field<List<Gun>>(level, "GunList")[0];
            Put(p, 160, 3700);
            Press(Keys.X);
            Press(Keys.S);
            foreach (int x in new[] { 540, 576, 640 })
            {
                burn();
                Put(p, x, 3700, 30);
                Assert.False(p.IsDying);
            }
            Put(p, 300, 3700, 0);
            Until(() => p.PowerupList.Count == 0 && !p.IsInvulnurable, 5);
            Assert.Equal(0, p.DeathCount);
            Kills(p, () => Put(p, 540, 3700, 0));
            Kills(p, () => { burn(); Put(p, 576, 3700, 0); });
            Kills(p, () => Put(p, 640, 3700, 0));
            Until(() => gun.BulletList.Count > 0);
            Kills(p, () => OnGame(() => p.Position = gun.BulletList[0].boundingRect.Location.ToVector2() - new Vector2(20, 20)));
            Kills(p, () => Put(p, 1090, 3700, 0));
        }

        [Fact]
        public void DeathReturnsToTheCheckpointAndBringsBackBrokenPlatformsOpenedDoorsAndFallenBlocks()
        {
            ALevel level = PlayLevel(0, 0);
            Player p = level.PlayerList[0];
            Put(p, 32, 3700);
            Press(Keys.X);
            float checkpoint = p.ResetPosition.X;
            Platform door = At(level, 32, 117);
            Put(p, 456, 3700, 0);
            Until(() => !level.PlatFormList.Contains(door));
            Platform unstable = At(level, 15, 114);
            Put(p, 482, 3590, 0);
            Until(() => !level.PlatFormList.Contains(unstable), 5);
            var blocks = Field<List<FallingBlock>>(level, "fallingBlockList");
            Kills(p, () => Put(p, 1090, 3700, 0));
            Assert.Equal(new Vector2(checkpoint, 3730), Where(p));
            Assert.False(blocks[0].IsActivated);
            Assert.False(Assert.IsType<SwitchPlatform>(At(level, 32, 117)).IsActivated);
            Assert.False(Assert.IsType<UnstablePlatform>(At(level, 15, 114)).IsBroken);
            Kills(p, () => Press(Keys.Q));
            Kills(p, () => Press(Buttons.LeftShoulder));
            // Invulnerable in the blink after a death, a self-destruct still ends at the checkpoint.
            Kills(p, () => { OnGame(() => p.BlinkingFromDeath = true); Press(Keys.Q); });
            Assert.Equal(new Vector2(checkpoint, 3730), Where(p));
            // A map without the optional platform and switch layers, as AddTiles leaves it: a death still respawns.
            OnGame(() => { foreach (string layer in new[] { "StaticPlatformsObjects", "DynamicPlatformsObjects", "Switches" }) SetField(level, layer, null); });
            Kills(p, () => Press(Keys.Q));
            Assert.Equal(new Vector2(checkpoint, 3730), Where(p));
            // 3-1 starts on its top floor (row 1): a death lower down respawns there, standing.
            OutsideTrial(() =>
            {
                level = PlayLevel(2, 0);
                p = level.PlayerList[0];
                Put(p, 130, 100, 60);
                Assert.Equal(114, Where(p).Y);
                Kills(p, () => Press(Keys.Q));
                Frames(30);
                Assert.Equal(new Vector2(608, -14), Where(p));
            });
        }

        [Fact]
        public void ConveyersMovingPlatformsAndBubblesCarryThePlayer()
        {
            OutsideTrial(() =>
            {
                // 3-1: conveyers right at (30,1), left at (34,1), the block (32,0) on the top
                // floor; a moving platform at (4,13); a bubble at (8,7).
                ALevel level = PlayLevel(2, 0);
                Player p = level.PlayerList[0];
                Put(p, 960, -15, 30);
                Assert.InRange(Where(p).X, 980, 985);
                Put(p, 1088, -15, 30);
                Assert.True(Where(p).X < 1088);
                Platform moving = OnGame(() => level.PlatFormList.Find(q => q is HorizontalPlatform));
                // Read in every update, as the platform turns back at its ends.
                PutPlayer(level, OnGame(() => moving.Position.X), 370, 0);
                var ride = EveryUpdate(() => (p.Position.X, moving.Position.X), () => Frames(40));
                Assert.True(ride.Select(r => r.Item1).Distinct().Count() > 10);
                Assert.InRange(ride.Last().Item1 - ride.Last().Item2, -4, 4);
                FallingBlock bubble = Field<List<FallingBlock>>(level, "fallingBlockList")[0];
                // Read in every update, as the bubble bursts after 2 s.
                Put(p, 266, 180, 0);
                var bubbled = EveryUpdate(() => (p.IsStuckInBubble, p.Position.Y), () => Until(() => bubble.HasBurst)).SkipWhile(r => !r.Item1).TakeWhile(r => r.Item1).ToList();
                Assert.True(bubbled.Last().Item2 < bubbled[0].Item2 - 50);
                Frames(2);
                Assert.False(p.IsStuckInBubble);
                Assert.True(p.IsActive);
            });
        }
    }
}
