#region File Description
//-----------------------------------------------------------------------------
// PlayerGameAsset.cs
//-----------------------------------------------------------------------------
#endregion

namespace The7Strains
{
    #region Using Directives
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using FarseerGames.FarseerPhysics;
    using FarseerGames.FarseerPhysics.Mathematics;
    using FarseerGames.FarseerPhysics.Dynamics;
    using FarseerGames.FarseerPhysics.Collisions;
    using FarseerGames.FarseerPhysics.Factories;
    #endregion

    /// <summary>
    /// This class represents a Player Game Asset.
    /// </summary>
    public class PlayerGameAsset : GameAsset
    {
        #region Player information

        /// <summary>
        /// Gets the Player's Gamertag.
        /// </summary>
        /// <value>The Player's Gamertag.</value>
        public string Gamertag { get; set; }

        /// <summary>
        /// Gets the Player's index.
        /// </summary>
        /// <value>The Player's index.</value>
        public PlayerIndex PlayerIndex { get; set; }

        /// <summary>
        /// Gets the Player's color index.
        /// </summary>
        /// <value>The Player's color index.</value>
        public int ColorIndex { get; set; }

        /// <summary>
        /// Gets the Player's font color.
        /// </summary>
        /// <value>The Player's font color.</value>
        public Color FontColor { get; set; }

        /// <summary>
        /// Gets the Player's texture asset.
        /// </summary>
        /// <value>The Player's texture asset.</value>
        public Texture2D PlayerTexture { get; set; }

        /// <summary>
        /// Gets the Player index texture that is displayed when a new player joins the game.
        /// </summary>
        /// <value>The Player index texture.</value>
        public Texture2D PlayerIndexTexture { get; set; }

        /// <summary>
        /// Gets the Player crosshair texture that is displayed when the player "throws" their rock.
        /// </summary>
        /// <value>The Player crosshair texture.</value>
        public Texture2D Crosshair { get; set; }

        /// <summary>
        /// Gets the star texture that hovers over the Player's head when the player is Stunned.
        /// </summary>
        /// <value>The star's texture.</value>
        public Texture2D StarTexture { get; set; }

        /// <summary>
        /// Gets the infected texture that is displayed when the Player becomes infected.
        /// </summary>
        /// <value>The infected texture.</value>
        public Texture2D InfectedTexture { get; set; }

        /// <summary>
        /// Gets the dead texture that is displayed when the Player has died.
        /// </summary>
        /// <value>The dead texture.</value>
        public Texture2D DeadTexture { get; set; }

        /// <summary>
        /// Gets the Player's position.
        /// </summary>
        /// <value>The Player's position on the screen.</value>
        public Vector2 Position
        {
            // Position goes straight to Body, so it can only be used after GeneratePhysics has
            // created the body. This includes the DeadZone getter.
            get { return Body.Position; }
            set { Body.Position = value; }
        }

        #endregion

        #region Player Statistics

        /// <summary>
        /// Gets the Player's total health in Rocks.
        /// </summary>
        /// <value>The Player's total health in Rocks.</value>
        public int Health { get; set; }

        /// <summary>
        /// Gets the Player's current score.
        /// </summary>
        /// <value>The Player's current score.</value>
        public int StatsScore { get; set; }

        /// <summary>
        /// Gets the total number of Rocks the Player has picked up over the course of
        /// the game.
        /// </summary>
        /// <value>The total number of Rocks the Player has picked up over the course of
        /// the game.</value>
        public int StatsNumberOfRocksPickedUp { get; set; }

        /// <summary>
        /// Gets the total number of Rocks thrown that didn't hit an enemy.
        /// </summary>
        /// <value>The total number of Rocks thrown by the Player that didn't hit
        /// an enemy.</value>
        public int StatsNumberOfThrows { get; set; }

        /// <summary>
        /// Gets the total number of strains that the Player has hit.
        /// </summary>
        /// <value>The total number of strains that the Player has hit.</value>
        public int StatsNumberOfStrainsHit { get; set; }

        /// <summary>
        /// Gets the total number of strains that the Player has killed.
        /// </summary>
        /// <value>The total number of strains that the Player has killed.</value>
        public int StatsNumberOfStrainsSquashed { get; set; }

