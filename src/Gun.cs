using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XboxGameTemplate
{
    /// <summary>
    /// Fires bullets horizontally from one edge of the level toward the other, spawning one on
    /// construction and then one every 3 to 4 seconds.
    /// </summary>
    class Gun
    {

        public bool IsOnScreen;
        private int bulletAddInterval;
        private int bulletAddTimer;
        private int facing;
        public bool IsRotated;

        
        private Texture2D sprite;
        private Texture2D bulletSprite;
        private SpriteEffects flip = new SpriteEffects();
        private Vector2 Position;

        public List<Bullet> BulletList;
        public Rectangle boundingRect;


        /// <summary>
        /// Gun constructor
        /// </summary>
        /// <param name="position">Represents the current position in the world</param>
        /// <param name="bullSprite">The sprite for the bullet objects</param>
        /// <param name="gunSprite">The sprite for the gun object</param>
        /// <param name="isRot">Determines whether the gun is rotated</param>
        public Gun(Vector2 position, Texture2D bullSprite, Texture2D gunSprite, bool isRot)
        {
            if(isRot)
            {
                IsRotated = true;
                gunSprite = GameAssets.LoadSprite("Items/gun2r");
            }
            bulletSprite = bullSprite;
            sprite = gunSprite;

            // A gun in the right half of the span up to map column 30 fires left; otherwise it
            // fires right.
            if (position.X > GameAssets.GetVectorFromMapPoint(30, 106).X/2f)
            {
                facing = -1;
            }
            else
            {
                facing = 1;
            }
            Position = position;
            // The gun is snapped to column 10 or to column 30 minus its width, so only its Y comes
            // from the given position.
            if(facing>0)
            Position = new Vector2(GameAssets.GetVectorFromMapPoint(10, 106).X, Position.Y);
            else
            Position = new Vector2(GameAssets.GetVectorFromMapPoint(30, 106).X - sprite.Width, Position.Y);
            flip = facing > 0 ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
          


            BulletList = new List<Bullet>();

            boundingRect = GameAssets.GetRectangleFromSprite(sprite, Position);


            // The spawn interval is picked once per gun, so each gun keeps its own steady rhythm.
            bulletAddInterval = Game1.MyRand.Next(3000, 4000);
          

            // Bullets spawn 12 pixels below the gun's top.
            BulletList.Add(new Bullet(facing, new Vector2(Position.X, Position.Y+12),
                bulletSprite, IsRotated));
        }

        /// <summary>
        /// Update method for the Gun class
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values</param>
        /// <param name="camera">The game's 2Dcamera object</param>
        public void Update(GameTime gameTime, Camera2D camera)
        {
            bulletAddTimer += gameTime.ElapsedGameTime.Milliseconds;

            // Resetting to zero rather than subtracting drops the overshoot, so the real interval
            // runs slightly past bulletAddInterval.
            if(bulletAddTimer>bulletAddInterval)
            {
                BulletList.Add(new Bullet(facing, new Vector2(Position.X, Position.Y + 12),
                bulletSprite, IsRotated));
                bulletAddTimer = 0;
            }

            // Stepping i back after RemoveAt keeps the next bullet from being skipped; a bullet is
            // discarded the first frame its rectangle leaves the camera.
            for(int i = 0; i<BulletList.Count; i++)
            {
                BulletList[i].Update(gameTime);
               BulletList[i].IsOnScreen = camera.IsRectangleOnscreen(BulletList[i].boundingRect);
                if(!BulletList[i].IsOnScreen)
                {
                    BulletList.RemoveAt(i);
                    i--;
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {

            foreach (Bullet b in BulletList)
            {
                b.Draw(spriteBatch);
            }

            spriteBatch.Draw(sprite, Position, null, Color.White, 0f, Vector2.Zero, 1f, flip, 0f);

        }
        
    }
}
