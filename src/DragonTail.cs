/*
 * Once IsActivated is set, flies a tail sprite rightward from left of the world origin at 2 pixels
 * per Update while bobbing, and drops a single DragonClaw as it nears DropPosition. The tail stops
 * moving and drawing for good after passing map column 40, but the claw keeps updating and is
 * marked grounded when it reaches the drop height.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using XboxGameTemplate.Classes.World.Misc;

namespace XboxGameTemplate
{
    class DragonTail
    {
        public Vector2 Position;
        Texture2D sprite;
        public DragonClaw claw;
        public Vector2 DropPosition;
        bool CanDropClaw;
        float bounceFactor = 2f;
        int bounceFactorOsc;
        public bool HasDropedClaw;
        public bool IsActivated;
        SoundEffect flapSound;
        bool flapSoundPlaying;
        bool CanBeDrawn = true;
        public DragonTail()
        {
            sprite = GameAssets.LoadSprite("Items/dragontail");


            // Starts with its right edge 400 pixels left of X 0.
            Position = new Vector2(-sprite.Width - 400, -10);

            DropPosition = GameAssets.GetVectorFromMapPoint(28, 8);

            flapSound = GameAssets.LoadSoundEffect("dragonFlap");
        }

        public void Update(GameTime gameTime)
        {
            if(IsActivated && CanBeDrawn)
            {
                Position.X += 2;
              
            //Initiate claw fall
            if (Position.X + sprite.Width + 100 >= DropPosition.X - 400)
            {
                // Fires when the right edge plus 100 reaches 400 pixels short of the drop X; with
                // DropPosition.X at 900 that is once the right edge reaches 400.
                CanDropClaw = true;
            }

            if(CanDropClaw && !HasDropedClaw)
            {
                // The claw spawns at the drop column but at the tail's current height;
                // HasDropedClaw makes this happen only once.
                claw = new DragonClaw(new Vector2(DropPosition.X, Position.Y));
                HasDropedClaw = true;
            }

            Oscillate(gameTime);

            if(Position.X>GameAssets.GetVectorFromMapPoint(40, 0).X)
            {
                CanBeDrawn = false;
            }

            // The flag is never cleared, so the flap sound plays once per DragonTail.
            if(!flapSoundPlaying)
            {
                flapSound.Play();

                flapSoundPlaying = true;
            }
            
            }

            if(HasDropedClaw)
            {
                // Checked before the claw's own Update, so its last 3-pixel fall can end slightly
                // below DropPosition.Y.
                if(claw.Position.Y>= DropPosition.Y)
                {
                    claw.IsOnGround = true;
                }
                claw.Update(gameTime);
            }
        }

        private void Oscillate(GameTime gameTime)
        {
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
            if(HasDropedClaw)
            {
                claw.Draw(sp);
            }

            if(IsActivated && CanBeDrawn)
            {
                sp.Draw(sprite, Position, Color.White);
            }
           
        }
    }
}
