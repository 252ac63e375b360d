/*
 * Drops an animated fireball with growing speed, trailing up to 10 particles from the top centre
 * of its shrunken box. CollidedPlatforms starts empty and is only read here; once it holds at
 * least one platform and every listed one has IsOnFire set, CanBeDeleted becomes true.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System;
using XboxGameTemplate.Classes.World.Misc;
using System.Linq;

namespace XboxGameTemplate
{
    class FireBall
    {


        private Vector2 Position;
        public Rectangle boundingRect;
        private Texture2D sprite;
        private float fallspeed = 2f;
        public List<Platform> CollidedPlatforms;
        public bool CanBeDeleted;
        public bool IsOffScreen;

        List<Particle> particleList = new List<Particle>();
        Texture2D particleSprite;
        Animation myAnimation;
        public FireBall(Vector2 position, Texture2D sp, Texture2D part)
        {


            Position = position;
            sprite = sp;
            CollidedPlatforms = new List<Platform>();
            particleSprite = part;
            myAnimation = new Animation(sprite, 4, 8);
            boundingRect = GameAssets.GetRectangleFromAnimation(myAnimation, Position);
        }

        public void Update(GameTime gameTime)
        {
            myAnimation.Update(gameTime);
            boundingRect = GameAssets.GetRectangleFromAnimation(myAnimation, Position);
            // Shrinks the frame box by 4 pixels on every side.
            boundingRect.Inflate(-4, -4);

            Vector2 particleOrigin = new Vector2(boundingRect.Center.X, boundingRect.Top);

            // Each particle is updated twice per frame; dispersed ones jump back to the current
            // top-centre origin.
            for (int i = 0; i < particleList.Count; i++)
            {
                particleList[i].Update(gameTime);
                particleList[i].Update(gameTime);
                if (particleList[i].isDispersed)
                {
                    particleList[i].Reset(particleOrigin);
                }
            }

            // Adds one particle per Update after the loop, so a new particle is first updated on
            // the next frame.
            if (particleList.Count < 10)
            {
                particleList.Add(new Particle(particleOrigin, particleSprite, 0.5f));
            }

           Position.Y += fallspeed;
            // Speed starts at 2 and gains 0.05 per Update, reaching 3 pixels per step after 20
            // steps.
            fallspeed += 0.05f;


            // The count guard is needed because All returns true for an empty list, which would
            // mark the fireball deletable before it touches any platform.
            if(CollidedPlatforms.Count>0)
            {
               CanBeDeleted = CollidedPlatforms.All(c => c.IsOnFire);
            }

        }

        public void Draw(SpriteBatch spriteBatch)
        {
            foreach (Particle p in particleList)
            {
                p.Draw(spriteBatch);
            }

            spriteBatch.Draw(sprite, Position, myAnimation.GetSourceRectangle(), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
        }
    }
}
