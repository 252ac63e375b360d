/*
 * Each frame, Update checks flags on the first player's AchBool. Some checks only count once that
 * player has won. For each one that is met, it builds an achievement object, passes it to Unlock,
 * and then clears or resets the flag. Unlock looks for an unchecked entry with the same name in
 * AchievementRoom.AchievementList and marks it checked; only an entry not already unlocked plays
 * the sound, raises the level's counter and queues the object as a popup. Draw stacks a popup for
 * each queued achievement whose DrawTime is still above zero, and the shared background animation
 * only advances while such a popup exists.
 */
namespace XboxGameTemplate
{
    #region Using Statements
    using System.Linq;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Input;
    #endregion

    class AchievementTracker
    {
        /// <summary>
        /// Static, so the font is loaded once when the type is first used and is shared by every
        /// tracker.
        /// </summary>
        public static SpriteFont AchievementFont = GameAssets.LoadFont("HUD/achFont");

        Texture2D AchievementBG;

        Vector2 AchievementBGPosition;

        Vector2 AchievementSpritePosition;

        Animation myanimation;

        SoundEffect achSound;

        /// <summary>
        /// Achievements queued by Unlock in unlock order. A popup's position in this list sets its
        /// vertical slot in Draw. Nothing here removes entries, so an expired popup still holds its
        /// slot and pushes later ones lower.
        /// </summary>
        List<Achievement> UnlockedAchievements = new List<Achievement>();

        public AchievementTracker()
        {
            AchievementBGPosition = new Vector2(999, 107);

            // Badge and text are placed relative to a point 10 pixels right of and below the
            // background's top-left corner.
            AchievementSpritePosition = new Vector2(AchievementBGPosition.X + 10, AchievementBGPosition.Y + 10);

            AchievementBG = GameAssets.LoadSprite("Achievements/bg");

            // The background texture is also the animation's sheet, so GetSourceRectangle in Draw
            // picks a region of that same texture.
            myanimation = new Animation(AchievementBG, 4, 8f);

            achSound = GameAssets.LoadSoundEffect("achsound");
        }

        /// <summary>
        /// Only playerList[0] is examined, so the list must hold at least one player.
        /// </summary>
        public void Update(GameTime gameTime, List<Classes.Player.Player> playerList, ALevel level)
        {
            // The check uses DrawTime values from before this frame's achievement updates further
            // down.
            if (UnlockedAchievements.Any(u => u.DrawTime > 0))
            {
                myanimation.Update(gameTime);
            }

            // Moonwalkachievement
            if (playerList[0].AchBool.IsMoonwalking == true)
            {
                // Clearing the flag stops this check from firing again next frame; Unlock would
                // also ignore a repeat while the list entry stays checked.
                Unlock(new MoonWalkerAchievement());
                playerList[0].AchBool.IsMoonwalking = false;
            }
            // AllCoinsAchievement
            if (playerList[0].AchBool.HasGotAllCoins == true)
            {
                Unlock(new AllCoinsAchievement());
                playerList[0].AchBool.HasGotAllCoins = false;
            }
            // No powerups Achievement
            if (playerList[0].HasWon == true && playerList[0].AchBool.UsedNoPowerups == true)
            {
                Unlock(new NoPowerupsAchievement());
                playerList[0].AchBool.UsedNoPowerups = true;
            }
            // EvenJumpsAchievement
            if (playerList[0].HasWon == true && playerList[0].AchBool.NumberofJumps != 0)
            {
                // For example, 12 jumps gives 12 % 2 = 0, which unlocks and resets the count; 7
                // gives 1, so nothing happens and the count is kept. The check above skips a count
                // of 0.
                int jumpParity = playerList[0].AchBool.NumberofJumps % 2;

                if (jumpParity == 0)
                {
                    Unlock(new EvenJumpsAchievement());
                    playerList[0].AchBool.NumberofJumps = 0;
                }
            }
            // NoDeathsAchievement
            if (playerList[0].HasWon == true && playerList[0].AchBool.DidNotDie == true)
            {
                Unlock(new NoDeathAchievement());
                playerList[0].AchBool.DidNotDie = true;
            }
            // NineLivesAchievement
            if (playerList[0].HasWon == true && playerList[0].AchBool.DeathCount == 9)
            {
                // This needs a death count of exactly 9 at the win; 8 or 10 does not qualify.
                Unlock(new NineLivesAchievement());
                playerList[0].AchBool.DeathCount = 0;
            }
            // FallAchievement
            if (playerList[0].AchBool.SurvivedFall == true)
            {
                Unlock(new FallAchievement());
                playerList[0].AchBool.SurvivedFall = false;
            }
            // XTimeAchievement
            if (playerList[0].HasWon == true && playerList[0].AchBool.GameTimer >= 540)
            {
                Unlock(new XTimeAchievement());
                // After unlocking, the timer is set to ALevel.LevelTime, not to zero.
                playerList[0].AchBool.GameTimer = ALevel.LevelTime;
            }
            // WalkonShock
            if (playerList[0].AchBool.IsWalkingThroughSchok == true)
            {
                Unlock(new WalkonShockAchievement());
                playerList[0].AchBool.IsWalkingThroughSchok = false;
            }
            //FinalLevel Beat
            if (playerList[0].HasWon == true && playerList[0].AchBool.FinalLevelComplete)
            {
                Unlock(new CompleteAllLevelsAchievement());
                playerList[0].AchBool.FinalLevelComplete = false;
            }
            // Atlantis_Race_Win Achievement
            if (playerList[0].AchBool.HasBeatTheArm == true)
            {
                Unlock(new AtlantisRaceAchievement());
                playerList[0].AchBool.HasBeatTheArm = false;
            }
            // TimeStop4Secs 
            if (playerList[0].AchBool.TimeStopWith1Second == true)
            {
                Unlock(new TimeStopAchievement());
                playerList[0].AchBool.TimeStopWith1Second = false;
            }
            // 40coinsWithoutDeaths
            if (playerList[0].AchBool.Has40CoinsWithoutDeath == true)
            {
                Unlock(new FortyCoinsAchievement());
                playerList[0].AchBool.Has40CoinsWithoutDeath = false;
            }
            // Ride5BubblesWithoutDeath
            if (playerList[0].AchBool.Rode5BubblesWithoutDeath == true)
            {
                Unlock(new BubbleAchievement());
                playerList[0].AchBool.Rode5BubblesWithoutDeath = false;
            }
            // GotDragonClaw
            if (playerList[0].AchBool.HasGotDragonClaw == true)
            {
                Unlock(new DragonsClawAchievement());
                playerList[0].AchBool.HasGotDragonClaw = false;
            }


            foreach (Achievement ach in UnlockedAchievements)
            {
                // Every queued achievement is updated, including ones whose popup has ended.
                ach.Update(gameTime);
            }
        }

