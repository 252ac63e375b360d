/*
 * Defines the tile-sized level pieces and pickups that a level updates and draws each frame. A
 * Platform base holds the collision kind, movement kind and state flags, and each subclass changes
 * how its bounding rectangle, animation and sprite evolve in Update. Coins and floating score text
 * sit alongside them. Update rebuilds the bounding and spike rectangles from Position, so
 * collision tests only see an object's current place after its Update has run. Animation and
 * Particle objects are driven through their Update, Draw and frame queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using XboxGameTemplate.Classes.World.Misc;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using System.Diagnostics;

namespace XboxGameTemplate
{
    /// <summary>
    /// Base for level tiles. By default it keeps a 32x32 box at Position and runs a timed fire
    /// effect drawn over the tile.
    /// </summary>
    class Platform
    {
        /// <summary>
        /// Movement kind a tile reports; UnstablePlatform floats sideways only when given
        /// Horizontal.
        /// </summary>
        public enum FloatType
        {
            Vertical,
            Horizontal,
            Slope,
            None,
            Conveyer
        }
        /// <summary>
        /// How a tile is treated on contact; a new Platform defaults to Platform, and
        /// SwitchPlatform forces Impassable.
        /// </summary>
        public enum TileCollision
        {
            Passable,
            Impassable,
            Platform,
        }
        public Texture2D TileSprite;
        public bool IsBreakable;
        public bool IsBroken;
        /// <summary>
        /// Set from outside to start an UnstablePlatform breaking; each of its Updates then
        /// advances the break animation until the last frame sets IsBroken.
        /// </summary>
        public bool CanStartBreaking;
        /// <summary>
        /// Raised when an object is finished: UnstablePlatform after all its particles disperse,
        /// SwitchPlatform after sliding more than 32 pixels.
        /// </summary>
        public bool CanBeDeleted;
        public Animation fireAnimation;
        /// <summary>
        /// Horizontal travel limits in world pixels: MaxFloatX bounds the tile's right edge and
        /// MinFloatX its left edge.
        /// </summary>
        public float MaxFloatX;
        public float MinFloatX;
        public bool IsActivated;
        public bool IsSwitch;
        public string Name;
        private int floatTime;
        public bool DoorActivated;
        public bool IsSpikey;
        public bool IsOnFire;
        private int onFireTime;
        /// <summary>
        /// Milliseconds a fire lasts once IsOnFire is set; Update clears the flag after this is
        /// exceeded.
        /// </summary>
        private int onFireInterval = 2000;
        public Texture2D fireSprite;
        /// <summary>
        /// Where the fire is drawn, 2 pixels right of and 16 above Position, recomputed on every
        /// base Update.
        /// </summary>
        private Vector2 firePosition;

        SpriteEffects flip;

        public FloatType TileFloatType = FloatType.None;
        public TileCollision collision = TileCollision.Platform;
        /// <summary>
        /// Collision box; most subclasses rebuild it from Position and frame size each Update so it
        /// follows moving tiles.
        /// </summary>
        public Rectangle TileBoundingRect
        {
            get;
            set;
        }
        public Vector2 Position
        {
            get;
            set;
        }
        public float TileFloatSpeed
        {
            get;
            set;
        }
        public bool isOnScreen
        {
            get;
            set;
        }
        /// <summary>
        /// Narrower hazard box, set only by LavaPlatform and BlowfishPlatform.
        /// </summary>
        public Rectangle SpikeRect
        {
            get;
            set;
        }
        /// <summary>
        /// Breakable tiles are skipped when the 32x32 box is rebuilt because they maintain their
        /// own animation-sized box.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            if (!IsBreakable)
            {
                TileBoundingRect = new Rectangle((int)(Position.X), (int)(Position.Y), 32, 32);
            }
            firePosition = new Vector2(Position.X + 2, Position.Y - 16);
            if (IsOnFire)
            {
                fireAnimation.Update(gameTime);
                // At 60 frames a second about 16 ms is added per frame, so with the 2000 ms
                // interval the fire goes out after roughly 125 frames.
                onFireTime += gameTime.ElapsedGameTime.Milliseconds;
                if (onFireTime > onFireInterval)
                {
                    IsOnFire = false;
                    onFireTime = 0;
                }
            }
        }
        /// <summary>
        /// Steps by TileFloatSpeed, then reverses once the right edge (X + 32) passes MaxFloatX or
        /// the left edge passes MinFloatX. The check comes after the step, so the tile can
        /// overshoot by one step: with MaxFloatX 160 and speed 2, X goes 128 to 130, 162 exceeds
        /// 160, and the speed becomes -2.
        /// </summary>
        public virtual void FloatingHorizontal(GameTime gameTime)
        {
            Position = new Vector2(Position.X + TileFloatSpeed, Position.Y);
            if (Position.X + 32 > MaxFloatX || Position.X < MinFloatX)
            {
                TileFloatSpeed = -TileFloatSpeed;
            }
        }


        /// <summary>
        /// Breakable tiles skip the plain sprite because they draw an animation frame themselves;
        /// the fire overlay uses fireAnimation's current frame.
        /// </summary>
        public virtual void Draw(SpriteBatch spriteBatch)
        {
            if (!IsBreakable)
            {
                spriteBatch.Draw(TileSprite, Position, Color.White);
            }
            if (IsOnFire)
            {
                spriteBatch.Draw(fireSprite, firePosition, fireAnimation.GetSourceRectangle(), Color.White);
            }

        }
    }
    /// <summary>
    /// Static tile using the base Update and Draw; it loads the fire sprite so the base fire effect
    /// can appear on it.
    /// </summary>
    class NormalPlatform : Platform
    {
        public NormalPlatform(Vector2 position, Texture2D sprite, TileCollision col)
        {
            TileFloatType = FloatType.None;
            collision = col;
            Position = position;
            TileSprite = sprite;
            // This box uses the full texture size, but the first base Update replaces it with a
            // fixed 32x32 box.
            TileBoundingRect = GameAssets.GetRectangleFromSprite(TileSprite, position);
            fireSprite = GameAssets.LoadSprite("Items/fire");
            fireAnimation = new Animation(fireSprite, 4, 8);

        }
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }


        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }

    }
    /// <summary>
    /// Animated hazard tile whose box is one animation frame in size; its Update does not call the
    /// base, so it gets no fire effect.
    /// </summary>
    class ShockPlatform : Platform
    {
        Animation myanimation;

        public ShockPlatform(Vector2 position, TileCollision col)
        {
            TileFloatSpeed = 2;
            collision = col;
            Position = position;
            TileSprite = GameAssets.LoadSprite("Platforms/shock");
            myanimation = new Animation(TileSprite, 4, 8);
            TileBoundingRect = GameAssets.GetRectangleFromAnimation(myanimation, Position);

        }
        public override void Update(GameTime gameTime)
        {
            TileBoundingRect = GameAssets.GetRectangleFromAnimation(myanimation, Position);
            myanimation.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(TileSprite, Position, myanimation.GetSourceRectangle(), Color.White);
        }
    }
    /// <summary>
    /// Animated lava tile that keeps up to five particles rising from its center and exposes a
    /// narrow SpikeRect.
    /// </summary>
    class LavaPlatform : Platform
    {
        Animation myanimation;
        Texture2D particleSprite;
        List<Particle> ParticleList = new List<Particle>();
        public LavaPlatform(Vector2 position, TileCollision col)
        {
            TileFloatSpeed = 2;
            collision = col;
            Position = position;
            TileSprite = GameAssets.LoadSprite("Platforms/lava");
            particleSprite = GameAssets.LoadSprite("Particles/lava");
            myanimation = new Animation(TileSprite, 4, 8);
            TileBoundingRect = GameAssets.GetRectangleFromAnimation(myanimation, Position);
            // The spike box is 12 wide and 30 tall, inset 10 pixels from the left and starting 2
            // pixels above the tile; for a tile at (64, 96) it is (74, 94, 12, 30).
            SpikeRect = new Rectangle(TileBoundingRect.X+10, (int)Position.Y - 2, 12, 30);
        }
        public override void Update(GameTime gameTime)
        {
            TileBoundingRect = GameAssets.GetRectangleFromAnimation(myanimation, Position);
            SpikeRect = new Rectangle(TileBoundingRect.X+10, (int)Position.Y- 2, 12, 30);
            myanimation.Update(gameTime);
            foreach (Particle p in ParticleList)
            {
                p.Update(gameTime);
            }
            // Adds at most one particle per frame until there are five. Each gets a random value
            // from 0.5 to 0.995, since Next returns 100 to 199.
            if (ParticleList.Count < 5)
            {
                ParticleList.Add(new Particle(new Vector2(TileBoundingRect.Center.X, TileBoundingRect.Center.Y), particleSprite, (Game1.MyRand.Next(100, 200) / 200f)));
            }
            // Dispersed particles are reset to the center rather than replaced, so the list stays
            // at five once full.
            for (int i = 0; i < ParticleList.Count; i++)
            {
                if(ParticleList[i].isDispersed)
                    ParticleList[i].Reset(new Vector2(TileBoundingRect.Center.X, TileBoundingRect.Center.Y));
            }
        
        }
        /// <summary>
        /// Particles are drawn first so the lava tile appears on top of them.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            foreach (Particle p in ParticleList)
            {
                p.Draw(spriteBatch);
            }
            spriteBatch.Draw(TileSprite, Position, myanimation.GetSourceRectangle(), Color.White);
        }
    }
    /// <summary>
    /// Breakable tile that can float sideways. Its animation plays only while breaking, and once
    /// broken it scatters seven particles instead of drawing the tile.
    /// </summary>
    class UnstablePlatform : Platform
    {
        Animation myanimation;
        List<Particle> ParticleList;
        public UnstablePlatform(Vector2 position, Texture2D spriteSet, TileCollision col, FloatType ft, int tileDistance)
        {
            TileFloatSpeed = 2;
            TileFloatType = ft;
            collision = col;
            Position = position;
            TileSprite = spriteSet;
            IsBreakable = true;
            myanimation = new Animation(TileSprite, 4, 2);
            TileBoundingRect = GameAssets.GetRectangleFromAnimation(myanimation, Position);
            // A tileDistance of 0 picks a default range: with Position.X 320 the limits are 480
            // and 192. Otherwise the range is tileDistance tiles to the right and one fewer to the
            // left, so 3 gives 416 and 256.
            if (tileDistance == 0)
            {
                MaxFloatX = Position.X + 160;
                MinFloatX = Position.X - 128;
            }
            else
            {
                MaxFloatX = Position.X + (32 * tileDistance);
                MinFloatX = Position.X - (32 * (tileDistance-1));
            }
            ParticleList = new List<Particle>();
            // Each of the seven particles starts at the tile center with a random target far
            // below: x from -1000 to 1999, and 1000 to 1999 pixels lower than the tile.
            for (int i = 0; i < 7; i++)
            {
                ParticleList.Add(new Particle(new Vector2(TileBoundingRect.Center.X, TileBoundingRect.Center.Y),
                        GameAssets.LoadSprite("Particles/break1"), 3));
                ParticleList[i].disperseSpeed = 0.02f;
                ParticleList[i].targetPosition = new Vector2(Game1.MyRand.Next(-1000, 2000),
                                                             Game1.MyRand.Next((int)position.Y + 1000, (int)position.Y + 2000));
            }
        }
        public override void Update(GameTime gameTime)
        {
            TileBoundingRect = GameAssets.GetRectangleFromAnimation(myanimation, Position);
            if (TileFloatType == FloatType.Horizontal)
            {
                if (!IsBroken)
                {
                    // While the tile is intact, the particles follow its moving center so they
                    // burst from wherever it breaks.
                    ParticleList.ForEach(p => p.Position = new Vector2(TileBoundingRect.Center.X, TileBoundingRect.Center.Y));
                }
                FloatingHorizontal(gameTime);
            }
            // Once started, breaking continues every frame, and the frame that reaches the last
            // animation frame sets IsBroken.
            if (CanStartBreaking)
                BreakPlatform(gameTime);
            if (IsBroken)
            {
                foreach (Particle p in ParticleList)
                    p.Update(gameTime);
                // Deletion waits until every particle reports isDispersed, so the slowest particle
                // decides when the tile can go.
                CanBeDeleted = ParticleList.All(p => p.isDispersed);
            }
        }
        private void BreakPlatform(GameTime gameTime)
        {
            myanimation.Update(gameTime);
            if (myanimation.LastFrame)
            {
                IsBroken = true;
            }
        }
        public override void FloatingHorizontal(GameTime gameTime)
        {
            Position = new Vector2(Position.X + TileFloatSpeed, Position.Y);
            // Same reversal rule as the base, but using the animation frame width instead of a
            // fixed 32.
            if (Position.X + myanimation.GetFrameWidth() > MaxFloatX || Position.X < MinFloatX)
            {
                TileFloatSpeed = -TileFloatSpeed;
            }
        }
        public override void Draw(SpriteBatch spriteBatch)
        {
            if (!IsBroken)
            {
                spriteBatch.Draw(TileSprite, Position, myanimation.GetSourceRectangle(), Color.White);
            }
            else
            {
                foreach (Particle p in ParticleList)
                {
                    p.Draw(spriteBatch);
                }
            }
        }
    }
    /// <summary>
    /// Tile that floats back and forth with the base fire effect; its range is computed as in
    /// UnstablePlatform.
    /// </summary>
    class HorizontalPlatform : Platform
    {
        public HorizontalPlatform(Vector2 position, Texture2D sprite, TileCollision col, int tileDistance)
        {
            TileFloatType = FloatType.Horizontal;
            collision = col;
            Position = position;
            TileSprite = sprite;
            TileFloatSpeed = 2;
            if (tileDistance == 0)
            {
                MaxFloatX = Position.X + 160;
                MinFloatX = Position.X - 128;
            }
            else
            {
                MaxFloatX = Position.X + (32 * tileDistance);
                MinFloatX = Position.X - (32 * (tileDistance-1));
            }
            TileBoundingRect = GameAssets.GetRectangleFromSprite(TileSprite, position);
            fireSprite = GameAssets.LoadSprite("Items/fire");
            fireAnimation = new Animation(fireSprite, 4, 8);

        }
        public override void Update(GameTime gameTime)
        {
            // Moving first lets the base Update build the 32x32 box and fire position from the new
            // Position.
            FloatingHorizontal(gameTime);
            base.Update(gameTime);
        }
        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }
    }
    /// <summary>
    /// Belt tile that does not move itself: dir sets the sign of TileFloatSpeed and mirrors the
    /// sprite. A dir of 0 keeps the speed at +5 but still draws the sprite mirrored.
    /// </summary>
    class ConveyerPlatform : Platform
    {
        SpriteEffects flip;

        public ConveyerPlatform(Vector2 position, Texture2D spriteSheet, TileCollision col, int dir)
        {
            TileFloatSpeed = 5;
            if (dir < 0)
            {
                TileFloatSpeed = -TileFloatSpeed;
            }
            TileFloatType = FloatType.Conveyer;
            collision = col;
            Position = position;
            TileSprite = spriteSheet;
            myanimation = new Animation(TileSprite, 8, 12);
            TileBoundingRect = GameAssets.GetRectangleFromAnimation(myanimation, Position);
            flip = dir > 0 ? SpriteEffects.None : SpriteEffects.FlipHorizontally;

        }
        public override void Update(GameTime gameTime)
        {
            TileBoundingRect = GameAssets.GetRectangleFromAnimation(myanimation, Position);
            myanimation.Update(gameTime);
        }
        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(TileSprite, Position, myanimation.GetSourceRectangle(), Color.White, 0, Vector2.Zero, 1f, flip, 0);
        }
        Animation myanimation;
    }

    /// <summary>
    /// Impassable two-frame tile, used either as a switch or as a door identified by Name. Once
    /// activated, a door slides left one pixel per frame and asks for deletion after moving more
    /// than 32 pixels from startPos.
    /// </summary>
    class SwitchPlatform : Platform
    {
        public SwitchPlatform(Vector2 position, Texture2D sprite, string name, bool isSwitch)
        {
            TileFloatType = FloatType.None;
            collision = TileCollision.Impassable;
            Position = position;
            TileSprite = sprite;
            myAnimation = new Animation(TileSprite, 2, 2);
            TileBoundingRect = GameAssets.GetRectangleFromAnimation(myAnimation, Position);
            IsSwitch = isSwitch;
            Name = name;
            startPos = position;
        }
        public override void Update(GameTime gameTime)
        {
            // Only doors, not switches, advance their animation here.
            if (!IsSwitch)
            {
                myAnimation.Update(gameTime);
                if (IsActivated)
                {
                    // The door takes 33 one-pixel steps before the distance exceeds 32, and on the
                    // next Update CanBeDeleted is set.
                    if (Math.Abs(startPos.X - Position.X) <= 32)
                    {
                        Position = new Vector2(Position.X - 1, Position.Y);
                    }
                    else
                    {
                        CanBeDeleted = true;
                    }

                }
            }
            if (IsActivated && myAnimation.GetCurrentFrame() == 1 && IsSwitch)
            {
                myAnimation.GoToFrame(1);
            }
        }
        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(TileSprite, Position, myAnimation.GetSourceRectangle(), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
        }

        Animation myAnimation;
        Vector2 startPos;
    }
    /// <summary>
    /// Hazard tile that alternates between a resting sprite and a spiked sprite raised 7 pixels.
    /// The rest lasts a random 2000 to 4999 ms chosen once in the constructor; the spikes last 1500
    /// ms.
    /// </summary>
    class BlowfishPlatform : Platform
    {
        //spike timing for the blowfish enemy
        int spikeTime;
        int spikeTimer;
        int spikeOn;
        Vector2 spikePosition;
        Vector2 startPosition;
        public BlowfishPlatform(Vector2 position)
        {
            collision = TileCollision.Platform;
            Position = position;
            TileSprite = GameAssets.LoadSprite("Platforms/blowfish1");
            IsSpikey = false;
            spikeTime = Game1.MyRand.Next(2000, 5000);
            SpikeRect = new Rectangle((int)Position.X + 7, (int)Position.Y, 18, 32);
            TileBoundingRect = new Rectangle((int)Position.X, (int)Position.Y, 32, 32);
            startPosition = Position;
            spikePosition = new Vector2(startPosition.X, startPosition.Y - 7);
        }
        public override void Update(GameTime gameTime)
        {
            //updates the timing to spike up and moves the blowfish up
            if (!IsSpikey)
            {
                spikeTimer += gameTime.ElapsedGameTime.Milliseconds;
                if (spikeTimer > spikeTime)
                {
                    // Jumping to spikePosition also shifts SpikeRect and the box when they are
                    // rebuilt at the end of Update.
                    IsSpikey = true;
                    TileSprite = GameAssets.LoadSprite("Platforms/blowfish2");
                    Position = spikePosition;
                    
                }
            }
            //Do the same for when the spike is active for 1.5sec
            if (IsSpikey)
            {
                spikeOn += gameTime.ElapsedGameTime.Milliseconds;
                // Resetting both timers restarts the full rest period before the next spike.
                if (spikeOn > 1500)
                {
                    IsSpikey = false;
                    spikeOn = 0;
                    spikeTimer = 0;
                    TileSprite = GameAssets.LoadSprite("Platforms/blowfish1");
                    Position = startPosition;
                }
            }
            //make sure the spike rect will account for the movements
            SpikeRect = new Rectangle((int)Position.X + 7, (int)Position.Y, 18, 32);
            // For a blowfish resting at (64, 96), SpikeRect is (71, 96, 18, 32); while spiked it
            // is (71, 89, 18, 32).
            TileBoundingRect = new Rectangle((int)Position.X, (int)Position.Y, 32, 32);
        }
        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }
    }
    /// <summary>
    /// Animated pickup. Clearing CanBeDrawn swaps the coin sprite for a burst of seven particles,
    /// and CanBeDeleted follows once all of them have dispersed.
    /// </summary>
    class Coin
    {
        public Vector2 position;
        Texture2D sprite;
        public int points { get; set; }
        public bool IsOnScreen { get; set; }
        public Rectangle BoundingRect { get; set; }
        public bool CanBeDrawn = true;
        public bool CanBeDeleted = false;
        List<Particle> ParticleList;
        public Coin(Vector2 pos)
        {
            position = pos;
            sprite = GameAssets.LoadSprite("Items/Coin");
            animation = new Animation(sprite, 4, 8);
            BoundingRect = GameAssets.GetRectangleFromAnimation(animation, position);
            ParticleList = new List<Particle>();
            for (int i = 0; i < 7; i++)
            {
                ParticleList.Add(new Particle(pos,
                        GameAssets.LoadSprite("Items/coinParticle"), 3));
                ParticleList[i].disperseSpeed = 0.02f;
            }
        }
        public void Update(GameTime gameTime)
        {
            if (!CanBeDrawn)
            {
                foreach (Particle p in ParticleList)
                    p.Update(gameTime);
                CanBeDeleted = ParticleList.All(p => p.isDispersed);
            }
            // The coin animation keeps advancing even after the coin is collected.
            animation.Update(gameTime);
        }
        public void Draw(SpriteBatch spritebatch)
        {
            if (CanBeDrawn)
                spritebatch.Draw(sprite, position, animation.GetSourceRectangle(), Color.White);
            else
            {
                foreach (Particle p in ParticleList)
                {
                    p.Draw(spritebatch);
                }
            }
        }
        Animation animation;
    }
    /// <summary>
    /// Floating score text such as "+100" that rises 4 pixels and grows 0.02 in scale on each
    /// Update, disabling itself once it has moved more than 100 pixels.
    /// </summary>
    class PlayerPoint
    {
        public bool isDisabled = false;
        public int Point;
        Vector2 Position;
        Vector2 StartPosition;
        Color pointColor;
        string theScore;

        public PlayerPoint(int point, Vector2 startPosition)
        {
            Point = point;
            StartPosition = startPosition;
            Position = startPosition;
            pointColor = Color.LightGreen;
            theScore = "+" + Point;
        }
        public void Update(GameTime gameTime)
        {
            FloatPoint(gameTime);
            DisablePoint(gameTime);
        }
        private void DisablePoint(GameTime gameTime)
        {
            // This is reached on the 26th Update, when the text has risen 104 pixels and its scale
            // is 1.52.
            if (Vector2.Distance(StartPosition, Position) > 100)
            {
                isDisabled = true;
            }
        }
        private void FloatPoint(GameTime gameTime)
        {
            MovePoint(gameTime);
        }

        private void MovePoint(GameTime gameTime)
        {

            Position.Y -= speed;
            scale += 0.02f;
        }
        public void Draw(SpriteBatch spriteBatch)
        {
            // The font is fetched through GameAssets.LoadFont on every Draw call.
            spriteBatch.DrawString(GameAssets.LoadFont("Debug/font1"), theScore, Position, pointColor, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
        }
        float speed = 4;
        float scale = 1;
    }
}
