/*
 * Runs the game's front-end menus: a blinking press-start splash screen, a home menu with options,
 * help, credits and achievements submenus, a pause menu and a mission-failed menu, plus trial-mode
 * marketplace prompts and storage device selection. Update is meant to run once per frame before
 * Draw; it copies the gamepad and keyboard into static new and old states, and every menu helper
 * compares the two so that a held button acts only once. A set of boolean flags carries the menu
 * state between Update and Draw, and the public ones can be read and set from outside the class.
 * Choosing Start sets LoadLevel, after which the home-menu logic stops and the pause and game-over
 * handlers take over. Pressing Start on the splash screen requests a storage device, and once one
 * is selected the saved options are loaded and the home menu opens.
 */
namespace XboxGameTemplate
{
    using EasyStorage;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Media;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// All button lists share one cursor, CurrentIndex, and each handler that acts on a selection
    /// resets it to 0, so the next list it drives starts at its first item.
    /// </summary>
    public class MenuScreen
    {
        //MenuScreen Variables
        private int MAX_PLAYERS { get; set; }
        /// <summary>
        /// Number of players chosen on the home menu. IterateNumbrOfPlayers keeps it between 1 and
        /// MAX_PLAYERS (4).
        /// </summary>
        public static int NumberOfPlayerIndex { get; set; }
        public static int TimerMultiplier = 1;

        //Menu Position Variables
        private Vector2 MenuStartPosition = new Vector2(530, 495);
        /// <summary>
        /// Top of the pause and game-over button columns. Their items are stacked 50 pixels apart
        /// below this point.
        /// </summary>
        private Vector2 PauseStartPosition = new Vector2(530, 495);
        /// <summary>
        /// The constructor replaces this value with PauseStartPosition.X and a Y of 360 before
        /// building the option rows.
        /// </summary>
        private Vector2 OptionsStartPosition = new Vector2(149, 472);

        //MenuScreen Graphics Variables
        private Texture2D Title;
        private Texture2D MainBackground;
        private Texture2D quitGame;
        private Texture2D purchaseSprite;
        private Texture2D backSprite;
        private Vector2 titlePos;
        private Vector2 NumberOfPlayersDrawPosition;
        private SpriteFont myfont;

        //Menu Navigation Variables
        public static GamePadState oldGp;
        public static GamePadState newGp;
        public static KeyboardState newKB;
        public static KeyboardState oldKB;
        /// <summary>
        /// Holds a single multi-line string, which DrawCredits draws as one block.
        /// </summary>
        private List<string> CreditList = new List<string>();
        /// <summary>
        /// Index 0 is the music row and index 1 is the effects row. MenuAction and
        /// DrawOptionsButtons both depend on that order.
        /// </summary>
        private List<Button> OptionList = new List<Button>();
        private List<Texture2D> HelpList = new List<Texture2D>();
        /// <summary>
        /// Index 0 must be the Start button, because the player-count selector and its draw
        /// position are keyed on HomeMenuButtons[0].
        /// </summary>
        private List<Button> HomeMenuButtons;
        /// <summary>
        /// Copies of the five submenu flags. A bool is copied by value, so Update rewrites each
        /// entry every frame. MenuAction treats the home menu as open only when all entries are
        /// false.
        /// </summary>
        private List<bool> boolList = new List<bool>();
        private List<Button> pauseItems = new List<Button>();
        private List<Button> gameOverItems = new List<Button>();
        private bool StartGame;
        private bool OptionMenu;
        private bool HelpMenu;
        private bool CreditMenu;
        private bool AchievementsMenu;
        /// <summary>
        /// Both volumes stay in the range 0 to 1 in steps of 0.1. They are written by SaveOptions
        /// and read back by LoadOptions.
        /// </summary>
        public static float MusicVolume = 1f;
        public static float EffectsVolume = 1f;
        public bool homeMenu;
        public bool LoadLevel;
        /// <summary>
        /// True until a controller presses Start or the S key is pressed. While it is true, no
        /// music plays and no device prompt or home menu appears.
        /// </summary>
        private bool SplashScreen = true;
        public bool pauseGame;
        /// <summary>
        /// Set by the pause menu's Back to Menu item and by the game-over menu. While it is true,
        /// TogglePause forces the home-menu state on every frame.
        /// </summary>
        public bool Reset;
        public bool missionFailed;
        public bool Retry;
        /// <summary>
        /// Set from the quit confirmation box: true for Yes, false for No.
        /// </summary>
        public bool exitGame;
        public static bool ResetGameIntro = true;

        //Menu Music and Sound Effect Variables
        private Song Theme;
        /// <summary>
        /// Guards Music so that the theme is started only once. It is public, so outside code can
        /// clear it to restart the theme.
        /// </summary>
        public bool themePlay = false;
        private SoundEffect sound;
        private bool soundPlay = false;
        public int score;
        private int CurrentIndex;
        private int NOPPositionSpacing = 35;
        /// <summary>
        /// Flips between 1 and -1 every 250 ms while the splash screen shows. Draw shows the
        /// press-start prompt only while the value is positive, which makes the prompt blink.
        /// </summary>
        private float pressStartAlpha = 1;
        /// <summary>
        /// Set to whichever controller pressed Start on the splash screen. Menu input, marketplace
        /// calls, message boxes and storage prompts all use this controller.
        /// </summary>
        public static PlayerIndex activeControllerIndex = 0;
        /// <summary>
        /// Raised when opening the marketplace failed and the sign-in guide appeared. It is cleared
        /// as soon as the guide closes.
        /// </summary>
        private bool ShowMarketPlaceErrorMessage;

        //Save Game option variables
        private SharedSaveDevice saveDevice;
        /// <summary>
        /// Set when the splash screen is left and cleared when a device is selected. While it is
        /// set, PromptForSaveDevice keeps asking for a device.
        /// </summary>
        private bool PlayerNeedsToSelectStorageDevice = false;