        /// <summary>
        /// Gets a value indicating whether the Player can lose health.
        /// </summary>
        /// <value>The Player vulnerable state.</value>
        public bool IsVulnerable { get; set; }

        #endregion

        #region DeadZone

        /// <summary>
        /// Gets the DeadZone.
        /// </summary>
        /// <value>The DeadZone.</value>
        public override DeadZone DeadZone
        {
            get
            {
                // The same DeadZone instance is refreshed on every read. A caller holding it sees
                // the values from the most recent read by anyone.
                deadZone.Origin = Position;
                deadZone.Radius = radius;

                return deadZone;
            }
        }

        #endregion

        #region Announcement Badges

        /// <summary>
        /// This is the color of the announcement badge.
        /// </summary>
        /// <remarks>Use the alpha channel for adding transparency.</remarks>
        private Color announcementBadgeColor = Color.White;

        #endregion
        
        #region Rock Inventory Control

        /// <summary>
        /// Gets the Player's rock inventory.
        /// </summary>
        /// <value>The Player's rock inventory.</value>
        public List<RockGameAsset> Rocks = new List<RockGameAsset>();

        #endregion

        #region Player State Control

        /// <summary>
        /// Tells whether the Player is alive or not.
        /// </summary>
        /// <remarks>Players get immediately set to "dead" when they take their 
        /// fifth hit from a strain.</remarks>
        public bool IsAlive = true;

        #endregion

        /// <summary>
        /// Constructor for the Player game asset.
        /// </summary>
        public PlayerGameAsset(GameAssetManager gameAssetManager)
            : base(gameAssetManager)
        {
            // This sets stats and loads content only. Body and Geometry stay null until
            // GeneratePhysics is called.
            Initialize();
        }

        /// <summary>
        /// Sets the initial state and loads the content for the Player game asset.
        /// </summary>
        public override void Initialize()
        {
            //Set initial values
            this.Health = 5;
            // The radius sizes the physics body, the physics geometry and the dead zone. It must
            // be set before GeneratePhysics.
            this.radius = 9.5f;
            this.speed = 200;
            // A modifier of 1 means full speed and full turn rate. Stuns lower it to 0.6 for their
            // duration.
            this.hitVelocityModifier = 1f;

            // Runs after the stats are set, because base.Initialize triggers LoadContent.
            base.Initialize();
        }

        /// <summary>
        /// Loads the art content for the Player game asset.
        /// </summary>
        public override void LoadContent()
        {
            //Load the textures
            playerInfected = gameAssetManager.Content.Load<Texture2D>("Images/Players/PlayerInfected");

            base.LoadContent();
        }

        /// <summary>
        /// Updates the Player game asset.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            //Initial vulnerability period is when the player is protected for five seconds when a game is first started
            if (!IsVulnerable)
            {
                // While IsVulnerable is false, BecomeInfected does nothing. This gives 5000 ms of
                // protection from infection.
                startupTimer += gameTime.ElapsedGameTime.Milliseconds;
                if (startupTimer >= 5000)
                {
                    startupTimer = 0;
                    IsVulnerable = true;
                }
            }

            //Tree Collision Variables
            if (hasCollidedWithTree == true)
            {
                // This is a 250 ms cooldown before another tree collision can rustle a tree.
                collidedWithTreeTimer += gameTime.ElapsedGameTime.Milliseconds;
                if (collidedWithTreeTimer >= 250)
                {
                    collidedWithTreeTimer = 0;
                    hasCollidedWithTree = false;
                }
            }

            //Rock Collision Variables
            if (hasCollidedWithRock == true)
            {
                // For 100 ms after a rock hit, safe rocks are not picked up. A player's own thrown
                // rock still is.
                collidedWithRockTimer += gameTime.ElapsedGameTime.Milliseconds;
                if (collidedWithRockTimer >= 100)  //allow for small error in rock collision detection
                {
                    collidedWithRockTimer = 0;
                    hasCollidedWithRock = false;
                }
            }

