using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace XboxGameTemplate
{
    /// <summary>
    /// A fading animated mark left behind a type 4 bullet.
    /// </summary>
    public class BulletTrail
    {

        public Vector2 Position
        {
            get;
            set;
        }

        Texture2D sprite;

        public bool IsActive
        {
            get;
            set;
        }

        /// <summary>
        /// Alpha is held in thousandths: 1000 is opaque, and the trail ends at 300.
        /// </summary>
        float alpha = 1000f;
        float drawAlpha;
        int activetime = 2000;

        public Rectangle boundingRect;
        Animation myAnimation;
        

        /// <summary>
        /// Constructor for the BuletTrail class
        /// </summary>
        /// <param name="position">Represents the current position in the world</param>
        public BulletTrail(Vector2 position)
        {
            Position = position;
            sprite = GameAssets.LoadSprite("Items/trailingsprite");

            myAnimation = new Animation(sprite, 4, 8f);
            boundingRect = GameAssets.GetRectangleFromAnimation(myAnimation, Position);
            IsActive = true;
        }

        /// <summary>
        /// Update method for the BulletTrail class
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values</param>
        public void Update(GameTime gameTime)
        {

            drawAlpha = alpha / 1000f;


            if (IsActive)
            {
                myAnimation.Update(gameTime);

                if (activetime >= 0)
                {
                    // Loses half the frame's milliseconds, so going from 1000 to 300 takes about
                    // 1.4 seconds.
                    alpha -= gameTime.ElapsedGameTime.Milliseconds / 2;

                }
            }

            if (alpha <= 300f)
            {
                IsActive = false;
            }
            
        }

        /// <summary>
        /// Draw method for the BulletTrail class
        /// </summary>
        /// <param name="spriteBatch">The game's spritebatch object</param>
        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(sprite, Position, myAnimation.GetSourceRectangle(), Color.White* drawAlpha);
        }
    }
}
