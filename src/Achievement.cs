/*
 * Defines the achievements as data. A base class holds each achievement's display text, state
 * flags, badge texture and a millisecond countdown. One subclass per achievement only fills in its
 * name, description and badge in the constructor, and marks some of them hidden. Nothing in these
 * classes tests the condition written in a description. Update is the only behaviour, and it runs
 * the DrawTime countdown.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XboxGameTemplate
{
    /// <summary>
    /// Base record for one achievement. A new instance has every flag false, DrawTime at 0,
    /// spriteScale at 1 and no badge until a subclass constructor loads one.
    /// </summary>
    public class Achievement
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public bool UnLocked { get; set; }
        public bool IsChecked { get; set; }
        /// <summary>
        /// False unless a subclass constructor sets it. The moonwalk, nine deaths, ocean race, one
        /// second and tooth achievements set it to true.
        /// </summary>
        public bool IsHidden { get; set; }
        /// <summary>
        /// Drawing scale for the badge. No constructor in this file changes it from 1.
        /// </summary>
        public float spriteScale = 1f;
        /// <summary>
        /// Countdown in milliseconds, lowered by Update. It starts at 0, so Update takes it below
        /// zero after one call unless something sets it first.
        /// </summary>
        public int DrawTime;
        public Texture2D BadgeSprite;

        public Achievement() { }

        /// <summary>
        /// Virtual, but no subclass here overrides it, so every achievement counts down the same
        /// way.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            // The subtraction only happens while DrawTime is zero or more, so the value stops one
            // frame past zero. For example, 50 with 16 ms frames goes 34, 18, 2, -14 and then
            // stays at -14.
            if (DrawTime >= 0)
                DrawTime -= gameTime.ElapsedGameTime.Milliseconds;
        }
    }

    /// <summary>
    /// Each subclass only sets base fields in its constructor. Building one calls
    /// GameAssets.LoadSprite, so its badge texture is loaded per instance.
    /// </summary>
    public class MoonWalkerAchievement : Achievement
    {
        public MoonWalkerAchievement()
        {
            // Set before the text so the flag holds from construction on. Subclasses that don't
            // set it keep the default false.
            IsHidden = true;
            Name = "Moon Walker";
            Description = "Moonwalk on a conveyer belt";
            // Badge paths all sit under the Achievements folder and are passed to GameAssets as
            // they stand.
            BadgeSprite = GameAssets.LoadSprite("Achievements/moonwalker");
        }
    }
    public class AllCoinsAchievement : Achievement
    {
        public AllCoinsAchievement()
        {
            Name = "Leprechaun";
            Description = "Collect all coins in any level";
            BadgeSprite = GameAssets.LoadSprite("Achievements/allcoins");
        }
    }
    public class NoPowerupsAchievement : Achievement
    {
        public NoPowerupsAchievement()
        {
            Name = "Just that good!";
            Description = "Complete any level without using a power up";
            BadgeSprite = GameAssets.LoadSprite("Achievements/nopowerups");
        }
    }
    public class EvenJumpsAchievement : Achievement
    {
        public EvenJumpsAchievement()
        {
            Name = "Now we're even";
            Description = "Complete any level with an even number of jumps";
            BadgeSprite = GameAssets.LoadSprite("Achievements/evenjumps");
        }
    }
    public class NoDeathAchievement : Achievement
    {
        public NoDeathAchievement()
        {
            Name = "Immortal";
            Description = "Complete any level without dying";
            BadgeSprite = GameAssets.LoadSprite("Achievements/nodeath");
        }
    }
    public class NineLivesAchievement : Achievement
    {
        public NineLivesAchievement()
        {
            IsHidden = true;
            Name = "9 lives? No problem";
            Description = "Complete any level with exactly 9 deaths";
            BadgeSprite = GameAssets.LoadSprite("Achievements/ninedeaths");
        }
    }
    public class FallAchievement : Achievement
    {
        public FallAchievement()
        {
            Name = "Super Man";
            Description = "Fall 400ft or more without dying";
            BadgeSprite = GameAssets.LoadSprite("Achievements/superman");
        }
    }
    public class XTimeAchievement : Achievement
    {
        public XTimeAchievement()
        {
            Name = "Woooosh!";
            Description = "Complete any level in 1 minute or less";
            BadgeSprite = GameAssets.LoadSprite("Achievements/woosh");
        }
    }
    public class WalkonShockAchievement : Achievement
    {
        public WalkonShockAchievement()
        {
            Name = "Resistor";
            Description = "Walk through an electric field without dying";
            BadgeSprite = GameAssets.LoadSprite("Achievements/shock");
        }
    }
    public class CompleteAllLevelsAchievement : Achievement
    {
        public CompleteAllLevelsAchievement()
        {
            Name = "On top of the world";
            Description = "Complete all zones";
            BadgeSprite = GameAssets.LoadSprite("Achievements/ontop");
        }
    }
    public class AtlantisRaceAchievement : Achievement
    {
        public AtlantisRaceAchievement()
        {
            IsHidden = true;
            Name = "An arms lenght";
            Description = "Beat the arm of the Colossus to the bottom of the ocean";
            BadgeSprite = GameAssets.LoadSprite("Achievements/beatarm");
        }
    }
    public class TimeStopAchievement : Achievement
    {
        public TimeStopAchievement()
        {
            IsHidden = true;
            Name = "Blink of an eye";
            Description = "Stop time with exactly 1 second left on the clock";
            BadgeSprite = GameAssets.LoadSprite("Achievements/onesecond");
        }
    }
    public class FortyCoinsAchievement : Achievement
    {
        public FortyCoinsAchievement()
        {
            Name = "Driven by greed";
            // Condition text only: nothing here counts coins or deaths.
            Description = "Collect 40 or more coins without dying";
            BadgeSprite = GameAssets.LoadSprite("Achievements/fortycoins");
        }
    }
    public class BubbleAchievement : Achievement
    {
        public BubbleAchievement()
        {
            Name = "Bubble Master";
            Description = "Ride 6 or more bubbles without dying";
            BadgeSprite = GameAssets.LoadSprite("Achievements/bubblemaster");
        }
    }
    public class DragonsClawAchievement : Achievement
    {
        public DragonsClawAchievement()
        {
            IsHidden = true;
            Name = "Tooth Fairy";
            // Text and badge name differ from the class name, and the class name is kept as it
            // stands.
            Description = "Collect a dragons tooth";
            BadgeSprite = GameAssets.LoadSprite("Achievements/toothfairy");
        }
    }
}
