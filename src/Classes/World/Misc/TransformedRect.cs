/*
 * Computes the axis-aligned rectangle that encloses a rectangle after a matrix transform. It
 * transforms the four corners, then takes their smallest and largest coordinates.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace XboxGameTemplate.Classes.World.Misc
{
    class TransformedRect
    {
        public TransformedRect()
        {
        }
        public Rectangle CalculateBoundingRectangle(Rectangle rectangle, Matrix transform)
        {
            Vector2 tl = new Vector2(rectangle.Left, rectangle.Top);
            Vector2 tr = new Vector2(rectangle.Right, rectangle.Top);
            Vector2 bl = new Vector2(rectangle.Left, rectangle.Bottom);
            Vector2 br = new Vector2(rectangle.Right, rectangle.Bottom);

            Vector2.Transform(ref tl, ref transform, out tl);
            Vector2.Transform(ref tr, ref transform, out tr);
            Vector2.Transform(ref bl, ref transform, out bl);
            Vector2.Transform(ref br, ref transform, out br);

            var min = Vector2.Min(Vector2.Min(tl, tr), Vector2.Min(bl, br));
            var max = Vector2.Max(Vector2.Max(tl, tr), Vector2.Max(bl, br));
            // The int casts truncate fractional coordinates. For example, scaling (0, 0, 5, 5) by
            // 1.5 puts the far corner at 7.5, so the result is (0, 0, 7, 7).
            return new Rectangle((int)min.X, (int)min.Y, (int)(max.X - min.X), (int)(max.Y - min.Y));

        }
    }
}