        /// <summary>
        /// Milliseconds since the menu became active. Menu input is ignored until this passes 200,
        /// and counting stops at 250. It is reset to 0 while a level is loaded, so returning to the
        /// menu waits again.
        /// </summary>
        private int settleTime = 0;
        private Texture2D NumberOfPlayerSprite;
        /// <summary>
        /// Timer for the fade that follows unpausing. It counts from 0 up to 500 ms, and
        /// DrawBlackTexture uses it for the fade alpha.
        /// </summary>
        private int pauseTime = 0;
        /// <summary>
        /// True while the pause overlay is fading out. It is also set by Retry and Reset so that
        /// those actions use the same fade.
        /// </summary>
        private bool IsNoLongerPausing;
        private Texture2D blackTexture;
        private int pressStartAlphaTime;
        private Texture2D homemenuBG;
        private Texture2D VolumeIndicatorSprite;
        private AchievementRoom AchRoom = new AchievementRoom();
        /// <summary>
        /// Public flag from outside the class. It allows a Y press to open the marketplace and
        /// makes DrawMarketPlaceItems draw the purchase overlay.
        /// </summary>
        public bool GameIsShowingMarketPlace;

        /// <summary>
        /// Initializes a new instance of the <see cref="MenuScreen"/> class.
        /// </summary>
        public MenuScreen()
        {
            // Assets are loaded through Game1.game, so the game object and its content manager
            // must exist before this class is built. The GraphicsDevice is also needed further
            // down.
            MainBackground = Game1.game.Content.Load<Texture2D>("Sprites/Menu/menuBackground");
            backSprite = Game1.game.Content.Load<Texture2D>("Sprites/Menu/backSprite");
            Title = Game1.game.Content.Load<Texture2D>("Sprites/Menu/GameTitle");
            purchaseSprite = Game1.game.Content.Load<Texture2D>("Sprites/Menu/purchaseSprite");
            myfont = Game1.game.Content.Load<SpriteFont>("Fonts/Menu/font1");
            quitGame = Game1.game.Content.Load<Texture2D>("Sprites/Menu/quitGame");

            // The order here is StartGame, OptionMenu, HelpMenu, CreditMenu, AchievementsMenu.
            // Update rewrites the entries by index, so the two orders must match.
            boolList.Add(StartGame);
            boolList.Add(OptionMenu);
            boolList.Add(HelpMenu);
            boolList.Add(CreditMenu);
            boolList.Add(AchievementsMenu);

            // The credits are one string broken with Environment.NewLine, so the whole block is
            // drawn in a single DrawString call.
            CreditList.Add(
                "Game Art & Game Design:" + Environment.NewLine +
                "   Alex Example" + Environment.NewLine +
                "Level Design:" + Environment.NewLine +
                "   Alex Example" + Environment.NewLine +
                "   Sam Sample [1-3]" + Environment.NewLine +
                "Sound Effects:" + Environment.NewLine +
                "   Alex Example" + Environment.NewLine +
                "Game Music by:" + Environment.NewLine +
                "  Jordan Tunes - music.example" + Environment.NewLine +
                "Like on Facebook: facebook.com/ExampleStudioPage" + Environment.NewLine +
                "Follow on twitter: twitter.com/ExampleStudio"
                );

            VolumeIndicatorSprite = GameAssets.LoadSprite("Menu/volumeIndicator");

            // The option rows end up at X 530: music at Y 360 and effects at Y 410.
            OptionsStartPosition = new Vector2(PauseStartPosition.X, (360));
            OptionList.Add(new Button(GameAssets.LoadSprite("Menu/musicButton"), new Vector2(OptionsStartPosition.X, OptionsStartPosition.Y)));
            OptionList.Add(new Button(GameAssets.LoadSprite("Menu/effectsButton"), new Vector2(OptionsStartPosition.X, OptionsStartPosition.Y + 50)));

            // The buttons sit 25 pixels apart from (530, 495): Start at 495, Help 520, Options
            // 545, Credits 570 and Awardments 595. The titles must match the strings in
            // HomeMenuSel's switch exactly.
            HomeMenuButtons = new List<Button>
            {
              new Button("Start", Game1.game.Content.Load<Texture2D>("Sprites/Menu/StartButton"), new Vector2(MenuStartPosition.X, MenuStartPosition.Y)),
              new Button("Help", Game1.game.Content.Load<Texture2D>("Sprites/Menu/HelpButton"), new Vector2(MenuStartPosition.X, MenuStartPosition.Y + 25)),
              new Button("Options", Game1.game.Content.Load<Texture2D>("Sprites/Menu/OptionButton"), new Vector2(MenuStartPosition.X, MenuStartPosition.Y + 50)),
              new Button("Credits", Game1.game.Content.Load<Texture2D>("Sprites/Menu/CreditButton"), new Vector2(MenuStartPosition.X, MenuStartPosition.Y + 75)),
              new Button("Awardments", Game1.game.Content.Load<Texture2D>("Sprites/Menu/achButton"), new Vector2(MenuStartPosition.X, MenuStartPosition.Y + 100))
            };

            homemenuBG = GameAssets.LoadSprite("Menu/homemenuBG");

            // Placed at Y 495, 545 and 595. These titles are matched in TogglePause, where the
            // first one is "Retry".
            pauseItems.Add(new Button("Retry", Game1.game.Content.Load<Texture2D>("Sprites/Menu/retry"), new Vector2(PauseStartPosition.X, PauseStartPosition.Y)));
            pauseItems.Add(new Button("Back to Menu", Game1.game.Content.Load<Texture2D>("Sprites/Menu/return"), new Vector2(PauseStartPosition.X, PauseStartPosition.Y + 50)));
            pauseItems.Add(new Button("Quit Game", Game1.game.Content.Load<Texture2D>("Sprites/Menu/quit"), new Vector2(PauseStartPosition.X, PauseStartPosition.Y + 100)));

            // The first item is titled "Retry Level", not "Retry", and GameOver's switch matches
            // this exact string.
            gameOverItems.Add(new Button("Retry Level", Game1.game.Content.Load<Texture2D>("Sprites/Menu/retry"), new Vector2(PauseStartPosition.X, PauseStartPosition.Y)));
            gameOverItems.Add(new Button("Back to Menu", Game1.game.Content.Load<Texture2D>("Sprites/Menu/return"), new Vector2(PauseStartPosition.X, PauseStartPosition.Y + 50)));
            gameOverItems.Add(new Button("Quit Game", Game1.game.Content.Load<Texture2D>("Sprites/Menu/quit"), new Vector2(PauseStartPosition.X, PauseStartPosition.Y + 100)));

            sound = GameAssets.LoadSoundEffect("menuAction");
            Theme = GameAssets.LoadSong("main");

            CurrentIndex = 0;
            MAX_PLAYERS = 4;
            NumberOfPlayerIndex = 1;
            activeControllerIndex = PlayerIndex.One;
            // The player count position is 18 pixels right of the Start button and 20 pixels below
            // the bottom of its sprite.
            NumberOfPlayersDrawPosition = new Vector2(HomeMenuButtons[0].position.X + 18, HomeMenuButtons[0].position.Y + HomeMenuButtons[0].sprite.Height + 20);
            // Centres the title horizontally. For example, a 1280-wide viewport and a 600-wide
            // title give X = 640 - 300 = 340.
            titlePos = new Vector2(Game1.game.GraphicsDevice.Viewport.Bounds.Width / 2 - Title.Width / 2, 80);
            #region black background
            // A single black pixel. It is stretched over full-screen rectangles with a scaled
            // Color.White tint to make the dimming overlays.
            blackTexture = new Texture2D(Game1.game.GraphicsDevice, 1, 1);
            blackTexture.SetData(new Color[] {Color.Black});
	        #endregion

            // Creates the shared save device and hooks its events. Device selection itself starts
            // later, from PromptForSaveDevice.
            LoadDeviceEvents();
        }

