using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TiledLib;
using Microsoft.Xna.Framework.Input;
using XboxGameTemplate.Classes.World.Misc;

namespace XboxGameTemplate
{
    // for organizational purposes.  Store common helper functions here
    // that can be accessed throughout your menus and code

    // store all game assets here that need to be loaded
    // Popular examples include: Sprites, fonts, and sounds
    public static class GameAssets
    {
        // let's say you need to access a sprite you've loaded from any of your
        // screens, or any file from any other part of your program.
        // Since the class is static, access it by the name of your class.

        // This also makes changing your files a snap since you don't have to
        // go through every file and change the names. Just change the names here.
        public static Texture2D LoadSprite(string dir)
        {
            // Names are relative to the Sprites folder. ContentManager caches each loaded asset,
            // so repeated calls with the same name return the same instance rather than reading it
            // again.
            return Game1.game.Content.Load<Texture2D>("Sprites/" + dir);
        }
        public static SoundEffect LoadSoundEffect(string dir)
        {
            return Game1.game.Content.Load<SoundEffect>("Music/Effects/" + dir);
        }
        public static Song LoadSong(string dir)
        {
            return Game1.game.Content.Load<Song>("Music/" + dir);
        }
        public static Map LoadMap(string dir)
        {
            return Game1.game.Content.Load<Map>("Maps/" + dir);
        }
        // Now this is an example of just a normal function.
        // This is a basic function that gets a random vector between the bounds of the
        // specified square. Since it's public, it can be accessed from anywhere,
        // provided it has access to GameAssets, and also if the specified function
        // is public.
        public static Vector2 GetRandomVector(int xmin, int xmax, int ymin, int ymax)
        {
            // Random.Next excludes its upper bound, so xmax and ymax are never produced. A min
            // greater than its max throws.
            return new Vector2(Game1.MyRand.Next(xmin, xmax), Game1.MyRand.Next(ymin, ymax));
        }
        // This function converts a sprite into a rectangle (with a position as well)
        public static Rectangle GetRectangleFromSprite(Texture2D sprite, Vector2 Position)
        {
            // Uses the whole texture size, so for sprite sheets GetRectangleFromAnimation gives
            // the frame-sized box instead.
            return new Rectangle((int)Position.X, (int)Position.Y, sprite.Width, sprite.Height);
        }

        public static SpriteFont LoadFont(string dir)
        {
            return Game1.game.Content.Load<SpriteFont>("Fonts/" + dir);
        }

        internal static Vector2 GetTopRight(int offset)
        {
            Viewport viewport = Game1.game.GraphicsDevice.Viewport;
            Microsoft.Xna.Framework.Rectangle titleSafeArea = viewport.TitleSafeArea;
            // The offset moves the point inward from the title-safe top-right corner, left by
            // offset and down by offset.
            return new Vector2((titleSafeArea.Right - offset),
                                        (Game1.game.GraphicsDevice.Viewport.TitleSafeArea.Top + offset));
        }

        internal static Vector2 GetMiddleOfScreen(int xoffset, int yoffset)
        {
            Viewport viewport = Game1.game.GraphicsDevice.Viewport;
            Microsoft.Xna.Framework.Rectangle titleSafeArea = viewport.TitleSafeArea;
            return new Vector2(titleSafeArea.Center.X + xoffset, (Game1.game.GraphicsDevice.Viewport.TitleSafeArea.Center.Y + yoffset));
        }

        internal static Rectangle GetRectangleFromAnimation(Animation myAnimation, Vector2 position)
        {
            return new Rectangle((int)position.X, (int)position.Y, myAnimation.GetFrameWidth(), myAnimation.GetFrameHeight());
        }

        /// <summary>
        /// Keeps the list in descending order with the new score merged in.
        /// </summary>
        public static void GetUpdatedList(List<int> list, int score)
        {
            list.Add(score); //Add the score to the list
            list.Sort(); //Sort ascending
            list.Reverse(); //Then reverse to create descending
            // Only one entry is dropped, so this caps the list at ten only if it held ten or fewer
            // before the call.
            if (list.Count > 10) //if over 10 values, cut the last.
                list.RemoveAt(list.Count - 1);
        }
        //have to use the this keyword to extend the class
        public static Vector2 GetVectorFromMapObject(this MapObject obj)
        {
            return new Vector2(obj.Bounds.X, obj.Bounds.Y);
        }

        public static MapObject GetObjectAtLocation(this MapObjectLayer objLayer, int x, int y, Map levelMap, Camera2D gameCam)
        {
            foreach (MapObject obj in objLayer.Objects)
            {
                // Only objects overlapping the camera are checked. The first match is returned,
                // and null if none match.
                if (gameCam.CameraRect.Intersects(obj.Bounds) && levelMap.WorldPointToTileIndex(GetVectorFromMapObject(obj)) == new Point(x, y))
                {
                    return obj;
                }
            }
            return null;
        }
        //load the high scores
        public static void LoadHighScores(string location, List<int> HighScores)
        {
            try
            {
                // When the device is not ready or the file is missing, nothing is loaded and the
                // list is left as it was.
                if (Global.SaveDevice.IsReady)
                {
                    //if a save device is available
                    if (Global.SaveDevice.FileExists(Global.containerName, location))
                    {
                        //if the score entry already exists

                        //load the score
                        Global.SaveDevice.Load(
                        Global.containerName,
                        location,
                        stream =>
                        {
                            using (StreamReader reader = new StreamReader(stream))
                            {
                                string next = reader.ReadLine();
                                while (next != null)
                                {
                                    // Scores are appended, and the list is not cleared first. The
                                    // file holds one integer per line. A line that is not a whole
                                    // number makes Convert.ToInt32 throw, which ends reading and
                                    // keeps the scores already added.
                                    HighScores.Add(Convert.ToInt32(next));
                                    next = reader.ReadLine();
                                }
                            }
                        });
                    }
                }
            }
            catch
            {
                // always put a try-catch block around loading and saving data
                // in this example, we won't handle the exception, but it is worth noting
                // that while exceptions are expensive, they are a great way to handle failures
                // so it is best to use try-catch blocks and handle exceptions accordingly if your
                // game relies on save data for progression
            }
        }

        internal static Vector2 GetVectorFromMapPoint(int x, int y)
        {
            // Tiles are 32 pixels square, so tile (3, 2) maps to pixel (96, 64).
            return new Vector2(x * 32, y * 32);
        }
        public static void Move(Vector2 heading, Vector2 targetPosition, ref Vector2 Position, float accel)
        {
            // The incoming heading value is overwritten. accel is the distance moved per call, in
            // pixels. At the target the heading is zero and is not normalized, so Position stays.
            heading = targetPosition - Position;
            if (heading != Vector2.Zero) heading.Normalize();
            Position += heading * accel;
        }
        public static float GetFeet(float pixelvalue)
        {

            /* Formula for converting pixels to feet. PixelValue * 0.13 = Feet
             * */
            float feetPerPixel = 0.13043478f; //precalculation
            // 0.13043478 is 3/23, so 230 pixels gives about 30 feet.
            return pixelvalue * feetPerPixel;
        }
    }
}
