/*
 * Moves a projectile sideways and keeps its collision box, particle stream and optional trail in
 * step with it. The constructor picks one of four kinds by comparing the given texture with loaded
 * sprites and sets a start offset, rotation and box for that kind. Update then rebuilds the box,
 * through a rotation matrix for the angled kind, re-anchors and recycles particles, and advances
 * the position; the animated third kind also bobs once 300 ms have passed, and the fourth drops
 * fading BulletTrail objects. Draw paints trails, then particles, then the sprite.
 */
using Microsoft.Xna.Framework.Audio;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;
using XboxGameTemplate.Classes.World.Misc;

namespace XboxGameTemplate
{
    class Bullet
    {
        private Texture2D sprite;
        Texture2D particleSprite;
        private int facing;
        public bool IsOnScreen;
        private SpriteEffects flip = new SpriteEffects();
        private Vector2 Position;
        /// <summary>
        /// Vertical pixels moved per Update while bobbing; Oscillate flips its sign every 400 ms.
        /// </summary>
        private float bounceFactor = 2f;
        public Rectangle boundingRect;
        List<Particle> particleList = new List<Particle>();
        public List<BulletTrail> TrailList = new List<BulletTrail>();
        int TrailTime;
        float rotation;
        /// <summary>
        /// Kind chosen in the constructor: 1, 2 and 3 match the bullet1, bullet2 and bullet3
        /// sprites, 4 is any other texture; it also forms the particle sprite name.
        /// </summary>
        int type;
        Matrix transformation;
        bool IsSwordFish;
        public TransformedRect transform = new TransformedRect();
        private int bounceFactorOsc;
        bool IsOutofCave;
        private int outofCaveTime;
        Animation myAnimation;
        /// <summary>
        /// Where new and dispersed particles are placed: the box centre, or the trailing edge for
        /// the third kind.
        /// </summary>
        private Vector2 ParticleResetPos;

        /// <summary>
        /// Constructor for the Bullet class
        /// </summary>
        /// <param name="facing">Represents which side of the screen the bullet needs to travel in</param>
        /// <param name="position">Represents the current position in the world</param>
        /// <param name="sp">The sprite for the bullet</param>
        /// <param name="isRotated">Determines wether a bullet needs to be rotated</param>
        public Bullet(int facing, Vector2 position, Texture2D sp, bool isRotated)
        {
            type = 0;
            this.facing = facing;
            sprite = sp;
            flip = facing > 0 ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
        

            // The box is inset 5 pixels on each side horizontally: a 32-wide sprite at X 100
            // covers 105 to 127.
            boundingRect = new Rectangle((int)position.X+5, (int)position.Y, sprite.Width - 10, sprite.Height);
            

            Position = position;
            ParticleResetPos = new Vector2(boundingRect.Center.X, boundingRect.Center.Y);

            // Texture2D is compared by reference here, so a kind only matches when LoadSprite
            // returns the same instance that was passed in.
            if (sprite == GameAssets.LoadSprite("Items/bullet1"))
            {
                type = 1;
            }
            else if(sprite == GameAssets.LoadSprite("Items/bullet2"))
            {
                type = 2;
                if(isRotated)
                {
                    // The angle is 2.6 radians signed by facing, and the start point is nudged: 25
                    // right and 10 down when facing right, 2 up otherwise.
                    rotation = 2.6f*facing;

                    if(facing>0)
                    {
                        Position.Y += 10f;
                        Position.X += 25f;
                    }
                    else
                    {
                        Position.Y -= 2;
                    }
                    // Moves the sprite centre to the origin, rotates, then moves to Position,
                    // matching Draw, which rotates about the sprite centre; the box comes from the
                    // full sprite rectangle under this matrix.
                    transformation =
                        Matrix.CreateTranslation(new Vector3(-new Vector2((sprite.Width / 2),
                        (sprite.Height / 2)), 0)) *
                        Matrix.CreateRotationZ(rotation) *
                      Matrix.CreateTranslation(new Vector3(Position, 0));

                    boundingRect = transform.CalculateBoundingRectangle(new Rectangle(
                       0,
                       0,
                       sprite.Width,
                       sprite.Height),
                       transformation);
                    
                }
                else
                {
                    // The unrotated second kind starts 10 pixels ahead in its direction of travel
                    // and 5 pixels up.
                    if (facing > 0)
                    {
                        Position.X += 10f;
                    }
                    else
                    {
                       Position.X -= 10f;
                    }

                    Position.Y -= 5f;
                }
          
                  
                
              
            }
            else if(sprite == GameAssets.LoadSprite("Items/bullet3"))
            {
                myAnimation = new Animation(sprite, 4, 8);
                type = 3;
                // The third kind's box comes from the current animation frame, and the flag set
                // next enables bobbing and edge-anchored bubbles.
                boundingRect = GameAssets.GetRectangleFromAnimation(myAnimation, Position);
                IsSwordFish = true;
            }
            else
            {
                type = 4;
            }

            // The name is built from type, e.g. type 2 loads Particles/gunParticle2; the third
            // kind swaps in the bubble sprite just below.
            particleSprite = GameAssets.LoadSprite("Particles/gunParticle" + type);

            if(type==3)
            {
                particleSprite = GameAssets.LoadSprite("Particles/bubble");
                if (facing > 0)
                {
                    // Bubbles start at the back edge: the left edge when moving right, the right
                    // edge when moving left.
                    ParticleResetPos = new Vector2(boundingRect.X, boundingRect.Center.Y);

                }
                else
                {
                    ParticleResetPos = new Vector2(boundingRect.Right, boundingRect.Center.Y);
                }
            }
          
        }