            //Controller Rumble Variables
            if (IsRumbling)
            {
                rumbleTimer += gameTime.ElapsedGameTime.Milliseconds;
                // RumbleController ignores new requests until this point stops the vibration and
                // clears IsRumbling.
                if (rumbleTimer >= rumbleDuration)
                {
                    rumbleTimer = 0;
                    IsRumbling = false;
                    GamePad.SetVibration(PlayerIndex, 0f, 0f);
                }
            }

            //Stunned state
            if (hasBeenHit)
            {
                // The stun lasts 1500 ms. Speed, turn rate and the star angle are then reset.
                hitTimer += gameTime.ElapsedGameTime.Milliseconds;
                if (hitTimer >= 1500)
                {
                    hitTimer = 0;
                    hasBeenHit = false;
                    hitVelocityModifier = 1f;
                    starRotation = 0f;
                }
                // The timer is zeroed rather than reduced, so leftover time is dropped. With 16 ms
                // frames this fires every second frame, turning the star 5 degrees about every 32
                // ms.
                starRotationTimer += gameTime.ElapsedGameTime.Milliseconds;
                if (starRotationTimer >= 20)
                {
                    starRotationTimer = 0;
                    starRotation += MathHelper.ToRadians(5);
                }
            }

            //Player infected or died announcement variables
            if (hasDied || hasBecomeInfected)
            {
                announcementBadgeTimer += gameTime.ElapsedGameTime.Milliseconds;
                // The timer is reset to 300, not 0. After the first 310 ms, any frame of 10 ms or
                // more fires a fade step.
                if (announcementBadgeTimer >= 310)  //allow for some error in timer
                {
                    announcementBadgeTimer = 300;
                    // Each step removes 5, so 255 reaches 0 in 51 steps, about 0.85 s at 60 frames
                    // per second. A is only ever set to 255 here, a multiple of 5, so it lands
                    // exactly on 0. Any other start value would wrap past 0, and the flags would
                    // never clear.
                    announcementBadgeColor.A -= 5;
                    if (announcementBadgeColor.A == 0)
                    {
                        hasDied = false;
                        hasBecomeInfected = false;
                    }
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Handles the Player game asset's input from the game asset manager.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            //If the player is alive...
            if (IsAlive)
            {
                //Get the player's state
                GamePadState gamePad = GamePad.GetState(PlayerIndex);

                //Player movement (controller and Farseer Physics)
                if (gamePad.ThumbSticks.Left != Vector2.Zero || gamePad.ThumbSticks.Right != Vector2.Zero)
                {
                    // The left stick wins when both sticks are deflected.
                    if (gamePad.ThumbSticks.Left != Vector2.Zero)
                    {
                        Body.LinearVelocity.X = gamePad.ThumbSticks.Left.X * speed * hitVelocityModifier;
                        // Stick Y is positive upward but screen Y grows downward, hence the
                        // negation. While stunned the modifier of 0.6 cuts speed 200 to 120.
                        Body.LinearVelocity.Y = -gamePad.ThumbSticks.Left.Y * speed * hitVelocityModifier;

                        //Player rotation (Farseer Physics)
                        rotation = (float)Math.Atan2(gamePad.ThumbSticks.Left.X, gamePad.ThumbSticks.Left.Y);

                        //CLerp is a circular interpolation that's better for rotation (instead of MathHelper.Lerp).
                        Body.Rotation = HelperFunctions.Clerp(Body.Rotation, rotation, 0.2f * hitVelocityModifier);
                    }
                    else
                    {
                        Body.LinearVelocity.X = gamePad.ThumbSticks.Right.X * speed * hitVelocityModifier;
                        Body.LinearVelocity.Y = -gamePad.ThumbSticks.Right.Y * speed * hitVelocityModifier;

                        //Player rotation (Farseer Physics)
                        rotation = (float)Math.Atan2(gamePad.ThumbSticks.Right.X, gamePad.ThumbSticks.Right.Y);

                        //CLerp is a circular interpolation that's better for rotation (instead of MathHelper.Lerp).
                        Body.Rotation = HelperFunctions.Clerp(Body.Rotation, rotation, 0.2f * hitVelocityModifier);
                    }
                }
                else  //if there is no movement on either the left or right thumb-sticks
                    Body.LinearVelocity = Vector2.Zero;

                //Stop the player
                if (gamePad.Buttons.A == ButtonState.Pressed || gamePad.Buttons.B == ButtonState.Pressed ||
                    gamePad.Buttons.X == ButtonState.Pressed || gamePad.Buttons.Y == ButtonState.Pressed)
                {
                    // This runs after the stick sets velocity, so holding a face button always
                    // stops the player that frame. The stick still turns the player, which lets
                    // them aim.
                    isStraightCrosshairShowing = true;
                    Body.LinearVelocity = Vector2.Zero;
                }
                else
                    isStraightCrosshairShowing = false;

                //Throw the top rock in the player's inventory
                if (Rocks.Count > 0)
                {
                    // Atan2 takes (X, Y) so that a stick pushed straight up gives 0 and a stick
                    // pushed right gives +pi/2, matching clockwise sprite rotation. Each throw
                    // sets both trigger flags, so pulling both triggers in one frame throws only
                    // one rock. First() takes the earliest rock picked up.
                    if (gamePad.Triggers.Left >= 0.875f && !isLeftTriggerPressed)
                    {
                        isRightTriggerPressed = true;
                        isLeftTriggerPressed = true;
                        RockGameAsset rock = Rocks.First();
                        rock.ThrownByPlayer = this;
                        rock.Throw(Body.Rotation, Body.Position);
                        Rocks.Remove(rock);
                        
                        //For the statistics
                        StatsNumberOfThrows += 1;
                    }
                    // The release checks only run while rocks are held. A trigger still held when
                    // a rock is picked up will not throw until it is released.
                    if (gamePad.Triggers.Left < 0.875f && isLeftTriggerPressed)
                        isLeftTriggerPressed = false;

                    // Without the flags set above, this could call First() on a list just emptied
                    // by the left trigger.
                    if (gamePad.Triggers.Right >= 0.875f && !isRightTriggerPressed)
                    {
                        isRightTriggerPressed = true;
                        isLeftTriggerPressed = true;
                        RockGameAsset rock = Rocks.First();
                        rock.ThrownByPlayer = this;
                        rock.Throw(Body.Rotation, Body.Position);
                        Rocks.Remove(rock);

                        //For the statistics
                        StatsNumberOfThrows += 1;
                    }
                    if (gamePad.Triggers.Right < 0.875f && isRightTriggerPressed)
                        isRightTriggerPressed = false;
                }

                //Ensure that the physics isn't spinning the player.
                Body.AngularVelocity = 0f;
            }
            
            base.HandleInput(input);
        }

        /// <summary>
        /// Draws the Player game asset.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            // A dead player skips these draws, but the dead badge below still shows. Both badges
            // use a bottom-centre origin, so their lower edge sits 13 px below the player's
            // centre.
            if (IsAlive)
            {
                //Draw the player
                spriteBatch.Draw(PlayerTexture, Body.Position, null, Color.White, Body.Rotation, new Vector2(10.5f, 14.5f), 1f, SpriteEffects.None, 0.1f);

                //If the Player is infected...
                if (PlayerState == PlayerState.Infected)
                    spriteBatch.Draw(playerInfected, Body.Position, null, Color.White, Body.Rotation, new Vector2(15.5f, 19.5f), 1f, SpriteEffects.None, 0.2f);

                //Draw the star texture above the player's head if the player is Stunned
                if (hasBeenHit)
                    spriteBatch.Draw(StarTexture, Body.Position, null, Color.White, starRotation, new Vector2(StarTexture.Width / 2, StarTexture.Height / 2), 0.8f, SpriteEffects.None, 0f);

                //Draw the straight crosshair to the sprite
                if (isStraightCrosshairShowing)
                    spriteBatch.Draw(Crosshair, Body.Position, null, new Color(Color.White, 0.8f), Body.Rotation, new Vector2(Crosshair.Width / 2, Crosshair.Height), 1f, SpriteEffects.None, 0f);
                
                //Draw the infected announcement badge if the Player just became infected, but hasn't died yet
                if (hasBecomeInfected && !hasDied)
                    spriteBatch.Draw(InfectedTexture, Body.Position + new Vector2(0, 13), null, announcementBadgeColor, 0f, new Vector2(InfectedTexture.Width / 2, InfectedTexture.Height), 1f, SpriteEffects.None, 0f);
            }

            //Draw the dead announcement badge if the Player just died
            if (hasDied)
                spriteBatch.Draw(DeadTexture, Body.Position + new Vector2(0, 13), null, announcementBadgeColor, 0f, new Vector2(DeadTexture.Width / 2, DeadTexture.Height), 1f, SpriteEffects.None, 0f);
            
            base.Draw(spriteBatch);
        }

