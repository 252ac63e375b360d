/*
 * Steps through the frames of a one-row sprite sheet over time and exposes the source rectangle of
 * the current frame for drawing. Update advances the frame from elapsed game time and wraps back
 * to the first frame, while GoToFrame jumps straight to a frame. Both refresh the rectangle and
 * the LastFrame flag.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XboxGameTemplate
{
    class Animation
    {
        Texture2D sprite;
        float timer;
        float fps;
        Rectangle srcRect;
        int frameCnt;
        int currFrame;
        int frameWidth;
        int frameHeight;
        public bool LastFrame;

        /// <summary>
        /// The sheet is one row of equal-width frames. fps is frames per second:
        /// at 10 fps a frame advances after more than 100 ms.
        /// </summary>
        public Animation(Texture2D sprite, int numberOfFrames, float fps)
        {
            this.sprite = sprite;
            frameCnt = numberOfFrames;
            this.fps = fps;
            // Integer division: a 500-pixel sheet with 8 frames gives 62-pixel frames, and the 4
            // leftover pixels are never shown.
            frameWidth = sprite.Width / frameCnt;
            frameHeight = sprite.Height;
            srcRect = new Rectangle(currFrame * frameWidth, 0, frameWidth, frameHeight);
        }

        public void Update(GameTime gameTime)
        {
            timer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (timer > 1000f / fps)
            {
                currFrame++;
                if (currFrame > frameCnt - 1) currFrame = 0;
                // The timer restarts at zero rather than keeping the overshoot, so each frame
                // lasts at least one full interval plus part of an update.
                timer = 0f;
            }
            srcRect = new Rectangle(currFrame * frameWidth, 0, frameWidth, frameHeight);
            // True while the zero-based frame is the final one, for example frame 7 of 8.
            LastFrame = currFrame + 1 == frameCnt;
        }

        public void GoToFrame(int frame)
        {
            if (frame <= frameCnt)
            {
                currFrame = frame;
                srcRect = new Rectangle(frame * frameWidth, 0, frameWidth, frameHeight);
                LastFrame = currFrame + 1 == frameCnt;
            }
        }

        public Rectangle GetSourceRectangle()
        {
            return srcRect;
        }

        public int GetFrameWidth()
        {
            return frameWidth;
        }

        public int GetNumberOfFrames()
        {
            return frameCnt;
        }

        public int GetCurrentFrame()
        {
            // Reports the frame as one-based.
            return currFrame + 1;
        }

        public int GetFrameHeight()
        {
            return frameHeight;
        }
    }
}