        /// <summary>
        /// Per-frame entry point. It reads input, advances the splash blink, handles controller
        /// choice, the storage prompt and the marketplace, and then runs menu, pause and game-over
        /// logic only while the game window is active.
        /// </summary>
        public void Update(GameTime gametime)
        {
            // Only the active controller's pad drives menu navigation. SetActiveController polls
            // all four pads separately.
            newGp = GamePad.GetState(activeControllerIndex);
            newKB = Keyboard.GetState();

            #region Iterate list booleans
            // Refreshes the copies of the submenu flags so that MenuAction can decide whether the
            // home menu should be open.
            boolList[0] = StartGame;
            boolList[1] = OptionMenu;
            boolList[2] = HelpMenu;
            boolList[3] = CreditMenu;
            boolList[4] = AchievementsMenu;
            #endregion

            if (SplashScreen)
            {
                pressStartAlphaTime += gametime.ElapsedGameTime.Milliseconds;
                if (pressStartAlphaTime > 250)
                {
                    // For example, once 250+ ms have gathered the alpha goes from 1 to -1, and
                    // after the next 250 ms it returns to 1, so the prompt is visible half the
                    // time.
                    pressStartAlpha = -pressStartAlpha; 
                    pressStartAlphaTime = 0;
                }
            }

            // This runs before MenuAction. On the frame that leaves the splash screen homeMenu is
            // still false, so PromptForSaveDevice requests the device before MenuAction opens the
            // home menu.
            SetActiveController();

            PromptForSaveDevice();
 
            MarketPlaceActivation();

            // No menu, pause or game-over input is processed while the window is inactive. The old
            // input states are still updated below.
            if (Game1.game.IsActive)
            {
                if (!LoadLevel)
                {
                    if (settleTime < 250)
                    {
                        settleTime += gametime.ElapsedGameTime.Milliseconds;
                    }
                    // At about 16 ms per frame, menu input starts on roughly the 13th frame (13 ×
                    // 16 = 208 ms). This keeps a press from the previous screen out of the menu.
                    if (settleTime > 200)
                    {
                        ToggleMenu();

                        MenuAction();

                        // The theme starts only after the splash screen is gone. Volumes are
                        // reapplied on every frame after that.
                        if (!SplashScreen)
                        {
                            Music(); 
                        }
 
                        GameExit();
                    } 
                }
                else
                {
                    // While a level runs, the settle timer stays at 0, so the home menu waits
                    // again after Reset clears LoadLevel.
                    settleTime = 0;
                }

                // Pause and game-over handling run whether or not a level is loaded. Each checks
                // its own flags inside.
                TogglePause(gametime);
                
                GameOver();  
            }

            // Must stay last, so that the next frame's edge checks compare against this frame's
            // input.
            oldGp = newGp;
            oldKB = newKB;
        }
        
        /// <summary>
        /// Asks for a storage device on every frame while one is still needed, but only after the
        /// splash screen is gone and while the home menu is closed.
        /// </summary>
        private void PromptForSaveDevice()
        {
            if (!SplashScreen && !homeMenu)
            {
                if (PlayerNeedsToSelectStorageDevice)
                {
                    saveDevice.PromptForDevice();
                }
            }
        }

        /// <summary>
        /// Makes the chosen device available through Global.SaveDevice before LoadOptions reads
        /// from it. It then opens the home menu and stops further prompts.
        /// </summary>
        void saveDevice_DeviceSelected(object sender, EventArgs e)
        {
            //I am assigning this in the game itself so that other code can access it.
            Global.SaveDevice = (EasyStorage.SaveDevice)sender;
            LoadOptions();

            homeMenu = true;
            PlayerNeedsToSelectStorageDevice = false;

        }

