/*
 * Drives one platformer character each frame. Update reads the gamepad and keyboard and clamps the
 * character horizontally. It runs the underwater bubbles and, only while active, takes input and
 * power-up activation. It then calls ApplyPhysics, which integrates velocity, applies jumps
 * through DoJump, resolves tile collisions against the level and tracks fall distance. Collision
 * sets isOnGround, canJump, IsDying and achievement counters, and the next frame's input, jump and
 * sprite choice read them back. Power-ups switch movement limits between base and doubled values
 * held in the *CONST fields, and Draw renders the current animation frame with blinking,
 * transparency and facing.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using XboxGameTemplate;
using XboxGameTemplate.Classes.World.Misc;

namespace XboxGameTemplate.Classes.Player
{
    class Player
    {

        /// <summary>
        /// Movement tuning in world units and seconds: acceleration and gravity are multiplied by
        /// elapsed seconds each frame, the speeds clamp velocity, MaxJumpTime bounds how long a
        /// held jump keeps lifting, and JumpControlPower is the exponent shaping the jump curve in
        /// DoJump. They are not const because the constructor scales them for water and power-ups
        /// change them.
        /// </summary>
        float MoveAcceleration = 14000.0f;
        float MaxMoveSpeed = 2000.0f;
        float MaxJumpTime = 0.4f;
        float JumpLaunchVelocity = -4000.0f;
        float GravityAcceleration = 3500.0f;
        float MaxFallSpeed = 600.0f;
        float JumpControlPower = 0.14f;

        /// <summary>
        /// Drag factors multiply horizontal velocity once per frame rather than per second, so how
        /// much speed is lost per second depends on the frame rate.
        /// </summary>
        const float GroundDragFactor = 0.48f;
        const float AirDragFactor = 0.55f;
        const float MoveStickScale = 1.0f;
        const Buttons JumpButton = Buttons.A;

        // Variables
        public bool IsActive = true;
        SpriteEffects flip;
        Texture2D sprite;
        Animation myAnimation;

        //Sounds
        public SoundEffect jumpSound;
        public SoundEffect powerupUseSound;

        // Variables
        ALevel level;
        bool isAlive;

        // Physical Properties
        Vector2 position;
        /// <summary>
        /// Bottom edge of the bounds at the end of the previous collision pass; HandleCollisions
        /// counts a landing only when this was at or above the tile's top.
        /// </summary>
        float previousBottom;
        Vector2 velocity;
        /// <summary>
        /// Twice the base speed, acceleration and jump time, taken after any underwater scaling;
        /// dividing by two restores the base values and the full value is the power-up value, e.g.
        /// on land MAXMOVESPEEDCONST is 4000 and the base speed is 2000.
        /// </summary>
        float MAXMOVESPEEDCONST;
        float MAXMOVEACCELCONST;
        float MAXJUMPTIMECONST;
        public int Points;

        //Sprites
        Texture2D standSprite;
        Texture2D walkSprite;
        Texture2D deadSprite;
        Texture2D winSprite;
        Texture2D jumpSprite;
        Texture2D spinSprite;

        // Powerups
        public List<PowerUp> PowerupList;
        /// <summary>
        /// Its sign flips every 100 ms while invulnerable, and Draw skips the sprite while it is
        /// negative, which produces the blink.
        /// </summary>
        int blinkVal = 1;
        public bool BlinkingFromDeath;
        /// <summary>
        /// Multiplies the draw colour: 0.5 during the invulnerability power-up and 1 otherwise.
        /// </summary>
        float drawAlpha = 1;

        // Achievements
        public AchievementBooleans AchBool = new AchievementBooleans();

        //Environmental Properties
        bool isOnGround;

        // Variables
        float movement;
        bool isJumping;
        bool wasJumping;
        float jumpTime;

        //Deading
        public bool IsDead;
        /// <summary>
        /// ActivatePowerUp counts a press only when the New state is down and the Old state is up;
        /// this class never assigns the Old fields, so they hold whatever was last set from
        /// outside.
        /// </summary>
        public GamePadState NewGamePadState;
        public KeyboardState NewKeyboardState;
        public GamePadState OldGamePadState;
        public KeyboardState OldKeyboardState;
        /// <summary>
        /// Set to the active power-up's POWERUPTIME on every frame it runs, and back to 0 when the
        /// power-up is cleared or on Reset.
        /// </summary>
        public int PowerupTimer;
        public bool HasStoppdTime;
        public bool IsInvulnurable;
        /// <summary>
        /// True after landing on a tile from above and false after hitting a tile from below;
        /// ApplyPhysics runs DoJump only while it is true.
        /// </summary>
        public bool canJump { get; set; }
        /// <summary>
        /// Millisecond counters: blinktime drives blink toggling and spinTime limits the spin to
        /// 2000 ms.
        /// </summary>
        int blinktime;
        int spinTime;
        public Vector2 ResetPosition;
        public PowerUp.PowerUpType? PreviousPowerUpType;
        bool canSpin;
        int BlinkingFromDeathTime;
        public bool IsDying;
        public bool HasWon;
        public int CoinCount;
        public int DeathCount;
        public bool IsStuckInBubble;
        public bool IsUnderwater;
        /// <summary>
        /// Fall tracking for the fall achievement: the start is taken when the player leaves the
        /// ground without a jump in progress, and the end on landing.
        /// </summary>
        bool HasStartedFalling;
        Vector2 StartFallPosition;
        Vector2 EndFallPosition;
        float DistanceFallen;

        //Particles
        List<Particle> ParticleList = new List<Particle>();

        public ALevel Level { get { return level; } }
        public bool IsAlive { get { return isAlive; } }

        public Vector2 Position { get { return position; } set { position = value; } }

        public Vector2 Velocity { get { return velocity; } set { velocity = value; } }

        public bool IsOnGround
        {
            get { return isOnGround; }
        }

        public Rectangle BoundingRectangle
        {
            get
            {
                // Built from the current animation's frame size, so swapping sprites also changes
                // the collision box.
                return GameAssets.GetRectangleFromAnimation(myAnimation, position);
            }
        }

        /// <summary>
        /// Order matters here: IsUnderwater must be set before LoadContent picks the jump sprite,
        /// the *CONST fields must be taken after the underwater scaling because Reset restores from
        /// them, and PowerupList must exist before Reset reads its Count.
        /// </summary>
        public Player(ALevel level, Vector2 startPos, bool underwater)
        {
            //Makes an object of the level the player is playing
            this.level = level;

            IsUnderwater = underwater;

            // Underwater example: MaxMoveSpeed 2000 becomes 1000, MaxFallSpeed 600 becomes 75,
            // JumpLaunchVelocity -4000 becomes -1000 and MaxJumpTime 0.4 becomes 1.6 seconds,
            // giving slower and floatier movement.
            if (IsUnderwater)
            {
                MaxMoveSpeed /= 2;
                MoveAcceleration /= 2;
                MaxFallSpeed /= 8;
                JumpLaunchVelocity /= 4;
                MaxJumpTime *= 4;
            }

            MAXMOVESPEEDCONST = MaxMoveSpeed * 2;
            MAXMOVEACCELCONST = MoveAcceleration * 2;
            MAXJUMPTIMECONST = MaxJumpTime * 2;

            //Calls Method to setup the player
            LoadContent(startPos);

            //Makes a new Powerup List
            PowerupList = new List<PowerUp>();

            //Calls Method to Reset the steps and viur back to normal
            Reset(startPos);

            // Reset above has already set Position to startPos, replacing the raised position
            // LoadContent computed; ResetPosition keeps that same point as a public value.
            ResetPosition = startPos;

            // Makes the sounds objects
            powerupUseSound = GameAssets.LoadSoundEffect("powerupUse");
            jumpSound = GameAssets.LoadSoundEffect("jump");
        }

        // Loads the required content
        public void LoadContent(Vector2 startPos)
        {
            // Sprites
            standSprite = GameAssets.LoadSprite("Player/standsprite");
            walkSprite = GameAssets.LoadSprite("Player/walksprite");
            deadSprite = GameAssets.LoadSprite("Player/deadSprite");
            winSprite = GameAssets.LoadSprite("Player/playerWin");
            // Underwater, the swim sprite takes the jump sprite's place, so every airborne frame
            // shows swimming.
            if (IsUnderwater)
            {
                jumpSprite = GameAssets.LoadSprite("Player/swimsprite");
            }
            else
            {
                jumpSprite = GameAssets.LoadSprite("Player/jumpSprite");
            }
            spinSprite = GameAssets.LoadSprite("Player/playerSpin");

            sprite = walkSprite;
            // Animation
            myAnimation = new Animation(sprite, 3, 6.0f);


            // Places the sprite's bottom one unit above startPos.Y; e.g. startPos.Y 500 and a
            // sprite height of 64 give Y 435.
            position = new Vector2(startPos.X, startPos.Y - sprite.Height - 1);
        }

        //Resets the physics to it is back to the original setup and any powerup timers are back to normal
        public void Reset(Vector2 position)
        {
            Position = position;
            Velocity = Vector2.Zero;
            previousBottom = 0;
            IsDead = false;
            IsActive = true;
            IsDying = false;

            // Only the first power-up is considered. If it was activated it is marked used, so on
            // the next frame UsePowerUp takes its used branch, restores the base values and clears
            // the list.
            if (PowerupList.Count > 0)
            {
                if (PowerupList[0].IsActivated == true)
                {
                    PowerupList[0].IsUsed = true;
                }
            }

            PowerupTimer = 0;

            // Halving the doubled values restores base movement, undoing FastRun and HighJump.
            MaxMoveSpeed = MAXMOVESPEEDCONST / 2;
            MoveAcceleration = MAXMOVEACCELCONST / 2;
            MaxJumpTime = MAXJUMPTIMECONST / 2;

            HasStoppdTime = false;
            IsStuckInBubble = false;

            // Clearing fall tracking keeps a start point taken before the reset from being
            // measured at the next landing.
            HasStartedFalling = false;
            EndFallPosition = Vector2.Zero;
            StartFallPosition = Vector2.Zero;
            DistanceFallen = 0;
        }

        /// <summary>
        /// Input and power-ups run before physics so that this frame's movement and jump flags are
        /// used. movement and isJumping are cleared afterwards, so a key must be held every frame
        /// to keep acting.
        /// </summary>
        public void Update(GameTime gameTime)
        {

            // Get Gamepad state
            NewGamePadState = GamePad.GetState(MenuScreen.activeControllerIndex);
            NewKeyboardState = Keyboard.GetState();

            KeepPlayerInBounds(gameTime);

            if (IsUnderwater)
            {
                // Works out if the player is in the water
                Underwater(gameTime);
            }

            // While the player is caught in a bubble, input stops and the dead sprite plays;
            // physics still runs, but without collisions.
            if (IsStuckInBubble == true)
            {
                IsActive = false;
                if (sprite != deadSprite)
                {
                    sprite = deadSprite;
                    myAnimation = new Animation(sprite, 3, 6.0f);
                }
                myAnimation.Update(gameTime);
            }

            if (IsActive)
            {
                GetInput(gameTime);
                ActivatePowerUp(gameTime);
            }

            ApplyPhysics(gameTime);

            // Once the player is dead or dying, the next frame skips input and power-ups.
            if (IsDead || IsDying)
            {
                IsActive = false;
            }
            // Reset Variables
            movement = 0.0f;
            isJumping = false;

            // Post-death invulnerability lasts until more than 600 ms have built up, e.g. 38
            // frames of 16 ms (608 ms).
            if (BlinkingFromDeath)
            {
                BlinkingFromDeathTime += gameTime.ElapsedGameTime.Milliseconds;
                IsInvulnurable = true;

                if (BlinkingFromDeathTime > 600)
                {
                    BlinkingFromDeath = false;
                    BlinkingFromDeathTime = 0;
                    IsInvulnurable = false;
                }
            }

            if (IsDying)
            {
                IsActive = false;
                if (sprite != deadSprite)
                {
                    sprite = deadSprite;
                    myAnimation = new Animation(sprite, 3, 6.0f);
                }
                myAnimation.Update(gameTime);
            }

            // Checked after IsDying, so if both are set the win sprite is the one shown this
            // frame.
            if (HasWon)
            {
                IsActive = false;
                if (sprite != winSprite)
                {
                    sprite = winSprite;
                    myAnimation = new Animation(sprite, 3, 6.0f);
                }
                myAnimation.Update(gameTime);
            }

            // Moonwalk achievement starts the spin
            if (AchBool.MoonwalkTime >= 4000 && AchBool.IsMoonwalking == false)
            {
                // Triggered once MoonwalkTime, which HandleCollisions builds up while the player
                // walks against a conveyor, reaches 4000 ms; IsMoonwalking stays true afterwards,
                // so the spin does not retrigger.
                AchBool.IsMoonwalking = true;
                spinTime = 0;
                canSpin = true;
            }

            // The spin lasts while spinTime is under 2000 ms; during it GetInput shows the spin
            // sprite instead of the walk, stand or jump sprite.
            if (spinTime < 2000 && canSpin == true)
            {
                spinTime += gameTime.ElapsedGameTime.Milliseconds;
            }
            else
            {
                canSpin = false;
            }

            // Sets the shock-walk flag once ShockWalkTime reaches 1000 ms of moving on shock
            // platforms.
            if (AchBool.ShockWalkTime >= 1000 && AchBool.IsWalkingThroughSchok == false)
            {
                AchBool.IsWalkingThroughSchok = true;
            }
        }

        /// <summary>
        /// Clamps X to the range 0 through 1280 minus the current frame width; e.g. a 64-wide frame
        /// allows X up to 1216. Y is not limited.
        /// </summary>
        private void KeepPlayerInBounds(GameTime gameTime)
        {
            // If he is too far left
            if (position.X < 0)
            {
                // Bring him back to the screen
                position.X = 0;
            }

            // If he is too far right
            if (position.X > 1280 - myAnimation.GetFrameWidth())
            {
                // Bring him back to the screen
                position.X = 1280 - myAnimation.GetFrameWidth();
            }
        }

        /// <summary>
        /// One bubble is added per frame until 10 exist, each starting 5 units below the top centre
        /// of the bounds; dispersed bubbles restart at the player's current place, so the stream
        /// follows the player.
        /// </summary>
        private void Underwater(GameTime gameTime)
        {
            //Creates a new particle in the middle of the boundary if there is less than 10 on screen
            if (ParticleList.Count < 10)
            {
                ParticleList.Add(new Particle(new Vector2(BoundingRectangle.Center.X, BoundingRectangle.Top + 5), GameAssets.LoadSprite("Particles/bubble"), .7f));
            }

            //Updates the particles and resets them once they have dispersed
            for (int i = 0; i < ParticleList.Count; i++)
            {
                ParticleList[i].Update(gameTime);
                ParticleList[i].Update(gameTime);

                if (ParticleList[i].isDispersed == true)
                {
                    ParticleList[i].Reset(new Vector2(BoundingRectangle.Center.X, BoundingRectangle.Top + 5));
                }
            }
        }

        /// <summary>
        /// Since &amp;&amp; binds tighter than ||, a press is either RightShoulder newly down on
        /// the gamepad or S newly down on the keyboard. Only the first list entry is activated, and
        /// once activated UsePowerUp runs every frame until that entry is marked used.
        /// </summary>
        private void ActivatePowerUp(GameTime gameTime)
        {
            if (PowerupList.Count > 0)
            {
                if (NewGamePadState.IsButtonDown(Buttons.RightShoulder) &&
               OldGamePadState.IsButtonUp(Buttons.RightShoulder) || NewKeyboardState.IsKeyDown(Keys.S)
               && !OldKeyboardState.IsKeyDown(Keys.S))
                {
                    powerupUseSound.Play();
                    PowerupList[0].IsActivated = true;
                    AchBool.UsedNoPowerups = false;
                }

                if (PowerupList[0].IsActivated == true)
                {
                    UsePowerUp(gameTime);
                }
            }

            // Blinking covers both the invulnerability power-up and post-death invulnerability;
            // otherwise the counter resets and the sprite stays visible.
            if (IsInvulnurable == true)
            {
                Blink(gameTime);
            }
            else
            {
                blinktime = 0;
                blinkVal = 1;
            }
        }

        /// <summary>
        /// Toggles after more than 100 ms, e.g. with 16 ms frames it flips every 7th frame (112
        /// ms).
        /// </summary>
        private void Blink(GameTime gameTime)
        {
            blinktime += gameTime.ElapsedGameTime.Milliseconds;
            if (blinktime > 100)
            {
                blinkVal = -blinkVal;
                blinktime = 0;
            }
        }

        /// <summary>
        /// While the power-up is not used, its effect is reapplied every frame. Once IsUsed is
        /// true, every effect is undone whatever the type, the list is emptied and the timer is
        /// zeroed.
        /// </summary>
        private void UsePowerUp(GameTime gameTime)
        {
            PowerupTimer = PowerupList[0].POWERUPTIME;

            if (PowerupList[0].IsUsed == false)
            {
                if (PowerupList[0].POWERUP_TYPE == PowerUp.PowerUpType.FastRun)
                {
                    // FastRun raises speed and acceleration to the doubled values, e.g. 2000 to
                    // 4000 and 14000 to 28000 on land.
                    MaxMoveSpeed = MAXMOVESPEEDCONST;
                    MoveAcceleration = MAXMOVEACCELCONST;
                }

                if (PowerupList[0].POWERUP_TYPE == PowerUp.PowerUpType.HighJump)
                {
                    // HighJump doubles how long a held jump keeps lifting, from 0.4 to 0.8 seconds
                    // on land.
                    MaxJumpTime = MAXJUMPTIMECONST;
                }

                if (PowerupList[0].POWERUP_TYPE == PowerUp.PowerUpType.TimeStop)
                {
                    HasStoppdTime = true;
                }

                if (PowerupList[0].POWERUP_TYPE == PowerUp.PowerUpType.Invulnurable)
                {
                    IsInvulnurable = true;
                    drawAlpha = .5f;
                }

                // Recorded on each frame the power-up is in effect, and kept after the list is
                // cleared.
                PreviousPowerUpType = PowerupList[0].POWERUP_TYPE;
            }
            else
            {
                MaxMoveSpeed = MAXMOVESPEEDCONST / 2;
                MoveAcceleration = MAXMOVEACCELCONST / 2;
                MaxJumpTime = MAXJUMPTIMECONST / 2;

                HasStoppdTime = false;
                IsInvulnurable = false;
                blinkVal = 1;
                drawAlpha = 1;

                PowerupList.Clear();
                PowerupTimer = 0;
            }

        }

        //Handle peoples input
        private void GetInput(GameTime gameTime)
        {
            // Get analog horizontal movement
            movement = NewGamePadState.ThumbSticks.Left.X * MoveStickScale;

            // Ignore small movements
            if (Math.Abs(movement) < 0.5f)
                movement = 0.0f;

            // Move player left and right
            if (NewGamePadState.IsButtonDown(Buttons.DPadLeft) || NewGamePadState.IsButtonDown(Buttons.LeftThumbstickLeft) || NewKeyboardState.IsKeyDown(Keys.Left) || NewKeyboardState.IsKeyDown(Keys.A))
            {
                // An analog value below 0.5 in size is dropped, so 0.3 becomes 0 while 0.7 stays
                // 0.7; a digital left then overrides it with -1. Because left is tested first,
                // holding left and right together moves left.
                movement = -1;
                if (canSpin == false)
                {
                    if (IsOnGround == true)
                    {
                        // An Animation is rebuilt only when the sprite changes, so frames keep
                        // advancing while the same action continues.
                        if (sprite != walkSprite)
                        {
                            sprite = walkSprite;
                            myAnimation = new Animation(sprite, 3, 6.0f);
                        }
                        myAnimation.Update(gameTime);
                    }
                    else
                    {
                        if (sprite != jumpSprite)
                        {
                            sprite = jumpSprite;
                            myAnimation = new Animation(sprite, 3, 6.0f);
                        }
                        myAnimation.Update(gameTime);
                    }
                }
            }
            else if (NewGamePadState.IsButtonDown(Buttons.DPadRight) || NewKeyboardState.IsKeyDown(Keys.Right) || NewGamePadState.IsButtonDown(Buttons.LeftThumbstickRight) || NewKeyboardState.IsKeyDown(Keys.D))
            {
                movement = 1;
                if (canSpin == false)
                {
                    if (IsOnGround == true)
                    {
                        if (sprite != walkSprite)
                        {
                            sprite = walkSprite;
                            myAnimation = new Animation(sprite, 3, 6.0f);
                        }
                        myAnimation.Update(gameTime);
                    }
                    else
                    {
                        if (sprite != jumpSprite)
                        {
                            sprite = jumpSprite;
                            myAnimation = new Animation(sprite, 3, 6.0f);
                        }
                        myAnimation.Update(gameTime);
                    }
                }
            }
            else if (canSpin == false)
            {
                // With no direction held, the stand sprite shows on the ground and the jump sprite
                // in the air.
                if (IsOnGround == true)
                {
                    if (sprite != standSprite)
                    {
                        sprite = standSprite;
                        myAnimation = new Animation(sprite, 3, 6.0f);
                    }
                    myAnimation.Update(gameTime);
                }
                else
                {
                    if (sprite != jumpSprite)
                    {
                        sprite = jumpSprite;
                        myAnimation = new Animation(sprite, 3, 6.0f);
                    }
                    myAnimation.Update(gameTime);
                }
            }

            // Check if the player wants to jump.
            isJumping = NewGamePadState.IsButtonDown(JumpButton) || NewKeyboardState.IsKeyDown(Keys.Space) || NewKeyboardState.IsKeyDown(Keys.Up) || NewKeyboardState.IsKeyDown(Keys.W);

            // isJumping is true for every frame a jump key is held, and DoJump uses wasJumping so
            // that only a new press starts a jump. The spin is applied last so it overrides the
            // other sprites, with its own frame count and rate.
            if (canSpin == true)
            {
                if (sprite != spinSprite)
                {
                    sprite = spinSprite;
                    myAnimation = new Animation(sprite, 4, 36.0f);
                }
                myAnimation.Update(gameTime);
            }
        }

        //Perform physics
        public void ApplyPhysics(GameTime gameTime)
        {
            // Order within the step: horizontal acceleration and gravity, the optional jump, drag,
            // speed clamp, movement, rounding, collisions, then zeroing of blocked axes and fall
            // tracking.
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            Vector2 previousPosition = Position;

            // Base velocity is a combination of horizontal movement control and
            // acceleration downward due to gravity.
            velocity.X += movement * MoveAcceleration * elapsed;
            // Gravity adds 3500 per second, about 58.3 per 60th-of-a-second frame, and the result
            // is held within plus or minus MaxFallSpeed, so falling tops out at 600 on land and 75
            // underwater.
            velocity.Y = MathHelper.Clamp(velocity.Y + GravityAcceleration * elapsed, -MaxFallSpeed, MaxFallSpeed);

            if (canJump == true)
            {
                // DoJump may replace the vertical velocity outright, so a jump's upward speed is
                // not held by the fall clamp above.
                velocity.Y = DoJump(velocity.Y, gameTime);
            }

            if (IsOnGround)
            {
                // Example on land at 1/60 s, starting from rest with movement 1: X gains 14000/60,
                // about 233.3, and ground drag leaves 112. Repeated over frames, the speed settles
                // where v = 0.48(v + 233.3), about 215, well under MaxMoveSpeed.
                velocity.X *= GroundDragFactor;
            }
            else
            {
                velocity.X *= AirDragFactor;
            }

            // Clamp velocity to the horizontal max move speed.
            velocity.X = MathHelper.Clamp(velocity.X, -MaxMoveSpeed, MaxMoveSpeed);

            // Apply velocity.
            Position += velocity * elapsed;
            // Positions are rounded to whole units, so a per-frame step under half a unit is lost
            // and, through the checks below, also zeroes that velocity component.
            Position = new Vector2((float)Math.Round(Position.X), (float)Math.Round(Position.Y));

            // If the player is now colliding with the level, separate them.
            if (IsDead == false && IsDying == false && IsStuckInBubble == false)
            {
                // Collisions are skipped while dead, dying or bubbled, so the player then falls
                // through tiles.
                HandleCollisions(gameTime);
            }

            // If the collision stopped us from moving, reset the velocity to zero.
            if (Position.X == previousPosition.X)
                velocity.X = 0;

            // An axis whose position did not change after rounding and collision has its velocity
            // zeroed, which stops the player after landing or after hitting a wall.
            if (Position.Y == previousPosition.Y)
                velocity.Y = 0;

            // Runs after collisions so that isOnGround reflects this frame.
            GetJumpDistance(gameTime);
        }

        /// <summary>
        /// Y grows downward, so DistanceFallen is the landing Y minus the start Y, positive for a
        /// drop. It is converted with GameAssets.GetFeet and compared with GetFeet(3062.4f), and
        /// the achievement counts only out of water and when not dead.
        /// </summary>
        private void GetJumpDistance(GameTime gameTime)
        {
            // A jumpTime of 0 while airborne means no lift is in progress: the player walked off a
            // ledge, or a jump has finished or been released.
            if (IsOnGround == false && jumpTime == 0 && HasStartedFalling == false)
            {
                StartFallPosition = Position;
                HasStartedFalling = true;
            }

            if (IsOnGround == true && HasStartedFalling == true)
            {
                if (IsDead == false)
                {
                    EndFallPosition = position;
                    DistanceFallen = EndFallPosition.Y - StartFallPosition.Y;

                    DistanceFallen = GameAssets.GetFeet(DistanceFallen);

                    if (DistanceFallen >= GameAssets.GetFeet(3062.4f) && IsUnderwater == false)
                    {
                        AchBool.SurvivedFall = true;
                    }
                }
                HasStartedFalling = false;
            }
        }

        //Jump height calculation method for the player
        private float DoJump(float velocityY, GameTime gameTime)
        {
            // A jump starts only on a new press while on the ground and continues while jumpTime
            // is positive; the first frame plays the sound and counts the jump. Velocity is
            // JumpLaunchVelocity × (1 − (t/MaxJumpTime)^0.14). On land at t ≈ 0.0167 this is about
            // −1436, at t = 0.2 about −368, and at t = MaxJumpTime 0, after which jumpTime resets
            // and gravity takes over.
            if (isJumping)
            {
                // Holding jump also resets the conveyor moonwalk time.
                AchBool.MoonwalkTime = 0;
                if ((!wasJumping && IsOnGround) || jumpTime > 0.0f)
                {
                    if (jumpTime == 0.0f)
                    {
                        AchBool.NumberofJumps++;
                        jumpSound.Play();
                    }
                    jumpTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                }

                if (0.0f < jumpTime && jumpTime <= MaxJumpTime)
                {
                    velocityY = JumpLaunchVelocity * (1.0f - (float)Math.Pow(jumpTime / MaxJumpTime, JumpControlPower));
                }
                else
                {
                    jumpTime = 0.0f;
                }
            }
            else
            {
                // Releasing the key resets jumpTime, so a short press gives a short jump and a new
                // jump needs a fresh landing.
                jumpTime = 0.0f;
            }
            // wasJumping updates only when DoJump runs, that is, while canJump is true.
            wasJumping = isJumping;

            return velocityY;
        }

        //Move palyer away from colliding object
        private void HandleCollisions(GameTime gameTime)
        {
            // Tiles are 32 units square. Bounds of Left 40, Right 72, Top 100 and Bottom 164 give
            // columns 1 to 2 and rows 3 to 5. The -1 after Ceiling keeps an edge lying exactly on
            // a boundary, such as Right 64, from reaching into the next tile.
            int leftTile;
            int rightTile;
            int topTile;
            int bottomTile;

            Rectangle bounds = BoundingRectangle;
            leftTile = (int)Math.Floor((float)bounds.Left / 32);
            rightTile = (int)Math.Ceiling(((float)bounds.Right / 32)) - 1;
            topTile = (int)Math.Floor((float)bounds.Top / 32);
            bottomTile = (int)Math.Ceiling(((float)bounds.Bottom / 32)) - 1;

            // Ground contact, breakable state and landing effects are recomputed from scratch on
            // each pass. Breakable platforms on screen are disarmed first, so only one stood on
            // this frame keeps CanStartBreaking.
            isOnGround = false;

            foreach (Platform p in Level.PlatFormList)
            {
                if (p.isOnScreen == true)
                {
                    if (p.IsBreakable == true)
                    {
                        p.CanStartBreaking = false;
                    }
                }
            }

            // For each potentially colliding tile,
            for (int y = topTile; y <= bottomTile; ++y)
            {
                for (int x = leftTile; x <= rightTile; ++x)
                {
                    // If this tile is collidable,
                    Platform.TileCollision collision = Level.GetCollision(x, y, bounds);
                    Platform platformTile = level.GetPlatformAtPosition(x, y);
                    if (collision != Platform.TileCollision.Passable)
                    {

                        // Determine collision depth (with direction) and magnitude.
                        Rectangle tileBounds = Level.GetBounds(x, y);
                        Platform.FloatType tileType = Level.GetPlatformFloatType(x, y, bounds);
                        Vector2 depth = RectangleExtensions.GetIntersectionDepth(bounds, tileBounds);

                        if (depth != Vector2.Zero)
                        {
                            float absDepthX = Math.Abs(depth.X);
                            float absDepthY = Math.Abs(depth.Y);

                            // Resolve the collision along the shallow axis.
                            if (absDepthY < absDepthX || collision == Platform.TileCollision.Platform)
                            {
                                // If we crossed the top of a tile, we are on the ground.
                                if (previousBottom <= tileBounds.Top)
                                {
                                    // Vertical resolution covers shallow vertical overlaps and
                                    // every Platform-type tile. Ground is set only when last
                                    // frame's bottom was at or above the tile top, meaning the
                                    // player arrived from above.
                                    isOnGround = true;
                                    if (platformTile.IsSwitch == true)
                                    {
                                        // Standing on a switch tile activates it.
                                        platformTile.IsActivated = true;
                                    }

                                    if (platformTile.IsBreakable == true && HasStoppdTime == false)
                                    {
                                        platformTile.CanStartBreaking = true;
                                    }

                                    // Landing on a fire tile starts dying unless the player is
                                    // invulnerable, already dying or has won.
                                    if (platformTile.IsOnFire == true && IsInvulnurable == false && IsDying == false && HasWon == false)
                                    {
                                        IsDying = true;
                                    }

                                    if (tileType == Platform.FloatType.Horizontal && HasStoppdTime == false)
                                    {
                                        // Horizontal floating tiles carry the player by
                                        // TileFloatSpeed per frame, not scaled by elapsed time,
                                        // and not while time is stopped.
                                        position = new Vector2(position.X + platformTile.TileFloatSpeed, position.Y);
                                    }

                                    if (tileType == Platform.FloatType.Conveyer)
                                    {
                                        if (HasStoppdTime == false)
                                        {
                                            position.X += platformTile.TileFloatSpeed;
                                        }
                                        if(HasStoppdTime == false)
                                        {
                                            // Moonwalk time counts milliseconds only while the
                                            // player moves against the conveyor's direction.
                                            // Standing still, moving with the conveyor or standing
                                            // on non-conveyor ground resets it, and Update checks
                                            // the total against 4000.
                                            if(Math.Sign(movement) != 0 && AchBool.IsMoonwalking == false)
                                            {
                                                if(Math.Sign(platformTile.TileFloatSpeed) != Math.Sign(movement))
                                                {
                                                    AchBool.MoonwalkTime += gameTime.ElapsedGameTime.Milliseconds;
                                                }
                                                else
                                                {
                                                    AchBool.MoonwalkTime = 0;
                                                }
                                            }
                                            else
                                            {
                                                AchBool.MoonwalkTime = 0;
                                            }
                                        }
                                        
                                    }
                                    else
                                    {
                                        AchBool.MoonwalkTime = 0;
                                    }

                                    // Achievement Test for walking on shock platforms
                                    if(platformTile.GetType() == typeof(ShockPlatform))
                                    {
                                        if (platformTile.GetType() == typeof(ShockPlatform))
                                        {
                                            if (Math.Sign(movement) != 0 && AchBool.IsWalkingThroughSchok == false)
                                            {
                                                // ShockWalkTime builds up while the player moves on
                                                // a shock platform; Update sets the flag at 1000 ms.
                                                AchBool.ShockWalkTime += gameTime.ElapsedGameTime.Milliseconds;
                                            }
                                            else
                                            {
                                                AchBool.ShockWalkTime = 0;
                                            }
                                        }
                                        else
                                        {
                                            AchBool.ShockWalkTime = 0;
                                        }

                                        int shockOffset = 18;
                                        // Death needs more than 18 units of horizontal overlap
                                        // with the shock tile, so standing mostly on a
                                        // neighbouring tile is survivable. Invulnerability,
                                        // stopped time, dying and winning each prevent it.
                                        if(Rectangle.Intersect(platformTile.TileBoundingRect, BoundingRectangle).Width > shockOffset && IsInvulnurable == false && HasStoppdTime == false && IsDying == false && HasWon == false)
                                        {
                                            IsDying = true;
                                        }
                                    }
                                    else
                                    {
                                        AchBool.ShockWalkTime = 0;
                                    }
                                }

                                // Ignore platforms, unless we are on the ground.
                                if ((collision == Platform.TileCollision.Impassable) || IsOnGround)
                                {
                                    // Platform tiles push only when the player is already grounded
                                    // in this pass, so they can be jumped through from below. If
                                    // the position's Y lies below the tile's top, the tile was hit
                                    // from beneath and the jump is cut by clearing canJump and
                                    // jumpTime; otherwise landing re-enables jumping.
                                    if (Position.Y > tileBounds.Y)
                                    {
                                        canJump = false;
                                        jumpTime = 0;
                                    }
                                    else
                                    {
                                        canJump = true;
                                    }
                                    // Resolve the collision along the Y axis.
                                    Position = new Vector2(Position.X, Position.Y + depth.Y);

                                    // Perform further collisions with the new bounds.
                                    bounds = BoundingRectangle;
                                }
                            }
                            else if (collision == Platform.TileCollision.Impassable) // Ignore platforms.
                            {
                                // Resolve the collision along the X axis.
                                Position = new Vector2(Position.X + depth.X, Position.Y);

                                // Perform further collisions with the new bounds.
                                bounds = BoundingRectangle;
                            }
                        }
                    }
                }
            }

            // Save the new bounds bottom.
            previousBottom = bounds.Bottom;
        }

        // Draws the player
        public void Draw(SpriteBatch spriteBatch)
        {
            // Flip sprites to face their direction of moving
            if (Velocity.X > 0)
            {
                // Facing changes only while moving; at zero horizontal speed the last flip is
                // kept.
                flip = SpriteEffects.None;
            }
            else if (Velocity.X < 0)
            {
                flip = SpriteEffects.FlipHorizontally;
            }

            //Blinks if the player is invulnurable and is not
            if (blinkVal > 0)
            {
                // Skipped while blinkVal is negative; drawAlpha scales White to give the
                // half-transparent invulnerability look.
                spriteBatch.Draw(sprite, Position, myAnimation.GetSourceRectangle(), Color.White * drawAlpha, 0, Vector2.Zero, 1.0f, flip, 0);
            }


            //Draws the particles if the player is underwater
            if (IsUnderwater)
            {
                // Bubbles are drawn even while blinking hides the player sprite.
                foreach (Particle p in ParticleList)
                {
                    p.Draw(spriteBatch);
                }
            }
        }
    }
}
