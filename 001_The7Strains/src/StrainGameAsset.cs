/*
 * Runs one strain enemy, which is a physics body that StrainManager places. Update moves it
 * through its lifecycle: a rotating Puff for 5 seconds, then Alive, then Dieing once it is killed
 * or splits, then Dead. While Alive, StrainAI runs on each frame. Every 50 ms it finds the nearest
 * uninfected living player, then chases it, wanders around random points or dodges rocks by
 * writing the body's LinearVelocity and Rotation directly. Per-level stats come from
 * SetupStrainAttributes, which the constructor must call before MorphToPuff, because MorphToPuff
 * reads puffColor. Level 3 dodges rocks, level 4 splits in two, and level 7 survives several rock
 * hits and alerts other strains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;

namespace The7Strains
{
    #region StrainGameAsset
    /// <summary>
    /// Inherits texture, color, origin, deadZone, randomNumber and gameAssetManager from GameAsset
    /// and changes them on every morph.
    /// </summary>
    public class StrainGameAsset : GameAsset
    {
        #region Fields

        //references
        StrainManager strainManager;

        /// <summary>
        /// Frame size on a horizontal sprite sheet; the source rectangle for frame n starts at x =
        /// frameWidth * n.
        /// </summary>
        int frameWidth;
        int frameHeight;
        /// <summary>
        /// Set to sheet width / frameWidth - 1. The ping-pong in Update shows frames 0 to
        /// numberOfFrames - 1. Zero, as set for the puff, turns frame animation off.
        /// </summary>
        int numberOfFrames;
        int currentFrame;
        /// <summary>
        /// Milliseconds added up toward the frameSpeed delay. It goes back to 0 on each frame step,
        /// so leftover time is dropped.
        /// </summary>
        int frameTimer;
        /// <summary>
        /// Delay in ms between animation frames for each mode. A higher value animates more slowly,
        /// and SetupStrainAttributes scales it by the speed option.
        /// </summary>
        int frameSpeedForPursuit;
        int frameSpeedForWandering;
        /// <summary>
        /// Number of rock hits left before death. It is 4 for level seven and 1 for every other
        /// level.
        /// </summary>
        int health;

        /// <summary>
        /// Speed given as the magnitude of the body's LinearVelocity. SetupStrainAttributes
        /// multiplies it by the speed option.
        /// </summary>
        float wanderingSpeed;
        float pursuitSpeed;

        /// <summary>
        /// Tints for each state that the Morph methods copy into color.
        /// </summary>
        Color puffColor;
        Color strainColor;
        Color dieingColor;

        /// <summary>
        /// Limits the nearest-player scan in StrainAI to one scan every 50 ms.
        /// </summary>
        int AITimer;
        Vector2 wanderingPoint;
        /// <summary>
        /// The player position copied at the last scan. Between scans, pursuit heads for this point
        /// and not for the player's live position.
        /// </summary>
        Vector2 closestPlayer;
        
        /// <summary>
        /// Pursuit starts below pursuitDistance and stops above withdrawDistance. The temp copies
        /// hold the base values while Alert has raised them.
        /// </summary>
        float pursuitDistance;
        float tempPursuitDistance;
        float withdrawDistance;
        float tempWithdrawlDistance;

        /// <summary>
        /// The active frame delay. Pursuit, wandering and MorphToStrainDeath each overwrite it.
        /// </summary>
        int frameSpeed = 70;
        /// <summary>
        /// Used only to time the Dieing phase, as 50 * (numberOfFrames + 1) ms. The death animation
        /// itself steps at frameSpeed 60.
        /// </summary>
        int frameSpeedForDieing = 50;
        Direction frameDirection = Direction.Right;

        /// <summary>
        /// Alerted state and the ms it has lasted; Update ends it after 3500 ms.
        /// </summary>
        bool hasBeenAlerted;
        int alertTimer;

        /// <summary>
        /// escapePoint is the dodge target that level-three rock detection sets. evadeDirection,
        /// picked at random once in Initialize, chooses which side to dodge to.
        /// </summary>
        bool isInDanger;
        Vector2 escapePoint = new Vector2();
        int dangerTimer;
        Direction evadeDirection;

        /// <summary>
        /// Milliseconds of pursuit added up toward a level-four split attempt every 2000 ms.
        /// </summary>
        int level4Timer;

        //The Level Symbol When a spinning attack happens!
        Texture2D level7graphic;
        /// <summary>
        /// Overlay playback state: 5 frames of 58 px each, stepped every 75 ms.
        /// </summary>
        bool shouldShowLevel7Animation;
        int level7AnimationTimer;
        int level7CurrentFrame;

        //Surprised Strain when player comes under threat or rocks near by!
        bool isSurprised;
        /// <summary>
        /// hasShownSurprise keeps the surprise icon from showing again until wandering clears it.
        /// The fade fields lower surprisedColor's alpha.
        /// </summary>
        bool hasShownSurprise;
        int surprisedTimer;
        Color surprisedColor = Color.White;
        bool surprisedShouldFadeOff;
        int surprisedFadeOffTimer;

        //General AI State
        public AIState AIState = AIState.FindingWanderingPoint;

        //Strain State 
        public StrainState StrainState;
        /// <summary>
        /// Shared by the Puff countdown and the Dieing countdown. It goes back to 0 on each
        /// transition so that each phase times from its own start.
        /// </summary>
        int strainStateTimer;
        int strainPuffTimer;

        /// <summary>
        /// Distance to the nearest uninfected living player found at the last scan. It stays
        /// float.MaxValue when no such player exists.
        /// </summary>
        float distance = float.MaxValue;

        #endregion

        #region Properties
        public StrainLevel StrainLevel { get; set; }
        public int PointsForKill { get; set; }
        public Texture2D SurprisedStrain { get; set; }

        /// <summary>
        /// Holds the body and geometry. Position, DeadZone and every movement write go through its
        /// Body.
        /// </summary>
        public PhysicalObject PhysicalObject { get; set; }

        //Convenience Property shortcut to the Position of the PhysicalObject.Body
        public Vector2 Position
        {
            get { return PhysicalObject.Body.Position; }
            set { PhysicalObject.Body.Position = value; }
        }

        //Overriden Method to Provide the dead zone using the Frame Width and Height
        public override DeadZone DeadZone
        {
            // Rebuilds the inherited deadZone on each get. The origin is the body's current
            // position and the radius is half of the larger frame side, using integer division (a
            // 45x40 frame gives 22).
            get
            {
                // StrainAI reads the deadZone field directly, so its values are only as fresh as
                // the last time this getter ran.
                deadZone.Origin = PhysicalObject.Body.Position;
                if (frameWidth >= frameHeight)
                {
                    deadZone.Radius = frameWidth / 2;
                }
                else
                {
                    deadZone.Radius = frameHeight / 2;
                }
                return deadZone;
            }
        }
        #endregion

        #region Constructors

        //Constructor
        public StrainGameAsset(StrainManager strainManager, StrainLevel level, PhysicalObject physicalObject)
            : base(strainManager)
        {
            //Reference to manager
            this.strainManager = strainManager;
            // Level and body must be set first, because SetupStrainAttributes and MorphToPuff read
            // them.
            this.StrainLevel = level;
            this.PhysicalObject = physicalObject;
            // Must come before MorphToPuff, which copies puffColor into color.
            SetupStrainAttributes(level);
            MorphToPuff(level);

            //Initializes Strains Settings
            Initialize();
        }

        #endregion

        #region Public Methods

        //Initializes Strain Settings!
        public override void Initialize()
        {
            //Sets initial evade direction randomly!
            evadeDirection = (Direction)(randomNumber.Next(2));

            base.Initialize();
        }

        //Loads Strain Graphic!
        public override void LoadContent()
        {
            //Loads Texture2D based on StrainLevel!
            if (this.StrainLevel == StrainLevel.Seven)
            {
                // Only level seven loads the ground-pound sheet. For other levels level7graphic
                // stays unset, and Draw only reads it for level seven.
                level7graphic = gameAssetManager.Content.Load<Texture2D>
                    ("Images/Strains/Strain7GroundPound");
            }
            base.LoadContent();
        }

        //Updates Strain AI, Animations, etc
        public override void Update(GameTime gameTime)
        {

            //Puff State!
            if (this.StrainState == StrainState.Puff)
            {
                //Strain State Time in Milliseconds
                strainStateTimer += gameTime.ElapsedGameTime.Milliseconds;

                // A puff becomes a live strain after 5000 ms in total.
                if (strainStateTimer >= 5000)
                {
                    strainStateTimer = 0;
                    MorphToStrain(StrainLevel);
                }

                //Rotate the Puff!
                strainPuffTimer += gameTime.ElapsedGameTime.Milliseconds;

                // Turns 3 degrees each time more than 30 ms have built up. Leftover time is
                // dropped, so the spin rate depends a little on frame timing.
                if (strainPuffTimer > 30)
                {
                    strainPuffTimer = 0;
                    PhysicalObject.Body.Rotation += MathHelper.ToRadians(3);
                }
            }

            //Strain State Alive
            if (this.StrainState == StrainState.Alive)
            {
                StrainAI(gameTime);
                // Zeroing spin after the AI step means collisions cannot rotate the strain; its
                // facing comes only from the TurnToFace calls in StrainAI.
                PhysicalObject.Body.AngularVelocity = 0;
            }

            //Strain State Dieing
            if (this.StrainState == StrainState.Dieing)
            {
                strainStateTimer += gameTime.ElapsedGameTime.Milliseconds;

                // Example: a death sheet 300 px wide with 60 px frames gives numberOfFrames 4, so
                // the strain turns Dead after more than 250 ms.
                if (strainStateTimer > frameSpeedForDieing * (numberOfFrames + 1))
                {
                    strainStateTimer = 0;
                    this.StrainState = StrainState.Dead;
                }
            }

            //End Strain States!


            //Updates AnimationFrames for Alive State Strain
            if (this.StrainState != StrainState.Puff && this.StrainState != StrainState.Dead && numberOfFrames != 0)
            {
                frameTimer += gameTime.ElapsedGameTime.Milliseconds;

                if (frameTimer >= frameSpeed)
                {
                    frameTimer = 0;

                    //Ping Pong Animation!
                    if (frameDirection == Direction.Right)
                    {
                        currentFrame++;

                        // On overshoot it drops back to the last frame shown and turns around.
                        if (currentFrame >= numberOfFrames)
                        {
                            currentFrame = numberOfFrames - 1;
                            frameDirection = Direction.Left;
                        }
                    }
                    else
                    {
                        currentFrame--;

                        if (currentFrame < 0)
                        {
                            // Jumps to frame 1 and not 0, so frame 0 is not shown twice in a row.
                            currentFrame = 1;
                            frameDirection = Direction.Right;
                        }
                    }
                }
            }
            //End Update Animations!

            //Sets IsSurprised for One Time use.
            if (isSurprised && !hasShownSurprise)
            {
                // The surprise icon shows for 1000 ms. Fading starts at 500 ms, and at 1000 ms the
                // alpha goes back to 255 and hasShownSurprise blocks further showings.
                surprisedTimer += gameTime.ElapsedGameTime.Milliseconds;

                if (surprisedTimer >= 1000)
                {
                    surprisedTimer = 0;
                    isSurprised = false;
                    hasShownSurprise = true;
                    surprisedColor.A = 255;
                    surprisedShouldFadeOff = false;
                }

                if (!surprisedShouldFadeOff && surprisedTimer >= 500)
                {
                    surprisedShouldFadeOff = true;
                }
            }

            if (surprisedShouldFadeOff)
            {
                surprisedFadeOffTimer += gameTime.ElapsedGameTime.Milliseconds;

                // Every 25 ms the alpha drops by 12. Over the roughly 500 ms fade that is about 20
                // steps, or about 240.
                if (surprisedFadeOffTimer >= 25)
                {
                    surprisedFadeOffTimer = 0;
                    surprisedColor.A -= 12;
                }
            }

            //Returns to Normal State
            if (hasBeenAlerted)
            {
                alertTimer += gameTime.ElapsedGameTime.Milliseconds;

                // After 3500 ms the distances saved by Alert are restored.
                if (alertTimer >= 3500)
                {
                    alertTimer = 0;
                    pursuitDistance = tempPursuitDistance;
                    withdrawDistance = tempWithdrawlDistance;
                    hasBeenAlerted = false;
                }
            }

            //Level7 Animation
            if (shouldShowLevel7Animation == true)
            {
                level7AnimationTimer += gameTime.ElapsedGameTime.Milliseconds;

                if (level7AnimationTimer >= 75)
                {
                    level7AnimationTimer = 0;
                    level7CurrentFrame++;

                    // After frames 0 to 4 (about 375 ms) the overlay stops and resets to frame 0.
                    if (level7CurrentFrame >= 5)
                    {
                        level7CurrentFrame = 0;
                        shouldShowLevel7Animation = false;
                    }
                }
            }

            //Checks if is in danger!
            if (isInDanger)
            {
                dangerTimer += gameTime.ElapsedGameTime.Milliseconds;
                // Clears the flag once more than 40 ms have built up. While a rock is still a
                // threat, StrainAI sets the flag again on the next frame.
                if (dangerTimer > 40)
                {
                    dangerTimer = 0;
                    isInDanger = false;
                }
            }

            //Updates GameAsset
            base.Update(gameTime);
        }

        //AI Governing Strains Movements
        public void StrainAI(GameTime gameTime)
        {
            //AI Time!!
            AITimer += gameTime.ElapsedGameTime.Milliseconds;

            // Holds each candidate player's distance during the scan.
            float newDistance;
            //Finds closest Hero and starts pursuit if close!
            if (AITimer >= 50)
            {
                // distance goes back to MaxValue before each scan. With no uninfected living
                // player it stays there: no pursuit starts, and any current pursuit ends at the
                // withdraw check.
                AITimer = 0;
                distance = float.MaxValue;
                foreach (PlayerGameAsset player in strainManager.Players)
                {
                    // Infected or dead players are ignored, both as chase targets and for
                    // distance.
                    if (player.PlayerState == PlayerState.NotInfected && player.IsAlive == true)
                    {
                        newDistance = Vector2.Distance(player.Position, PhysicalObject.Body.Position);

                        if (newDistance < distance)
                        {
                            closestPlayer = player.Position;
                            distance = newDistance;
                        }
                    }
                }
            }

            // The gap between the entry and exit distances keeps the strain from switching on
            // every frame at the edge. Level one enters pursuit below 130 and leaves above 170.
            if (distance < pursuitDistance)
            {
                AIState = AIState.Pursuit;
            }

            //Strain Level 3 AI
            if (this.StrainLevel == StrainLevel.Three)
            {
                // Level three predicts the path of each moving rock and dodges sideways.
                foreach (RockGameAsset rock in strainManager.Rocks)
                {
                    // Only rocks whose IsSafe is false are checked.
                    if (rock.IsSafe == false)
                    {
                        //Get Distance between Rock and Strain.
                        float distanceFromRock = Vector2.Distance(rock.PhysicalObject.Body.Position, this.Position);

                        //Distance when strain initiates evasion.
                        if (distanceFromRock < 200)
                        {
                            //Normalize the Velocity to get direction of rock
                            Vector2 rockDirection = Vector2.Normalize(rock.PhysicalObject.Body.LinearVelocity);

                            //Multiple the Direction by the Distance to determine result position (how far it will be)
                            Vector2 resultPosition = rockDirection * distanceFromRock;

                            //Add this to starting position, this gives a guess of where the rock ends
                            Vector2 possibleRockEndPoint = rock.PhysicalObject.Body.Position + resultPosition;

                            //Find the width and height (form square) based on the radius of the strain's deadzone
                            float extraPath = deadZone.Radius + 5;

                            //The following statment says, rock end destination is within the path of the strain therefore be scared!
                            if ((possibleRockEndPoint.X > Position.X - extraPath && possibleRockEndPoint.X < Position.X + extraPath) 
                                && (possibleRockEndPoint.Y > Position.Y - extraPath && possibleRockEndPoint.Y < Position.Y + extraPath))
                            {
                                // The rock's velocity direction is stretched to the current
                                // rock-strain distance to guess where the rock will be. Danger
                                // applies if that point falls in a square of half-side
                                // deadZone.Radius + 5 around the strain. Example: a rock at (0,0)
                                // moving along +X, a strain at (150,3) and radius 20 give an end
                                // point (150,0), which lies inside ±25.
                                isInDanger = true;

                                //Surprised Strain!
                                surprisedTimer = 0;
                                // Restarts the surprise icon at full alpha, even if it was already
                                // shown.
                                surprisedColor.A = 255;
                                surprisedShouldFadeOff = false;
                                isSurprised = true;
                                hasShownSurprise = false;

                                //Determine escape point
                                //Evade Left or Evade Right
                                if (evadeDirection == Direction.Left)
                                {
                                    // Escape runs perpendicular to the rock's velocity, 10 units
                                    // from the current position. A rock velocity of (100,0) with
                                    // Left gives (0,-100), which normalizes to (0,-1), so the
                                    // target is 10 units toward -Y.
                                    escapePoint.X = rock.PhysicalObject.Body.LinearVelocity.Y;
                                    escapePoint.Y = -rock.PhysicalObject.Body.LinearVelocity.X;
                                }
                                else
                                {
                                    escapePoint.X = -rock.PhysicalObject.Body.LinearVelocity.Y;
                                    escapePoint.Y = rock.PhysicalObject.Body.LinearVelocity.X;
                                }

                                escapePoint.Normalize();
                                escapePoint *= 10;
                                escapePoint += Position;
                            }
                        }
                        else if (distanceFromRock < 140)
                        {
                            //Alert to this rocks presence, give bigger deadzone area.
                            Alert();
                        }
                    }
                }
            }
            //End Strain Level 3 AI

            //Pursue State
            if (AIState == AIState.Pursuit && isInDanger == false)
            {
                //Surprised Strain!
                if (hasShownSurprise == false)
                {
                    // The icon comes up on the first pursuit after a wander and is not repeated
                    // until hasShownSurprise is cleared.
                    isSurprised = true;
                }
                
                // Pursuit sets the velocity straight toward the copied player position at
                // pursuitSpeed. Facing comes from HelperFunctions.TurnToFace toward the same
                // point.
                frameSpeed = frameSpeedForPursuit;

                Vector2 direction = closestPlayer - Position;
                direction.Normalize();
                PhysicalObject.Body.LinearVelocity = direction * pursuitSpeed;
                PhysicalObject.Body.Rotation = HelperFunctions.TurnToFace(PhysicalObject.Body.Position, closestPlayer,
                    PhysicalObject.Body.Rotation, 0.2f);

                //Finding Withdrawal Distance
                if (distance > withdrawDistance)
                {
                    // The next block on the same call then picks a new wander point right away.
                    AIState = AIState.FindingWanderingPoint;
                }
            }

            //Danger State
            if (isInDanger)
            {
                //Surprised Strain!
                if (hasShownSurprise == false)
                {
                    isSurprised = true;
                }

                // Flees at pursuitSpeed, not wanderingSpeed. Alert widens the detection ranges,
                // and repeated calls while already alerted do nothing.
                frameSpeed = frameSpeedForWandering;
                Vector2 direction = escapePoint - Position;
                direction.Normalize();
                PhysicalObject.Body.LinearVelocity = direction * pursuitSpeed;
                PhysicalObject.Body.Rotation = HelperFunctions.TurnToFace(PhysicalObject.Body.Position, escapePoint, PhysicalObject.Body.Rotation, 0.2f);
                Alert();
            }

            //FindWanderingPoint State
            if (AIState == AIState.FindingWanderingPoint)
            {
                //Sets HasShownSurprise Back to False because once it wanders it gets bored!
                hasShownSurprise = false;
                //Produces Random Number based on GameTime to make number more random.
                randomNumber = new Random(gameTime.ElapsedGameTime.Milliseconds + strainManager.RandomNumberSeed);
                strainManager.RandomNumberSeed += 3467;

                // Random.Next has an exclusive upper bound. At x = 400, level one picks x in [325,
                // 475), and other levels pick x in [275, 525).
                if (this.StrainLevel == StrainLevel.One)
                {
                    wanderingPoint = new Vector2(randomNumber.Next((int)PhysicalObject.Body.Position.X - 75, (int)PhysicalObject.Body.Position.X + 75),
                            randomNumber.Next((int)PhysicalObject.Body.Position.Y - 75, (int)PhysicalObject.Body.Position.Y + 75));

                }
                else
                {
                    wanderingPoint = new Vector2(randomNumber.Next((int)PhysicalObject.Body.Position.X - 125, (int)PhysicalObject.Body.Position.X + 125),
                            randomNumber.Next((int)PhysicalObject.Body.Position.Y - 125, (int)PhysicalObject.Body.Position.Y + 125));
                }

                // Switching right away lets the Wandering block below steer toward the new point
                // on this same call.
                AIState = AIState.Wandering;
            }

            //Wander State
            if (AIState == AIState.Wandering)
            {
                frameSpeed = frameSpeedForWandering;

                Vector2 wandering;
                wandering = Vector2.Subtract(wanderingPoint, PhysicalObject.Body.Position);

                // Arrival means being within 1 unit on both axes. A new point is picked on the
                // next call, because the picking block has already run on this one.
                if (wandering.X < 1 && wandering.X > -1 && wandering.Y < 1 && wandering.Y > -1)
                {
                    AIState = AIState.FindingWanderingPoint;
                }

                wandering = Vector2.Subtract(wanderingPoint, PhysicalObject.Body.Position);
                wandering.Normalize();
                // Writes through an out argument straight into the body's LinearVelocity field.
                Vector2.Multiply(ref wandering, wanderingSpeed, out PhysicalObject.Body.LinearVelocity);

                PhysicalObject.Body.Rotation = HelperFunctions.TurnToFace(PhysicalObject.Body.Position, wanderingPoint,
                    PhysicalObject.Body.Rotation, 0.2f);
            }

            //Level 4 Additional Code
            if (this.StrainLevel == StrainLevel.Four)
            {
                // Level four tries to split after each 2000 ms of pursuit, if the manager is below
                // its strain limit.
                if (AIState == AIState.Pursuit)
                {
                    level4Timer += gameTime.ElapsedGameTime.Milliseconds;

                    if (level4Timer >= 2000)
                    {
                        level4Timer = 0;

                        if (strainManager.StrainCount < strainManager.GameStrainLimit)
                        {
                            // Refreshes the board's temporary dead zones from the manager. The
                            // strain's own zone is then removed so that it does not block its own
                            // spawn spots.
                            gameAssetManager.GameBoard.UpdateTempDeadZones(strainManager.StrainTempDeadZones);
                            //Removes the Current Strains DeadZone from the TempDeadZones!
                            gameAssetManager.GameBoard.TempDeadZones.Remove(deadZone);
                         
                            //Array of Possible Positions
                            Vector2[] possiblePositions = new Vector2[4];
                            // Spawn spots sit 4 px beyond each corner of the frame. Example: a
                            // 40x40 frame at (100,100) gives up-right (124,76).
                            int diffAmount = 4;

                            //Up Right
                            possiblePositions[0] = new Vector2(Position.X + frameWidth / 2 + diffAmount, 
                                Position.Y - frameHeight / 2 - diffAmount);

                            //Up Left
                            possiblePositions[1] = new Vector2(Position.X - frameWidth / 2 - diffAmount, 
                                Position.Y - frameHeight / 2 - diffAmount);
                            
                            //Down Left
                            possiblePositions[2] = new Vector2(Position.X - frameWidth / 2 - diffAmount, 
                                Position.Y + frameHeight / 2 + diffAmount);

                            //Down Right
                            possiblePositions[3] = new Vector2(Position.X + frameWidth / 2 + diffAmount, 
                                Position.Y + frameHeight / 2 + diffAmount);

                            //Holds All Valid Positions!
                            List<Vector2> validPositions = new List<Vector2>();

                            //Checks for a valid position.
                            for (int i = 0; i < 4; i++)
                            {
                                // The DeadZone property call also refreshes the deadZone origin
                                // and radius.
                                if (gameAssetManager.GameBoard.CheckForValidTempPosition(possiblePositions[i], DeadZone.Radius) == true)
                                {
                                    // Valid spots are kept in the order up-right, up-left,
                                    // down-left, down-right, and the first two are used.
                                    validPositions.Add(possiblePositions[i]);
                                }
                            }

                            //Determine if have two positions for strains to spawn!
                            if (validPositions.Count >= 2)
                            {
                                //Dies and Prepare to Spawn 2 new strains!
                                gameAssetManager.AudioManager.PlaySound("Level4Duplicating");
                                // The parent enters Dieing, and its geometry and body are turned
                                // off so that it stops colliding and moving.
                                MorphToStrainDeath(StrainLevel.Four);
                                PhysicalObject.Geometry.CollisionEnabled = false;
                                PhysicalObject.Body.Enabled = false;

                                //Spawns Strains Safely in space!!
                                strainManager.StrainFactory(StrainLevel.Four, 1, validPositions[0], true);
                                strainManager.StrainFactory(StrainLevel.Four, 1, validPositions[1], true);
                            }
                        }
                    }
                }
            }
        }

        //Draws Strains!!
        public override void Draw(SpriteBatch spriteBatch)
        {
            //Draws Strain (Doesnt Draw AT ALL IF DEAD!!!)
            if (this.StrainState != StrainState.Dead)
            {
                //Level7 Speical Animation Code
                if (this.StrainLevel == StrainLevel.Seven && shouldShowLevel7Animation == true)
                {
                    //Level 7 Spinning Attack!
                    spriteBatch.Draw(level7graphic,
                        PhysicalObject.Body.Position,
                        new Rectangle(level7CurrentFrame * 58, 0, 58, 57),
                        new Color(Color.White, 0.4f),
                        0,
                        new Vector2(29, 28),
                        1,
                        SpriteEffects.None,
                        0);
                }

                //Surprised Strain Icon ;)
                if (isSurprised)
                {
                    // The icon sits above the strain, half the texture height plus 10 px up, and
                    // is tinted by the fading surprisedColor.
                    spriteBatch.Draw(SurprisedStrain,
                        PhysicalObject.Body.Position + new Vector2(0, -(texture.Height / 2 + 10)),
                        null,
                        surprisedColor,
                        0,
                        new Vector2(SurprisedStrain.Width / 2, SurprisedStrain.Height / 2),
                        1,
                        SpriteEffects.None,
                        0);
                }

                //Strain!
                spriteBatch.Draw(texture,
                    PhysicalObject.Body.Position,
                    new Rectangle(frameWidth * currentFrame, 0, frameWidth, frameHeight),
                    color,
                    PhysicalObject.Body.Rotation,
                    new Vector2(frameWidth / 2, frameHeight / 2),
                    1,
                    SpriteEffects.None,
                    .5f);
            }

            // The base draw runs even when the strain is Dead.
            base.Draw(spriteBatch);
        }

        //Morphs to a puff! just before level starts!
        public void MorphToPuff(StrainLevel level)
        {
            // The manager fills texture and frame size through ref. numberOfFrames 0 keeps Update
            // from animating the puff, which only rotates.
            color = puffColor;
            strainManager.PuffTextureInformation(level, ref texture, ref frameWidth, ref frameHeight);
            numberOfFrames = 0;
            origin = new Vector2(frameWidth / 2, frameHeight / 2);
            ResetAnimation();

            this.StrainState = StrainState.Puff;
        }

        //Morphs to the Strain!
        public void MorphToStrain(StrainLevel level)
        {
            color = strainColor;
            strainManager.StrainTextureInformation(level, ref texture, ref frameWidth, ref frameHeight);
            // Example: a 240 px sheet of 60 px frames gives 3.
            numberOfFrames = texture.Width / frameWidth - 1;
            origin = new Vector2(frameWidth / 2, frameHeight / 2);
            ResetAnimation();

            // Every newly live strain starts by picking a wander point.
            this.AIState = AIState.FindingWanderingPoint;
            this.StrainState = StrainState.Alive;
        }

        //Called when Strain is about to die, this is when it stops moving
        //and start morphing into death texture!
        public void MorphToStrainDeath(StrainLevel level)
        {
            color = dieingColor;
            strainManager.StrainDeathTextureInformation(level, ref texture, ref frameWidth, ref frameHeight);
            numberOfFrames = texture.Width / frameWidth - 1;
            origin = new Vector2(frameWidth / 2, frameHeight / 2);
            ResetAnimation();
            // Resets the shared state timer so that the Dieing countdown starts now.
            strainStateTimer = 0;
            frameSpeed = 60;

            this.StrainState = StrainState.Dieing;
        }

        //Sets Up the Attributes for the Strain based on its level!
        public void SetupStrainAttributes(StrainLevel level)
        {
            puffColor = new Color(Color.White, 0.7f);
            strainColor = Color.White;
            dieingColor = new Color(Color.White, 0.5f);

            //Change according to settings, defaults at normal!
            float settingSpeedAdjustment = 1;
            // Movement speeds scale linearly from 0.5x to 1.5x. Normal, or any other value, leaves
            // them at 1x.
            if (gameAssetManager.GameOptions.StrainSpeedOption == StrainSpeed.VerySlow)
            {
                settingSpeedAdjustment = 0.5f;
            }
            else if (gameAssetManager.GameOptions.StrainSpeedOption == StrainSpeed.Slow)
            {
                settingSpeedAdjustment = 0.75f;
            }
            else if (gameAssetManager.GameOptions.StrainSpeedOption == StrainSpeed.Normal)
            {
                settingSpeedAdjustment = 1;
            }
            else if (gameAssetManager.GameOptions.StrainSpeedOption == StrainSpeed.Fast)
            {
                settingSpeedAdjustment = 1.25f;
            }
            else if (gameAssetManager.GameOptions.StrainSpeedOption == StrainSpeed.VeryFast)
            {
                settingSpeedAdjustment = 1.5f;
            }

            if (level == StrainLevel.One)
            {
                health = 1;
                wanderingSpeed = 65;
                frameSpeedForWandering = 80;
                pursuitSpeed = 130;
                frameSpeedForPursuit = 60;
                pursuitDistance = 130;
                withdrawDistance = 170;
                PointsForKill = 4;
            }
            else if (level == StrainLevel.Two)
            {
                health = 1;
                wanderingSpeed = 50;
                frameSpeedForWandering = 90;
                pursuitSpeed = 160;
                frameSpeedForPursuit = 50;
                pursuitDistance = 190;
                withdrawDistance = 220;
                PointsForKill = 7;
            }
            else if (level == StrainLevel.Three)
            {
                health = 1;
                wanderingSpeed = 40;
                frameSpeedForWandering = 100;
                pursuitSpeed = 130;
                frameSpeedForPursuit = 60;
                pursuitDistance = 160;
                withdrawDistance = 190;
                PointsForKill = 15;
            }
            else if (level == StrainLevel.Four)
            {
                health = 1;
                wanderingSpeed = 50;
                frameSpeedForWandering = 90;
                pursuitSpeed = 140;
                frameSpeedForPursuit = 55;
                pursuitDistance = 145;
                withdrawDistance = 230;
                PointsForKill = 9;
            }
            else if (level == StrainLevel.Five)
            {
                health = 1;
                wanderingSpeed = 10;
                frameSpeedForWandering = 200;
                pursuitSpeed = 130;
                frameSpeedForPursuit = 60;
                // Zero distances mean level five never starts pursuit unless Alert adds 235.
                pursuitDistance = 000;
                withdrawDistance = 000;
                PointsForKill = 5;

                //Because Strain disappears and reappears!
                puffColor = new Color(Color.White, 0.2f);
                // Low alpha in every state lets this level fade almost out of view.
                strainColor = new Color(Color.White, 0.2f);
                dieingColor = new Color(Color.White, 0.2f);
            }
            else if (level == StrainLevel.Six)
            {
                health = 1;
                wanderingSpeed = 60;
                frameSpeedForWandering = 70;
                pursuitSpeed = 235;
                frameSpeedForPursuit = 20;
                pursuitDistance = 280;
                withdrawDistance = 310;
                PointsForKill = 19;
            }
            else if (level == StrainLevel.Seven)
            {
                // Four hits are needed. Non-fatal hits trigger the level-seven reaction in
                // HitByRock.
                health = 4;
                wanderingSpeed = 30;
                frameSpeedForWandering = 120;
                pursuitSpeed = 60;
                frameSpeedForPursuit = 90;
                pursuitDistance = 50;
                withdrawDistance = 200;
                PointsForKill = 57;
            }

            //Change according to settings, defaults at normal!
            if (strainManager.GameOptions.StrainSpeedOption == StrainSpeed.VerySlow)
            {
                // Slower options lengthen frame delays and faster options shorten them, with
                // truncation to int. Level one wandering runs at 120 ms on VerySlow and 40 ms on
                // VeryFast.
                frameSpeedForWandering += (int)(frameSpeedForWandering * 0.5f);
                frameSpeedForPursuit += (int)(frameSpeedForPursuit * 0.5f);
            }
            else if (strainManager.GameOptions.StrainSpeedOption == StrainSpeed.Slow)
            {
                frameSpeedForWandering += (int)(frameSpeedForWandering * 0.25f);
                frameSpeedForPursuit += (int)(frameSpeedForPursuit * 0.25f);
            }
            else if (strainManager.GameOptions.StrainSpeedOption == StrainSpeed.Fast)
            {
                frameSpeedForWandering -= (int)(frameSpeedForWandering * 0.25f);
                frameSpeedForPursuit -= (int)(frameSpeedForPursuit * 0.25f);
            }
            else if (strainManager.GameOptions.StrainSpeedOption == StrainSpeed.VeryFast)
            {
                frameSpeedForWandering -= (int)(frameSpeedForWandering * 0.5f);
                frameSpeedForPursuit -= (int)(frameSpeedForPursuit * 0.5f);
            }

            // Example: level one on VerySlow moves at 32.5 when wandering and 65 when pursuing.
            wanderingSpeed *= settingSpeedAdjustment;
            pursuitSpeed *= settingSpeedAdjustment;
        }

        //Resets Texture Animation!
        public void ResetAnimation()
        {
            // Every morph starts its sheet at frame 0, moving forward.
            currentFrame = 0;
            frameTimer = 0;
            frameDirection = Direction.Right;
        }

        //OnCollision Method when hitting a player
        public bool OnCollision(Geom geom1, Geom geom2, ContactList contactList)
         {
             //If player gets touched, player gets a virus!
             if (StrainState == StrainState.Alive &&
                 geom1 == this.PhysicalObject.Geometry && geom2.Tag is PlayerGameAsset)
             {
                 // Infection only happens while Alive, when this strain's geometry is geom1 and
                 // the other geometry is tagged with a player.
                 PlayerGameAsset player = (PlayerGameAsset)geom2.Tag;

                 if (player.PlayerState == PlayerState.NotInfected)
                 {
                     // Players who are already infected are left alone.
                     player.BecomeInfected();
                 }
             }

             // Any contact makes a strain that is not chasing pick a new wander point.
             if (this.AIState != AIState.Pursuit)
             {
                 AIState = AIState.FindingWanderingPoint;
             }

             // Returning true keeps the contact, so the physics responds to it.
             return true;
         }

        //Upon impact with a rock health drops!
        public void HitByRock()
        {
            // Every rock hit takes one health, including hits during the Puff state.
            health--;

            //Death State! (play sound and morph death)
            if (health <= 0)
            {
                MorphToStrainDeath(StrainLevel);
                // Turning off geometry and body stops further hits, infections and movement while
                // the death frames play.
                PhysicalObject.Geometry.CollisionEnabled = false;
                PhysicalObject.Body.Enabled = false;

                gameAssetManager.AudioManager.PlaySound("StrainDeath");
            }
            //Special Level 7 Reaction! (just play sound)
            else if (this.StrainLevel == StrainLevel.Seven && this.StrainState != StrainState.Puff)
            {
                gameAssetManager.AudioManager.PlaySound("StrainLevel7");
                gameAssetManager.AudioManager.PlaySound("StrainHit");

                // The manager is told where the hit happened.
                strainManager.AlertStrains(Position);

                // Starts the ground-pound overlay and restarts the surprise icon.
                shouldShowLevel7Animation = true;
                surprisedTimer = 0;
                surprisedColor.A = 255;
                hasShownSurprise = false;
                surprisedShouldFadeOff = false;
                isSurprised = true;
            }
            else //Regular Hit! (just play sound)
            {
                gameAssetManager.AudioManager.PlaySound("StrainHit");
            }
        }

        //Alerts the strain, when nearby rocker and reaction is almost instantaneous!
        public void Alert()
        {
            // The guard stops the saved base distances from being overwritten with raised ones.
            // Calls made while already alerted do not extend the 3500 ms window. Level one goes
            // from 130/170 to 365/405.
            if (hasBeenAlerted == false)
            {
                hasBeenAlerted = true;
                alertTimer = 0;
                tempPursuitDistance = pursuitDistance;
                tempWithdrawlDistance = withdrawDistance;
                pursuitDistance += 235;
                withdrawDistance += 235;
            }
        }
        #endregion
    }
    #endregion
}
