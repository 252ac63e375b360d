/*
 * Drops a claw 3 pixels per Update until IsOnGround is set from outside, after which it bobs in
 * place; once IsPickedUp is true it stops updating and is no longer drawn. When CanDrawXbutton is
 * set, Draw shows the level's X-button sprite centred above it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XboxGameTemplate
{
    class DragonClaw
    {

        public Vector2 Position;
        public bool IsOnGround;
        float bounceFactor = 0.2f;
        int bounceFactorOsc;
        Texture2D sprite;
        public Rectangle BoundingRect;
        public bool IsPickedUp;
        public bool CanDrawXbutton;

        public DragonClaw(Vector2 pos)
        {
            Position = pos;
            sprite = GameAssets.LoadSprite("Items/dragonclaw");

            BoundingRect = GameAssets.GetRectangleFromSprite(sprite, Position);
        }

        public void Update(GameTime gameTime)
        {

            if(!IsPickedUp)
            {
                // Refreshed before moving, so the box trails the drawn sprite by one step.
                BoundingRect = GameAssets.GetRectangleFromSprite(sprite, Position);
                if (IsOnGround)
                {
                    Oscillate(gameTime);
                }
                else
                {
                    Position.Y += 3f;
                }
            }
          
        }

        private void Oscillate(GameTime gameTime)
        {
            // Bobs by 0.2 pixels per Update, reversing direction after more than 400 ms of
            // accumulated time.
            Position.Y -= bounceFactor;

            bounceFactorOsc += gameTime.ElapsedGameTime.Milliseconds;

            if (bounceFactorOsc > 400)
            {
                bounceFactor = -bounceFactor;
                bounceFactorOsc = 0;
            }
        }

        public void Draw(SpriteBatch sp)
        {
            if(!IsPickedUp)
            {
                sp.Draw(sprite, Position, Color.White);

                if(CanDrawXbutton)
                {
                    // Centres the button sprite horizontally over the claw and places it 18 pixels
                    // above the claw's top.
                    sp.Draw(ALevel.xButtonSprite, new Vector2(Position.X + (sprite.Width / 2)-(ALevel.xButtonSprite.Width/2),
                        Position.Y - 18), Color.White);
                }
            }
        }
    }
}
