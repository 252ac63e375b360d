/*
 * A fading sprite particle that drifts in a straight line toward a random target and marks itself
 * dispersed once it has faded or arrived, so an owner can recycle it with Reset. Each Update
 * lowers alpha first and then moves.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XboxGameTemplate.Classes.World.Misc
{
    class Particle
    {
        public Vector2 Position;
        public Vector2 targetPosition;
        public Vector2 heading;
        Color PartColor;
        public bool isDispersed;
        Texture2D Sprite;
        float scale;
        int Type;
        float alpha = 1f;
        public float disperseSpeed = 0.02f;
        float accel = 0.8f;

        public Particle(Vector2 sp, Texture2D sprite)
        {
            Position = sp;
            // Each target axis is drawn from -1000 to 1999, and scale from 0.5 to 1.0 in steps of
            // 0.05.
            targetPosition = new Vector2(Game1.MyRand.Next(-1000, 2000), Game1.MyRand.Next(-1000, 2000));
            scale = Game1.MyRand.Next(10, 21) / 20f;
            Sprite = sprite;
        }

        public Particle(Vector2 sp, Texture2D sprite, float accel)
        {
            Position = sp;
            targetPosition = new Vector2(Game1.MyRand.Next(-1000, 2000), Game1.MyRand.Next(-1000, 2000));
            scale = Game1.MyRand.Next(10, 21) / 20f;
            Sprite = sprite;
            this.accel = accel;
        }

        public void Update(GameTime gameTime)
        {
            Disperse(gameTime);
            Movement();
        }

        void Disperse(GameTime gameTime)
        {
            // With the default speed of 0.02, alpha reaches zero after 50 updates.
            if (alpha > 0f) alpha -= disperseSpeed;
            // Coming within 2 pixels of the target ends the particle at once.
            if (Vector2.Distance(targetPosition, Position) <= 2f) alpha = 0f;
            if (alpha <= 0f) isDispersed = true;
        }

        void Movement()
        {
            heading = targetPosition - Position;
            heading.Normalize();
            // Moves a fixed accel pixels per update toward the target, 0.8 by default.
            Position += heading * accel;
        }

        public void Reset(Vector2 Pos)
        {
            Position = Pos;
            targetPosition = new Vector2(Game1.MyRand.Next(-1000, 2000), Game1.MyRand.Next(-1000, 2000));
            scale = Game1.MyRand.Next(10, 21) / 20f;
            // Reset restores full alpha and clears isDispersed, but keeps accel and disperseSpeed.
            alpha = 1f;
            isDispersed = false;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(Sprite, Position, null, Color.White * alpha, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
        }
    }
}
