using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using XboxGameTemplate.Classes.Player;
using XboxGameTemplate.Classes.World.Misc;
using Xunit;
using static XboxGameTemplate.Tests.GameHost;

namespace XboxGameTemplate.Tests
{
    public class SpecialLevelTests
    {
        [Fact]
        public void FinalLevelCallersBringTheTailItsClawIsTakenAndTheClosingStoryCompletesIt()
        {
            OutsideTrial(() =>
            {
                ALevel level = PlayLevel(3, 3);
                LockBadges();
                DragonTail tail = Field<DragonTail>(level, "MyDragonTail");
                // The callers sit on the top ledges at tiles (18,2) and (24,2); one is not enough.
                PutPlayer(level, 576, 40, 10);
                Assert.False(tail.IsActivated);
                PutPlayer(level, 768, 40, 10);
                Assert.True(tail.IsActivated);
                Until(() => tail.HasDropedClaw && tail.claw.IsOnGround, 20);
                // The claw lands on the ledge at tile row 9; standing by it shows the X prompt and X
                // takes it. A fireball may kill the player first, who is then put back there.
                Until(() =>
                {
                    PutPlayer(level, 896, 230, 10);
                    if (tail.claw.CanDrawXbutton) Press(Keys.X);
                    return tail.claw.IsPickedUp;
                }, 30);
                Until(() => Badge("Tooth Fairy").UnLocked);
                // The gem at tile (31,2), then the summary, then the closing story.
                PutPlayer(level, 992, 40);
                Until(() => level.MyHUD.ShowCompletionPrompt);
                Assert.True(Badge("On top of the world").UnLocked);
                Press(Keys.Enter);
                Until(() => Drawn(10).Contains("Sprites/Menu/endIntroText"));
                Assert.False(level.IsComplete);
                Press(Keys.Back);
                Until(() => Room.CurrentGameMode == GameRoom.GameMode.InMap);
                Assert.True(level.IsComplete);
                Assert.True(LevelAt(3, 3).IsBeaten);
            });
        }

        [Fact]
        public void WorldThreeIsUnderwaterWithSlowSinkingTintBubblesAndBlowfishThatSpike()
        {
            OutsideTrial(() =>
            {
                ALevel level = PlayLevel(2, 0);
                Player player = level.PlayerList[0];
                Assert.True(player.IsUnderwater);
                // The HUD lays the water tint over the screen.
                Assert.True(Field<bool>(level.MyHUD, "IsAtlantis"));
                // The minimap marker of a falling level starts at the top.
                Assert.True(Field<Vector2>(level.MyHUD, "MinimapPlayerPosition").Y < Field<Vector2>(level.MyHUD, "MinimapPosition").Y + 20);
                Assert.All(Field<List<FallingBlock>>(level, "fallingBlockList"), b => Assert.True(b.IsBubble));
                // In open water the player sinks at most 75 px/s (600 on land) and trails bubbles.
                // Read in every update, so that it is 60 of them; above the left gun's line of fire at y 352.
                PutPlayer(level, 640, 150, 1);
                var sink = EveryUpdate(() => player.Position.Y, () => Frames(61));
                Assert.InRange(sink[60] - sink[0], 20, 80);
                Assert.NotEmpty(OnGame(() => Field<List<Particle>>(player, "ParticleList").ToList()));
                // Beside the blowfish on the top ledge: within 5 s its spikes come out and kill. The
                // spike is read in the update where the player starts dying, since it goes back in.
                BlowfishPlatform fish = level.PlatFormList.OfType<BlowfishPlatform>().Single();
                var spikedAtDeath = EveryUpdate(() => player.IsDying ? fish.IsSpikey && fish.SpikeRect.Intersects(player.BoundingRectangle) : (bool?)null,
                    () => Until(() => { PutPlayer(level, 880, -20, 20); return player.IsDying || player.IsDead; }, 15));
                Assert.True(spikedAtDeath.First(s => s != null));
            });
        }

        [Fact]
        public void ArmRaceIsWonOnlyByReachingTheSeaBedBeforeTheArm()
        {
            OutsideTrial(() =>
            {
                ALevel level = PlayLevel(2, 2);
                LockBadges();
                AtlantisArm arm = Field<AtlantisArm>(level, "TheArm");
                float armStart = arm.Position.Y;
                // Just above the sea bed (tile row 119) while the arm still sinks.
                PutPlayer(level, 640, 3740, 1);
                Until(() => Badge("An arms lenght").UnLocked);
                Assert.True(arm.Position.Y > armStart);
                Assert.False(arm.IsOnFloor);

                // A fresh race where the arm gets down first: the sea bed no longer counts.
                level = PlayLevel(2, 2);
                LockBadges();
                arm = Field<AtlantisArm>(level, "TheArm");
                OnGame(() => arm.Position.Y = arm.EndPosition.Y - arm.Sprite.Height - 1);
                Until(() => arm.IsOnFloor);
                PutPlayer(level, 640, 3740, 1);
                Until(() => level.PlayerList[0].IsOnGround);
                Frames(10);
                Assert.False(Badge("An arms lenght").UnLocked);
            });
        }

        [Fact]
        public void WorldFourFireballsFallOverThePlayerAndSetPlatformsOnFireThatKill()
        {
            OutsideTrial(() =>
            {
                ALevel level = PlayLevel(3, 0);
                Player player = level.PlayerList[0];
                Rectangle fall = Rectangle.Empty;
                Until(() => (fall = OnGame(() => Field<List<FireBall>>(level, "FireBallList").Select(f => f.boundingRect).FirstOrDefault())) != Rectangle.Empty, 5);
                Assert.InRange(fall.X - player.Position.X, 0, 8);
                Assert.True(fall.Bottom < player.Position.Y - 300);
                // Out of its way, onto the floor to the left; the fireball sets the floor tile alight.
                PutPlayer(level, 128, 3720, 1);
                Until(() => level.PlatFormList.Any(p => p.IsOnFire), 5);
                Platform burning = level.PlatFormList.First(p => p.IsOnFire);
                Assert.Equal(new Vector2(320, 3776), burning.Position);
                // Dying lasts only 500 ms, so the death is waited for by its count.
                PutPlayer(level, 320, 3720, 1);
                Until(() => player.DeathCount > 0, 3);
            });
        }
    }
}