        /// <summary>
        /// Generates the physics for the Player, returns true if successful; false otherwise.
        /// </summary>
        public override bool GeneratePhysics()
        {
            //If there is no instance of the physics simulator, return false.
            if (!gameAssetManager.HasPhysicsSimulator)
                return false;

            //Create the body for the player asset
            Body = BodyFactory.Instance.CreateCircleBody(gameAssetManager.PhysicsSimulator, radius, 2);

            //Create the geometry for the player asset
            Geometry = GeomFactory.Instance.CreateCircleGeom(gameAssetManager.PhysicsSimulator, Body, radius, 6, new Vector2(0, 1), 0f);
            // Other collision handlers cast Tag back to the asset, as this class does for trees,
            // rocks and players. The Tag must be the asset itself.
            Geometry.Tag = this;
            Geometry.OnCollision += new CollisionEventHandler(OnCollision);

            return base.GeneratePhysics();
        }

        #region Farseer Collision Logic

        /// <summary>
        /// Handles the Farseer Physics Collision Logic.
        /// </summary>
        /// <remarks>When objects collide with the player, we do different things 
        /// depending on the type.</remarks>
        private bool OnCollision(Geom geom1, Geom geom2, ContactList contactList)
        {
            //When the player collides with a tree and the player is moving with a velocity greater than "x", we play the "treeRustled" sound effect.
            if (geom1 == this.Geometry && geom2.Tag is TreeGameAsset && !hasCollidedWithTree)
            {
                // The larger axis component stands in for speed. A velocity of (60, 80) counts as
                // 80, not 100, so it does not rustle.
                float velocity;
                if (Math.Abs(Body.LinearVelocity.X) >= Math.Abs(Body.LinearVelocity.Y))
                    velocity = Math.Abs(Body.LinearVelocity.X);
                else
                    velocity = Math.Abs(Body.LinearVelocity.Y);

                if (velocity >= 100f)
                {
                    TreeGameAsset tree = (TreeGameAsset)geom2.Tag;
                    tree.RustleTree("TreeCollision1");
                    // This starts the 250 ms cooldown handled in Update.
                    hasCollidedWithTree = true;
                }
            }

            //When the player collides with a rock...
            if (geom1 == this.Geometry && geom2.Tag is RockGameAsset)
            {
                RockGameAsset rock = (RockGameAsset)geom2.Tag;

                //Check if the player is in the middle of a hitsplat effect OR the rock is safe
                //Check if the ThrownBy player is assigned and if it is equal to the player; if so, don't add to inventory
                if ((rock.IsSafe && !hasCollidedWithRock) || rock.ThrownByPlayer == this)
                {
                    if (Rocks.Count < gameAssetManager.GameOptions.NumberOfRocksPlayerCanHold)
                    {
                        Rocks.Add(rock);
                        gameAssetManager.AudioManager.PlaySound("PickupRock1");
                        // Held rocks are hidden rather than removed, so Dies can put them back by
                        // moving them and clearing IsHidden.
                        rock.IsHidden = true;
                    }
                }
            }

            //When the player collides with another player and the player is infected...
            if (geom1 == this.Geometry && geom2.Tag is PlayerGameAsset && PlayerState == PlayerState.Infected)
            {
                // Only an infected player spreads infection, and only when its own geometry is
                // geom1. The target's BecomeInfected still applies the target's grace period.
                PlayerGameAsset player = (PlayerGameAsset)geom2.Tag;

                //Only change the player to infected if player is "Normal"; in other words, don't re-infect players who are already infected.
                if (player.PlayerState == PlayerState.NotInfected)
                    player.BecomeInfected();
            }

            // Returning true keeps the normal physical response for every contact, including
            // pickups.
            return true;
        }

