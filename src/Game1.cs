/*
 * Hosts the game loop. It sets a 1280x720 back buffer and shows a logo with a sliding load sprite
 * while a thread-pool worker builds the menu screen and game room. After that, each frame updates
 * the menu and, through MenuActions, routes its pause, retry, reset, marketplace and failure flags
 * to the game room and the music player. AchievementRoom keeps a static list of fifteen
 * achievements, lays their badges on a grid, lets the d-pad pick one and stores which are unlocked
 * as one line per achievement. PowerUp is a bobbing pickup whose timed kinds count down after
 * activation and then report IsUsed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using XboxGameTemplate.Classes.World.Misc;
using System.Threading;

namespace XboxGameTemplate
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        /// <summary>
        /// Static handle to the running game, read by Camera2D for the viewport size and by
        /// MenuActions for IsActive.
        /// </summary>
        public static Game1 game;
        public static SpriteFont DebugFont;
        #region variables
        /// <summary>
        /// Shared random source, used by Particle for targets and scales.
        /// </summary>
        public static Random MyRand = new Random();

        /// <summary>
        /// Starts at zero; whatever value it holds when a Camera2D is built becomes that camera's
        /// clamp limit.
        /// </summary>
        public static Vector2 MapSize = Vector2.Zero;

        MenuScreen myMenuScreen;
        GameRoom MyGameRoom;
        SpriteBatch spriteBatch;
        bool DrawMyLogo = true;
        /// <summary>
        /// Written by the worker in LoadMenu and read by Update and Draw on the game thread, and
        /// volatile makes that write visible to the game thread. Because it is set after the menu
        /// and room are assigned, a true value means both exist.
        /// </summary>
        volatile bool menuLoaded;
        Texture2D myLogo, loadSprite;
        /// <summary>
        /// Start point of the load sprite, which slides left 0.2 pixels per Update until loading
        /// ends.
        /// </summary>
        Vector2 LoadPosition = new Vector2(976, 609);
        #endregion
        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            // Gamer services back Guide.IsTrialMode, which AchievementRoom checks before loading
            // or saving.
            Components.Add(new Microsoft.Xna.Framework.GamerServices.GamerServicesComponent(this));
            game = this;
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
        }
       
        protected override void Initialize()
        {
            
           #region loadingStuff
            // The font and logo sprites load here, before base.Initialize, so Draw has them while
            // the menu is still loading.
            DebugFont = Content.Load<SpriteFont>(@"Fonts/Debug/font1");

           

            myLogo = GameAssets.LoadSprite(@"Menu/mylogo");
            loadSprite = GameAssets.LoadSprite(@"Menu/loadSprite");

            // The menu and room are built off the game thread, so Update and Draw keep showing the
            // logo in the meantime.
            ThreadPool.QueueUserWorkItem(LoadMenu);
            
          
            #endregion
            base.Initialize();
        }
        public void LoadMenu(object state)
        {
            // The guard keeps a second call from rebuilding the menu and room.
            if (!menuLoaded)
            {
                myMenuScreen = new MenuScreen();
                MyGameRoom = new GameRoom();
            }
            menuLoaded = true;
        }
        protected override void LoadContent()
        {
            // Created during base.Initialize, after the logo sprites are loaded and before the
            // first Draw.
            spriteBatch = new SpriteBatch(GraphicsDevice);
        }
        protected override void UnloadContent()
        {

        }
        protected override void Update(GameTime gameTime)
        {
            if (!menuLoaded)
            {
                DrawMyLogo = true;
                LoadPosition.X -= .2f;
            }
            if (menuLoaded)
            {
                // Exit is requested before the menu updates, so a menu that set exitGame last
                // frame ends the game now.
                if (myMenuScreen.exitGame)
                {
                    Exit();
                }
                myMenuScreen.Update(gameTime);
                // MenuActions runs after the menu's own Update so it acts on flags set this frame.
                MenuActions(gameTime);
            }
            base.Update(gameTime);
        }
        void MenuActions(GameTime gameTime)
        {
            // Whenever no level is loaded, MenuScreen.ResetGameIntro is set; Retry clears it
            // before resetting a level.
            if (!myMenuScreen.LoadLevel) MenuScreen.ResetGameIntro = true;

            if (myMenuScreen.LoadLevel && !myMenuScreen.missionFailed)
            {
                // Losing window focus or running out of time pauses a level in progress, but not
                // one that has already failed.
                if (!game.IsActive) myMenuScreen.pauseGame = true;
                if (MyGameRoom.TimeIsUp) myMenuScreen.pauseGame = true;
            }

            // The game room only advances while a level is loaded, unpaused and not failed, and
            // its CanShowMarketPlace flag is copied to the menu on each such frame.
            if (myMenuScreen.LoadLevel && !myMenuScreen.pauseGame && !myMenuScreen.missionFailed)
            {
                MyGameRoom.Update(gameTime);
                myMenuScreen.GameIsShowingMarketPlace = MyGameRoom.CanShowMarketPlace;
                if (myMenuScreen.GameIsShowingMarketPlace)
                {
                    myMenuScreen.MarketPlaceActivation();
                }
            }
          
            // Reset from the home menu saves achievements, returns the room to the map menu and
            // clears the flag so this runs only once.
            if (myMenuScreen.Reset && myMenuScreen.homeMenu == true)
            {
                AchievementRoom.SaveAchievements();
                MyGameRoom.GoBackToMapMenu();
                myMenuScreen.Reset = false;
            }
            // Retry only resets the level in InGame mode, but its flag is cleared in any mode so
            // it is not left pending.
            if (myMenuScreen.Retry)
            {
                if (MyGameRoom.CurrentGameMode == GameRoom.GameMode.InGame)
                {
                    AchievementRoom.SaveAchievements();
                    MenuScreen.ResetGameIntro = false;
                    MyGameRoom.ResetCurrentLevel();
                }
                myMenuScreen.Retry = false;
            }
            #region Pause/Resume Game
            // Music pauses while a level is paused or failed. In any other case, music that is
            // paused resumes, for example after unpausing or after leaving a failed level.
            if (myMenuScreen.LoadLevel && myMenuScreen.pauseGame)
            {
                MediaPlayer.Pause();
                myMenuScreen.themePlay = false;
            }
            else if (myMenuScreen.LoadLevel && myMenuScreen.missionFailed)
            {
                MediaPlayer.Pause();
                myMenuScreen.themePlay = false;
            }
            else if (MediaPlayer.State == MediaState.Paused)
            {
                MediaPlayer.Resume();
            }
            #endregion
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            // Until the worker finishes, only the logo screen is drawn, since myMenuScreen may
            // still be null.
            if (!menuLoaded)
            {
                if (DrawMyLogo)
                {
                    spriteBatch.Begin();
                    // The white clear replaces the black one for the logo screen.
                    GraphicsDevice.Clear(Color.White);
                    spriteBatch.Draw(myLogo, GameAssets.GetMiddleOfScreen(-myLogo.Width / 2, -myLogo.Height / 2), Color.White);
                    spriteBatch.Draw(loadSprite, LoadPosition, Color.White);
                    spriteBatch.End();
                }
            }

            else
            {
                #region Drawing Gameplay
                if (myMenuScreen.LoadLevel)
                {
                    // Called outside any Begin/End pair here, unlike the menu draws below.
                    MyGameRoom.Draw(spriteBatch);
                }
                #endregion
                #region Drawing Menu
                if (!myMenuScreen.LoadLevel)
                {
                    spriteBatch.Begin();
                    myMenuScreen.Draw(spriteBatch);
                    spriteBatch.End();
                }
                #endregion
                #region Drawing Menu while paused/retryscreen
                // Paused, marketplace and failed states draw the menu again over the gameplay
                // drawn above.
                if (myMenuScreen.pauseGame || myMenuScreen.GameIsShowingMarketPlace)
                {
                    spriteBatch.Begin();
                    myMenuScreen.Draw(spriteBatch);
                    spriteBatch.End();
                }
                #endregion
                #region Drawing retry screen


                if (myMenuScreen.missionFailed == true)
                {
                    spriteBatch.Begin();
                    myMenuScreen.Draw(spriteBatch);
                    spriteBatch.End();
                }
                #endregion
            }
            base.Draw(gameTime);
        }
    }
    /// <summary>
    /// Static store and screen for achievements. ReadAchievements builds the list, the constructor
    /// loads sprites and grid positions, and Update and Draw serve the selection screen.
    /// </summary>
    public class AchievementRoom
    {
        /// <summary>
        /// Order matters: the saved file maps line N to entry N, so adding or reordering entries
        /// shifts what earlier saves unlock.
        /// </summary>
        public static List<Achievement> AchievementList = new List<Achievement>();
        static List<Vector2> BadgePositionLists = new List<Vector2>();
        static int CurrentlySelectedAchievement;
        static Texture2D badgeSelector, padLockSprite, TextBgSprite;
        static Vector2 DescriptionPosition, TextBgPos;
        /// <summary>
        /// Raw lines read from the save file, one per achievement in list order.
        /// </summary>
        static List<string> AchList = new List<string>();

        public AchievementRoom()
        {
            // Builds 15 positions column by column, so index = column*5 + row. Index 7 is column
            // 1, row 2, at (300, 400).
            for (int b = 0; b < 3; b++)
            {
                for (int a = 0; a < 5; a++)
                {
                    BadgePositionLists.Add(new Vector2(b * 100 + 200, a * 100 + 200));
                }
            }
            badgeSelector = GameAssets.LoadSprite(@"Achievements/badgeSelector");
            padLockSprite = GameAssets.LoadSprite(@"Achievements/padlock");
            TextBgPos = new Vector2(507, 364);
            // The description text sits 20 pixels right of and 24 pixels below the text
            // background.
            DescriptionPosition = new Vector2(TextBgPos.X + 20, TextBgPos.Y + 24);
            TextBgSprite = GameAssets.LoadSprite(@"Achievements/textbg");
        }
        public static void ReadAchievements()
        {
            AchievementList.Add(new XTimeAchievement());
            AchievementList.Add(new AllCoinsAchievement());
            AchievementList.Add(new NoPowerupsAchievement());
            AchievementList.Add(new EvenJumpsAchievement());
            AchievementList.Add(new NoDeathAchievement());
            AchievementList.Add(new NineLivesAchievement());
            AchievementList.Add(new FallAchievement());
            AchievementList.Add(new MoonWalkerAchievement());
            AchievementList.Add(new WalkonShockAchievement());
            AchievementList.Add(new CompleteAllLevelsAchievement());
            AchievementList.Add(new TimeStopAchievement());
            AchievementList.Add(new FortyCoinsAchievement());
            AchievementList.Add(new BubbleAchievement());
            AchievementList.Add(new AtlantisRaceAchievement());
            AchievementList.Add(new DragonsClawAchievement());

            // In trial mode every achievement starts locked, because saved state isn't read.
            if (!Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
                LoadSavedAchieves();
        }
        public static void LoadSavedAchieves()
        {
            try
            {
                // Nothing is read unless the save device is ready and the file exists, and any
                // exception during loading is swallowed.
                if (Global.SaveDevice.IsReady && Global.SaveDevice.FileExists(Global.containerName, Global.achievements))
                {

                    Global.SaveDevice.Load(Global.containerName, Global.achievements, (stream) =>
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            string line = reader.ReadLine();

                            while (line != null)
                            {
                                AchList.Add(line);
                                line = reader.ReadLine();
                            }
                        }
                    });

                }
            }
            catch (Exception)
            {

            }
            // Line index matches list index: a line of "u" unlocks that entry, and any other text
            // leaves it as it is.
            for (int a = 0; a < AchList.Count; a++)
            {
                if (AchList[a] == "u")
                {
                    AchievementList[a].UnLocked = true;
                }
            }
        }

        public static void SaveAchievements()
        {
            if (!Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
            {
                try
                {
                    // Saving needs a nonzero ALevel.UNLOCKED_ACHIEVEMENTS, at least one unlocked
                    // entry and a ready device; otherwise nothing is written.
                    if (ALevel.UNLOCKED_ACHIEVEMENTS > 0)
                    {
                        if (AchievementList.Any(a => a.UnLocked) && Global.SaveDevice.IsReady)
                        {
                            Global.SaveDevice.SaveAsync(Global.containerName, Global.achievements, (stream) =>
                            {
                                using (StreamWriter writer = new StreamWriter(stream))
                                {
                                    // Writes one line per achievement in list order, "u" for
                                    // unlocked and "l" otherwise, which is the format
                                    // LoadSavedAchieves reads.
                                    foreach (Achievement achievement in AchievementList)
                                    {
                                        if (achievement.UnLocked)
                                        {
                                            writer.WriteLine("u");
                                        }
                                        else
                                        {
                                            writer.WriteLine("l");
                                        }
                                    }
                                }
                            });
                        }
                    }
                }
                catch (Exception)
                {

                }
            }
        }
        public static void Update(GamePadState newGp, GamePadState oldGp, KeyboardState newk, KeyboardState oldk)
        {
            NavigateAchievements(newGp, oldGp, newk, oldk);
            // The selected badge is enlarged to 1.02 and every other badge is reset to 1.0, so
            // only one shows as selected.
            for (int a = 0; a < AchievementList.Count; a++)
            {
                if (AchievementList[CurrentlySelectedAchievement] == AchievementList[a])
                {
                    AchievementList[a].spriteScale = 1.02f;
                }
                else
                {
                    AchievementList[a].spriteScale = 1.0f;
                }
            }
        }
        static void NavigateAchievements(GamePadState newGp, GamePadState oldGp, KeyboardState newKB, KeyboardState oldKB)
        {
            // Buttons act on the press edge only: down now and up in the previous state.
            if (newGp.IsButtonDown(Buttons.DPadLeft) && !oldGp.IsButtonDown(Buttons.DPadLeft))
            {
                sound.Play();
                // Left and right move by 5, one grid column. From 7, right goes to 12 because 7 is
                // below 15 - 5; from 12 it stays put.
                if (CurrentlySelectedAchievement >= 5) CurrentlySelectedAchievement -= 5;
            }
            if (newGp.IsButtonDown(Buttons.DPadRight) && !oldGp.IsButtonDown(Buttons.DPadRight))
            {
                sound.Play();
                if (CurrentlySelectedAchievement < AchievementList.Count - 5)
                    CurrentlySelectedAchievement += 5;
            }
            if (newGp.IsButtonDown(Buttons.DPadDown) && !oldGp.IsButtonDown(Buttons.DPadDown))
            {
                sound.Play();
                // Up and down step by one and run across column ends, so down from 4 lands on 5 at
                // the top of the next column.
                if (CurrentlySelectedAchievement < AchievementList.Count - 1)
                    CurrentlySelectedAchievement += 1;
            }
            if (newGp.IsButtonDown(Buttons.DPadUp) && !oldGp.IsButtonDown(Buttons.DPadUp))
            {
                sound.Play();
                if (CurrentlySelectedAchievement > 0)
                    CurrentlySelectedAchievement -= 1;
            }
        }
        static string status = "UNLOCKED";
        static Color statusColor = Color.Green;
        /// <summary>
        /// The static initializer loads the menu sound when the class is first used.
        /// </summary>
        static Microsoft.Xna.Framework.Audio.SoundEffect sound = GameAssets.LoadSoundEffect("menuAction");
        public static void Draw(SpriteBatch sp)
        {
            // The selector is drawn 10 pixels up and to the left of the selected badge.
            sp.Draw(badgeSelector, new Vector2(BadgePositionLists[CurrentlySelectedAchievement].X - 10, BadgePositionLists[CurrentlySelectedAchievement].Y - 10), Color.White);
            // status and statusColor describe only the selected achievement.
            if (AchievementList[CurrentlySelectedAchievement].UnLocked)
            {
                status = "UNLOCKED";
                statusColor = Color.Green;
            }
            else
            {
                status = "LOCKED";
                statusColor = Color.DarkRed;
            }
            for (int a = 0; a < AchievementList.Count; a++)
            {
                sp.Draw(AchievementList[a].BadgeSprite, BadgePositionLists[a], null, Color.White, 0.0f, Vector2.Zero, AchievementList[a].spriteScale, SpriteEffects.None, 1);
                if (!AchievementList[a].UnLocked)
                {
                    // Centers the padlock on a 64-pixel badge square.
                    sp.Draw(padLockSprite, new Vector2(BadgePositionLists[a].X + 64 / 2 - padLockSprite.Width / 2, BadgePositionLists[a].Y + 64 / 2 - padLockSprite.Height / 2), Color.White);
                }
                sp.Draw(TextBgSprite, TextBgPos, Color.White);

                // A hidden achievement that is still locked shows "HIDDEN" in place of its name
                // and description.
                if (AchievementList[CurrentlySelectedAchievement].IsHidden == true && AchievementList[CurrentlySelectedAchievement].UnLocked == false)
                {
                    sp.DrawString(AchievementTracker.AchievementFont, status, DescriptionPosition, statusColor);
                    sp.DrawString(AchievementTracker.AchievementFont, "HIDDEN", new Vector2(DescriptionPosition.X, DescriptionPosition.Y + 25), Color.Purple);
                    sp.DrawString(AchievementTracker.AchievementFont, "HIDDEN", new Vector2(DescriptionPosition.X, DescriptionPosition.Y + 50), Color.White);
                }
                else
                {
                    sp.DrawString(AchievementTracker.AchievementFont, status, DescriptionPosition, statusColor);
                    sp.DrawString(AchievementTracker.AchievementFont, AchievementList[CurrentlySelectedAchievement].Name, new Vector2(DescriptionPosition.X, DescriptionPosition.Y + 25), Color.MediumPurple);
                    sp.DrawString(AchievementTracker.AchievementFont, AchievementList[CurrentlySelectedAchievement].Description, new Vector2(DescriptionPosition.X, DescriptionPosition.Y + 50), Color.White);
                }
            }
        }
    }
    /// <summary>
    /// Pickup that bobs in place and, for timed kinds, runs for POWERUPTIME milliseconds after it
    /// is picked up and activated.
    /// </summary>
    public class PowerUp
    {
        #region Variables
        public Vector2 Position;
        public Rectangle BoundingRect;
        public Texture2D Sprite;
        public PowerUpType? POWERUP_TYPE { get; set; }
        public bool IsOnScreen { get; set; }
        public bool IsTimed { get; set; }
        int bounceFactorOsc;
        float bounceFactor = 0.2f;
        public bool IsPickedUp { get; set; }
        public bool IsUsed { get; set; }
        /// <summary>
        /// Remaining active time in milliseconds; 3000 gives about 188 updates at 16 ms each.
        /// </summary>
        public int POWERUPTIME = 3000;
        public bool IsActivated { get; set; }
        public bool CanDrawXbutton;
        public enum PowerUpType
        {
            FastRun,
            Teleport,
            HighJump,
            Invulnurable,
            TimeStop
        }
        #endregion
        /// <summary>
        /// Power up of the requested type at the given position.
        /// </summary>
        /// <param name="ptype">requested power up</param>
        /// <param name="pos">position</param>
        public PowerUp(PowerUpType? ptype, Vector2 pos)
        {
            POWERUP_TYPE = ptype;
            Position = pos;
            // The sprite path comes from the enum name, so FastRun loads "PowerUps/FastRun".
            Sprite = GameAssets.LoadSprite(@"PowerUps/" + ptype);
            // Every kind except Teleport is timed, so Teleport never counts down and never becomes
            // used through Update.
            if (ptype != PowerUpType.Teleport || ptype == null)
            {
                IsTimed = true;
            }
        }
        public void Update(GameTime gameTime)
        {
            // The collision box is refreshed from the position before Bounce moves it.
            BoundingRect = GameAssets.GetRectangleFromSprite(Sprite, Position);
            if (IsPickedUp && IsTimed && IsActivated)
            {
                // Counts down only while picked up, timed and activated, using the millisecond
                // part of the elapsed time.
                if (POWERUPTIME > 0)POWERUPTIME -= gameTime.ElapsedGameTime.Milliseconds;
            }
            // Once time runs out, IsUsed stays set until Reset.
            if (POWERUPTIME <= 0)
            {
                IsUsed = true;
            }
            Bounce(gameTime);
        }
        void Bounce(GameTime gameTime)
        {
            Position.Y -= bounceFactor;
            bounceFactorOsc += gameTime.ElapsedGameTime.Milliseconds;
            // Same bob as Gem: 0.2 pixels per update, reversing after more than 300 ms.
            if (bounceFactorOsc > 300)
            {
                bounceFactor = -bounceFactor;
                bounceFactorOsc = 0;
            }
        }
        public void Draw(SpriteBatch spriteBatch)
        {
            if (IsOnScreen && !IsPickedUp)
            {
               
                if (CanDrawXbutton)
                {
                    // The X button prompt is centered over the sprite, 18 pixels above it.
                    spriteBatch.Draw(ALevel.xButtonSprite, new Vector2(Position.X + (Sprite.Width / 2) - (ALevel.xButtonSprite.Width / 2), Position.Y - 18), Color.White);

                }
                spriteBatch.Draw(Sprite, Position, Color.White);
            }
        }
        /// <summary>
        /// Reset also restores POWERUPTIME and IsActivated, so a used timed power-up runs again.
        /// </summary>
        public void Reset(Vector2 pos)
        {
            IsPickedUp = false;
            IsUsed = false;
            IsActivated = false;
            POWERUPTIME = 3000;
            // IsOnScreen, IsTimed and CanDrawXbutton keep their values.
            Position = pos;
        }
    }
}