        /// <summary>
        /// Update method for the Bullet class
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values</param>
        public void Update(GameTime gameTime)
        {

            // Uses last frame's box; for the third kind the origin is computed again after the box
            // update below, so new particles use the current frame.
            if (type == 3)
            {
                if (facing > 0)
                {
                    ParticleResetPos = new Vector2(boundingRect.X, boundingRect.Center.Y);

                }
                else
                {
                    ParticleResetPos = new Vector2(boundingRect.Right, boundingRect.Center.Y);
                }
            }
            else
            {
                ParticleResetPos = new Vector2(boundingRect.Center.X, boundingRect.Center.Y);
            }
           

            if (type == 4)
            {
                AddTrail(gameTime);
            }
            
            // The timer counts once and the flag never clears; with 16 ms frames it trips on the
            // 19th Update (304 ms > 300), and only then does the third kind start bobbing.
            if(!IsOutofCave)
            {
                outofCaveTime += gameTime.ElapsedGameTime.Milliseconds;

                if(outofCaveTime>300)
                {
                    IsOutofCave = true;
                }
            }
            

            if (rotation == 0)
            {
                if (!IsSwordFish)
                {
                    boundingRect = new Rectangle((int)Position.X + 5, (int)Position.Y, sprite.Width - 10, sprite.Height);
                }
                else
                {
                    myAnimation.Update(gameTime);
                    boundingRect = GameAssets.GetRectangleFromAnimation(myAnimation, Position);
                    // Trims 5 pixels off each side horizontally, as the constructor's inset does
                    // for plain sprites.
                    boundingRect.Inflate(-5, 0);
                }
            }
            else
            {
                // Unlike the constructor, the rotated box here is built from a sprite rectangle 15
                // pixels narrower, with the centring origin shifted to match.
                transformation =
                  Matrix.CreateTranslation(new Vector3(-new Vector2(((sprite.Width - 15) / 2),
                  (sprite.Height / 2)), 0)) *
                  Matrix.CreateRotationZ(rotation) *
                Matrix.CreateTranslation(new Vector3(Position, 0));

                boundingRect = transform.CalculateBoundingRectangle(new Rectangle(
                   0,
                   0,
                   sprite.Width - 15,
                   sprite.Height),
                   transformation);

            }

            if (IsSwordFish)
            {
                if (facing > 0)
                {
                    ParticleResetPos = new Vector2(boundingRect.X, boundingRect.Center.Y);

                }
                else
                {
                    ParticleResetPos = new Vector2(boundingRect.Right, boundingRect.Center.Y);
                }
            }

            // One particle is added per Update until 20 exist; after that, dispersed ones are
            // moved back to the current origin and reused.
            if (particleList.Count < 20)
            {
                particleList.Add(new Particle(ParticleResetPos, particleSprite, 0.5f));
            }

            for (int i = 0; i < particleList.Count; i++)
            {
                // Update runs twice per particle per frame, so particles advance two steps for
                // each bullet step.
                particleList[i].Update(gameTime);
                particleList[i].Update(gameTime);
                if (particleList[i].isDispersed)
                {
                    particleList[i].Reset(ParticleResetPos);
                }
            }

            if (IsSwordFish && IsOutofCave)
            {
                Oscillate(gameTime);
            }

            // The rotated kind climbs 4 pixels and moves 5 sideways per Update; every other kind
            // moves 4 sideways, with vertical change only from bobbing.
            if (rotation != 0)
            {
                Position.Y -= 4f;
                if (facing > 0)
                {
                    Position.X += 5f;
                }
                else
                {
                    Position.X -= 5f;
                }
                
            }
            else
            {
                if (facing > 0)
                {
                    Position.X += 4f;
                }
                else
                {
                    Position.X -= 4f;
                }
            }
        }


        /// <summary>
        /// Drops a trail at the current position after more than 500 ms and resets the timer to 0,
        /// discarding overshoot; inactive trails are removed, with i stepped back so the element
        /// shifted into slot i is not skipped.
        /// </summary>
        private void AddTrail(GameTime gameTime)
        {
            TrailTime += gameTime.ElapsedGameTime.Milliseconds;

            if (TrailTime > 500)
            {
                TrailList.Add(new BulletTrail(Position));
                TrailTime = 0;
            }

            for(int i=0; i<TrailList.Count; i++)
            {
                TrailList[i].Update(gameTime);

                if(!TrailList[i].IsActive)
                {
                    TrailList.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Starting with bounceFactor at 2, Y drops 2 pixels per Update for just over 400 ms, then
        /// rises for the same span, and so on.
        /// </summary>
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

        /// <summary>
        /// Draw method for the Bullet class
        /// </summary>
        /// <param name="spriteBatch">The game's spritebatch object</param>
        public void Draw(SpriteBatch spriteBatch)
        {

            if (type == 4)
            {
                foreach (BulletTrail b in TrailList)
                {
                    b.Draw(spriteBatch);
                }
            }

            foreach (Particle p in particleList)
            {
                p.Draw(spriteBatch);
            }

            if (rotation != 0)
            {
                // Drawn around the sprite centre so the image lines up with the centred rotation
                // matrix used for the box.
                spriteBatch.Draw(sprite, Position, null, Color.White, rotation, new Vector2(sprite.Width / 2,
                        sprite.Height / 2), 1f, flip, 0f);
            }
            else
            {
                if (!IsSwordFish)
                {
                    spriteBatch.Draw(sprite, Position, null, Color.White, 0f, Vector2.Zero, 1f, flip, 0f);
                }
                else
                {
                   spriteBatch.Draw(sprite, Position, myAnimation.GetSourceRectangle(), Color.White, 0f, Vector2.Zero, 1f, flip, 0f);

                }
            }
        }
    }
}