        #endregion

        #region Player Health and Infection Logic

        /// <summary>
        /// Deals with the player actually being hit by the rock, etc.
        /// </summary>
        public void HitByRock()
        {
            gameAssetManager.AudioManager.PlaySound("RockHitPlayer1");
            // This is set before any stun, so the rock that just hit is not picked up as a safe
            // rock for 100 ms.
            this.hasCollidedWithRock = true;
            // Starting from 5, the first four hits stun and the fifth kills.
            Health -= 1;

            //If the player's health is down to zero, kill the player
            if (Health <= 0)
                Dies();
            else  //Create the "hitsplat" effect - player temporarily becomes "Stunned"
            {
                hasBeenHit = true;
                hitVelocityModifier = 0.6f;
                // This is ignored if a rumble is already running.
                RumbleController(200, 1f);
            }
        }

        /// <summary>
        /// Makes the player "infected" (when game option is set to "Infect").
        /// </summary>
        public void BecomeInfected()
        {
            // During the startup grace period this does nothing, even when the option is Death.
            if (IsVulnerable)
            {
                if (gameAssetManager.GameOptions.InfectedOption == OnInfected.Strain)
                {
                    // A speed of 180 against the normal 200 is 10% slower. Nothing shown here
                    // restores it.
                    speed = 180;
                    RumbleController(200, 0.6f);
                    this.PlayerState = PlayerState.Infected;
                    hasBecomeInfected = true;
                    announcementBadgeColor.A = 255;
                    announcementBadgeTimer = 0;
                    gameAssetManager.AudioManager.PlaySound("PlayerInfected");
                    // The collision path only calls this for NotInfected players, so from there
                    // each player is added once.
                    gameAssetManager.GameOptions.InfectedPlayers.Add(this);
                }
                else
                    Dies();
            }
        }

