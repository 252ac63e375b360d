/*
 * Abstract container for a list of levels that forwards update and draw calls to whichever level
 * index the caller passes.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using XboxGameTemplate;
using XboxGameTemplate.Classes.Player;

namespace XboxGameTemplate
{
    internal abstract class Zone
    {
        // Array of levels for this Zone
        public List<ALevel> LevelList = new List<ALevel>();

        public bool IsComplete;

        public virtual void LoadZone()
        {

        }

        /// <summary>
        /// currentlevel must be a valid index into LevelList, otherwise the List indexer throws
        /// ArgumentOutOfRangeException; LoadZone does nothing here.
        /// </summary>
        public virtual void Update(GameTime gameTime, int currentlevel)
        {
            LevelList[currentlevel].Update(gameTime);
        }

        public virtual void Draw(SpriteBatch spriteBatch, int currentlevel)
        {
            LevelList[currentlevel].Draw(spriteBatch);
        }
    }

}
