/*
 * Follows a target point with smoothing, keeps its center inside the map and builds the view
 * matrix used to draw world layers. SetPosition sets the target, and Update eases the current
 * position toward it, clamps it and rebuilds CameraRect. GetTransformation turns the current
 * position, rotation and zoom into a matrix. IsRectangleOnscreen tests against the CameraRect
 * built by the last Update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace XboxGameTemplate
{
    public class Camera2D
    {
        private float zoom;
        public Rectangle CameraRect { get; set; }
        public float MaxZoomDistance { get; set; }

        public Matrix transform;
        public Vector2 currentPosition;
        public Vector2 targetPosition;

        private float rotation;
        private int viewportWidth, viewportHeight;
        private float halfViewportWidth, halfViewportHeight;

        private float mapWidth, mapHeight;
        public Camera2D(GraphicsDevice graphicsDevice)
        {
            zoom = 1.0f;
            rotation = 0.0f;
            currentPosition = Vector2.Zero;
            targetPosition = currentPosition;
            // Viewport size is read from Game1.game's device, and the map size is copied once, so
            // Game1.MapSize must hold its final value before the camera is built.
            viewportWidth = Game1.game.GraphicsDevice.Viewport.Width;
            viewportHeight = Game1.game.GraphicsDevice.Viewport.Height;
            halfViewportWidth = viewportWidth / 2f;
            halfViewportHeight = viewportHeight / 2f;
            mapWidth = Game1.MapSize.X;
            mapHeight = Game1.MapSize.Y;
        }
        #region Properties
        public float Zoom
        {
            get { return zoom; }
            set
            {
                zoom = value;
                // Zoom is clamped to the range 0.1 to 3.5, so setting 5 stores 3.5.
                if (zoom < 0.1f)
                {
                    zoom = 0.1f;
                }
                if (zoom > 3.5f)
                {
                    zoom = 3.5f;
                }
            }
        }

        public float Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }
        #endregion
        public void SetPosition(Vector2 newPosition, bool forceNow)
        {
            targetPosition = newPosition;

            // With forceNow the camera moves there immediately; otherwise Update eases toward the
            // target over several calls.
            if (forceNow)
                currentPosition = targetPosition;
        }
        public void Update(float delta)
        {
            // Each axis eases with SmoothStep using amount delta*9. At delta 1/60 that amount is
            // 0.15, which SmoothStep maps to about 6% of the remaining distance. Results are
            // truncated to whole pixels.
            currentPosition.X = (int)MathHelper.SmoothStep(currentPosition.X, (int)targetPosition.X, delta * 9.0f);
            currentPosition.Y = (int)MathHelper.SmoothStep(currentPosition.Y, (int)targetPosition.Y, delta * 9.0f);

            // Keeps the left edge of the view from going below zero.
            if (currentPosition.X < halfViewportWidth)
            {
                currentPosition.X = halfViewportWidth;
            }
            if (currentPosition.Y < halfViewportHeight)
            {
                currentPosition.Y = halfViewportHeight;
            }

            // The upper clamp uses the full map size, so the center can reach the map edge.
            if (currentPosition.X > mapWidth)
            {
                currentPosition.X = mapWidth;
            }
            if (currentPosition.Y > mapHeight)
            {
                currentPosition.Y = mapHeight;
            }

            // The rectangle is centered on the current position and has the viewport's size. At
            // 1280x720 with center (1000, 500) it is (360, 140, 1280, 720).
            CameraRect = new Rectangle((int)currentPosition.X - (int)halfViewportWidth, (int)currentPosition.Y - (int)halfViewportHeight, (int)halfViewportWidth * 2, (int)halfViewportHeight * 2);

        }
        public Matrix GetTransformation(GraphicsDevice graphicsDevice, Vector2 parallax)
        {
            int x = (int)(-currentPosition.X);
            int y = (int)(-currentPosition.Y);
            // Applied left to right: shift the world by the negated position times parallax,
            // rotate, zoom, then move the origin to the screen center. A parallax of (0.5, 0.5)
            // moves a layer half as far.
            transform =
                Matrix.CreateTranslation(new Vector3(new Vector2(x, y) * parallax, 0.0f)) *
                Matrix.CreateRotationZ(Rotation) * 
                Matrix.CreateScale(new Vector3(Zoom, Zoom, 0)) *
                Matrix.CreateTranslation(new Vector3(halfViewportWidth, halfViewportHeight, 0)); 

            return transform;
        }
        public bool IsRectangleOnscreen(Rectangle rect)
        {
            if (CameraRect.Intersects(rect)) return true;
            else
                return false;
        }
        public void Draw(SpriteBatch sb)
        {
        }
    }
}