        /// <summary>
        /// Kills the player.
        /// </summary>
        public void Dies()
        {
            // Collisions and the body are disabled first, so a dead player triggers no further
            // pickups or infections. Position stays readable for the drop below.
            Geometry.CollisionEnabled = false;
            Body.Enabled = false;
            this.IsAlive = false;

            //Drop all of the player's inventory
            if (Rocks.Count > 0)
            {
                foreach (RockGameAsset rock in Rocks)
                {
                    // Next's upper bound is exclusive, so rocks land from -30 to +29 px from the
                    // player on each axis.
                    rock.PhysicalObject.Body.Position = this.Position + new Vector2(randomNumber.Next(-30, 30), randomNumber.Next(-30, 30));
                    rock.IsHidden = false;
                }
                // The list is cleared after the loop because it cannot be modified while foreach
                // enumerates it.
                Rocks.Clear();
                gameAssetManager.AudioManager.PlaySound("DropAllRocks");
            }

            hasDied = true;
            announcementBadgeColor.A = 255;
            announcementBadgeTimer = 0;
        }

        #endregion

        #region Statistics Logic

        /// <summary>
        /// Adds points to the player's total score when they kill a strain.
        /// </summary>
        public void AddToScoreForStrainKill(int points)
        {
            this.StatsScore += points;    
        }

        /// <summary>
        /// Removes points from the player's total score if they hit 
        /// an NPC or are killed by an NPC/strain.
        /// </summary>
        public void RemoveFromScoreForStrainKill(int points)
        {
            // Nothing clamps the score, so it can go below zero.
            this.StatsScore -= points;
        }

        #endregion

        #region Controller Logic

        /// <summary>
        /// A simple method to start a rumble effect for Xbox 360 controllers.
        /// </summary>
        public void RumbleController(int duration, float intensity)
        {
            //if the rumble is already rumbling, return; otherwise creates an effect that
            //sometimes feels like the gamepad is just dead.
            if (IsRumbling)
                return;

            //initialize duration and intensity
            rumbleDuration = duration;
            // Because of the early return, the first request's duration and intensity apply until
            // Update ends the rumble.
            rumbleIntensity = intensity;

            //start the rumble and remember that it's rumbling
            GamePad.SetVibration(PlayerIndex, rumbleIntensity, rumbleIntensity);
            // Update checks this flag to time the rumble and switch the vibration off.
            IsRumbling = true;
        }

