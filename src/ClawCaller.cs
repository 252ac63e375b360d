/*
 * Holds a fixed 32 by 32 pixel box at the given position, plus an IsActivated flag this class
 * never changes itself.
 */
using Microsoft.Xna.Framework;

namespace XboxGameTemplate
{
    class ClawCaller
    {
        private Vector2 Position;
        public Rectangle BoundingRect;
        public bool IsActivated;
        public ClawCaller(Vector2 pos)
        {
            Position = pos;
            BoundingRect = new Rectangle((int)Position.X,(int)Position.Y, 32, 32);
        }
    }
}
