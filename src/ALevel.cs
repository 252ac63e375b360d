/*
 * Runs one level of a tile-based platformer. LoadContent picks sprites and sounds by the concrete
 * class name, then builds coins, guns, falling blocks, the gem, platforms and power-ups from named
 * object layers of the map. Each frame, Update shows the opening intro if one is due, counts down
 * five seconds, and ticks the level clock. It then updates the player, power-ups, platforms,
 * hazards, camera, gem, HUD and achievement tracker in that order. Collision queries go through
 * GetPlatformAtPosition in 32-pixel tile units. A death calls ResetUpoDeath to restore changed
 * hazards. Draw renders either an intro screen or the level seen through the camera, with the HUD
 * on top.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TiledLib;
using XboxGameTemplate.Classes.Player;

namespace XboxGameTemplate
{
    /// <summary>
    /// UpdatePlayer loops over every player, but UpdatePlatforms, UpdateItems, UpdateCameras and
    /// the level clock read only PlayerList[0], so hazards and pickups act on the first player
    /// alone.
    /// </summary>
    abstract class ALevel
    {
        //Assets
        public Texture2D NormalPlatformSprite;
        public Texture2D ImpassiblePlatformSprite;
        public Texture2D UnstablePlatformSprite;
        public Texture2D ConveyerPlatformSprite;
        public Texture2D SwitchPlatformSprite;
        public Texture2D DoorPlatformSprite;
        public Texture2D BulletSprite;
        public Texture2D GemSprite;
        public Texture2D GunSprite;
        public Texture2D LevelBackGround;
        public Texture2D DefaultBackGround;
        public HUD MyHUD;
        public List<Platform> PlatFormList;
        public List<Player> PlayerList;
        /// <summary>
        /// Level length in seconds. TimeRemaining copies it when an instance is created, so a later
        /// change to this static only affects levels built afterwards.
        /// </summary>
        public static int LevelTime = 600;
        public Map LevelMap;
        public Camera2D gameCamera;
        private MapObjectLayer StaticPlatformsObjects;
        private MapObjectLayer DynamicPlatformsObjects;
        public List<Coin> CoinList;
        /// <summary>
        /// Holds the falling blocks and bubbles read from the "Blocks" layer. ResetUpoDeath swaps
        /// activated entries for fresh ones at the same index.
        /// </summary>
        private List<FallingBlock> fallingBlockList = new List<FallingBlock>();
        private List<Gun> GunList;
        /// <summary>
        /// Stays false until StartGameTimer runs out. Player updates, fireballs, guns and falling
        /// blocks wait on it; platforms, coins and power-ups animate during the countdown.
        /// </summary>
        private bool CanStartGame;
        /// <summary>
        /// Floating score markers added for each coin collected. Each one is removed once it
        /// reports isDisabled.
        /// </summary>
        private List<PlayerPoint> PlayerPointList = new List<PlayerPoint>();
        private MapObjectLayer PowerUpObjects;
        private List<PowerUp> LevelPowerUpList = new List<PowerUp>();
        public Gem FinalGem;
        /// <summary>
        /// Tells the owner that the level is finished. On the final level it is set only when the
        /// end intro is left, not when the completion prompt is dismissed.
        /// </summary>
        public bool IsComplete { get; set; }
        public bool IsBeaten;
        public Vector2 PlayerPosition;
        private MapObjectLayer Switches;
        public Texture2D FallingBlockSprite;
        /// <summary>
        /// Milliseconds spent in the dying state. It is one counter for the whole level and returns
        /// to zero when the player turns dead.
        /// </summary>
        private int dyingTime;
        /// <summary>
        /// Set when a player touches the gem. It drives the win sound and the two-second wait
        /// before the completion prompt.
        /// </summary>
        private bool IsCompleting;
        private int CompleteTime;
        /// <summary>
        /// Seconds left on the level clock. Update subtracts each frame's TotalSeconds once the
        /// countdown has ended.
        /// </summary>
        public double TimeRemaining = LevelTime;
        public delegate void PowerUpHandler(Player p);
        public bool IsFalling;
        /// <summary>
        /// Raised when a power-up is taken. The pickup sound plays only if a handler is attached,
        /// because it sits inside the same null check.
        /// </summary>
        public event PowerUpHandler PickedUpPowerUp;
        private bool IsDragonZone;
        /// <summary>
        /// Milliseconds since the last fireball was spawned. It is compared against
        /// FireBallInterval in UpdateItems.
        /// </summary>
        private int FireBallTimer;
        private List<FireBall> FireBallList = new List<FireBall>();
        private int FireBallInterval = 2000;
        private AchievementTracker MyTracker;
        public bool TimeIsUp;
        private Texture2D FireballSprite;
        private Texture2D fireballParticle;
        public bool IsFinalLevel;
        public bool ArmRaceLevel;
        private AtlantisArm TheArm;
        /// <summary>
        /// Static, so it is shared by all levels. LoadContent sets it back to zero each time a
        /// level loads.
        /// </summary>
        public static int UNLOCKED_ACHIEVEMENTS = 0;
        public bool IsUnderwater { get; set; }
        private DragonTail MyDragonTail;
        private ClawCaller ClawCaller1;
        private ClawCaller ClawCaller2;
        //Music
        public Microsoft.Xna.Framework.Media.Song LevelMusic;
        public Microsoft.Xna.Framework.Media.Song IntroMusic;
        public Microsoft.Xna.Framework.Media.Song ActualLevelMusic;
        private bool gameoverThemePlay;
        public bool IsFirstLevel;
        /// <summary>
        /// Keeps Music from restarting LevelMusic every frame. Once set, it is not cleared in this
        /// class.
        /// </summary>
        private bool themePlay;
        //sound fx
        private SoundEffect coinPickUp;
        private SoundEffect dyingSound;
        private SoundEffect powerupPickupSound;
        private SoundEffect timeupSound;
        private SoundEffect winSound;
        private SoundEffect bubbleSound;
        /// <summary>
        /// Lets the death sound play once per death. It is cleared when the dead player is reset.
        /// </summary>
        private bool isplayingDyingSound;
        /// <summary>
        /// A 1x1 texture that LoadContent fills with black. It is created in a field initializer,
        /// so Game1.game must already have a graphics device when a level object is constructed.
        /// </summary>
        private Texture2D Blackbox = new Texture2D(Game1.game.GraphicsDevice, 1, 1);
        /// <summary>
        /// Set the first time the win sound plays. Only this line writes it, so the sound plays
        /// once per level instance.
        /// </summary>
        private bool winSoundPlaying;
        private bool ShowIntro;
        private bool CanContinuePastIntro;
        private Texture2D continueSprite;
        private Texture2D skipSprite;
        /// <summary>
        /// The opening intro text starts at y = 700 and moves up 0.25 px per update. It becomes
        /// skippable below -740, which takes (700 + 740) / 0.25 = 5760 updates.
        /// </summary>
        private Vector2 IntroTextPosition = new Vector2(0, 700);
        /// <summary>
        /// The ending text starts at y = 720 and moves up 0.5 px per update. It passes -570 after
        /// (720 + 570) / 0.5 = 2580 updates.
        /// </summary>
        private Vector2 EndIntroPosition = new Vector2(0, 720);
        /// <summary>
        /// The skip and continue prompts are drawn at this same spot. Which one appears depends on
        /// CanContinuePastIntro.
        /// </summary>
        private Vector2 SkipIntroPosition = new Vector2(1000, 606);
        public static Texture2D xButtonSprite;
        public static Texture2D IntroText;
        private Texture2D introbg;
        private float introScrollSpeed = 0.25f;
        private float endintroScrollSpeed = 0.5f;
        private bool isIntroPlaying;
        /// <summary>
        /// Milliseconds since the intro text finished scrolling. After 2000 ms the intro closes by
        /// itself.
        /// </summary>
        private int skipIntroTime;
        /// <summary>
        /// Switches Update and Draw to the ending sequence on the final level. It is set when the
        /// completion prompt is dismissed.
        /// </summary>
        private bool CanShowEndGameIntro;
        private Texture2D endIntroBg;
        private Texture2D EndIntroText;
        /// <summary>
        /// A second each for 4, 3, 2, 1 and GO!.
        /// </summary>
        private int StartGameTimer = 5000;
        /// <summary>
        /// LoadContent reads LevelMap, PlayerPosition, IsFirstLevel, IsFinalLevel and ArmRaceLevel,
        /// so these must already hold their values when it is called. LevelMap.Width and the object
        /// layers are used directly.
        /// </summary>
        public virtual void LoadContent()
        {
            UNLOCKED_ACHIEVEMENTS= 0;
            coinPickUp = GameAssets.LoadSoundEffect("coinPickUp");
            dyingSound = GameAssets.LoadSoundEffect("death");
            powerupPickupSound = GameAssets.LoadSoundEffect("powerupPickup");
            timeupSound = GameAssets.LoadSoundEffect("timeup");
            winSound = GameAssets.LoadSoundEffect("win");
            bubbleSound = GameAssets.LoadSoundEffect("boupe");
            
            xButtonSprite = GameAssets.LoadSprite("Menu/xbutton");
            // The art set is chosen by the prefix of the runtime class name. Any class whose name
            // does not start with Level1, Level2 or Level3 falls to the last branch, which also
            // turns on the fireball hazard.
            if (this.GetType().Name.StartsWith("Level1"))
            {
                NormalPlatformSprite = GameAssets.LoadSprite("Platforms/normal1");
                ImpassiblePlatformSprite = GameAssets.LoadSprite("Platforms/block1");
                UnstablePlatformSprite = GameAssets.LoadSprite("Platforms/unstable1");
                DoorPlatformSprite = GameAssets.LoadSprite("Platforms/door");
                SwitchPlatformSprite = GameAssets.LoadSprite("Platforms/switch");
                FallingBlockSprite = GameAssets.LoadSprite("Items/fallingBlock1");
                GunSprite = GameAssets.LoadSprite("Items/gun1");
                BulletSprite = GameAssets.LoadSprite("Items/bullet1");
                DefaultBackGround = GameAssets.LoadSprite("Backgrounds/1");
            }
            else if (this.GetType().Name.StartsWith("Level2"))
            {
                NormalPlatformSprite = GameAssets.LoadSprite("Platforms/normal2");
                ImpassiblePlatformSprite = GameAssets.LoadSprite("Platforms/block2");
                UnstablePlatformSprite = GameAssets.LoadSprite("Platforms/unstable1");
                DoorPlatformSprite = GameAssets.LoadSprite("Platforms/door");
                SwitchPlatformSprite = GameAssets.LoadSprite("Platforms/switch");
                FallingBlockSprite = GameAssets.LoadSprite("Items/fallingBlock2");
                GunSprite = GameAssets.LoadSprite("Items/gun2");
                BulletSprite = GameAssets.LoadSprite("Items/bullet2");
                DefaultBackGround = GameAssets.LoadSprite("Backgrounds/2");
            }
            else if (this.GetType().Name.StartsWith("Level3"))
            {
                // Level3 types pass this flag to the HUD, and later also get IsUnderwater, which
                // goes to the player.
                IsFalling = true;
                NormalPlatformSprite = GameAssets.LoadSprite("Platforms/normal3");
                ImpassiblePlatformSprite = GameAssets.LoadSprite("Platforms/block3");
                UnstablePlatformSprite = GameAssets.LoadSprite("Platforms/unstable1");
                DoorPlatformSprite = GameAssets.LoadSprite("Platforms/door");
                SwitchPlatformSprite = GameAssets.LoadSprite("Platforms/switch");
                FallingBlockSprite = GameAssets.LoadSprite("Items/fallingBlock3");
                GunSprite = GameAssets.LoadSprite("Items/gun3");
                BulletSprite = GameAssets.LoadSprite("Items/bullet3");
                DefaultBackGround = GameAssets.LoadSprite("Backgrounds/3");
            }
            else
            {
                NormalPlatformSprite = GameAssets.LoadSprite("Platforms/normal4");
                ImpassiblePlatformSprite = GameAssets.LoadSprite("Platforms/block4");
                UnstablePlatformSprite = GameAssets.LoadSprite("Platforms/unstable1");
                DoorPlatformSprite = GameAssets.LoadSprite("Platforms/door");
                SwitchPlatformSprite = GameAssets.LoadSprite("Platforms/switch");
                FallingBlockSprite = GameAssets.LoadSprite("Items/fallingBlock4");
                GunSprite = GameAssets.LoadSprite("Items/gun4");
                BulletSprite = GameAssets.LoadSprite("Items/bullet4");
                DefaultBackGround = GameAssets.LoadSprite("Backgrounds/4");
                FireballSprite = GameAssets.LoadSprite("Items/fireball");
                fireballParticle = GameAssets.LoadSprite("Particles/fire");
                IsDragonZone = true;
                // Only the final level builds the dragon tail and the two claw callers, at map
                // points (18, 2) and (24, 2). UpdateItems and Draw call into these objects
                // whenever IsFinalLevel is set.
                if (IsFinalLevel)
                {
                    MyDragonTail = new DragonTail();
                    ClawCaller1 = new ClawCaller(GameAssets.GetVectorFromMapPoint(18, 2));
                    ClawCaller2 = new ClawCaller(GameAssets.GetVectorFromMapPoint(24, 2));
                }
            }
            Blackbox.SetData(new[] { Color.Black });

            GunList = new List<Gun>();
            CoinList = new List<Coin>();
            // The map size is turned into pixels at 32 per tile. For example, a 100 x 20 tile map
            // gives a MapSize of 3200 x 640.
            Game1.MapSize = new Vector2(LevelMap.Width * 32, LevelMap.Height * 32);
            PlayerList = new List<Player>();
            PlatFormList = new List<Platform>();
            // IsUnderwater has to be set before the player is built, because the Player
            // constructor receives it.
            if (this.GetType().Name.StartsWith("Level3"))
            {
                IsUnderwater = true;
            }
            // A single player starts at PlayerPosition, and the rest of the class reads it as
            // PlayerList[0].
            PlayerList.Add(new Player(this, PlayerPosition, IsUnderwater));
            if (ArmRaceLevel)
            {
                TheArm = new AtlantisArm();
            }
            // AddItems needs GunList, CoinList and BulletSprite, which are assigned above.
            // AddTiles caches the layers that ResetUpoDeath later rebuilds from.
            AddItems();
            AddTiles();
            gameCamera = new Camera2D(Game1.game.GraphicsDevice);
            // Passing true to SetPosition places the camera on the player before the first frame.
            // UpdateCameras later passes false.
            gameCamera.SetPosition(PlayerList[0].Position, true);
            MyHUD = new HUD(IsFalling);
            MyTracker = new AchievementTracker();
            if (IsFirstLevel)
            {
                // The opening intro runs only on the first level, and only when the menu has asked
                // for it. Otherwise ShowIntro stays false and the countdown starts at once.
                if (MenuScreen.ResetGameIntro)
                {
                    continueSprite = GameAssets.LoadSprite("Menu/continueSprite");
                    skipSprite = GameAssets.LoadSprite("Menu/skipSprite");
                    introbg = GameAssets.LoadSprite("Menu/introbg");
                    IntroText = GameAssets.LoadSprite("Menu/introText");
                    ShowIntro = true;
                }
            }
            // The final level loads the prompts and ending text for the end sequence.
            // CanShowEndGameIntro triggers that sequence after the completion prompt.
            if (IsFinalLevel)
            {
                continueSprite = GameAssets.LoadSprite("Menu/continueSprite");
                skipSprite = GameAssets.LoadSprite("Menu/skipSprite");
                endIntroBg = GameAssets.LoadSprite("Menu/introbg");
                EndIntroText = GameAssets.LoadSprite("Menu/endIntroText");
            }
        }
        /// <summary>
        /// The Coins, Guns, Blocks and Gem layers are used without a null check. The map must
        /// contain all four as object layers, and the Gem layer needs at least one object.
        /// </summary>
        private void AddItems()
        {
            var levelItems = LevelMap.GetLayer("Coins") as MapObjectLayer;
            foreach (var i in levelItems.Objects)
            {
                CoinList.Add(new Coin(new Vector2(i.Bounds.X, i.Bounds.Y)));
            }
            bool rightside;
            var guns = LevelMap.GetLayer("Guns") as MapObjectLayer;
            foreach (var i in guns.Objects)
            {
                rightside = false;
                // A gun faces right when its object name contains an 'r' in either case, such as
                // "gunR". Otherwise it faces left.
                if (i.Name.ToLower().Contains("r"))
                {
                    rightside = true;
                }
                GunList.Add(new Gun(new Vector2(i.Bounds.X, i.Bounds.Y), BulletSprite, GunSprite, rightside));
            }
            var Blocks = LevelMap.GetLayer("Blocks") as MapObjectLayer;
            bool isDynamic;
            int distance;
            foreach (var i in Blocks.Objects)
            {
                isDynamic = false;
                distance = 0;
                // A block whose name contains a capital 'D' is dynamic. Its Type is read with
                // int.Parse, so a missing or non-numeric Type throws a FormatException here rather
                // than falling back to 0.
                if (i.Name.Contains("D"))
                {
                    isDynamic = true;
                    distance = int.Parse(i.Type);
                }
                fallingBlockList.Add(new FallingBlock(GameAssets.GetVectorFromMapObject(i), FallingBlockSprite, isDynamic, distance));
            }
            var gemLayer = LevelMap.GetLayer("Gem") as MapObjectLayer;
            // The gem is built from the first object in the Gem layer. UpdatePlayer starts
            // completion when the player touches it.
            FinalGem = new Gem(GameAssets.GetVectorFromMapObject(gemLayer.Objects[0]), GemSprite);
        }
        /// <summary>
        /// Puts the hazards that change during play back into their map state after a death.
        /// Activated falling blocks are rebuilt at their start positions. Every unstable and
        /// switch/door platform is dropped and recreated from the cached layers, so broken
        /// platforms and opened doors return. A layer the map lacks is skipped, as at load.
        /// </summary>
        private void ResetUpoDeath()
        {
            // Blocks that have not yet been triggered keep their current object. Activated ones
            // are replaced in place so the list order is kept.
            for (int i = 0; i < fallingBlockList.Count; i++)
            {
                if (fallingBlockList[i].IsActivated)
                {
                    fallingBlockList[i] = new FallingBlock(fallingBlockList[i].StartPosition, FallingBlockSprite, fallingBlockList[i].IsDynamic, fallingBlockList[i].TileDistance);
                }
            }
            // The loop steps i back after each removal so the element that moves into slot i is
            // still checked.
            for (int i = 0; i < PlatFormList.Count; i++)
            {
                // The comparison uses exact runtime types, so a subclass of UnstablePlatform or
                // SwitchPlatform would not be removed here.
                if (PlatFormList[i].GetType() == typeof(UnstablePlatform) || PlatFormList[i].GetType() == typeof(SwitchPlatform))
                {
                    PlatFormList.Remove(PlatFormList[i]);
                    i--;
                }
            }
            int tileDistance;
            if (StaticPlatformsObjects != null)
            foreach (var i in StaticPlatformsObjects.Objects.Where(p => p.Name.StartsWith("unsNorm")))
            {
                tileDistance = 0;
                // If Type is missing or not a number, TryParse leaves tileDistance at 0.
                int.TryParse(i.Type, out tileDistance);
                PlatFormList.Add(new UnstablePlatform(GameAssets.GetVectorFromMapObject(i), UnstablePlatformSprite, Platform.TileCollision.Platform,
                       Platform.FloatType.None, tileDistance));
            }
            // Only horizontal unstable platforms come from the dynamic layer. Horizontal,
            // conveyor, blowfish, lava and shock platforms are never removed, so they are left as
            // they are.
            if (DynamicPlatformsObjects != null)
            foreach (var i in DynamicPlatformsObjects.Objects)
            {
                if (i.Name.Contains("unsHor"))
                {
                    tileDistance = 0;
                    int.TryParse(i.Type, out tileDistance);
                    PlatFormList.Add(new UnstablePlatform(GameAssets.GetVectorFromMapObject(i), UnstablePlatformSprite, Platform.TileCollision.Platform,
                        Platform.FloatType.Horizontal, tileDistance));

                }

            }
            // Switches are recreated unpressed and doors closed again, paired as in AddTiles.
            if (Switches != null)
            foreach (var i in Switches.Objects)
            {
                if (i.Name.StartsWith("S"))
                {
                    // The last character of the name links a switch to its door. For example, "S2"
                    // and "D2" both get the name "2".
                    PlatFormList.Add(new SwitchPlatform(GameAssets.GetVectorFromMapObject(i), SwitchPlatformSprite, i.Name.Last().ToString(), true));
                }
                if (i.Name.StartsWith("D"))
                {
                    PlatFormList.Add(new SwitchPlatform(GameAssets.GetVectorFromMapObject(i), DoorPlatformSprite, i.Name.Last().ToString(), false));
                }
            }
        }
        /// <summary>
        /// Fills PlatFormList and LevelPowerUpList from the optional layers. It also keeps the four
        /// layer references for ResetUpoDeath.
        /// </summary>
        private void AddTiles()
        {
            StaticPlatformsObjects = LevelMap.GetLayer("StaticPlatforms") as MapObjectLayer;
            DynamicPlatformsObjects = LevelMap.GetLayer("DynamicPlatforms") as MapObjectLayer;
            PowerUpObjects = LevelMap.GetLayer("PowerUps") as MapObjectLayer;
            Switches = LevelMap.GetLayer("Switches") as MapObjectLayer;

            int tileDistance;
            // Each static object is matched against "pf", "block" and "unsNorm" in that order, and
            // continue means the first match wins. A name matching none of them adds nothing.
            if (StaticPlatformsObjects != null)
                foreach (var i in StaticPlatformsObjects.Objects)
                {
                    if (i.Name.Contains("pf"))
                    {
                        // "pf" objects are solid from above only, using the Platform collision.
                        // "block" objects use Impassable.
                        PlatFormList.Add(new NormalPlatform(GameAssets.GetVectorFromMapObject(i), NormalPlatformSprite,
                            Platform.TileCollision.Platform));
                        continue;
                    }
                    if (i.Name.Contains("block"))
                    {
                        PlatFormList.Add(new NormalPlatform(GameAssets.GetVectorFromMapObject(i), ImpassiblePlatformSprite,
                            Platform.TileCollision.Impassable));
                        continue;
                    }
                    if (i.Name.Contains("unsNorm"))
                    {
                        tileDistance = 0;
                        int.TryParse(i.Type, out tileDistance);
                        PlatFormList.Add(new UnstablePlatform(GameAssets.GetVectorFromMapObject(i), UnstablePlatformSprite, Platform.TileCollision.Platform,
                            Platform.FloatType.None, tileDistance));
                        continue;
                    }
                }
            // A name can start with "S" (a switch) or "D" (a door). Other names in this layer are
            // ignored.
            if (Switches != null)
                foreach (var i in Switches.Objects)
                {
                    if (i.Name.StartsWith("S"))
                    {
                        PlatFormList.Add(new SwitchPlatform(GameAssets.GetVectorFromMapObject(i), SwitchPlatformSprite, i.Name.Last().ToString(), true));
                    }
                    if (i.Name.StartsWith("D"))
                    {
                        PlatFormList.Add(new SwitchPlatform(GameAssets.GetVectorFromMapObject(i), DoorPlatformSprite, i.Name.Last().ToString(), false));
                    }
                }
            // Most prefixes here are compared in lower case. "unsHor" is matched with a
            // case-sensitive Contains on the original name.
            if (DynamicPlatformsObjects != null)
                foreach (var i in DynamicPlatformsObjects.Objects)
                {
                    if (i.Name.ToLower().StartsWith("hor"))
                    {
                        tileDistance = 0;
                        // Type gives the travel distance in tiles. TryParse leaves 0 when Type is
                        // missing or not a number.
                        int.TryParse(i.Type, out tileDistance);

                        PlatFormList.Add(new HorizontalPlatform(GameAssets.GetVectorFromMapObject(i), NormalPlatformSprite,
                            Platform.TileCollision.Platform, tileDistance));
                        continue;
                    }
                    if (i.Name.ToLower().StartsWith("cr"))
                    {
                        // The last argument is the conveyor direction: 1 for "cr" names and -1 for
                        // "cl" names.
                        PlatFormList.Add(new ConveyerPlatform(GameAssets.GetVectorFromMapObject(i), ConveyerPlatformSprite,
                            Platform.TileCollision.Impassable, 1));
                        continue;
                    }
                    if (i.Name.ToLower().StartsWith("cl"))
                    {
                        PlatFormList.Add(new ConveyerPlatform(GameAssets.GetVectorFromMapObject(i), ConveyerPlatformSprite,
                             Platform.TileCollision.Impassable, -1));
                        continue;
                    }
                    if (i.Name.Contains("unsHor"))
                    {
                        tileDistance = 0;
                        int.TryParse(i.Type, out tileDistance);
                        PlatFormList.Add(new UnstablePlatform(GameAssets.GetVectorFromMapObject(i), UnstablePlatformSprite, Platform.TileCollision.Platform,
                            Platform.FloatType.Horizontal, tileDistance));
                        continue;
                    }
                    if (i.Name.ToLower().StartsWith("blow"))
                    {
                        PlatFormList.Add(new BlowfishPlatform(GameAssets.GetVectorFromMapObject(i)));
                        continue;
                    }
                    if (i.Name.ToLower().StartsWith("lava"))
                    {
                        PlatFormList.Add(new LavaPlatform(GameAssets.GetVectorFromMapObject(i), Platform.TileCollision.Platform));
                        continue;
                    }
                    if (i.Name.ToLower().StartsWith("shock"))
                    {
                        PlatFormList.Add(new ShockPlatform(GameAssets.GetVectorFromMapObject(i), Platform.TileCollision.Impassable));
                        continue;
                    }
                }
            PowerUp.PowerUpType powType;

            // Each object name is compared, ignoring case, with the names of the PowerUpType
            // values. For example, "highjump" gives HighJump, and an unknown name such as "speed"
            // keeps the FastRun default.
            if (PowerUpObjects != null)
                foreach (var i in PowerUpObjects.Objects)
                {
                    powType = PowerUp.PowerUpType.FastRun;
                    if (i.Name.ToLower() == PowerUp.PowerUpType.FastRun.ToString().ToLower())
                    {
                        powType = PowerUp.PowerUpType.FastRun;
                    }
                    if (i.Name.ToLower() == PowerUp.PowerUpType.HighJump.ToString().ToLower())
                    {
                        powType = PowerUp.PowerUpType.HighJump;
                    }
                    if (i.Name.ToLower() == PowerUp.PowerUpType.Invulnurable.ToString().ToLower())
                    {
                        powType = PowerUp.PowerUpType.Invulnurable;
                    }
                    if (i.Name.ToLower() == PowerUp.PowerUpType.Teleport.ToString().ToLower())
                    {
                        powType = PowerUp.PowerUpType.Teleport;
                    }
                    if (i.Name.ToLower() == PowerUp.PowerUpType.TimeStop.ToString().ToLower())
                    {
                        powType = PowerUp.PowerUpType.TimeStop;
                    }
                    // Power-ups are placed at their map positions. UpdatePlayer may move one with
                    // Reset when the player swaps it.
                    LevelPowerUpList.Add(new PowerUp(powType, GameAssets.GetVectorFromMapObject(i)));
                }
        }
        /// <summary>
        /// The tile coordinates are passed on to GetPlatformAtPosition. Where no platform is found,
        /// the result is Passable.
        /// </summary>
        public virtual Platform.TileCollision GetCollision(int x, int y, Rectangle r)
        {
            // Look up the tile type from the list
            var plat = GetPlatformAtPosition(x, y);
            if (plat != null)
            {
                return plat.collision;
            }
            return Platform.TileCollision.Passable;
        }

        /// <summary>
        /// Only platforms that overlap the camera rectangle are examined, so a tile outside the
        /// view reports no platform. The first matching platform in list order is returned.
        /// </summary>
        public Platform GetPlatformAtPosition(int x,int y)
        {
           
            Rectangle r;
            foreach (var plat in PlatFormList)
            {
                if (gameCamera.CameraRect.Intersects(plat.TileBoundingRect))
                {
                    if (plat.TileFloatType == Platform.FloatType.None)
                    {
                        // A fixed platform must have its top-left corner exactly on the tile. For
                        // example, tile (3, 5) matches a platform at (96, 160) and nothing else.
                        if (new Point(plat.TileBoundingRect.X, plat.TileBoundingRect.Y) == new Point(x * 32, y * 32))
                        {
                            //normal platform
                            if (plat.IsBroken) return null;
                            return plat;
                        }
                    }
                    else
                    {
                        // Moving platforms are not grid-aligned, so they are tested by rectangle
                        // overlap with the 32 x 32 tile.
                        r = new Rectangle(x*32, y*32, 32, 32);
                        if (plat.TileBoundingRect.Intersects(r))
                        {
                            if (plat.TileFloatType == Platform.FloatType.Horizontal || plat.TileFloatType == Platform.FloatType.Conveyer)
                            {
                                if (plat.IsBroken) return null;
                                return plat;
                            }
                            // For other float types, the platform counts only if its top is within
                            // TileFloatSpeed pixels of the tile top. With a speed of 2, a top at y
                            // = 161 against tile top 160 matches, while y = 170 does not.
                            if (Math.Abs(plat.TileBoundingRect.Top - r.Top) <= plat.TileFloatSpeed)
                            {
                                return plat;
                            }
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the pixel rectangle of tile (x, y). For example, (2, 3) gives (64, 96, 32, 32).
        /// </summary>
        public virtual Rectangle GetBounds(int x, int y)
        {
            return new Rectangle(x * 32 , y * 32, 32, 32);
        }
        /// <summary>
        /// Uses the same lookup as GetCollision. Where there is no platform, the result is None.
        /// </summary>
        public virtual Platform.FloatType GetPlatformFloatType(int x, int y, Rectangle r)
        {
            var plat = GetPlatformAtPosition(x, y);
            if (plat != null) return plat.TileFloatType;
            return Platform.FloatType.None;
        }
        /// <summary>
        /// For each player, this runs in order: the player's own update, the gem, manual
        /// self-destruct, completion, death, achievements, the dragon claw and power-up pickup. It
        /// ends by saving the input states.
        /// </summary>
        public virtual void UpdatePlayer(GameTime gameTime)
        {
            PowerUp powup;
            foreach (var p in PlayerList)
            {
                p.Update(gameTime);
                // The gem is checked every frame. Once IsComplete is true, touching it again no
                // longer restarts completion.
                if (p.BoundingRectangle.Intersects(FinalGem.Rect) && !IsComplete)
                {
                    IsCompleting = true;
                    FinalGem.IsPickedUp = true;
                }
                // Every button test here compares the new state with the old one, so an action
                // fires only on the frame the button goes down. LeftShoulder or Q starts dying
                // unless the player is already dying or has won.
                if ((p.NewGamePadState.IsButtonDown(Buttons.LeftShoulder) && !p.OldGamePadState.IsButtonDown(Buttons.LeftShoulder)) || (p.NewKeyboardState.IsKeyDown(Keys.Q) && !p.OldKeyboardState.IsKeyDown(Keys.Q)))
                {
                    if (!p.IsDying && !p.HasWon)
                    {
                        p.IsDying = true;
                    }
                }
                // While completing, CompleteTime adds each frame's milliseconds. After 2000 ms,
                // for example 125 frames of 16 ms, the HUD shows the completion prompt.
                if (IsCompleting)
                {
                    p.HasWon = true;
                    if (!winSoundPlaying)
                    {
                        winSound.Play();
                        winSoundPlaying = true;
                    }
                    if (IsFinalLevel)
                    {
                        p.AchBool.FinalLevelComplete = true;
                    }
                    CompleteTime += gameTime.ElapsedGameTime.Milliseconds;
                    if (CompleteTime >= 2000)
                    {
                        MyHUD.ShowCompletionPrompt = true;
                    }
                }
                // Pressing A or Enter at the prompt closes it and saves achievements. A normal
                // level then reports IsComplete, while the final level starts the end intro and
                // leaves IsComplete false.
                if (MyHUD.ShowCompletionPrompt)
                {
                    if ((p.NewGamePadState.IsButtonDown(Buttons.A) && !p.OldGamePadState.IsButtonDown(Buttons.A))||(p.NewKeyboardState.IsKeyDown(Keys.Enter) && !p.OldKeyboardState.IsKeyDown(Keys.Enter)))
                    {
                        MyHUD.ShowCompletionPrompt = false;
                        IsCompleting = false;
                        CompleteTime = 0;
                        if (IsFinalLevel)
                        {
                            CanShowEndGameIntro = true;
                            CanContinuePastIntro = false;
                            IsComplete = false;
                            
                        }
                        else
                        {
                            IsComplete = true;
                        }
                        AchievementRoom.SaveAchievements();
                    }
                }
                // A dead player is put back at ResetPosition and the changed hazards are rebuilt.
                // The camera jumps there as well. The per-life coin and bubble counters go back to
                // zero.
                if (p.IsDead)
                {
                    p.DeathCount++;
                    p.AchBool.DeathCount++;
                    p.Reset(p.ResetPosition);
                    ResetUpoDeath();
                    p.AchBool.DidNotDie = false;
                    p.BlinkingFromDeath = true;
                    gameCamera.currentPosition = p.ResetPosition;
                    p.AchBool.CoinCountTracker = 0;
                    p.AchBool.BubbleCountTracker = 0;
                    // If the player held a power-up before dying, a new one of that type is placed
                    // at the respawn point so it can be taken again.
                    if (p.PreviousPowerUpType!=null)
                    {
                        LevelPowerUpList.Add(new PowerUp(p.PreviousPowerUpType,p.ResetPosition));
                        p.PreviousPowerUpType = null;
                    }
                    isplayingDyingSound = false;
                }
                // Dying lasts 500 ms of accumulated frame time before the player turns dead. The
                // dead state is handled on the next frame, because the IsDead check above has
                // already run this frame.
                if (p.IsDying)
                {
                    dyingTime += gameTime.ElapsedGameTime.Milliseconds;
                    if (!isplayingDyingSound)
                    {
                        dyingSound.Play();
                        isplayingDyingSound = true;
                    }
                    if (dyingTime >= 500)
                    {
                        p.IsDying = false;
                        p.IsDead = true;
                        dyingTime = 0;
                    }
                }
                if (p.HasStoppdTime)
                {
                    // The time-stop achievement counts only when the clock reads between 1 and 2
                    // seconds inclusive at this check.
                    if (TimeRemaining >= 1 && TimeRemaining <= 2)
                    {
                        p.AchBool.TimeStopWith1Second = true;
                    }
                }
                // The achievement thresholds are 40 coins and 6 bubbles collected since the last
                // death. The trackers are cleared on death above.
                if (p.AchBool.CoinCountTracker >= 40)
                {
                    p.AchBool.Has40CoinsWithoutDeath = true;
                }
                if (p.AchBool.BubbleCountTracker >= 6)
                {
                    p.AchBool.Rode5BubblesWithoutDeath = true;
                }
                
                if (ArmRaceLevel)
                {
                    if (!TheArm.IsOnFloor &&!p.HasWon)
                    {
                        // The arm achievement is given when the player's Y plus 46 reaches the
                        // arm's EndPosition.Y, while the arm is not on the floor and the level is
                        // not yet won.
                        if (p.Position.Y + 46 >= TheArm.EndPosition.Y)
                        {
                            p.AchBool.HasBeatTheArm = true;
                        }
                    }
                }
                if (IsFinalLevel && MyDragonTail.HasDropedClaw)
                {
                    if (MyDragonTail.claw.IsOnGround)
                    {
                        // The claw can be taken with an X press only while it lies on the ground,
                        // is untaken and overlaps the player. CanDrawXbutton shows the hint for as
                        // long as those conditions hold.
                        if (p.BoundingRectangle.Intersects(MyDragonTail.claw.BoundingRect)&&!MyDragonTail.claw.IsPickedUp)
                        {
                            MyDragonTail.claw.CanDrawXbutton = true;
                            if ((p.NewGamePadState.IsButtonDown(Buttons.X) && !p.OldGamePadState.IsButtonDown(Buttons.X))||(p.NewKeyboardState.IsKeyDown(Keys.X) && !p.OldKeyboardState.IsKeyDown(Keys.X)))
                            {
                                MyDragonTail.claw.IsPickedUp = true;
                                p.powerupUseSound.Play();
                            }
                        }
                        else
                        {
                            MyDragonTail.claw.CanDrawXbutton = false;
                        }
                    }
                    if (MyDragonTail.claw.IsPickedUp)
                    {
                        p.AchBool.HasGotDragonClaw = true;
                    }
                }
                // Each power-up the player overlaps shows the X hint. An X press takes it and
                // makes its position the new respawn point.
                foreach (var lp in LevelPowerUpList)
                {
                    if (p.BoundingRectangle.Intersects(lp.BoundingRect) && !lp.IsPickedUp)
                    {
                        lp.CanDrawXbutton = true;
                        if ((p.NewGamePadState.IsButtonDown(Buttons.X) && !p.OldGamePadState.IsButtonDown(Buttons.X))||(p.NewKeyboardState.IsKeyDown(Keys.X) && !p.OldKeyboardState.IsKeyDown(Keys.X)))
                        {
                            // With an empty slot, the power-up is taken directly.
                            // PreviousPowerUpType is cleared so a later death does not bring back
                            // an older power-up.
                            if (p.PowerupList.Count < 1)
                            {
                                p.PowerupList.Add(lp);
                                p.ResetPosition = lp.Position;
                                lp.IsPickedUp = true;
                                p.PreviousPowerUpType = null;
                                if (PickedUpPowerUp != null)
                                {
                                    powerupPickupSound.Play();
                                    PickedUpPowerUp(p);

                                }
                            }
                            else
                            {
                                // A held power-up that is already activated blocks a swap, and
                                // break leaves the loop for this player. Otherwise the held
                                // power-up is placed back at the player's feet and the new one
                                // takes its slot.
                                if (p.PowerupList[0].IsActivated) break;
                                powup = LevelPowerUpList.First(lp2 => lp2 == p.PowerupList[0]);
                                powup.Reset(p.Position);
                                p.PowerupList.Clear();
                                p.PowerupList.Add(lp);
                                p.ResetPosition = lp.Position;
                                lp.IsPickedUp = true;
                                if (PickedUpPowerUp != null)
                                {
                                    powerupPickupSound.Play();
                                    PickedUpPowerUp(p);
                                }
                            }
                        }
                    }
                    else
                    {
                        lp.CanDrawXbutton = false;
                    }
                }
                // The input states must be saved last. Every edge check above compares against the
                // state from the previous frame.
                p.OldGamePadState = p.NewGamePadState;
                p.OldKeyboardState = p.NewKeyboardState;
            }
        }
        /// <summary>
        /// Each power-up gets an on-screen flag from the camera before it updates.
        /// </summary>
        public virtual void UpdatePowerUps(GameTime gameTime)
        {
            foreach (var p in LevelPowerUpList)
            {
                p.IsOnScreen = gameCamera.CameraRect.Intersects(p.BoundingRect);
                p.Update(gameTime);
            }
        }
        /// <summary>
        /// Platforms on screen update unless the first player has stopped time. Lava, switch and
        /// spike checks run for every platform, on screen or not.
        /// </summary>
        public virtual void UpdatePlatforms(GameTime gameTime)
        {
          
            for (int i = 0; i < PlatFormList.Count; i++)
            {
                PlatFormList[i].isOnScreen = gameCamera.IsRectangleOnscreen(PlatFormList[i].TileBoundingRect);

                if (PlatFormList[i].isOnScreen)
                {
                    if (!PlayerList[0].HasStoppdTime)
                    {
                        PlatFormList[i].Update(gameTime);
                    }
                    // Broken platforms that report CanBeDeleted are removed. The loop steps i back
                    // and skips the remaining checks for that slot.
                    if (PlatFormList[i].IsBroken && PlatFormList[i].CanBeDeleted)
                    {
                        PlatFormList.RemoveAt(i);
                        i--;
                        continue;
                    }
                    if (IsDragonZone)
                    {
                        foreach (var f in FireBallList)
                        {
                            // In the dragon zone, only exact NormalPlatform and HorizontalPlatform
                            // types catch fire. Each fireball records the platforms it touched.
                            if (PlatFormList[i].GetType() == typeof(NormalPlatform) || PlatFormList[i].GetType() == typeof(HorizontalPlatform))
                            {
                                if (PlatFormList[i].TileBoundingRect.Intersects(f.boundingRect))
                                {
                                    PlatFormList[i].IsOnFire = true;
                                    f.CollidedPlatforms.Add(PlatFormList[i]);
                                }
                            }
                        }
                    }
                }
                if (PlatFormList[i].GetType() == typeof(LavaPlatform))
                {
                    if (PlatFormList[i].SpikeRect.Intersects(PlayerList[0].BoundingRectangle) && !PlayerList[0].IsInvulnurable && !PlayerList[0].IsDead && !PlayerList[0].IsDying)
                    {
                        PlayerList[0].IsDying = true;
                    }
                }
                if (PlatFormList[i].GetType() == typeof(SwitchPlatform))
                {
                    if (PlatFormList[i].IsActivated)
                    {
                        // The first time a switch is activated, it activates the first door with
                        // the same Name and marks itself so this runs once. The door is removed
                        // when it is activated and reports CanBeDeleted.
                        if (PlatFormList[i].IsSwitch && !PlatFormList[i].DoorActivated)
                        {
                            PlatFormList.First(p => p.Name == PlatFormList[i].Name && !p.IsSwitch).IsActivated = true;
                            PlatFormList[i].DoorActivated = true;
                        }
                        else if (!PlatFormList[i].IsSwitch && PlatFormList[i].CanBeDeleted)
                        {
                            PlatFormList.RemoveAt(i);
                            i--;
                            continue;
                        }
                    }
                }
                // Spikes and lava kill through SpikeRect. The player is spared while invulnerable,
                // dying or already dead.
                if (PlatFormList[i].IsSpikey)
                {
                    if (PlatFormList[i].SpikeRect.Intersects(PlayerList[0].BoundingRectangle) && !PlayerList[0].IsInvulnurable && !PlayerList[0].IsDead && !PlayerList[0].IsDying)
                    {
                        PlayerList[0].IsDying = true;
                    }
                }
            }
        }
        public virtual void UpdateCameras(GameTime gameTime)
        {
            // The camera still updates while the player is dying. It only stops following, so the
            // view stays where the death happened until the respawn moves it.
            gameCamera.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
            if (!PlayerList[0].IsDead && !PlayerList[0].IsDying)
            {
                gameCamera.SetPosition(PlayerList[0].Position, false);
            }
        }
        /// <summary>
        /// Update shows the opening intro while ShowIntro is set. After that it runs the countdown
        /// and the level clock, then the per-system updates, and it calls Music on every frame.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            if (IsFirstLevel)
            {
                if (ShowIntro)
                {
                    ShowGameIntro(gameTime);
                }
                
            }


                      
            if (!ShowIntro)
            {
                if (!CanStartGame)
                {
                    // The countdown starts at 5000 ms. Once it reaches zero, the game starts and
                    // the countdown is no longer updated.
                    StartGameTimer -= gameTime.ElapsedGameTime.Milliseconds;
                    if (StartGameTimer <= 0)
                    {
                        CanStartGame = true;
                    }
                }
                if (CanStartGame)
                {
                    // The clock pauses during a time stop, while completing and once the level is
                    // complete.
                    if (!PlayerList[0].HasStoppdTime && !IsCompleting&&!IsComplete)
                    {
                        if (TimeRemaining > 0)
                        {
                            // The clock loses each frame's TotalSeconds. At 60 frames per second,
                            // 600 seconds lasts about 36,000 frames.
                            TimeRemaining -= gameTime.ElapsedGameTime.TotalSeconds;
                            PlayerList[0].AchBool.GameTimer -= gameTime.ElapsedGameTime.TotalSeconds;
                        }
                        // When the clock reaches zero, TimeIsUp is raised for the caller to act
                        // on, and the time-up sound is played.
                        if (TimeRemaining <= 0)
                        {
                            TimeIsUp = true;
                            timeupSound.Play();
                        }
                    }

                    // Player control waits for the countdown. The other updates below already run
                    // during it, so the scene animates behind the countdown.
                    UpdatePlayer(gameTime);
                }
                MusicForGameOver();
                UpdatePowerUps(gameTime);
                UpdatePlatforms(gameTime);
                UpdateItems(gameTime);
                UpdateCameras(gameTime);
                FinalGem.Update(gameTime);
                MyHUD.Update(gameTime, PlayerList[0], this);
                MyTracker.Update(gameTime, PlayerList, this);
                // The end intro is advanced here after the level update. It reads the pad and
                // keyboard directly, without edge detection.
                if (IsFinalLevel && CanShowEndGameIntro)
                {
                    ShowEndIntro(gameTime);
                }
            }
            
            Music();
        }
        /// <summary>
        /// The ending text scrolls up 0.5 px per update. B or Back ends it at once. A or Enter work
        /// only after the text passes -570, so the A press that closed the completion prompt cannot
        /// end it early.
        /// </summary>
        private void ShowEndIntro(GameTime gameTime)
        {
            EndIntroPosition.Y -= endintroScrollSpeed;
            var gp = GamePad.GetState(MenuScreen.activeControllerIndex);
            var kp = Keyboard.GetState();
            if (gp.IsButtonDown(Buttons.B) || kp.IsKeyDown(Keys.Back))
            {
                IsComplete = true;
                CanShowEndGameIntro = false;
            }
            if (EndIntroPosition.Y < -570)
            {
                CanContinuePastIntro = true;
                if (GamePad.GetState(MenuScreen.activeControllerIndex).IsButtonDown(Buttons.A) || Keyboard.GetState().IsKeyDown(Keys.Enter))
                {
                    IsComplete = true;
                    CanShowEndGameIntro = false;
                }
                skipIntroTime += gameTime.ElapsedGameTime.Milliseconds;
                // Two seconds after the text finishes, the level reports IsComplete even if
                // nothing is pressed.
                if (skipIntroTime > 2000)
                {
                    IsComplete = true;
                    CanShowEndGameIntro = false;
                }
            }
        }
        /// <summary>
        /// The opening text scrolls up 0.25 px per update. B or Back skip it at once. After it
        /// passes -740, A or Enter continue, and otherwise it closes itself 2000 ms later.
        /// </summary>
        private void ShowGameIntro(GameTime gameTime)
        {
            IntroTextPosition.Y -= introScrollSpeed;
            var gp = GamePad.GetState(MenuScreen.activeControllerIndex);
            var kp = Keyboard.GetState();
            if (gp.IsButtonDown(Buttons.B) || kp.IsKeyDown(Keys.Back))
            {
                ShowIntro = false;
            }
            if (IntroTextPosition.Y < -740)
            {
                CanContinuePastIntro = true;
                if (GamePad.GetState(MenuScreen.activeControllerIndex).IsButtonDown(Buttons.A) || Keyboard.GetState().IsKeyDown(Keys.Enter))
                {
                    ShowIntro = false;
                }
                skipIntroTime += gameTime.ElapsedGameTime.Milliseconds;
                if (skipIntroTime > 2000)
                {
                    // The timer is cleared so it starts from zero if the intro runs again.
                    skipIntroTime = 0;
                    ShowIntro = false;
                }
            }
        }
        /// <summary>
        /// Each song is started only once per level instance. While the intro shows, IntroMusic
        /// plays; once it ends, LevelMusic replaces it through MediaPlayer.Play.
        /// </summary>
        private void Music()
        {
            if (ShowIntro)
            {
                if (!isIntroPlaying)
                {
                    Microsoft.Xna.Framework.Media.MediaPlayer.Play(IntroMusic);
                    isIntroPlaying = true;
                }
            }
            else
            {
                if (!themePlay)
                {
                    Microsoft.Xna.Framework.Media.MediaPlayer.Play(LevelMusic);
                    themePlay = true;
                }
            }
           
        }
        private void MusicForGameOver()
        {
        }
        /// <summary>
        /// Runs the arm, the final-level claw callers, fireballs, coins, score markers, guns and
        /// falling blocks, in that order, against the first player.
        /// </summary>
        public virtual void UpdateItems(GameTime gameTime)
        {
            if (ArmRaceLevel)
            {
                TheArm.Update(gameTime);
            }
            if (IsFinalLevel)
            {
                MyDragonTail.Update(gameTime);
                if (PlayerList[0].BoundingRectangle.Intersects(ClawCaller1.BoundingRect) && !ClawCaller1.IsActivated)
                {
                    ClawCaller1.IsActivated = true;
                }
                if (PlayerList[0].BoundingRectangle.Intersects(ClawCaller2.BoundingRect) && !ClawCaller2.IsActivated)
                {
                    ClawCaller2.IsActivated = true;
                }
                // The dragon tail activates only after the player has touched both claw callers,
                // in either order.
                if (ClawCaller1.IsActivated && ClawCaller2.IsActivated && !MyDragonTail.IsActivated)
                {
                    MyDragonTail.IsActivated = true;
                }
            }
            if (IsDragonZone && CanStartGame) 
            {
                FireBallTimer += gameTime.ElapsedGameTime.Milliseconds;
                // A fireball spawns once more than 2000 ms have built up. It appears above the
                // first player's X, 60 px over the top of the camera. The timer goes back to zero,
                // dropping any overshoot.
                if (FireBallTimer > FireBallInterval)
                {
                    FireBallList.Add(new FireBall(new Vector2(PlayerList[0].Position.X, gameCamera.CameraRect.Top - 60), FireballSprite, fireballParticle));
                    FireBallTimer = 0;
                }
                for (int i = 0; i < FireBallList.Count; i++)
                {
                    if (!PlayerList[0].HasStoppdTime)
                    {
                        FireBallList[i].Update(gameTime);
                    }
                    
                    // A fireball counts as off screen once its top, less 10 px, is below the
                    // camera's bottom. It is then removed with the usual step back of i.
                    FireBallList[i].IsOffScreen = (FireBallList[i].boundingRect.Top - 10) > gameCamera.CameraRect.Bottom;
                    if (FireBallList[i].boundingRect.Intersects(PlayerList[0].BoundingRectangle))
                    {
                        if (!PlayerList[0].IsDead && !PlayerList[0].IsDying)
                        {
                            PlayerList[0].IsDying = true;
                        }
                    }
                    if (FireBallList[i].IsOffScreen||FireBallList[i].CanBeDeleted)
                    {
                        FireBallList.RemoveAt(i);
                        i--;
                    }
                }
            }
            // Coins are checked only while on screen. CanBeDrawn marks a coin as still collectable
            // and is cleared when it is taken, so each coin scores once.
            for (int j = 0; j < CoinList.Count; j++)
            {
                CoinList[j].IsOnScreen = gameCamera.IsRectangleOnscreen(CoinList[j].BoundingRect);

                if (CoinList[j].IsOnScreen)
                {
                    if (!PlayerList[0].HasStoppdTime)
                    {
                        CoinList[j].Update(gameTime);
                    }
                    if (CoinList[j].BoundingRect.Intersects(PlayerList[0].BoundingRectangle))
                    {
                        if (CoinList[j].CanBeDrawn)
                        {
                            PlayerPointList.Add(new PlayerPoint(10,CoinList[j].position));
                            PlayerList[0].CoinCount++;
                            PlayerList[0].AchBool.CoinCountTracker++;
                            // The all-coins achievement fires when the player's coin count equals
                            // the number of coins in the level. In a level with 25 coins, that is
                            // the 25th pickup.
                            if (PlayerList[0].CoinCount == CoinList.Count)
                            {
                                PlayerList[0].AchBool.HasGotAllCoins = true;
                            }
                            PlayerList[0].Points += 10;
                            coinPickUp.Play();
                            CoinList[j].CanBeDrawn = false;
                        }
                    }
                }
            }
            for (int i = 0;i< PlayerPointList.Count;i++)
            {
                PlayerPointList[i].Update(gameTime);
                if (PlayerPointList[i].isDisabled)
                {
                    PlayerPointList.RemoveAt(i);
                    i--;
                }
            }
            // Guns fire and are checked only while on screen and after the countdown. A bullet
            // kills unless the player is invulnerable.
            foreach (var g in GunList)
            {
                g.IsOnScreen = gameCamera.IsRectangleOnscreen(g.boundingRect);
                if (CanStartGame)
                {
                    if (g.IsOnScreen)
                    {
                        if (!PlayerList[0].HasStoppdTime)
                        {
                            g.Update(gameTime,gameCamera);
                        }
                        foreach (var b in g.BulletList)
                        {
                            if (b.boundingRect.Intersects(PlayerList[0].BoundingRectangle) && !PlayerList[0].IsInvulnurable)
                            {
                                if (!PlayerList[0].IsDead && !PlayerList[0].IsDying)
                                {
                                    PlayerList[0].IsDying = true;
                                }
                            }
                            // In the dragon zone, the active trail pieces behind a bullet kill as
                            // well.
                            if (IsDragonZone)
                            {
                                foreach (var trail in b.TrailList)
                                {
                                    if (trail.IsActive)
                                    {
                                        if (trail.boundingRect.Intersects(PlayerList[0].BoundingRectangle) && !PlayerList[0].IsInvulnurable)
                                        {
                                            if (!PlayerList[0].IsDead && !PlayerList[0].IsDying)
                                            {
                                                PlayerList[0].IsDying = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            foreach (var b in fallingBlockList)
            {
                b.isOnScreen = gameCamera.IsRectangleOnscreen(b.boundingRect);
                if (CanStartGame)
                {
                    // A block runs while on screen or once activated, so a falling block keeps
                    // moving after it leaves the view. It stops being processed once it has
                    // emitted its bubbles.
                    if (b.isOnScreen || b.IsActivated)
                    {
                        if (!b.HasEmmitedBubbles)
                        {
                            if (!PlayerList[0].HasStoppdTime)
                            {
                                b.Update(gameTime);
                            }
                            if (!b.IsBubble)
                            {
                                // A non-bubble block starts falling when the player enters its
                                // awakeRect, which is separate from its hit box.
                                if (PlayerList[0].BoundingRectangle.Intersects(b.awakeRect))
                                {
                                    b.IsActivated = true;
                                }
                            }
                            if (b.boundingRect.Intersects(PlayerList[0].BoundingRectangle) && !PlayerList[0].IsInvulnurable && !b.HasBurst)
                            {
                                if (!PlayerList[0].IsDead && !PlayerList[0].IsDying)
                                {
                                    if (!b.IsBubble)
                                    {
                                        PlayerList[0].IsDying = true;
                                    }
                                    else
                                    {
                                        // A bubble captures the player only when the overlap is
                                        // wider than 5 px. For example, a 4 px side touch is
                                        // ignored.
                                        if (!PlayerList[0].IsStuckInBubble)
                                        {
                                            var overlap = Rectangle.Intersect(b.boundingRect, PlayerList[0].BoundingRectangle);
                                            if (overlap.Width > 5) //this is to prevent the player from falling beause falling needs a rectangle interesction to trigger
                                            {
                                                PlayerList[0].IsStuckInBubble = true;
                                                bubbleSound.Play();
                                                PlayerList[0].AchBool.BubbleCountTracker++;

                                                if (!b.IsActivated)//determines if the player will fall once the bubble has burst;
                                                {
                                                    b.IsActivated = true;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // While captured, the player is pinned each frame
                                            // relative to the bubble's rectangle: the bubble's
                                            // center X minus 22, and its top minus 8.
                                            PlayerList[0].Position = new Vector2(b.boundingRect.Center.X - 22, b.boundingRect.Top - 8);
                                            b.ContainsPlayer = true;
                                        }
                                    }
                                }

                            }
                        }

                    }
                    // When the bubble bursts, the captured player is released and made active
                    // again.
                    if (b.HasBurst &&!b.HasEmmitedBubbles)
                    {
                        if (b.ContainsPlayer)
                        {
                            if (PlayerList[0].IsStuckInBubble)
                            {
                                PlayerList[0].IsStuckInBubble = false;
                                PlayerList[0].IsActive = true;
                                b.ContainsPlayer = false;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Exactly one of three screens is drawn: the opening intro, the end intro, or the level.
        /// The level is drawn only when neither intro flag is set.
        /// </summary>
        public virtual void Draw(SpriteBatch spriteBatch)
        {
            if (ShowIntro)
            {
                spriteBatch.Begin();
                spriteBatch.Draw(introbg,Vector2.Zero,Color.White);
                if (!CanContinuePastIntro)
                {
                    spriteBatch.Draw(skipSprite, SkipIntroPosition, Color.White);
                }
                else
                {
                    spriteBatch.Draw(continueSprite, SkipIntroPosition, Color.White);
                }
                spriteBatch.Draw(IntroText, IntroTextPosition, Color.White);
                spriteBatch.End();
            }
            if (CanShowEndGameIntro)
            {
                spriteBatch.Begin();
                spriteBatch.Draw(endIntroBg, Vector2.Zero, Color.White);
                if (!CanContinuePastIntro)
                {
                    spriteBatch.Draw(skipSprite, SkipIntroPosition, Color.White);
                }
                else
                {
                    spriteBatch.Draw(continueSprite, SkipIntroPosition, Color.White);
                }
                spriteBatch.Draw(EndIntroText, EndIntroPosition, Color.White);
                spriteBatch.End();
            }
            if (!ShowIntro && !CanShowEndGameIntro)
            {
                spriteBatch.Begin();
                // The background and DrawAtlantis are drawn in screen space with no camera
                // transform, so they stay fixed while the world scrolls.
                spriteBatch.Draw(DefaultBackGround, Vector2.Zero, Color.White);
                MyHUD.DrawAtlantis(spriteBatch);
                spriteBatch.End();
                DrawInsideCamera(spriteBatch);
                DrawHUD(spriteBatch);
            }
        }

        private void DrawHUD(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();
            MyHUD.Draw(spriteBatch);
            MyTracker.Draw(spriteBatch);
            // Integer division turns the remaining milliseconds into whole seconds. 4500 ms shows
            // 4, 2500 ms shows 2, and below 1000 ms it shows "GO!".
            int remainingTime = StartGameTimer / 1000;
            // The countdown panel is drawn only before the game starts. Digits 4 to 1 appear in
            // white and "GO!" in green.
            if (!CanStartGame)
            {
                spriteBatch.Draw(GameAssets.LoadSprite("HUD/countdownBg"),new Vector2(612,350),Color.White);
                if (remainingTime != 0)
                {
                    spriteBatch.DrawString(GameAssets.LoadFont("Menu/font1"), remainingTime.ToString(),
                        GameAssets.GetMiddleOfScreen(5, -4), Color.White);
                }
                else
                {
                    spriteBatch.DrawString(GameAssets.LoadFont("Menu/font1"), "GO!",
                        GameAssets.GetMiddleOfScreen(-18, -4), Color.LimeGreen);
                }
            }
            spriteBatch.End();
        }
        private void DrawInsideCamera(SpriteBatch spriteBatch)
        {
            //DRAW BACKGROUND
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null,
                 gameCamera.GetTransformation(Game1.game.GraphicsDevice, new Vector2(1, 0.5f)));//BackGround Position
            // The level background uses its own camera transform with a (1, 0.5) factor instead of
            // the world transform used below.
            spriteBatch.Draw(LevelBackGround, new Vector2(0,0), Color.White);
            spriteBatch.End();
            // In Immediate mode, sprites are drawn in call order. Each later item covers the
            // earlier ones, so the map is drawn over the objects and the dragon tail is drawn
            // last.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null,
                 gameCamera.GetTransformation(Game1.game.GraphicsDevice, Vector2.One));
            if (ArmRaceLevel)
            {
                TheArm.Draw(spriteBatch);
            }
            // Power-ups, players, falling blocks, score markers and fireballs are drawn without an
            // on-screen check. Guns, platforms and coins use the flags set during update.
            foreach (var p in LevelPowerUpList)
            {
                p.Draw(spriteBatch);
            }
            foreach (var p in PlayerList)
            {
                p.Draw(spriteBatch);
            }
            foreach (var gun in GunList)
            {
                if (gun.IsOnScreen)
                {
                    gun.Draw(spriteBatch);
                }
            }
            foreach (var p in PlatFormList)
            {
                if (p.isOnScreen)
                {
                    p.Draw(spriteBatch);
                }
            }
            foreach (var coin in CoinList)
            {
                if (coin.IsOnScreen)
                {
                    coin.Draw(spriteBatch);
                }
            }
            foreach (var b in fallingBlockList)
            {
                b.Draw(spriteBatch);
            }
            FinalGem.Draw(spriteBatch);
            foreach (var pp in PlayerPointList)
            {
                pp.Draw(spriteBatch);
            }
            foreach (var f in FireBallList)
            {
                f.Draw(spriteBatch);
            }
            // The camera rectangle is passed so the map can limit drawing to the visible area.
            LevelMap.Draw(spriteBatch, gameCamera.CameraRect);
            if (IsFinalLevel)
            {
                MyDragonTail.Draw(spriteBatch);
            }
            spriteBatch.End();
        }
    }
}
