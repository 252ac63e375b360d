/*
 * Drives a block that either falls with growing speed once IsActivated is set or, when built from
 * the fallingBlock3 sprite, acts as a bubble that rises instead, may drift between tile bounds,
 * and bursts after the player has been inside it for over two seconds. The public awakeRect strip
 * lies below a falling block and above a bubble. Seven bubble particles stay pinned to the centre
 * until the burst, then are updated and drawn until all have dispersed; Draw paints only while
 * isOnScreen is true.
 */
using XboxGameTemplate.Classes.World.Misc;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;

namespace XboxGameTemplate
{
    class FallingBlock
    {
        /// <summary>
        /// Vector2 value representing the current position
        /// </summary>
        private Vector2 Position;

        public Vector2 StartPosition;

        /// <summary>
        /// Whether the block has been triggered to move
        /// </summary>
        public bool IsActivated;
        public bool isOnScreen;

        /// <summary>
        /// Sprite for the falling block
        /// </summary>
        private Texture2D sprite;

        /// <summary>
        /// Bounding rectangle for the object
        /// </summary>
        public Rectangle boundingRect;
        /// <summary>
        /// Awake area for the falling block
        /// </summary>
        public Rectangle awakeRect;


        public bool IsBubble;
        public bool ContainsPlayer;
        public bool HasBurst;
        List<Particle> ParticleList;
        int bubbleTime;

        public bool HasEmmitedBubbles;
        SoundEffect bubbleBurst;
        public bool IsDynamic;
        private float MaxFloatX;
        private float MinFloatX;

        public int TileDistance;

        public float MoveSpeed = 1.5f;

        /// <summary>
        /// Constructor for the FallingBlock class
        /// </summary>
        /// <param name="pos">Loads the starting position</param>
        /// <param name="sp">Defines the sprite for the object</param>
        public FallingBlock(Vector2 pos, Texture2D sp, bool isDynamic, int tileDistance)
        {
            Position = pos;
            StartPosition = pos;
            
            sprite = sp;

            // Textures are compared by reference, so the bubble kind is only detected when the
            // passed texture is the same instance LoadSprite returns.
            if(sprite == GameAssets.LoadSprite("Items/fallingBlock3"))
            {
                IsBubble = true;
            }

            // The box is inset 8 pixels on every side: a 32 by 32 sprite at (64, 96) gives (72,
            // 104, 16, 16).
            boundingRect = new Rectangle((int)Position.X + 8, (int)Position.Y + 8, sprite.Width - 16, sprite.Height - 16);
            if (IsBubble)
            {
                // A 116-pixel-tall strip ending at the box top, starting sprite.Width/4 left of
                // the box centre and half the box wide; for a 32-wide sprite that is 8 pixels,
                // from centre minus 8 to the centre.
                awakeRect = new Rectangle(boundingRect.Center.X - (sprite.Width/4), boundingRect.Top - 116, boundingRect.Width / 2, 116);

                bubbleBurst = GameAssets.LoadSoundEffect("bubbleBurst");
                

            }
            else
            {
                awakeRect = new Rectangle(boundingRect.Center.X - (sprite.Width / 4), boundingRect.Bottom, boundingRect.Width / 2, 116);
            }

            ParticleList = new List<Particle>();

            // Seven bubble particles with a slow disperse speed of 0.02 serve as the burst effect.
            for(int i = 0; i<7;i++)
            {
                ParticleList.Add(new Particle(new Vector2(boundingRect.Center.X, boundingRect.Center.Y),
                    GameAssets.LoadSprite("Particles/bubble"), 3f));
                ParticleList[i].disperseSpeed = 0.02f;
            }
            IsDynamic = isDynamic;

            if(IsDynamic && IsBubble)
            {
                // Float range around the start X: with tileDistance 3 at X 320, MaxFloatX is 416
                // and MinFloatX 256; other blocks leave both at zero.
                MaxFloatX = Position.X + 32 * tileDistance;
                MinFloatX = Position.X - (32 * (tileDistance-1));
                TileDistance = tileDistance;
            }
        }

        private float fallspeed = 2f;
        /// <summary>
        /// Update method for the FallingBlock class
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values</param>
        public void Update(GameTime gameTime)
        {
            // Until the burst, particles are reset to the box centre every frame so they start
            // from wherever the bubble is; this uses the previous frame's box.
            if(!HasBurst && IsBubble)
            {
                foreach(Particle p in ParticleList)
                {
                    p.Reset(new Vector2(boundingRect.Center.X, boundingRect.Center.Y));
                }
            }

            boundingRect = new Rectangle((int)Position.X + 8, (int)Position.Y + 8, sprite.Width - 16, sprite.Height - 16);

            if (!IsBubble)
            {
                if (IsActivated)
                {
                    Position.Y += fallspeed;
                    // Gains 0.05 per Update: starting at 2, the block falls 3 pixels per step
                    // after 20 steps; bubbles below gain only 0.02.
                    fallspeed += 0.05f;
                }
            }
            else
            {
                
                if(IsActivated)
                {
                    Position.Y -= fallspeed;
                    fallspeed += 0.02f;
                }

                if (ContainsPlayer)
                {
                    BurstBubble(gameTime);
                }

                // Recomputed each frame; particles are only updated between the burst and the
                // moment all of them have dispersed.
                HasEmmitedBubbles = ParticleList.All(p => p.isDispersed);

               if(HasBurst && !HasEmmitedBubbles)
                {
                    foreach(Particle p in ParticleList)
                    {
                        p.Update(gameTime);
                    }
                }

                // A dynamic bubble stops drifting as soon as the player is inside it.
                if(IsDynamic && !ContainsPlayer)
                {
                    foreach(Particle p in ParticleList)
                    {
                        p.Position = new Vector2(boundingRect.Center.X, boundingRect.Center.Y);
                    }
                    FloatingHorizontal(gameTime);
                }
                
            }
        }

        private void FloatingHorizontal(GameTime gameTime)
        {
            // Moves first and checks after, so the block can pass a bound by one step before
            // MoveSpeed flips; with the range above it turns once X exceeds 384 (X plus 32 past
            // 416) or drops below 256.
            Position = new Vector2(Position.X + MoveSpeed, Position.Y);

            if (Position.X + 32 > MaxFloatX || Position.X < MinFloatX)
            {
                MoveSpeed = -MoveSpeed;
            }
        }

        private void BurstBubble(GameTime gameTime)
        {
            // Time is only counted on frames where ContainsPlayer is set and is never reset, so
            // separate stays inside add up toward the 2000 ms limit; the burst sound plays once.
            if(!HasBurst)
            {
                bubbleTime += gameTime.ElapsedGameTime.Milliseconds;


                if(bubbleTime>2000)
                {
                    HasBurst = true;
                    bubbleBurst.Play();

                }
            }

        }

        /// <summary>
        /// Draw method for the FallingBlock class
        /// </summary>
        /// <param name="spriteBatch">The spritebatch object of the game</param>
        public void Draw(SpriteBatch spriteBatch)
        {
            // The block sprite shows until the burst, then only the particles until all are
            // dispersed.
            if (isOnScreen)
            {
                if (!HasBurst)
                {
                    spriteBatch.Draw(sprite, Position, Color.White);
                }
                if (HasBurst && !HasEmmitedBubbles)
                {
                    foreach (Particle p in ParticleList)
                    {
                        p.Draw(spriteBatch);
                    }
                }
            }
        }
    }
}