        /// <summary>
        /// Adding the device to Game1.game.Components lets the framework update it every frame. The
        /// three handlers re-prompt on cancel or disconnect and finish setup on selection.
        /// </summary>
        private void LoadDeviceEvents()
        {
            EasyStorageSettings.SetSupportedLanguages(Language.English);

            saveDevice = new SharedSaveDevice();
            Game1.game.Components.Add(saveDevice);

            saveDevice.DeviceSelectorCanceled += new EventHandler<SaveDeviceEventArgs>(sharedSaveDevice_DeviceSelectorCanceled);
            saveDevice.DeviceDisconnected += new EventHandler<SaveDeviceEventArgs>(sharedSaveDevice_DeviceDisconnected);
            saveDevice.DeviceSelected += new EventHandler<EventArgs>(saveDevice_DeviceSelected);
        }

        /// <summary>
        /// When the device is removed, the same active controller is asked to choose again. The
        /// Force response tells the storage library to show the selector instead of going on
        /// without a device.
        /// </summary>
        void sharedSaveDevice_DeviceDisconnected(object sender, SaveDeviceEventArgs e)
        {
            e.PlayerToPrompt = activeControllerIndex;
            e.Response = SaveDeviceEventResponse.Force;
        }

        /// <summary>
        /// Cancelling the selector is handled like a disconnect: the active controller is prompted
        /// again with a Force response.
        /// </summary>
        void sharedSaveDevice_DeviceSelectorCanceled(object sender, SaveDeviceEventArgs e)
        {
            e.PlayerToPrompt = activeControllerIndex;
            e.Response = SaveDeviceEventResponse.Force;
        }

        /// <summary>
        /// Only in trial mode, a fresh Y press opens the marketplace, and only while the guide is
        /// closed and the home menu, pause menu or marketplace overlay is up. If the call throws,
        /// the sign-in guide is shown instead, and the error text is raised if that guide is then
        /// visible.
        /// </summary>
        public void MarketPlaceActivation()
        {
            if (Guide.IsTrialMode)
            {
                if (newGp.Buttons.Y == ButtonState.Pressed && !oldGp.IsButtonDown(Buttons.Y) && !Guide.IsVisible)
                {
                    if (homeMenu || pauseGame || GameIsShowingMarketPlace)
                    {
                        try
                        {
                            Guide.ShowMarketplace(activeControllerIndex);
                        }
                        catch
                        {
                            Guide.ShowSignIn(1, false);
                            if (Guide.IsVisible)
                            {
                                ShowMarketPlaceErrorMessage = true;
                            }
                        }
                    }
                }
            }
            // Clears the error text as soon as no guide is on screen, so it is shown only while
            // the guide overlay is up.
            if (!Guide.IsVisible)
            {
                ShowMarketPlaceErrorMessage = false;
            }
        }

        /// <summary>
        /// Volumes are applied on every call, so changes made in the options menu are heard at
        /// once. The theme is started only once and set to repeat.
        /// </summary>
        private void Music()
        {
            MediaPlayer.Volume = MusicVolume;
            SoundEffect.MasterVolume = EffectsVolume;

            if (!themePlay)
            {
                MediaPlayer.Play(Theme);
                themePlay = true;
                MediaPlayer.IsRepeating = true;
            }
        }

        /// <summary>
        /// Polls all four pads and the keyboard S key while the splash screen shows. Once one input
        /// leaves the splash, later loop passes skip the check, so if pads Two and Three press
        /// Start on the same frame, Two becomes active.
        /// </summary>
        private void SetActiveController()
        {
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
            {
                if (SplashScreen)
                {
                    if (GamePad.GetState(i).Buttons.Start == ButtonState.Pressed || Keyboard.GetState(i).IsKeyDown(Keys.S))
                    {
                        activeControllerIndex = i;
                        PlayerNeedsToSelectStorageDevice = true;
                        SplashScreen = false;
                    }
                }
            }
           
        }

        /// <summary>
        /// A fresh Back press on the home menu opens the quit confirmation. It does not exit
        /// directly.
        /// </summary>
        private void GameExit()
        {
            if (newGp.IsButtonDown(Buttons.Back) && !oldGp.IsButtonDown(Buttons.Back) && homeMenu)
            {
                ExitTheGame();
            }
        }

        /// <summary>
        /// Opens an asynchronous Yes/No box for the active controller, with Yes as the default
        /// button. It does nothing while the guide is already visible. The callback sets exitGame
        /// from the chosen button index: 0 means Yes and 1 means No. A null result, for example a
        /// dismissed box, leaves exitGame unchanged.
        /// </summary>
        private void ExitTheGame()
        {
            if (!Guide.IsVisible)
            {
                int? returned = null;

                Guide.BeginShowMessageBox(activeControllerIndex,
                        "Do you wanna quit",
                        "Are you sure you wanna quit?",
                       new[] { "Yes", "No" },
                        0,
                        MessageBoxIcon.Alert,
                        result =>
                        {
                            returned = Guide.EndShowMessageBox(result);
                            if (returned.HasValue)
                            {
                                if (returned.Value == 0)
                                {
                                    exitGame = true;
                                }
                                else
                                {
                                    exitGame = false; 
                                }
                            }
                        },
                        null);
            }
        }