        #endregion

        #region Player mechanics

        /// <summary>
        /// The player's rotation in radians.
        /// </summary>
        private float rotation;

        /// <summary>
        /// The player's speed.
        /// </summary>
        private float speed;

        /// <summary>
        /// The player's state.
        /// </summary>
        /// <remarks>Determines if the player is a normal state or an infected state.  When
        /// the player is infected, the player becomes a danger to other players.</remarks>
        public PlayerState PlayerState;

        /// <summary>
        /// Tells whether the right trigger on the controller is pressed; is
        /// used for throwing the rock.
        /// </summary>
        private bool isRightTriggerPressed = false;

        /// <summary>
        /// Tells whether the left trigger on the controller is pressed; is
        /// used for throwing the rock.
        /// </summary>
        private bool isLeftTriggerPressed = false;

        /// <summary>
        /// Tells whether the straight crosshair is being shown; used when 
        /// the player is throwing the rock.
        /// </summary>
        private bool isStraightCrosshairShowing;

        #endregion
        
        #region Player controller rumble effect

        /// <summary>
        /// Tells whether the player's controller is rumbling.
        /// </summary>
        public bool IsRumbling;

        /// <summary>
        /// A timer for when the player's controller is rumbling.
        /// </summary>
        private int rumbleTimer;

        /// <summary>
        /// The duration of the rumble effect.
        /// </summary>
        private int rumbleDuration;

        /// <summary>
        /// Intensity of the rumble for the Xbox 360 controller.
        /// </summary>
        private float rumbleIntensity;

        #endregion

        #region Player tree mechanics and rock dropping

        /// <summary>
        /// Tells whether the player has collided with a tree.
        /// </summary>
        /// <remarks>If true, then we do not play the 'rustle tree' sound effect
        /// again.</remarks>
        private bool hasCollidedWithTree = false;

        /// <summary>
        /// A timer used when the player collides with a tree; used when we play the 
        /// 'rustle tree' sound effect.
        /// </summary>
        private int collidedWithTreeTimer = 0;

        /// <summary>
        /// Tells whether the player has collided with a rock.
        /// </summary>
        /// <remarks>Used when the player picks up a rock.</remarks>
        private bool hasCollidedWithRock = false;

        /// <summary>
        /// A timer used when the player collides with a rock; used when we allow for 
        /// 'hitsplat' collisions (we don't allow the player to pick up a rock when they
        /// are "Stunned").
        /// </summary>
        private int collidedWithRockTimer = 0;

        #endregion

        #region Player Announcements

        /// <summary>
        /// Holds a reference to the player infected texture.
        /// </summary>
        private Texture2D playerInfected;

        /// <summary>
        /// Tells whether the player has died or not.
        /// </summary>
        private bool hasDied;

        /// <summary>
        /// Tells whether the player has recently become infected or not.
        /// </summary>
        private bool hasBecomeInfected;

        /// <summary>
        /// A timer for when the die or become infected announcements are displayed.
        /// </summary>
        private int announcementBadgeTimer = 0;

        #endregion
        
        #region Collision Response Variables

        /// <summary>
        /// The player's radius.
        /// </summary>
        private float radius;

        /// <summary>
        /// Tells whether the player has been hit.
        /// </summary>
        private bool hasBeenHit;

        /// <summary>
        /// A timer for how long the player stays in the 'Stunned' state.
        /// </summary>
        private int hitTimer;

        /// <summary>
        /// Modifies the velocity for when the player is hit.
        /// </summary>
        /// <remarks>Between 0 and 1, inclusive.</remarks>
        private float hitVelocityModifier;

        #endregion

        #region Stunned State Effect

        /// <summary>
        /// A timer for the star rotation above the head when the Player is Stunned.
        /// </summary>
        private int starRotationTimer;

        /// <summary>
        /// Gives the star an initial position.
        /// </summary>
        private float starRotation;

        #endregion

        #region Player Vulnerablity (Startup) State

        /// <summary>
        /// A timer for the initial start up period of 5 seconds (player is not vulnerable).
        /// </summary>
        private int startupTimer;

        #endregion
    }
}
