using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using TiledLib;
using XboxGameTemplate.Classes.Player;
using XboxGameTemplate;
using EasyStorage;

namespace XboxGameTemplate
{
    /// <summary>
    /// Each world class fills in the level fields and then calls LoadContent once, so every field
    /// the base needs must be set before that call.
    /// </summary>
    class Level1 : ALevel
    {
        /// <summary>
        /// Constructor for Level one
        /// </summary>
        /// <param name="number">The level you're on</param>
        public Level1(int number)
        {
            //Sets the map of the level
            LevelMap = GameAssets.LoadMap(string.Format("1-{0}", number.ToString()));
            //Gets the gem sprite
            GemSprite = GameAssets.LoadSprite(string.Format("Items/gem1{0}", number.ToString()));
            //Sets the players start position
            PlayerPosition = GameAssets.GetVectorFromMapPoint(10, 117);
            // Background and music are chosen by world prefix plus stage number, so
            // "Backgrounds/1-3" and "giants/3" belong to stage three of this world.
            LevelBackGround = GameAssets.LoadSprite("Backgrounds/1-" + number);
            LevelMusic = GameAssets.LoadSong("giants/" + number);
            // Only stage one of this world gets the intro song and the first-level flag; other
            // stages leave both at their defaults.
            if (number == 1)
            {
                IntroMusic = GameAssets.LoadSong("intro");
                IsFirstLevel = true;

            }

            // LoadContent runs last because it depends on the map, sprites and start point
            // assigned above.
            LoadContent();
        }
    }

    class Level2 : ALevel
    {

        /// <summary>
        /// Constructor for Level two
        /// </summary>
        /// <param name="number">The level you're on</param>
        public Level2(int number)
        {
            //Sets the map of the level
            LevelMap = GameAssets.LoadMap(string.Format("2-{0}", number.ToString()));
            //Gets the gem sprite
            GemSprite = GameAssets.LoadSprite(string.Format("Items/gem2{0}", number.ToString()));
            // Worlds two to four load the conveyer platform sprite; this world does not.
            ConveyerPlatformSprite = GameAssets.LoadSprite("Platforms/conveyer");

            //Sets the players start position
            PlayerPosition = GameAssets.GetVectorFromMapPoint(10, 117);
            LevelBackGround = GameAssets.LoadSprite("Backgrounds/2-" + number);
            LevelMusic = GameAssets.LoadSong("robots/" + number);
            LoadContent();
        }
    }

    class Level3 : ALevel
    {
        /// <summary>
        /// Constructor for Level three
        /// </summary>
        /// <param name="number">The level you're on</param>
        public Level3(int number)
        {
            //Sets the map of the level
            LevelMap = GameAssets.LoadMap(string.Format("3-{0}", number.ToString()));
            //Gets the gem sprite
            GemSprite = GameAssets.LoadSprite(string.Format("Items/gem3{0}", number.ToString()));
            ConveyerPlatformSprite = GameAssets.LoadSprite("Platforms/conveyer");

            // Each stage of this world has its own start point; rows 0 and 1 put the player at the
            // top of the map instead of near the bottom as in other worlds.
            if (number == 1)
                PlayerPosition = GameAssets.GetVectorFromMapPoint(19, 0);
            // A number outside 1 to 4 matches no branch and leaves PlayerPosition unset.
            if (number == 2)
                PlayerPosition = GameAssets.GetVectorFromMapPoint(28, 0);
            if (number == 3)
            {
                PlayerPosition = GameAssets.GetVectorFromMapPoint(20, 1);
                // Only stage three of this world is marked as the arm race level.
                ArmRaceLevel = true;
            }
            if (number == 4)
            {
                PlayerPosition = GameAssets.GetVectorFromMapPoint(10, 116);
            }

            LevelBackGround = GameAssets.LoadSprite("Backgrounds/3-" + number);
            LevelMusic = GameAssets.LoadSong("atlantis/" + number);
            LoadContent();
        }
    }

    class Level4 : ALevel
    {
        /// <summary>
        /// Constructor for Level four
        /// </summary>
        /// <param name="number">The level you're on</param>
        public Level4(int number)
        {
            LevelMap = GameAssets.LoadMap(string.Format("4-{0}", number.ToString()));
            GemSprite = GameAssets.LoadSprite(string.Format("Items/gem4{0}", number.ToString()));
            ConveyerPlatformSprite = GameAssets.LoadSprite("Platforms/conveyer");
            PlayerPosition = GameAssets.GetVectorFromMapPoint(10, 117);
            LevelBackGround = GameAssets.LoadSprite("Backgrounds/4-" + number);
            // Only stage four of this world sets the final-level flag.
            if (number == 4)
            {
                IsFinalLevel = true;
            }
            LevelMusic = GameAssets.LoadSong("dragons/" + number);
            LoadContent();
        }
    }

}