        /// <summary>
        /// Entries match on Name. Entries already marked IsChecked are skipped, so repeated calls
        /// for the same name do nothing while that flag stays set.
        /// </summary>
        public void Unlock(Achievement ach)
        {
            foreach (Achievement acci in AchievementRoom.AchievementList)
            {
                if (acci.Name == ach.Name && acci.IsChecked == false)
                {
                    // An entry that is already unlocked but not yet checked is only marked
                    // checked: no sound, no counter change and no popup.
                    if (acci.UnLocked == true)
                        acci.IsChecked = true;
                    else //UnLocked = false
                    {
                        acci.UnLocked = true;
                        acci.IsChecked = true;

                        // DrawTime is set on the passed-in object rather than on the list entry,
                        // because the passed-in object is the one queued and drawn.
                        ach.DrawTime = 2000;

                        achSound.Play();
                        // A static counter on ALevel, so the count outlives this tracker.
                        ALevel.UNLOCKED_ACHIEVEMENTS++;

                        UnlockedAchievements.Add(ach);
                    }
                }
            }
        }

        public void Draw(SpriteBatch sp)
        {
            for (int i = 0; i < UnlockedAchievements.Count; i++)
            {
                if (UnlockedAchievements[i].DrawTime > 0)
                {
                    // Each slot is 90 pixels below the one before. For example, the entry at index
                    // 2 has its background at (999, 287), its badge at (1009, 297) and its name at
                    // (1086, 319).
                    Vector2 bgPos = new Vector2(AchievementBGPosition.X, AchievementBGPosition.Y + (i * 90));
                    Vector2 positionImage = new Vector2(AchievementSpritePosition.X, AchievementSpritePosition.Y + (i * 90));
                    Vector2 positionText = new Vector2(AchievementSpritePosition.X + 77, AchievementSpritePosition.Y + 22 + (i * 90));

                    // Every popup uses the same source rectangle, so all visible popups animate in
                    // step.
                    sp.Draw(AchievementBG, bgPos, myanimation.GetSourceRectangle(), Color.White);

                    sp.Draw(UnlockedAchievements[i].BadgeSprite, positionImage, Color.White);

                    sp.DrawString(AchievementFont, UnlockedAchievements[i].Name, positionText, Color.White);
                }
            }
        }
    }
}
