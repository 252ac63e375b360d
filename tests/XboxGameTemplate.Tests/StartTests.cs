/*
 * Checks the game's first moments, and so depends on running while the splash is still showing.
 * Start brings the game up. The tests then read its viewport, loaded levels, splash flags,
 * content-built maps and the names of drawn sprites. The storage test presses Start once, which
 * ends the splash.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using TiledLib;
using Xunit;
using static XboxGameTemplate.Tests.GameHost;

namespace XboxGameTemplate.Tests
{
    /// <summary>These run first, while the splash is still up.</summary>
    public class StartTests
    {
        [Fact]
        public void LoadingShowsTheLogoThenTheBlinkingSplash()
        {
            Start();
            Assert.Equal(new Point(1280, 720), new Point(Game1.game.GraphicsDevice.Viewport.Width, Game1.game.GraphicsDevice.Viewport.Height));
            // The loading sprite slid left while the menu and the 16 levels loaded.
            Assert.True(Field<Vector2>(Game1.game, "LoadPosition").X < 976);
            // Four zones of four levels each gives the 16 levels that must all have a map loaded.
            for (int zone = 0; zone < 4; zone++)
                for (int level = 0; level < 4; level++)
                    Assert.NotNull(LevelAt(zone, level).LevelMap);
            Assert.True(Field<bool>(Menu, "SplashScreen"));
            Assert.False(Menu.homeMenu);
            // The prompt shows and hides every 250 ms.
            Until(() => Drawn().Contains("Sprites/Menu/pressstart"));
            // Seeing the prompt drawn and then not drawn proves that it blinks.
            Until(() => !Drawn().Contains("Sprites/Menu/pressstart"));
        }

        [Fact]
        public void MapsComeThroughTheContentBuildWithTheirLayersAndObjects()
        {
            Start();
            Map map = OnGame(() => GameAssets.LoadMap("1-1"));
            Assert.Equal(40, map.Width);
            Assert.Equal(120, map.Height);
            var gem = Assert.IsType<MapObjectLayer>(map.GetLayer("Gem"));
            Assert.NotEmpty(gem.Objects);
            Assert.Contains(map.Layers, l => l is TileLayer);
        }

        [Fact]
        public void StartOnThePadChoosesStorageAndOpensTheHomeMenuWithItsSong()
        {
            Start();
            // No save device exists until Start is pressed on the splash, which chooses one.
            Assert.Null(Global.SaveDevice);
            Press(Buttons.Start);
            Until(() => Menu.homeMenu);
            Assert.True(Global.SaveDevice.IsReady);
            // The home menu is only reached after the 15 achievements have been set up.
            Assert.Equal(15, AchievementRoom.AchievementList.Count);
            Until(() => Menu.themePlay && MediaPlayer.State == MediaState.Playing);
            Assert.Contains("Sprites/Menu/StartButton", Drawn());
        }
    }
}
