/*
 * A pickup gem that bobs up and down in place and keeps a collision rectangle matching its sprite.
 * Once IsPickedUp is set the gem is no longer drawn, but Update still runs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace XboxGameTemplate
{
    class Gem
    {
        public bool IsPickedUp; // has the player collided to this object
        Texture2D Sprite;
        public Rectangle Rect;
        Vector2 Position;
        float bounceFactor = 0.2f;
        int bounceFactorOsc;

        public Gem(Vector2 pos, Texture2D sprite)
        {
            Sprite = sprite;
            Position = pos;
            Rect = GameAssets.GetRectangleFromSprite(sprite, Position);
        }
     
        public void Update(GameTime gameTime)
        {
            // Rect is taken before Bounce moves the gem, so it trails the drawn position by one
            // update.
            Rect = GameAssets.GetRectangleFromSprite(Sprite, Position);
            Bounce(gameTime);
        }

        void Bounce(GameTime gameTime)
        {
            Position.Y -= bounceFactor;
            bounceFactorOsc += gameTime.ElapsedGameTime.Milliseconds;
            // The direction flips after more than 300 ms. At 16 ms per update that is 19 updates,
            // about 3.8 pixels each way.
            if (bounceFactorOsc > 300)
            {
                bounceFactor = -bounceFactor;
                bounceFactorOsc = 0;
            }
        }

        public void Draw(SpriteBatch sp)
        {
            if (!IsPickedUp) sp.Draw(Sprite, Position, Color.White);
           
        }
    }
}
