/*
 * Draws the on-screen status display for a level. The constructor loads sprites and fixes every
 * screen position. Each Update call copies the timer, score, coins, deaths and player position
 * from the player and level, then moves the minimap marker and sizes the powerup bar. Draw renders
 * only those cached values. On its first Update the HUD subscribes to the level's powerup pickup
 * event, which loads the held powerup's sprite. In falling mode the minimap is measured from the
 * top, and DrawAtlantis can lay a translucent water tint over the screen.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using XboxGameTemplate.Classes.Player;
using Microsoft.Xna.Framework;
using XboxGameTemplate;
using TiledLib;

namespace XboxGameTemplate
{
    class HUD
    {
        SpriteFont ScoreFont, CompletionFont;
        Texture2D PowerupSprite, MinimapSprite, MinimapPlayer, CoinSprite, PowerupBorder, powerupBarSprite, scoreSprite,clockSprite;

        Vector2 ScorePosition,
              CoinPosition, MinimapPosition, MinimapPlayerPosition, PowerupPosition, PlayerPosition, PowerupBorderPos, HudBgPos;

        int PlayerScore, PlayerNumberOfCoins;

        /// <summary>
        /// Starts at the full level time so that Draw, which shows the time-up image when this is
        /// zero or less, shows nothing before the first Update.
        /// </summary>
        double GameTimer = ALevel.LevelTime;

        /// <summary>
        /// Zero marks it as unset. Update fills it only once, so later changes to Game1.MapSize do
        /// not move the minimap scale.
        /// </summary>
        float MapHeight = 0;

        public bool IsFalling;
        /// <summary>
        /// Guards the subscription. Without it, every frame would add another handler, and each
        /// pickup would reload the sprite once per handler.
        /// </summary>
        bool handleAssigned = false;

        Rectangle powerupBarOuter, powerupBarInner;

        Vector2 GameTimePosition;
        int GameTimerMinutes, CoinCount, GameTimerSeconds;

        public bool ShowCompletionPrompt;
        Texture2D CompletionSprite;
        Vector2 CompletionSpritePosition;
        string CompletionStrings;
        Vector2 CompletionStringsPosition;

        int PlayerDeaths;

        /// <summary>
        /// Constructor for the hud
        /// </summary>
        /// <param name="isFalling"></param>
        public HUD(bool isFalling)
        {
            MinimapSprite = GameAssets.LoadSprite("HUD/miniBg");
            MinimapPlayer = GameAssets.LoadSprite("HUD/miniPlayer");

            GameTimePosition = new Vector2(150, 155);
            MinimapPosition = new Vector2(GameAssets.GetVectorFromMapPoint(4, 5).X, 250);
            MinimapPosition.X += 24;

            CoinSprite = GameAssets.LoadSprite("HUD/coin");
            PowerupBorder = GameAssets.LoadSprite("HUD/powerupBorder");
            powerupBarSprite = GameAssets.LoadSprite("HUD/barSprite");
            HudBgSprite = GameAssets.LoadSprite("HUD/hudbg");
            IsFalling = isFalling;

            // The rows stack 30 px apart. With time at (150,155), score sits at (150,185), coins
            // at (150,215), and the background at (60,105).
            ScorePosition = new Vector2(GameTimePosition.X, GameTimePosition.Y + 30);
            CoinPosition = new Vector2(GameTimePosition.X, ScorePosition.Y + 30);
            HudBgPos = new Vector2(GameTimePosition.X - 90, GameTimePosition.Y - 50);

            // Y is 105 + 10 = 115 and X ends at 1073 + 17 = 1090. The border then sits at
            // (1073,100), 17 px left of and 15 px above the icon.
            PowerupPosition = new Vector2(1073, HudBgPos.Y + 10);
            PowerupPosition.X += 17;
            PowerupBorderPos = new Vector2(PowerupPosition.X - 17, PowerupPosition.Y - 15);
            // Places the bar 3 px below the border, at the bar sprite's own size.
            powerupBarOuter = new Rectangle((int)PowerupBorderPos.X, (int)PowerupBorderPos.Y + PowerupBorder.Height + 3, powerupBarSprite.Width, powerupBarSprite.Height);
            // Starts at zero width, 1 px lower and 1 px shorter than the outer bar, so the red
            // fill stays inside it. Update sets its width.
            powerupBarInner = new Rectangle(powerupBarOuter.X, powerupBarOuter.Y + 1, 0, powerupBarOuter.Height - 1);

            // Keeps the marker off-screen until Update first places it.
            MinimapPlayerPosition = new Vector2(-100, -100);

            ScoreFont = GameAssets.LoadFont("HUD/HUDCompletionFont");
            CompletionSprite = GameAssets.LoadSprite("HUD/completionSprite");
            scoreSprite = GameAssets.LoadSprite("HUD/scoreSprite");
            clockSprite = GameAssets.LoadSprite("HUD/clockSprite");
            timeupSprite = GameAssets.LoadSprite("HUD/timesup");

            CompletionSpritePosition = GameAssets.GetMiddleOfScreen(-(CompletionSprite.Width / 2), -(CompletionSprite.Height / 2));
            // Draw fills the placeholders with score, deaths, time spent and unlocked
            // achievements, in that order.
            CompletionStrings = "Final Score: {0}" + Environment.NewLine + "Total Deaths: {1}" + Environment.NewLine + "Time Spent: {2}" + Environment.NewLine + "Awardments Unlocked: {3}";
            CompletionFont = GameAssets.LoadFont("HUD/HUDCompletionFont");
            CompletionStringsPosition = new Vector2(CompletionSpritePosition.X + 55, CompletionSpritePosition.Y + 55);

            if (isFalling)
            {
                IsAtlantis = true;
                // A single dark-blue pixel that DrawAtlantis stretches over the whole viewport.
                WaterTexture = new Texture2D(Game1.game.GraphicsDevice, 1, 1);
                WaterTexture.SetData(new Color[] { Color.DarkBlue });
            }
        }

        bool checkedForWaterLevel = false, IsAtlantis;
        Texture2D WaterTexture, HudBgSprite, timeupSprite;


        /// <summary>
        /// Updates the HUD values from the player and the level.
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime, Player p, ALevel l)
        {
            // Map size in pixels, at 32 px per tile. For example, 40×120 tiles gives 1280×3840.
            if (Game1.MapSize != new Vector2(l.LevelMap.Width * 32, l.LevelMap.Height * 32))
            {
                Game1.MapSize = new Vector2(l.LevelMap.Width * 32, l.LevelMap.Height * 32);
            }

            GameTimer = l.TimeRemaining;
            // For example, 200.7 seconds left gives 3 minutes. The remainder 20.7 truncates to 20
            // seconds, shown as 3:20.
            GameTimerMinutes = (int)(GameTimer / 60);

            GameTimerSeconds = (int)(GameTimer % 60);

            CoinCount = l.CoinList.Count;

            if (!handleAssigned)
            {
                l.PickedUpPowerUp += new ALevel.PowerUpHandler(l_PickedUpPowerUp);
                handleAssigned = true;
            }

            PlayerScore = p.Points;
            PlayerPosition = p.Position;
            PlayerNumberOfCoins = p.CoinCount;

            if (!IsFalling)
            {
                if (MapHeight == 0)
                    MapHeight = Game1.MapSize.Y - 96f;

                UpdateMiniMap(gameTime);
            }
            else
            {
                if (MapHeight == 0)
                    MapHeight = Game1.MapSize.Y;

                UpdateMiniMapFalling(gameTime);
            }

            //If the player isn't holding a powerup, nullify the sprite
            if (p.PowerupList.Count <= 0)
            {
                PowerupSprite = null;
            }

            if (p.PowerupList.Count > 0)
            {
                if (p.PowerupList[0].IsActivated)
                {
                    // Simplifies to Width × PowerupTimer / 3000. A 100 px bar with the timer at
                    // 1500 gives 50 px. While a held powerup is not activated, the width keeps its
                    // last value.
                    float val = powerupBarOuter.Width - (1f - p.PowerupTimer / 3000f) * powerupBarOuter.Width;

                    powerupBarInner.Width = (int)val;
                }
            }
            //reset bar because no powerup is held
            else
            {
                powerupBarInner.Width = 0;
            }


            PlayerDeaths = p.DeathCount;

        }

        void l_PickedUpPowerUp(Player p)
        {
            DeterminePowerUpSprite(p);
        }

        /// <summary>
        /// Determines what sprite to use for the item, as there are multiple powerups, this is best.
        /// </summary>
        /// <param name="ply"></param>
        void DeterminePowerUpSprite(Player ply)
        {
            // Reads only the first held powerup. The sprite path is the enum value's name under
            // PowerUps/.
            PowerUp.PowerUpType? powerUpType = ply.PowerupList[0].POWERUP_TYPE;

            PowerupSprite = GameAssets.LoadSprite("PowerUps/" + powerUpType.ToString());

        }

        void UpdateMiniMap(GameTime gameTime)
        {
            // This is the distance from the scale's bottom as a fraction of its height. With
            // MapHeight 3744 and the player at Y 1872, it gives 0.5, putting the marker halfway up
            // the minimap. At Y 3744 it gives 0, the minimap's bottom edge.
            float percentOfMap = Math.Abs(PlayerPosition.Y - MapHeight) / MapHeight;
            // The X offset uses integer halves and quarters of the marker width plus 2 px, so it
            // does not depend on the player.
            MinimapPlayerPosition = new Vector2((MinimapPosition.X - (MinimapPlayer.Width / 2)) + (MinimapPlayer.Width / 4) + 2, (MinimapPosition.Y + MinimapSprite.Height) - (percentOfMap * MinimapSprite.Height));
        }

        void UpdateMiniMapFalling(GameTime gameTime)
        {
            // Measured from the map's top, so the marker moves down from the minimap's top edge as
            // the player falls. Y 0 is the top, and Y equal to MapHeight is the bottom.
            float percentOfMap = PlayerPosition.Y / MapHeight;
            MinimapPlayerPosition = new Vector2((MinimapPosition.X - (MinimapPlayer.Width / 2)) + (MinimapPlayer.Width / 4) + 2, (MinimapPosition.Y) + (percentOfMap * MinimapSprite.Height));
        }

        /// <summary>
        /// Draws the atlantis effect
        /// </summary>
        /// <param name="sp"></param>
        public void DrawAtlantis(SpriteBatch sp)
        {
            if (IsAtlantis)
            {
                // Multiplying white by 0.3 draws the blue pixel at 30% opacity over everything
                // drawn before it.
                sp.Draw(WaterTexture, Game1.game.GraphicsDevice.Viewport.Bounds, Color.White * 0.3f);
            }
        }

        public void Draw(SpriteBatch spritebatch)
        {
            #region HUD Drawing
            spritebatch.Draw(HudBgSprite, HudBgPos, Color.White);
            //Draws game time
            spritebatch.DrawString(ScoreFont, GameTimerMinutes + ":" + GameTimerSeconds.ToString("00"), GameTimePosition, Color.White);

            //Player Score
            spritebatch.DrawString(ScoreFont, PlayerScore.ToString(), ScorePosition, Color.White);

            //Number of coins collected
            spritebatch.DrawString(ScoreFont, PlayerNumberOfCoins.ToString() + "/" + CoinCount, CoinPosition, Color.White);

            //Draws the coin sprite
            spritebatch.Draw(CoinSprite, new Vector2(CoinPosition.X - 30, CoinPosition.Y), Color.White);

            //DRAWS CLOCK SPRITE
            spritebatch.Draw(clockSprite, new Vector2(GameTimePosition.X - 30, GameTimePosition.Y + 3), Color.White);
            //DRAWS SCORE SPRITE
            spritebatch.Draw(scoreSprite, new Vector2(ScorePosition.X - 30, ScorePosition.Y + 2), Color.White);

            //Draws the minimap
            spritebatch.Draw(MinimapSprite, MinimapPosition, Color.White);

            //Draws minimap player
            spritebatch.Draw(MinimapPlayer, MinimapPlayerPosition, Color.White);
            //Draws the powerupborder
            spritebatch.Draw(PowerupBorder, PowerupBorderPos, Color.White);
            //If you have a sprite on your powerup board
            if (PowerupSprite != null)
                //Draw it, son.
                spritebatch.Draw(PowerupSprite, PowerupPosition, Color.White);
            //Draw the bar for the pup
            spritebatch.Draw(powerupBarSprite, powerupBarOuter, Color.White);
            // Drawn after the outer bar and tinted red, so the fill shows on top of the empty bar.
            spritebatch.Draw(powerupBarSprite, powerupBarInner, Color.Red);

            //Draw you completed prompt!
            if (ShowCompletionPrompt)
            {
                // The time spent is the full level time minus the whole seconds left. With 300
                // seconds and 3:20 left it shows 1:40; with 4:00 left, 1:00.
                int spent = ALevel.LevelTime - (GameTimerMinutes * 60 + GameTimerSeconds);
                int m = spent / 60;
                int s = spent % 60;

                spritebatch.Draw(CompletionSprite, CompletionSpritePosition, Color.White);
                // The time spent is shown as m:ss, for example 1:05.
                spritebatch.DrawString(CompletionFont, string.Format(CompletionStrings, PlayerScore, PlayerDeaths, m + ":" + s.ToString("00"), ALevel.UNLOCKED_ACHIEVEMENTS), CompletionStringsPosition, Color.White);
            }
            // Shown whenever the timer has run out, independent of the completion prompt. It is
            // placed relative to the completion sprite's position.
            if (GameTimer <= 0d)
            {
                spritebatch.Draw(timeupSprite, new Vector2(CompletionSpritePosition.X + 120, CompletionSpritePosition.Y + 200), Color.White);
            }
            #endregion

        }
    }
}