        /// <summary>
        /// Pause input is read only during a level that has not failed. A first fresh Start press
        /// pauses. A second Start press, or a fresh B press while paused, starts the fade out
        /// instead of unpausing at once.
        /// </summary>
        private void TogglePause(GameTime gameTime)
        {

            if (LoadLevel && !missionFailed)
            {
                if (newGp.IsButtonDown(Buttons.Start) && !oldGp.IsButtonDown(Buttons.Start))
                {
                    if (!pauseGame)
                    {
                        pauseGame = true;
                    }
                    else
                    {
                        IsNoLongerPausing = true;
                    }
                }

                if (pauseGame)
                {
                    if (newGp.IsButtonDown(Buttons.B) && !oldGp.IsButtonDown(Buttons.B))
                    {
                        IsNoLongerPausing = true;
                    }
                }
            }

            if (pauseGame)
            {
                // Moves the cursor and marks any selection. The switch below acts on it in the
                // same frame.
                IterateAnyMenu(pauseItems);

                foreach (Button b in pauseItems)
                {
                    if (b.isSelected)
                    {
                        switch (b.title)
                        {
                            // Retry both starts the fade and sets Retry for outside code to act
                            // on.
                            case "Retry":
                                IsNoLongerPausing = true;
                                Retry = true;
                                break;
                            case "Back to Menu":
                                Reset = true;
                                break;
                            case "Quit Game":
                                b.isSelected = false;
                                ExitTheGame();
                                break;
                        }
                        // Clears the selection so it fires only once, and returns the cursor to
                        // the top for the next menu.
                        b.isSelected = false;
                        CurrentIndex = 0;
                    }
                }
            }

            // Restores the home-menu state and starts the fade. This runs on every frame that
            // Reset is true, including frames where GameOver set it.
            if (Reset)
            {
                homeMenu = true;
                StartGame = false;
                LoadLevel = false;
                IsNoLongerPausing = true;
                missionFailed = false;
                CurrentIndex = 0;
            }

            // Ends the pause once 500 ms have passed. For example, at 16 ms per frame pauseGame
            // clears on the 32nd frame, when pauseTime reaches 512.
            if (IsNoLongerPausing)
            {
                pauseTime += gameTime.ElapsedGameTime.Milliseconds;
                if (pauseTime >= 500)
                {
                    pauseGame = false;
                    IsNoLongerPausing = false;
                    pauseTime = 0;
                }
            }
        }

