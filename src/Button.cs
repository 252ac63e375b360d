/*
 * A menu button that is drawn either as text or as a sprite; the constructor used decides which.
 * The text form gets a hit rectangle the size of its measured string. The two sprite forms get one
 * the size of the sprite. Update sets the draw color from isHighlighted, and Draw uses whatever
 * color the last Update chose.
 */
namespace XboxGameTemplate
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;

    public class Button
    {
        public string title;
        public Vector2 position;
        public Vector2 startPosition;
        public Vector2 selectedPosition;

        /// <summary>
        /// Built once at construction from the starting position, so later changes to position do
        /// not move it.
        /// </summary>
        public Rectangle rect;

        public Texture2D sprite;
        /// <summary>
        /// 0 is drawn as text; 1 and 2 are drawn as a sprite.
        /// </summary>
        private int buttonType;

        public bool isSelected;
        public bool isHighlighted;

        private SpriteFont myfont;
        private Color ButtonColor;
        public float alpha = 1f;

        public Button(string title, Vector2 position)
        {
            this.title = title;
            this.position = position;
            startPosition = this.position;
            // startPosition moved 20 units along X.
            selectedPosition = Vector2.Add(startPosition, new Vector2(20f, 0));
            buttonType = 0;
            myfont = Game1.game.Content.Load<SpriteFont>("Fonts/Menu/font1");
            // The measured string size is truncated to whole pixels for the rectangle.
            Vector2 dims = myfont.MeasureString(title);
            rect = new Rectangle((int)position.X, (int)position.Y, (int)dims.X, (int)dims.Y);
        }

        public Button(string title, Texture2D sp, Vector2 pos)
        {
            this.sprite = sp;
            // This form keeps title, but Draw renders it the same way as type 1, showing only the
            // sprite.
            this.buttonType = 2;
            position = pos;
            startPosition = position;

            selectedPosition = Vector2.Add(startPosition, new Vector2(20f, 0));
            this.title = title;
            myfont = Game1.game.Content.Load<SpriteFont>("Fonts/Menu/font1");
            // The sprite must be non-null here, because its Width and Height size the rectangle.
            rect = new Rectangle((int)position.X, (int)position.Y, sprite.Width, sprite.Height);
        }

        public Button(Texture2D sprite, Vector2 position)
        {
            this.sprite = sprite;
            this.position = position;
            startPosition = this.position;
            selectedPosition = Vector2.Add(startPosition, new Vector2(20f, 0));
            buttonType = 1;
            myfont = Game1.game.Content.Load<SpriteFont>("Fonts/Menu/font1");
            rect = new Rectangle((int)position.X, (int)position.Y, sprite.Width, sprite.Height);
        }

        public void Update()
        {
            if (isHighlighted)
            {
                // The highlight color tints either the text or the sprite, whichever this button
                // draws.
                ButtonColor = Color.LimeGreen;
            }
            else
            {
                ButtonColor = Color.White;
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (buttonType == 0)
            {
                spriteBatch.DrawString(myfont, title, position, ButtonColor);
            }

            // The sprite is drawn unscaled at position, tinted with the color from the last
            // Update.
            if (buttonType == 1 || buttonType == 2)
            {
                spriteBatch.Draw(sprite, position, ButtonColor);
            }
        }
    }
}
