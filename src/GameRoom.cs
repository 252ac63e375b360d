/*
 * Runs the world map and the level being played, switching between the InMap and InGame modes.
 * Update lets a one-second black fade finish before any mode logic. On the map, the player steps
 * the marker across unlocked levels, and A or Enter starts a zone banner that slides in, switches
 * the mode to InGame, holds for a second and slides away. In game, the current zone is updated
 * each frame; a finished level is replaced by a fresh instance marked beaten, progress is saved as
 * one line per level, and control returns to the map. LoadSavedZones reads those lines back into
 * the static zone list.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using EasyStorage;
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.GamerServices;

namespace XboxGameTemplate
{
    public class GameRoom
    {
        /// <summary>
        /// Static and filled by the constructor with four zones in the order Giant, Robot,
        /// Atlantis, Dragon. LoadSavedZones only marks levels of zones that a constructed GameRoom
        /// has already added.
        /// </summary>
        private static List<Zone> ZoneList = new List<Zone>();
        /// <summary>
        /// Lines read from the save file, one per level in ZoneList order.
        /// </summary>
        private static List<string> SaveList = new List<string>();
        /// <summary>
        /// Map marker points indexed [zone][level], in the same zone order as ZoneList. The marker
        /// and the lock icons are drawn at these points.
        /// </summary>
        private List<List<Vector2>> LevelPointsList;
        private List<Vector2> GiantZoneList = new List<Vector2>();
        private List<Vector2> RobotZoneList = new List<Vector2>();
        private List<Vector2> AtlantisList = new List<Vector2>();
        private List<Vector2> DragonZoneList = new List<Vector2>();

        /// <summary>
        /// While true, Update only runs the fade countdown, so map input and level updates wait
        /// until it ends.
        /// </summary>
        public bool CanDrawTransition = true;
        /// <summary>
        /// Fade countdown in milliseconds. TransitionAlpha is this value divided by 1000, so after
        /// 250 ms the black box is drawn at 0.75.
        /// </summary>
        private int TransitionTime = 1000;
        private float TransitionAlpha = 1f;

        private Texture2D ZoneBgTexture;
        private Texture2D ZoneNumberTexture;
        private Texture2D HalfBlackTexture;

        /// <summary>
        /// The banner starts its full width off the left edge, and the zone number starts at the
        /// right edge, x 1280. The two dark halves, 640 wide each, cover the 1280x720 screen.
        /// </summary>
        private Vector2 ZoneBgTexturePosition;
        private Vector2 ZoneNumberTexturePosition;
        private Vector2 BlackTexturePos1;
        private Vector2 BlackTexturePos2;

        /// <summary>
        /// Pixels moved per Update call. It is 7 while the banner slides in and -35 while it slides
        /// out.
        /// </summary>
        private float wooshSpeed = 7f;
        Texture2D BlackBox;

        public enum GameMode { InMap, InGame };
        public GameMode CurrentGameMode;
        /// <summary>
        /// A press counts only when the key or button is down now and was up in the previous frame.
        /// </summary>
        KeyboardState NewKB, OldKB;
        GamePadState OldGP, NewGP;

        Vector2 PlayerPosition;
        Texture2D PlayerSprite;

        /// <summary>
        /// Map position as zone 0 to 3 and level 0 to 3. Both start at 0 and MoveThePlayer keeps
        /// them in that range.
        /// </summary>
        public int CurrentPlayerLevel, CurrentPlayerZone;
        Vector2 ZoneArrowPosition = new Vector2(1043, 576);

        /// <summary>
        /// Set by A or Enter on the map and cleared only by ResetSplashScreen.
        /// </summary>
        bool CanDrawSplashScreen;
        /// <summary>
        /// True while the banner holds on screen. Level updates are skipped during the hold.
        /// </summary>
        bool pauseWoosh;
        /// <summary>
        /// Milliseconds held. It stays above zero during the slide-out, which marks that phase.
        /// </summary>
        int pauseWooshTime;
        SoundEffect sound;
        float WOOSHSPEEDDEFAULT;

        Texture2D leveSelectSprite;
        Texture2D ZoneArrowSprite;
        Texture2D LockSprite;

        /// <summary>
        /// The highest zone and level indices allowed to start. In trial mode only zone 0, levels 0
        /// and 1 can start; otherwise the limit of 4 lets every index start.
        /// </summary>
        int MaxLevelWithTrial;
        int MaxZoneWithTrial;
        /// <summary>
        /// Set when a level beyond the trial limit is chosen, and cleared by B or Back. While it is
        /// set, the marker can't move.
        /// </summary>
        public bool CanShowMarketPlace;

        /// <summary>
        /// Copied from the current level in InGameOperations and cleared only by ResetCurrentLevel.
        /// </summary>
        public bool TimeIsUp;

        public GameRoom()
        {
            sound = GameAssets.LoadSoundEffect("menuAction");

            LevelPointsList = new List<List<Vector2>>();

            GiantZoneList.Add(new Vector2(153, 446));
            GiantZoneList.Add(new Vector2(210, 503));
            GiantZoneList.Add(new Vector2(289, 501));
            GiantZoneList.Add(new Vector2(342, 437));

            RobotZoneList.Add(new Vector2(487, 328));
            RobotZoneList.Add(new Vector2(534, 395));
            RobotZoneList.Add(new Vector2(628, 395));
            RobotZoneList.Add(new Vector2(668, 322));

            AtlantisList.Add(new Vector2(730, 565));
            AtlantisList.Add(new Vector2(778, 632));
            AtlantisList.Add(new Vector2(872, 632));
            AtlantisList.Add(new Vector2(913, 557));

            DragonZoneList.Add(new Vector2(982, 170));
            DragonZoneList.Add(new Vector2(1028, 236));
            DragonZoneList.Add(new Vector2(1121, 236));
            DragonZoneList.Add(new Vector2(1163, 163));

            LevelPointsList.Add(GiantZoneList);
            LevelPointsList.Add(RobotZoneList);
            LevelPointsList.Add(AtlantisList);
            LevelPointsList.Add(DragonZoneList);

            CurrentGameMode = GameMode.InMap;

            ZoneList.Add(new GiantLandZone());
            ZoneList.Add(new RobotLandZone());
            ZoneList.Add(new AtlantisZone());
            ZoneList.Add(new DragonLandZone());

            PlayerSprite = GameAssets.LoadSprite("Menu/mapPlayer");
            // Both indices are still 0 here, so the marker starts on the first Giant level.
            PlayerPosition = LevelPointsList[CurrentPlayerZone][CurrentPlayerLevel];

            // A 1x1 black texture, stretched over the whole screen for the fade.
            BlackBox = new Texture2D(Game1.game.GraphicsDevice, 1, 1);
            BlackBox.SetData(new Color[] { Color.Black });
            ZoneBgTexture = GameAssets.LoadSprite("HUD/zonebg1");
            ZoneNumberTexture = GameAssets.LoadSprite("HUD/zonenumber11");

            HalfBlackTexture = new Texture2D(Game1.game.GraphicsDevice, 1, 1);
            // A 1x1 dark grey texture, stretched to the two 640x720 halves behind the banner.
            HalfBlackTexture.SetData(new Color[] { new Color(34, 32, 32) });
            ZoneBgTexturePosition = new Vector2(-ZoneBgTexture.Width, 150);
            // The zone number sits 250 px below the banner, at y 400.
            ZoneNumberTexturePosition = new Vector2(1280, ZoneBgTexturePosition.Y + 250);
            BlackTexturePos1 = Vector2.Zero;
            BlackTexturePos2 = new Vector2(640, 0);
            // Kept so ResetSplashScreen can undo the speed change made for the slide-out.
            WOOSHSPEEDDEFAULT = wooshSpeed;
            leveSelectSprite = GameAssets.LoadSprite("Menu/levelselect");
            ZoneArrowSprite = GameAssets.LoadSprite("HUD/zonearrows");
            LockSprite = GameAssets.LoadSprite("HUD/miniLock");
        }

        private static void LoadFromSaveList()
        {
            // Applies only when exactly 16 lines were read, four zones of four levels. Any other
            // count leaves every level as it is.
            if (SaveList.Count == (4 * 4))
            {

                for (int i = 0; i < ZoneList.Count; i++)
                {
                    for (int c = 0; c < ZoneList[i].LevelList.Count; c++)
                    {
                        if (SaveList[(i * 4) + c] == "u")
                            ZoneList[i].LevelList[c].IsBeaten = true;
                    }
                }
            }
        }

        public static void LoadSavedZones()
        {
            // A fresh list each call, so lines from an earlier load can't mix in.
            SaveList = new List<string>();

            try
            {
                if (Global.SaveDevice.IsReady)
                {
                    if (Global.SaveDevice.FileExists(Global.containerName, Global.levels))
                    {
                        Global.SaveDevice.Load(Global.containerName, Global.levels, stream =>
                        {
                            using (StreamReader streamReader = new StreamReader(stream))
                            {
                                string currentline = streamReader.ReadLine();

                                while (currentline != null)
                                {
                                    SaveList.Add(currentline);
                                    currentline = streamReader.ReadLine();
                                }
                            }
                        });
                    }
                }
            }
            catch { }

            LoadFromSaveList();
        }

        public void SaveZones()
        {
            // Nothing is written in trial mode.
            if (!Guide.IsTrialMode)
            {
                try
                {
                    if (Global.SaveDevice.IsReady)
                    {
                        Global.SaveDevice.SaveAsync(Global.containerName, Global.levels, stream =>
                        {
                            using (StreamWriter streamWriter = new StreamWriter(stream))
                            {
                                // Writes one line per level in ZoneList order, "u" if beaten and
                                // "l" if not, which is the order LoadFromSaveList reads back.
                                foreach (Zone z in ZoneList)
                                {
                                    foreach (ALevel l in z.LevelList)
                                    {
                                        if (l.IsBeaten)
                                            streamWriter.WriteLine("u");
                                        else
                                            streamWriter.WriteLine("l");
                                    }
                                }
                            }
                        });
                    }
                }
                catch { }
            }
        }



        public void Update(GameTime gameTime)
        {
            if (!CanDrawTransition)
            {
                switch (CurrentGameMode)
                {
                    case GameMode.InMap:
                        {
                            InMapOperations(gameTime);
                            break;
                        }
                    case GameMode.InGame:
                        {
                            // During the banner hold the level is drawn but not updated.
                            if (!pauseWoosh)
                            {
                                InGameOperations(gameTime);
                            }
                            break;
                        }
                }
            }
            else
            {
                TransitionTime -= gameTime.ElapsedGameTime.Milliseconds;
                // With 16 ms frames the alpha goes 0.984, 0.968 and so on, and the fade ends on
                // the 63rd frame.
                TransitionAlpha = TransitionTime / 1000f;

                if (TransitionTime <= 0)
                {
                    CanDrawTransition = false;
                    // The timer and alpha are reset here, so the next fade that sets
                    // CanDrawTransition starts full length.
                    TransitionTime = 1000;
                    TransitionAlpha = 1;
                }
            }

            // Runs whether or not the fade is active.
            if (CanDrawSplashScreen)
            {
                UpdateSplashScreen(gameTime);
            }
        }


        /// <summary>
        /// The banner moves in three phases. First, with pauseWooshTime at 0, it slides in at 7 px
        /// per frame until its x reaches 0, and the mode becomes InGame. Second, it holds for one
        /// second. Third, the speed becomes -35, the banner and number slide back out, and the dark
        /// halves part until ResetSplashScreen ends it.
        /// </summary>
        private void UpdateSplashScreen(GameTime gameTime)
        {
            if (!pauseWoosh)
            {
                ZoneBgTexturePosition.X += wooshSpeed;
                ZoneNumberTexturePosition.X -= wooshSpeed;

                if (ZoneBgTexturePosition.X >= 0 && pauseWooshTime <= 0)
                {
                    // The hold starts in this same call, so the block below already adds this
                    // frame's milliseconds.
                    pauseWoosh = true;
                    CurrentGameMode = GameMode.InGame;
                }
                if (pauseWooshTime > 0)
                {
                    // The halves only move in the third phase. Pos1 goes left and pos2 goes right,
                    // because the speed is negative by then.
                    BlackTexturePos1.X += wooshSpeed;
                    BlackTexturePos2.X -= wooshSpeed;

                    // At -35 px per frame, pos1 passes -640 on the 19th frame, at -665.
                    if (BlackTexturePos1.X <= -640)
                    {
                        ResetSplashScreen();
                    }
                }
            }
            if (pauseWoosh)
            {
                pauseWooshTime += gameTime.ElapsedGameTime.Milliseconds;

                if (pauseWooshTime >= 1000)
                {
                    pauseWoosh = false;
                    // Flipping the sign reverses every movement above, and scaling by 5 turns 7
                    // into -35.
                    wooshSpeed = -wooshSpeed * 5f;
                }
            }
        }

        /// <summary>
        /// Puts the zone banner and the black halves back where a level start begins them.
        /// </summary>
        private void ResetSplashScreen()
        {
            pauseWooshTime = 0;
            // Restores 7 after the -35 used by the slide-out.
            wooshSpeed = WOOSHSPEEDDEFAULT;
            ZoneBgTexturePosition = new Vector2(-ZoneBgTexture.Width, 150);
            ZoneNumberTexturePosition = new Vector2(1280, ZoneBgTexturePosition.Y + 250);
            BlackTexturePos1 = Vector2.Zero;
            BlackTexturePos2 = new Vector2(640, 0);
            CanDrawSplashScreen = false;
            pauseWoosh = false;
        }

        /// <summary>
        /// Replaces the current level with a new instance of its own type. It is built through the
        /// constructor that takes the level index plus one, so level 2 is rebuilt as new T(3). A
        /// level already beaten keeps IsBeaten on the new instance.
        /// </summary>
        public void ResetCurrentLevel()
        {
            if (ZoneList[CurrentPlayerZone].LevelList[CurrentPlayerLevel].IsBeaten)
            {
                ZoneList[CurrentPlayerZone].LevelList[CurrentPlayerLevel] = (ALevel)Activator.CreateInstance(

                    ZoneList[CurrentPlayerZone].LevelList[CurrentPlayerLevel].GetType(), CurrentPlayerLevel + 1);
                ZoneList[CurrentPlayerZone].LevelList[CurrentPlayerLevel].IsBeaten = true;
            }
            else
            {
                ZoneList[CurrentPlayerZone].LevelList[CurrentPlayerLevel] = (ALevel)Activator.CreateInstance(

                    ZoneList[CurrentPlayerZone].LevelList[CurrentPlayerLevel].GetType(), CurrentPlayerLevel + 1);
            }

            TimeIsUp = false;
        }

        /// <summary>
        /// Restarts the current level, drops any banner, and returns to the map behind a fresh
        /// fade.
        /// </summary>
        public void GoBackToMapMenu()
        {
            ResetCurrentLevel();
            // Left from the pause menu while the zone banner was still up: the banner is dropped,
            // so the map does not carry on into the level at the next visit.
            ResetSplashScreen();

            CurrentGameMode = GameMode.InMap;
            CanDrawTransition = true;
        }

        private void InGameOperations(GameTime gameTime)
        {
            // The zone receives the level index and updates that level.
            ZoneList[CurrentPlayerZone].Update(gameTime, CurrentPlayerLevel);

            if (ZoneList[CurrentPlayerZone].LevelList[CurrentPlayerLevel].TimeIsUp)
            {
                // Only ever set here. It stays true until ResetCurrentLevel clears it.
                TimeIsUp = true;
            }
            if (ZoneList[CurrentPlayerZone].LevelList[CurrentPlayerLevel].IsComplete)
            {
                // A fresh instance replaces the finished one, so replaying starts from a clean
                // level.
                ZoneList[CurrentPlayerZone].LevelList[CurrentPlayerLevel] = (ALevel)Activator.CreateInstance(

                    ZoneList[CurrentPlayerZone].LevelList[CurrentPlayerLevel].GetType(), CurrentPlayerLevel + 1);
                // IsBeaten is set before SaveZones so the saved file counts this level.
                ZoneList[CurrentPlayerZone].LevelList[CurrentPlayerLevel].IsBeaten = true;

                SaveZones();
                CurrentGameMode = GameMode.InMap;
                CanDrawTransition = true;
            }
        }

        private void InMapOperations(GameTime gameTime)
        {
            // Refreshed each frame so the marker follows changes made by MoveThePlayer in the
            // previous frame.
            PlayerPosition = LevelPointsList[CurrentPlayerZone][CurrentPlayerLevel];
            NewKB = Keyboard.GetState();
            NewGP = GamePad.GetState(MenuScreen.activeControllerIndex);

            if (Guide.IsTrialMode)
            {
                MaxLevelWithTrial = 1;
                MaxZoneWithTrial = 0;
            }
            else
            {
                MaxLevelWithTrial = 4;
                MaxZoneWithTrial = 4;
                // Outside trial mode the store prompt is dropped every map frame.
                CanShowMarketPlace = false;
            }
            // Once a level is chosen its banner slides in over the map and the marker stays put,
            // so it can't carry the start on to another level (in trial, one not unlocked).
            if (!CanShowMarketPlace && !CanDrawSplashScreen)
            {
                MoveThePlayer();
            }
            if ((NewGP.IsButtonDown(Buttons.A) && !OldGP.IsButtonDown(Buttons.A)) ||
                    (NewKB.IsKeyDown(Keys.Enter) && !OldKB.IsKeyDown(Keys.Enter)))
            {
                if (CurrentPlayerZone <= MaxZoneWithTrial)
                {
                    if (CurrentPlayerLevel <= MaxLevelWithTrial)
                    {
                        // The marker is frozen from here, so the banner textures keep the level
                        // just chosen.
                        CanDrawSplashScreen = true;

                        // Clears the flag on the level about to start, so InGameOperations does
                        // not finish it at once.
                        ZoneList[CurrentPlayerZone].LevelList[CurrentPlayerLevel].IsComplete = false;
                    }
                    else
                    {
                        CanShowMarketPlace = true;
                    }
                }
                else
                {
                    CanShowMarketPlace = true;
                }
            }
            if (CanShowMarketPlace)
            {
                if ((NewGP.IsButtonDown(Buttons.B) && !OldGP.IsButtonDown(Buttons.B)) ||
                    (NewKB.IsKeyDown(Keys.Back) && !OldKB.IsKeyDown(Keys.Back)))
                {
                    CanShowMarketPlace = false;
                }
            }

            // Must run after MoveThePlayer and the button checks, which compare against the
            // previous frame.
            OldKB = NewKB;
            OldGP = NewGP;
        }

        /// <summary>
        /// Right only advances when the current level is beaten. Stepping past level 3 goes to
        /// level 0 of the next zone, and at zone 3 the marker stays on level 3. Left steps back
        /// without a check: from level 0 it goes to level 3 of the previous zone, or stays at 0 in
        /// zone 0. The sound plays on every press, even when the marker can't move.
        /// </summary>
        private void MoveThePlayer()
        {
            if ((NewGP.IsButtonDown(Buttons.DPadRight) && !OldGP.IsButtonDown(Buttons.DPadRight)) ||
                    (NewKB.IsKeyDown(Keys.Right) && !OldKB.IsKeyDown(Keys.Right)))
            {
                sound.Play();
                int lvl = CurrentPlayerLevel % 4;
                if (ZoneList[CurrentPlayerZone].LevelList[lvl].IsBeaten && CurrentPlayerZone < 4)
                {
                    CurrentPlayerLevel++;
                    if (CurrentPlayerLevel == 4)
                    {
                        if (CurrentPlayerZone < 3)
                        {
                            // For example, zone 0 at level 3 moving right becomes zone 1, level 0.
                            CurrentPlayerLevel = 0;
                            CurrentPlayerZone++;
                        }
                        if (CurrentPlayerZone == 3)
                        {
                            if (CurrentPlayerLevel < 3)
                                CurrentPlayerLevel = 0;
                            if (CurrentPlayerLevel == 4)
                                CurrentPlayerLevel = 3;
                        }
                    }
                }

            }
            if ((NewGP.IsButtonDown(Buttons.DPadLeft) && !OldGP.IsButtonDown(Buttons.DPadLeft)) ||
                    (NewKB.IsKeyDown(Keys.Left) && !OldKB.IsKeyDown(Keys.Left)))
            {
                sound.Play();
                if (CurrentPlayerZone > -1)
                {
                    CurrentPlayerLevel--;
                    if (CurrentPlayerLevel == -1)
                    {
                        if (CurrentPlayerZone > 0)
                        {
                            // For example, zone 1 at level 0 moving left becomes zone 0, level 3,
                            // and the zone 0 check below keeps the 3.
                            CurrentPlayerLevel = 3;
                            CurrentPlayerZone--;
                        }
                        if (CurrentPlayerZone == 0)
                        {
                            if (CurrentPlayerLevel > 0)
                                CurrentPlayerLevel = 3;
                            if (CurrentPlayerLevel == -1)
                                CurrentPlayerLevel = 0;
                        }
                    }
                }

            }
            // Reloaded on every call so the banner matches the marker. Zone 1, level 2 loads
            // "HUD/zonebg2" and "HUD/zonenumber23".
            ZoneBgTexture = GameAssets.LoadSprite(string.Format("HUD/zonebg{0}", CurrentPlayerZone + 1));
            ZoneNumberTexture = GameAssets.LoadSprite(string.Format("HUD/zonenumber{0}{1}", CurrentPlayerZone + 1, CurrentPlayerLevel + 1));
        }

        public void Draw(SpriteBatch sp)
        {
            switch (CurrentGameMode)
            {
                case GameMode.InGame:
                    {
                        // The banner is drawn in its own Begin and End after the zone has drawn,
                        // which puts it on top of the level.
                        ZoneList[CurrentPlayerZone].Draw(sp, CurrentPlayerLevel);

                        if (CanDrawSplashScreen)
                        {
                            sp.Begin();
                            DrawSplashScreen(sp);
                            sp.End();
                        }
                        return;
                    }
                case GameMode.InMap:
                    {
                        sp.Begin();

                        sp.Draw(leveSelectSprite, Vector2.Zero, Color.White);

                        for (int i = 0; i < ZoneList.Count; i++)
                        {
                            // Each zone is taken as four levels.
                            for (int c = 0; c < 4; c++)
                            {
                                // Every level except the very first gets a lock when the level
                                // before it in play order is not beaten. Level 0 of a zone looks
                                // at level 3 of the previous zone, so zone 2, level 0 checks zone
                                // 1, level 3.
                                if (c + i > 0)
                                {
                                    int lastZone = i;
                                    int lastLevel = c - 1;
                                    if (c == 0)
                                    {
                                        lastZone = i - 1;
                                        lastLevel = 3;
                                    }
                                    if (!ZoneList[lastZone].LevelList[lastLevel].IsBeaten)
                                    {
                                        sp.Draw(LockSprite, new Vector2(LevelPointsList[i][c].X + 5, LevelPointsList[i][c].Y), Color.White);
                                    }
                                }
                            }
                        }

                        sp.Draw(PlayerSprite, PlayerPosition, Color.White);
                        // The label shows one-based zone and level, such as "2-3", drawn 30 px
                        // right of and above the arrow.
                        sp.DrawString(GameAssets.LoadFont("HUD/HudFont"), 
                            string.Format("{0}-{1}", CurrentPlayerZone + 1, CurrentPlayerLevel + 1), new Vector2(ZoneArrowPosition.X + 30, ZoneArrowPosition.Y - 30), Color.LimeGreen);
                        sp.Draw(ZoneArrowSprite, ZoneArrowPosition, Color.White);

                        if (CanDrawTransition)
                        {
                            // The fade is drawn after the map, so it darkens the whole map.
                            sp.Draw(BlackBox, new Rectangle(0, 0, 1280, 720), Color.White * TransitionAlpha);
                        }

                        if (CanDrawSplashScreen)
                        {
                            // Drawn after the fade so the banner stays fully visible.
                            DrawSplashScreen(sp);
                        }
                        sp.End();
                        break;
                    }
            }
        }

        /// <summary>
        /// Draw order sets the layering: the dark halves go first, then the banner, then the zone
        /// number on top.
        /// </summary>
        private void DrawSplashScreen(SpriteBatch sp)
        {
            sp.Draw(HalfBlackTexture, new Rectangle((int)BlackTexturePos1.X, (int)BlackTexturePos1.Y, 640, 720), Color.White);
            sp.Draw(HalfBlackTexture, new Rectangle((int)BlackTexturePos2.X, (int)BlackTexturePos2.Y, 640, 720), Color.White);
            sp.Draw(ZoneBgTexture, ZoneBgTexturePosition, Color.White);
            sp.Draw(ZoneNumberTexture, ZoneNumberTexturePosition, Color.White);
        }
    }
}