        /// <summary>
        /// Runs only while missionFailed and LoadLevel are both true. It drives the game-over
        /// buttons with the same shared cursor, and a fresh B press acts as Back to Menu.
        /// </summary>
        private void GameOver()
        {
            if (missionFailed)
            {
                if (LoadLevel)
                {
                    IterateAnyMenu(gameOverItems);
                    foreach (Button b in gameOverItems)
                    {
                        if (b.isSelected)
                        {
                            switch (b.title)
                            {
                                case "Back to Menu":
                                    Reset = true;
                                    break;
                                case "Retry Level":
                                    Retry = true;
                                    break;
                                case "Quit Game":
                                    b.isSelected = false;
                                    ExitTheGame();
                                    break;
                            }
                            b.isSelected = false;
                            CurrentIndex = 0;
                        }
                    }
                    if (newGp.IsButtonDown(Buttons.B) && !oldGp.IsButtonDown(Buttons.B))
                    {
                        Reset = true;
                    }
                    // Applied here as well as in TogglePause, so that leaving from the game-over
                    // menu resets the state within GameOver itself.
                    if (Reset)
                    {
                        homeMenu = true;
                        StartGame = false;
                        LoadLevel = false;
                        IsNoLongerPausing = true;
                        missionFailed = false;
                        CurrentIndex = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Derives homeMenu from the submenu flags, then runs input for whichever menu is open.
        /// Selecting Start raises LoadLevel, which stops this method being called on later frames.
        /// </summary>
        private void MenuAction()
        { 
            // Counting false entries equal to the list size means all five submenus are closed.
            // The home menu opens only after the splash screen is gone, and any open submenu
            // closes it.
            if(boolList.Count(b => b.Equals(false)) == boolList.Count)
            {
                if (!SplashScreen)
                {
                    homeMenu = true;
                }
            }
            else
            {
                homeMenu = false;
            }

            if (AchievementsMenu)
            {
                AchievementRoom.Update(newGp,oldGp,newKB,oldKB);
            }

            if (homeMenu)
            {
                IterateAnyMenu(HomeMenuButtons);
                HomeMenuSel();
                // While Start is highlighted, left and right change the player count instead of
                // doing nothing.
                if (HomeMenuButtons[0].isHighlighted)
                {
                    IterateNumbrOfPlayers();
                }
            }

            #region Option Menu
            if (OptionMenu)
            {
                IterateAnyMenu(OptionList);

                // Left and right adjust the volume of whichever option row is highlighted.
                if (OptionList[0].isHighlighted)
                {
                    IterateVolume(); 
                }

                if (OptionList[1].isHighlighted)
                {
                    IterateEffectsVolume(); 
                }
                
            }
            #endregion
            #region Start Game
            if (StartGame)
            {
                LoadLevel = true;
            }
            #endregion
        }

        /// <summary>
        /// Left and right step the count between 1 and 4 on fresh D-pad or left-stick presses. The
        /// click sound plays even when the count is already at a limit.
        /// </summary>
        private void IterateNumbrOfPlayers()
        {
            if ((newGp.IsButtonDown(Buttons.DPadRight) && !oldGp.IsButtonDown(Buttons.DPadRight)) ||
                (newGp.IsButtonDown(Buttons.LeftThumbstickRight) && !oldGp.IsButtonDown(Buttons.LeftThumbstickRight)))
            {
                sound.Play();
                if (NumberOfPlayerIndex < MAX_PLAYERS)
                {
                    NumberOfPlayerIndex++;
                }
            }
            if ((newGp.IsButtonDown(Buttons.DPadLeft) && !oldGp.IsButtonDown(Buttons.DPadLeft)) ||
                (newGp.IsButtonDown(Buttons.LeftThumbstickLeft) && !oldGp.IsButtonDown(Buttons.LeftThumbstickLeft)))
            {
                sound.Play();
                if (NumberOfPlayerIndex > 1)
                {
                    NumberOfPlayerIndex--;
                }
            } 
        }

        /// <summary>
        /// Steps the music volume by 0.1 on fresh left or right presses. Values above 0.96 snap to
        /// 1 and values below 0.06 snap to 0, which absorbs float drift. For example, 0.9 + 0.1 may
        /// come out as 0.99999994, which the first check snaps to 1.
        /// </summary>
        private void IterateVolume()
        {
            if ((newGp.IsButtonDown(Buttons.DPadRight) && !oldGp.IsButtonDown(Buttons.DPadRight)) ||
                (newGp.IsButtonDown(Buttons.LeftThumbstickRight) && !oldGp.IsButtonDown(Buttons.LeftThumbstickRight)))
            {
                sound.Play();
                if (MusicVolume < 1)
                {
                    MusicVolume += .1f;
                    if (MusicVolume > 0.96)
                    {
                        MusicVolume = 1;
                    }
                }
            }
            if ((newGp.IsButtonDown(Buttons.DPadLeft) && !oldGp.IsButtonDown(Buttons.DPadLeft)) ||
                (newGp.IsButtonDown(Buttons.LeftThumbstickLeft) && !oldGp.IsButtonDown(Buttons.LeftThumbstickLeft)))
            {
                sound.Play();
                if (MusicVolume > 0)
                {
                    MusicVolume -= .1f;
                    if (MusicVolume < 0.06)
                    {
                        MusicVolume = 0;
                    }
                }
            } 
        }

        /// <summary>
        /// Same stepping and snapping as IterateVolume, but for EffectsVolume. Music then applies
        /// this value to SoundEffect.MasterVolume.
        /// </summary>
        private void IterateEffectsVolume()
        {
            if ((newGp.IsButtonDown(Buttons.DPadRight) && !oldGp.IsButtonDown(Buttons.DPadRight)) ||
                (newGp.IsButtonDown(Buttons.LeftThumbstickRight) && !oldGp.IsButtonDown(Buttons.LeftThumbstickRight)))
            {
                sound.Play();
                if (EffectsVolume < 1)
                {
                    EffectsVolume += .1f;
                    if (EffectsVolume > 0.96)
                    {
                        EffectsVolume = 1;
                    }
                }
            }
            if ((newGp.IsButtonDown(Buttons.DPadLeft) && !oldGp.IsButtonDown(Buttons.DPadLeft)) ||
                (newGp.IsButtonDown(Buttons.LeftThumbstickLeft) && !oldGp.IsButtonDown(Buttons.LeftThumbstickLeft)))
            {
                sound.Play();
                if (EffectsVolume > 0)
                {
                    EffectsVolume -= .1f;
                    if (EffectsVolume < 0.06)
                    {
                        EffectsVolume = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Moves the shared cursor, highlights the button at CurrentIndex and un-highlights the
        /// rest. A fresh A press marks the highlighted button as selected, and the caller reads and
        /// clears that flag later in the same frame. Each button's own Update runs after its flags
        /// are set.
        /// </summary>
        private void IterateAnyMenu(List<Button> ButtonList)
        {
            IterateCurrentIndex(ButtonList);
            foreach (Button b in ButtonList)
            {
                if (ButtonList.IndexOf(b) == CurrentIndex)
                {
                    b.isHighlighted = true;
                    if (newGp.IsButtonDown(Buttons.A) && !oldGp.IsButtonDown(Buttons.A))
                    {
                        b.isSelected = true;
                    }
                }
                else
                {
                    b.isHighlighted = false;
                }
                b.Update();
            }
        }

        /// <summary>
        /// Wraps at both ends. With the five home buttons, down from index 4 goes to 0 and up from
        /// 0 goes to 4.
        /// </summary>
        private void IterateCurrentIndex(List<Button> ButtonList)
        {
            if ((newGp.IsButtonDown(Buttons.DPadDown) && !oldGp.IsButtonDown(Buttons.DPadDown)) ||
                (newGp.IsButtonDown(Buttons.LeftThumbstickDown) && !oldGp.IsButtonDown(Buttons.LeftThumbstickDown)))
            {
                sound.Play();
                if (CurrentIndex < ButtonList.Count - 1)
                {
                    CurrentIndex++;
                }
                else
                {
                    CurrentIndex = 0;
                }
            }
            if ((newGp.IsButtonDown(Buttons.DPadUp) && !oldGp.IsButtonDown(Buttons.DPadUp)) ||
                (newGp.IsButtonDown(Buttons.LeftThumbstickUp) && !oldGp.IsButtonDown(Buttons.LeftThumbstickUp)))
            {
                sound.Play();
                if (CurrentIndex > 0)
                {
                    CurrentIndex--;
                } 
                else 
                {
                    CurrentIndex = ButtonList.Count - 1;
                }
            }
        }

        /// <summary>
        /// Keyboard counterpart of IterateCurrentIndex with the same wrap-around. It reads keyboard
        /// state directly and keeps no previous state, so it moves once per call for as long as an
        /// arrow key is held.
        /// </summary>
        private void IterateCurrentIndexPC(List<Button> ButtonList)
        {
            KeyboardState keyState = Keyboard.GetState();

            if (keyState.IsKeyDown(Keys.Down))
            {
                sound.Play();
                if (CurrentIndex < ButtonList.Count - 1)
                {
                    CurrentIndex++;
                }
                else
                {
                    CurrentIndex = 0;
                }
            }
            if (Keyboard.GetState().IsKeyDown(Keys.Up))
            {
                sound.Play();
                if (CurrentIndex > 0)
                {
                    CurrentIndex--;
                }
                else
                {
                    CurrentIndex = ButtonList.Count - 1;
                }
            }
        }

        /// <summary>
        /// A fresh B press, or a held Backspace key, closes any open submenu. Options are saved
        /// only when leaving the options menu. MenuAction then reopens the home menu once boolList
        /// shows all flags false.
        /// </summary>
        private void ToggleMenu()
        {
            //Return to the Inital Menu
            if ((newGp.IsButtonDown(Buttons.B) && !oldGp.IsButtonDown(Buttons.B)) || Keyboard.GetState().IsKeyDown(Keys.Back))
            {
                if (OptionMenu || HelpMenu || CreditMenu || StartGame || AchievementsMenu)
                {
                    if (OptionMenu)
                    {
                        SaveOptions();
                        OptionMenu = false;
                    }
                    HelpMenu = false;
                    CreditMenu = false;
                    StartGame = false;
                    AchievementsMenu = false;
                }
            }
            if (LoadLevel)
            {
                OptionMenu = false;
                HelpMenu = false;
                CreditMenu = false;
                StartGame = false;
                homeMenu = false;
                AchievementsMenu = false;
            }
        }

        /// <summary>
        /// Writes the music volume and then the effects volume as two lines, using the invariant
        /// culture so the decimal separator does not depend on locale. It does nothing if the
        /// device is not ready, and any exception is swallowed so the menu carries on.
        /// </summary>
        private void SaveOptions()
        {
            try
            {
                if (Global.SaveDevice.IsReady)
                {
                    Global.SaveDevice.SaveAsync(Global.containerName, Global.game_options,
                        delegate(Stream stream)
                        {
                            using (StreamWriter streamWriter = new StreamWriter(stream))
                            {
                                streamWriter.WriteLine(MusicVolume.ToString(System.Globalization.CultureInfo.InvariantCulture));
                                streamWriter.WriteLine(EffectsVolume.ToString(System.Globalization.CultureInfo.InvariantCulture));
                            }
                        });
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// After a device is chosen, this loads saved zones (only outside trial mode) and
        /// achievements, then the two volumes. They are read in the order SaveOptions wrote them:
        /// music first, then effects. A missing file or any exception leaves the current volumes as
        /// they were.
        /// </summary>
        private void LoadOptions()
        {
            //Load all XBOX specific features. Save + Achievements
            if (!Guide.IsTrialMode)
            {
                GameRoom.LoadSavedZones();
            }
            AchievementRoom.ReadAchievements();

            try
            {
                if (Global.SaveDevice.IsReady && Global.SaveDevice.FileExists(Global.containerName, Global.game_options))
                {
                    Global.SaveDevice.Load(
                        Global.containerName,
                        Global.game_options,
                        delegate(Stream stream)
                        {
                            using (StreamReader streamReader = new StreamReader(stream))
                            {
                                MusicVolume = float.Parse(streamReader.ReadLine(), System.Globalization.CultureInfo.InvariantCulture);
                                EffectsVolume = float.Parse(streamReader.ReadLine(), System.Globalization.CultureInfo.InvariantCulture);
                            }
                        });
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Maps the selected button's title to its menu flag, clears the other flags and closes the
        /// home menu. A title not listed here only has its selection cleared.
        /// </summary>
        private void HomeMenuSel()
        {
            foreach (Button b in HomeMenuButtons)
            {
                if (b.isSelected)
                {
                    switch (b.title)
                    {
                        case "Start":
                            StartGame = true;
                            CreditMenu = false;
                            HelpMenu = false;
                            OptionMenu = false;
                            homeMenu = false;
                            break;
                        case "Options":
                            OptionMenu = true;
                            StartGame = false;
                            HelpMenu = false;
                            CreditMenu = false;
                            homeMenu = false;
                             break;
                        case "Help":
                            HelpMenu = true;
                            OptionMenu = false;
                            StartGame = false;
                            CreditMenu = false;
                            homeMenu = false;
                            break;
                        case "Credits":
                            CreditMenu = true;
                            HelpMenu = false;
                            OptionMenu = false;
                            StartGame = false;
                            homeMenu = false;
                            break;
                        case "Awardments":
                            AchievementsMenu = true;
                            CreditMenu = false;
                            HelpMenu = false;
                            OptionMenu = false;
                            StartGame = false;
                            homeMenu = false;
                            break;
                    }
                    b.isSelected = false;
                    CurrentIndex = 0;
                }
            }

        }

        /// <summary>
        /// Assumes the caller has already begun the sprite batch. Menu screens are drawn only when
        /// no level is loaded. The overlays follow in order: credits, fade, pause, game over,
        /// marketplace, and the back hint last, so later ones are drawn on top.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            #region Splash Screen Draw Methods
            if (SplashScreen)
            {
	            spriteBatch.Draw(MainBackground, Vector2.Zero, Color.White);

                if (pressStartAlpha > 0)
                {
   	                // Drawn only during the positive half of the blink cycle.
   	                spriteBatch.Draw(GameAssets.LoadSprite("Menu/pressstart"), new Vector2(550, 650), Color.White);
                }
            } 
            #endregion

            if (!SplashScreen)
            {
            	#region Menu Draw Methods
                if (!LoadLevel)
                {
                        spriteBatch.Draw(MainBackground, Vector2.Zero, Color.White);
                        DrawMenuButtons(spriteBatch);
                        DrawOptionsButtons(spriteBatch);
                        DrawHelp(spriteBatch);
                        DrawAchievements(spriteBatch);
                }
            	#endregion
            	
                DrawCredits(spriteBatch);
                DrawBlackTexture(spriteBatch);

            	#region Pause Menu + Game Over Drawing
                DrawPauseMenu(spriteBatch);
                DrawGameOver(spriteBatch);
                #endregion
            	
                DrawMarketPlaceItems(spriteBatch);
		        
		        // The back hint appears on any screen where B returns to the previous menu.
		        if (OptionMenu || CreditMenu || HelpMenu || AchievementsMenu || pauseGame)
		        {
			        spriteBatch.Draw(backSprite,new Vector2(1090,600),Color.White);
		        }
            }
        }

        /// <summary>
        /// The alpha is (500 - pauseTime) / 1000, so the fade starts at 0.5 to match the pause
        /// dimming and reaches 0 at 500 ms. For example, pauseTime 250 gives 0.25.
        /// </summary>
        private void DrawBlackTexture(SpriteBatch spriteBatch)
        {
            if (IsNoLongerPausing)
            {
                spriteBatch.Draw(blackTexture, new Rectangle(0, 0, 1280, 720), Color.White * ((500f - pauseTime) / 1000f));
            }
        }

        /// <summary>
        /// Trial mode shows the purchase sprite on the home and pause menus. The marketplace
        /// overlay dims the screen by half. The error text appears while the sign-in guide is up.
        /// </summary>
        private void DrawMarketPlaceItems(SpriteBatch spriteBatch)
        {
            if (Guide.IsTrialMode)
            {
                if (homeMenu || pauseGame)
                {
                    spriteBatch.Draw(purchaseSprite, new Vector2(900, 350), Color.White);
                }
            }
            if (GameIsShowingMarketPlace)
            {
                spriteBatch.Draw(blackTexture, new Rectangle(0, 0, 1280, 720), Color.White * .5f);
                spriteBatch.Draw(GameAssets.LoadSprite("Menu/purchaseSprite2"), new Vector2(400, 400), Color.White);
                spriteBatch.Draw(purchaseSprite, new Vector2(900, 350), Color.White);
            }
            if (ShowMarketPlaceErrorMessage)
            {
                spriteBatch.DrawString(myfont, "Action Requires Account With Purchasing Privileges", new Vector2(200, 550), Color.Red);
            }
        }

        /// <summary>
        /// Dims the screen by half behind the game-over buttons.
        /// </summary>
        private void DrawGameOver(SpriteBatch spriteBatch)
        {
            if (missionFailed)
            {
                spriteBatch.Draw(blackTexture, new Rectangle(0, 0, 1280, 720), Color.White * .5f);
                foreach (Button b in gameOverItems)
                {
                    b.Draw(spriteBatch);
                }
            }
        }

        /// <summary>
        /// Hidden while fading out, so that only the fading black layer stays on screen.
        /// </summary>
        private void DrawPauseMenu(SpriteBatch spriteBatch)
        {
            if (pauseGame && !IsNoLongerPausing)
            {
                spriteBatch.Draw(blackTexture, new Rectangle(0, 0, 1280, 720), Color.White * .5f);
                foreach (Button b in pauseItems)
                {
                    b.Draw(spriteBatch);
                }
            }
        }

        /// <summary>
        /// Dims the screen to 80% and places the images relative to MenuStartPosition: the logo at
        /// (130, 255), other titles at (680, 255), and the text at (130, 425).
        /// </summary>
        private void DrawCredits(SpriteBatch spriteBatch)
        {
            if (CreditMenu)
            {
                spriteBatch.Draw(blackTexture, new Rectangle(0, 0, 1280, 720), Color.White * .8f);
                spriteBatch.Draw(GameAssets.LoadSprite("Menu/mylogo"), new Vector2(MenuStartPosition.X - 400, MenuStartPosition.Y - 240), Color.White);
                spriteBatch.Draw(GameAssets.LoadSprite("Menu/otherTitles"), new Vector2(MenuStartPosition.X + 150, MenuStartPosition.Y - 240), Color.White);
                for (int i = 0; i < CreditList.Count; i++)
                {
                    spriteBatch.DrawString(AchievementTracker.AchievementFont, CreditList[i], new Vector2(MenuStartPosition.X - 400, MenuStartPosition.Y - 240 + 170), Color.White);
                }
            }
        }

        /// <summary>
        /// Dims the screen by half and draws the how-to-play image at a fixed position.
        /// </summary>
        private void DrawHelp(SpriteBatch spriteBatch)
        {
            if (HelpMenu)
            {
                spriteBatch.Draw(blackTexture, new Rectangle(0, 0, 1280, 720), Color.White * .5f);
                spriteBatch.Draw(GameAssets.LoadSprite("Menu/howtoPlay"), new Vector2(342, 205), Color.White);
            }
        }

        /// <summary>
        /// Draws Math.Round(volume × 10) indicator bars, 10 pixels apart, to the right of each row.
        /// For example, a volume of 0.7 gives 7 bars. Music bars start 41 pixels past the button
        /// and effects bars 15 pixels past it.
        /// </summary>
        private void DrawOptionsButtons(SpriteBatch spriteBatch)
        {
            if (OptionMenu)
            {
                spriteBatch.Draw(blackTexture, new Rectangle(0, 0, 1280, 720), Color.White * .5f);
                for (int i = 0; i < Math.Round(MusicVolume * 10); i++)
                {
                    spriteBatch.Draw(VolumeIndicatorSprite, new Vector2(OptionList[0].rect.Right + 41 + (i * 10), OptionList[0].rect.Y), Color.LimeGreen);
                }

                for (int j = 0; j < Math.Round(EffectsVolume * 10); j++)
                {
                    spriteBatch.Draw(VolumeIndicatorSprite, new Vector2(OptionList[1].rect.Right + 15 + (j * 10), OptionList[1].rect.Y), Color.LimeGreen);
                }

                foreach (Button b in OptionList)
                {
                    b.Draw(spriteBatch);
                }
            }
        }

        /// <summary>
        /// Draws the home panel at Y 480, with its X taken from GameAssets.GetMiddleOfScreen offset
        /// by minus half the panel width. The buttons and the quit hint are drawn on top of it.
        /// </summary>
        private void DrawMenuButtons(SpriteBatch spriteBatch)
        {
            if (homeMenu)
            {
                spriteBatch.Draw(homemenuBG,new Vector2(GameAssets.GetMiddleOfScreen(-homemenuBG.Width/2,0).X,480),Color.White);
                foreach (Button b in HomeMenuButtons)
                {
                    b.Draw(spriteBatch);
                }
                spriteBatch.Draw(quitGame, new Vector2(120, 627), Color.White);
            }
        }

        /// <summary>
        /// Dims the screen to 70% and lets AchievementRoom draw its own contents.
        /// </summary>
        private void DrawAchievements(SpriteBatch spriteBatch)
        {
            if (AchievementsMenu)
            {
                spriteBatch.Draw(blackTexture, new Rectangle(0, 0, 1280, 720), Color.White * .7f);
                AchievementRoom.Draw(spriteBatch);
            }
        }
    }
}
