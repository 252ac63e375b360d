/*
 * Sinks an arm sprite from map point (18, 0) toward map point (27, 119), moving it 0.3 pixels per
 * Update until its bottom edge reaches that point's Y, then holds it there with IsOnFloor set.
 * While sinking it spawns and recycles up to 30 bubble particles above its centre; Draw paints the
 * bubbles first and the arm over them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using XboxGameTemplate.Classes.World.Misc;

namespace XboxGameTemplate
{
    class AtlantisArm
    {
        public Vector2 Position;
        public Vector2 EndPosition;
        private Rectangle BoundingRectangle;
        public Texture2D Sprite
        {
            get;
            set;
        }
        private float fallSpeed;

        public AtlantisArm()
        {
            fallSpeed = 0.3f;
            Position = GameAssets.GetVectorFromMapPoint(18, 0);
            EndPosition = GameAssets.GetVectorFromMapPoint(27, 119);

            Sprite = GameAssets.LoadSprite("Items/armSprite");

            BoundingRectangle = GameAssets.GetRectangleFromSprite(Sprite, Position);
        }

        List<Particle> ParticleList = new List<Particle>();
        public bool IsOnFloor;

        /// <summary>
        /// Update method for the AtlantisArm class
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values</param>
        public void Update(GameTime gameTime)
        {
            // Refreshed before this frame's move, so bubble spawn points trail the arm by one
            // 0.3-pixel step.
            BoundingRectangle = GameAssets.GetRectangleFromSprite(Sprite, Position);

            if(!IsOnFloor)
            {
                Underwater(gameTime);
                Position.Y += fallSpeed;
            }
            


            // Checked after the move, so the bottom edge can pass EndPosition.Y by less than 0.3
            // pixels before the arm stops; once set, neither the arm nor its bubbles are updated
            // again, though Draw still paints them.
            if(Position.Y + Sprite.Height>=EndPosition.Y)
            {
                IsOnFloor = true;
            }
           


        }

        private void Underwater(GameTime gameTime)
        {
            // Adds one bubble per call until 30 exist; dispersed bubbles are reset to the spawn
            // point 110 pixels above the box centre rather than re-created.
            if (ParticleList.Count < 30)
            {
                ParticleList.Add(new Particle(new Vector2(BoundingRectangle.Center.X, 
                    BoundingRectangle.Center.Y-110), GameAssets.LoadSprite("Particles/bubble"), 1.5f));
            }

            for (int i = 0; i < ParticleList.Count; i++)
            {
                ParticleList[i].Update(gameTime);
                if (ParticleList[i].isDispersed)
                {
                    ParticleList[i].Reset(new Vector2(BoundingRectangle.Center.X, 
                        BoundingRectangle.Center.Y-110));
                }
            }
        }

        /// <summary>
        /// Draw method for the AtlantisArm class
        /// </summary>
        /// <param name="sp">The spritebatch object of the game</param>
        public void Draw(SpriteBatch sp)
        {
            foreach (Particle p in ParticleList)
            {
                p.Draw(sp);
            }

            sp.Draw(Sprite, Position, Color.White);

           
        }
    }
}
