using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;

namespace The7Strains
{
    /// <summary>
    /// Rock that can be thrown, scores hits on players and strains once per throw, and is pinned in
    /// place while at rest.
    /// </summary>
    public class RockGameAsset : GameAsset
    {
        TerrainManager terrainManager;
        public Vector2 Position; // Used when a physics simulator is not present.
        bool isHidden;
        bool beenThrown;
        public PlayerGameAsset ThrownByPlayer; // Track who threw this instance of the rock.
        int thrownTimer;
        int thrownDistance;

        // A rock can either be thrown and hit objects, or it will sit there. 
        // The rock needs to track what it hits while it's being thrown, but as soon
        // as it stops moving it will lose track of the objects it hit. This sets
        // a flag lets the rock use the player variable to track score and only 
        // once.
        public bool IsSafe = true;
        public List<Object> ObjectsHit = new List<object>();

        public PhysicalObject PhysicalObject { get; set; }

        public bool IsHidden
        {
            get{return isHidden;}
            set 
            {
                isHidden = value;
                if (gameAssetManager.HasPhysicsSimulator == true)
                {
                    if (isHidden == true)
                    {
                        // Dynamics are reset before disabling so a hidden rock does not resume
                        // with leftover velocity when shown again.
                        PhysicalObject.Body.ResetDynamics();
                        PhysicalObject.Body.Enabled = false;
                        PhysicalObject.Geometry.CollisionEnabled = false;
                    }
                    else
                    {
                        PhysicalObject.Body.Enabled = true;
                        PhysicalObject.Geometry.CollisionEnabled = true;
                    }
                }
            }
        }

        public float Radius
        {
            get;
            set;
        }

        public override DeadZone DeadZone
        {
            get
            {
                deadZone.Origin = Position;
                deadZone.Radius = Radius;
                return deadZone;
            }
        }

        public RockGameAsset(TerrainManager terrainManager) : base(terrainManager)
        {
            this.terrainManager = terrainManager;
        }

        public override void Update(GameTime gameTime)
        {
            // This makes sure the rock stops once its speed has dropped to 100 or below.
            if (beenThrown == true)
            {
                // Collect the highest value of a possible number.
                float number = 0;
                // The larger of |X| and |Y| is compared against 100, so a rock moving at (90, 90)
                // counts as stopped.
                if (Math.Abs(PhysicalObject.Body.LinearVelocity.X) >= Math.Abs(PhysicalObject.Body.LinearVelocity.Y))
                {
                    number = Math.Abs(PhysicalObject.Body.LinearVelocity.X);
                }
                else
                {
                    number = Math.Abs(PhysicalObject.Body.LinearVelocity.Y);
                }

                // If the rock has stopped after it's landed, then it can be picked up again.
                if (number <= 100)
                {
                    // Ending the throw clears ObjectsHit, so the same targets can be scored again
                    // on the next throw.
                    IsSafe = true;
                    ObjectsHit.Clear();
                    beenThrown = false;
                }

                // If the rock's been thrown then gradually slow it down over the distance below.
                thrownTimer += gameTime.ElapsedGameTime.Milliseconds;
                // Each bounce shortens the wait by 30%, e.g. 1000 ms, then 700, then 490, so
                // bounces come faster as the rock slows.
                if (thrownTimer >= thrownDistance)
                {
                    thrownTimer = 0;
                    thrownDistance -= (int)(thrownDistance * 0.3f);

                    gameAssetManager.AudioManager.PlaySound("RockHitGround1");


                    // Random factor for X between 0.3 and 0.7; Y gets what is left of 0.7.
                    float x = randomNumber.Next(30, 70) / 100f;
                    float y = 0.7f - x;

                    // x and y always sum to 0.7, so each bounce keeps at most 70% of one axis and
                    // the rock loses speed every bounce.
                    PhysicalObject.Body.LinearVelocity = new Vector2(PhysicalObject.Body.LinearVelocity.X * x, PhysicalObject.Body.LinearVelocity.Y * y);
                }
            }
            else if (gameAssetManager.HasPhysicsSimulator == true)
            {
                // A rock that is not in flight is held motionless so players bumping it cannot
                // push it around.
                PhysicalObject.Body.LinearVelocity = Vector2.Zero;
                PhysicalObject.Body.AngularVelocity = 0f;
            }

            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (IsHidden == false)
            {
                if (gameAssetManager.HasPhysicsSimulator == true)
                {
                    spriteBatch.Draw(Texture, PhysicalObject.Body.Position, null, Color, PhysicalObject.Body.Rotation,
                              origin, 1.0f, SpriteEffects.None, 0.5f);
                }
                else
                {
                    spriteBatch.Draw(Texture, Position, null, Color, 0f,
                                origin, 1.0f, SpriteEffects.None, 0.5f);
                }
            }

            base.Draw(spriteBatch);
        }

        public override bool GeneratePhysics()
        {
            if (gameAssetManager.HasPhysicsSimulator == false)
            {
                return false;
            }

            // Try to fetch the rock physical object. If it hasn't been initialized then proceed below to create one.
            PhysicalObject = terrainManager.RockPhysicalObject.Fetch();
            // Reuses a cached rock body when one is available and only builds new geometry
            // otherwise.
            if (PhysicalObject.IsInitialized == false)
            {
                // Create the rock physical object.
                PhysicalObject = terrainManager.CacheRockGeometry();
            }
            
            // Set physics values to make the rock move in the game realm.
            PhysicalObject.Body.Enabled = true;
            PhysicalObject.Geometry.CollisionEnabled = true;

            // Collision event.
            PhysicalObject.Geometry.OnCollision += new CollisionEventHandler(OnCollision);
            PhysicalObject.Geometry.Tag = this;

            // Initialize position and rotation, because the rock will not have it's world matrix available 
            // until it starts Updating and Drawing. This is for the first frame.
            PhysicalObject.Body.Position = Position;
            float rotation = randomNumber.Next(360);
            PhysicalObject.Body.Rotation = MathHelper.ToRadians(rotation);

            return base.GeneratePhysics();
        }

        public bool OnCollision(Geom geom1, Geom geom2, ContactList contactList)
        {
            // A resting rock accepts every collision without scoring or sounds.
            if (IsSafe == false)
            {
                // A rock has collided with a player.
                if (geom1 == PhysicalObject.Geometry && geom2.Tag is PlayerGameAsset)
                {
                    PlayerGameAsset player = (PlayerGameAsset)geom2.Tag;

                    // The thrower is not harmed by their own rock, but the collision still happens
                    // physically.
                    if (ThrownByPlayer == player)
                    {
                        return true;
                    }

                    // Check to see if this player has already been hit.
                    foreach (Object o in ObjectsHit)
                    {
                        if (o is PlayerGameAsset && (PlayerGameAsset)o == player)
                        {
                            // Returning false ignores repeat contacts with an already-hit target
                            // for the rest of this throw.
                            return false;
                        }
                    }

                    ObjectsHit.Add(player);

                    // With friendly fire on, every other player is hurt; with it off, only players
                    // in a different state from the thrower are.
                    if (gameAssetManager.GameOptions.FriendlyFireOption == OnOff.On)
                    {
                        player.HitByRock();
                        if (player.IsAlive == false)
                        {
                            // A killed player always scores a fixed 50 for the thrower.
                            ThrownByPlayer.AddToScoreForStrainKill(50);
                        }
                    }
                    else
                    {
                        if (player.PlayerState == ThrownByPlayer.PlayerState)
                        {
                            gameAssetManager.AudioManager.PlaySound("RockHitPlayer1");
                        }
                        else if (player.PlayerState != ThrownByPlayer.PlayerState)
                        {
                            player.HitByRock();
                            if (player.IsAlive == false)
                            {
                                ThrownByPlayer.AddToScoreForStrainKill(50);
                            }
                        }
                    }

                    return true;
                }

                // A rock has collided with a strain.
                if (geom1 == PhysicalObject.Geometry && geom2.Tag is StrainGameAsset)
                {
                    StrainGameAsset strain = (StrainGameAsset)geom2.Tag;

                    // Check to see if this strain has already been hit.
                    foreach (Object o in ObjectsHit)
                    {
                        if (o is StrainGameAsset && (StrainGameAsset)o == strain)
                        {
                            return false;
                        }
                    }

                    // The strain counter rises on the first contact with each strain, whether or
                    // not it dies.
                    ThrownByPlayer.StatsNumberOfStrainsHit += 1;

                    // This is to make sure the strain doesn't eff me up if I'm playing
                    // co-op and I throw a rock. The infected player moves differently
                    // so I want to make them squash strains and run away.
                    if (gameAssetManager.GameOptions.FriendlyFireOption == OnOff.Off &&
                        ThrownByPlayer.PlayerState == PlayerState.Infected)
                    {
                        gameAssetManager.AudioManager.PlaySound("StrainDeath");
                    }
                    else
                    {
                        strain.HitByRock();
                        if (strain.StrainState == StrainState.Dieing)
                        {
                            if (ThrownByPlayer.PlayerState == PlayerState.NotInfected)
                            {
                                ThrownByPlayer.AddToScoreForStrainKill(strain.PointsForKill);
                            }
                            else if (ThrownByPlayer.PlayerState == PlayerState.Infected)
                            {
                                // Infected throwers lose the strain's points instead of gaining
                                // them.
                                ThrownByPlayer.RemoveFromScoreForStrainKill(strain.PointsForKill);
                            }

                            ThrownByPlayer.StatsNumberOfStrainsSquashed += 1;
                        }
                    }

                    // The strain is recorded after scoring so any later contact in this throw is
                    // ignored.
                    ObjectsHit.Add(strain);

                    return true;
                }

                // A rock has collided with a tree.
                if (geom1 == PhysicalObject.Geometry && geom2.Tag is TreeGameAsset)
                {
                    TreeGameAsset tree = (TreeGameAsset)geom2.Tag;

                    // Trees are not added to ObjectsHit, so RustleTree's own timer is what limits
                    // repeats.
                    tree.RustleTree("RockHitTree1", "TreeCollision1");
                    
                    return true;
                }

                // A rock has collided with a rock.
                if (geom1 == PhysicalObject.Geometry && geom2.Tag is RockGameAsset)
                {
                    RockGameAsset rock = (RockGameAsset)geom2.Tag;

                    // Check to see if this rock has already been hit.
                    foreach (Object o in ObjectsHit)
                    {
                        if (o is RockGameAsset && (RockGameAsset)o == rock)
                        {
                            return false;
                        }
                    }

                    ObjectsHit.Add(rock);

                    gameAssetManager.AudioManager.PlaySound("RockHitRock1");

                    return true;
                }

                // A rock has collided with a mountain.
                if (geom1 == PhysicalObject.Geometry && geom2.Tag is MountainGameAsset)
                {
                    MountainGameAsset mountain = (MountainGameAsset)geom2.Tag;

                    // Check to see if this rock has already been hit.
                    foreach (Object o in ObjectsHit)
                    {
                        if (o is MountainGameAsset && (MountainGameAsset)o == mountain)
                        {
                            return false;
                        }
                    }

                    ObjectsHit.Add(mountain);

                    gameAssetManager.AudioManager.PlaySound("RockHitRock1");

                    return true;
                }
            }
            // Collisions with anything not listed above are accepted.
            return true; //true will accept the collision, false will ignore it  
        }

        /// <summary>
        /// angle is in radians; the rock starts 15 units out from start and leaves at speed 250 in
        /// that direction.
        /// </summary>
        public void Throw(float angle, Vector2 start)
        {
            // Subtract 90 degrees from the angle, because the rock needs to be
            // thrown in front of player and not underneath the player.
            angle -= MathHelper.ToRadians(90);

            PhysicalObject.Body.Position = start + new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * 15f;
            PhysicalObject.Body.LinearVelocity = new Vector2((float)Math.Cos(angle) * 250, (float)Math.Sin(angle) * 250f);
            // The first bounce comes 900 to 1199 ms after the throw.
            thrownDistance = randomNumber.Next(900, 1200);
            thrownTimer = 0;
            // IsSafe is cleared before the rock is unhidden so the first collision already counts
            // as a hit.
            IsSafe = false;
            beenThrown = true;
            PhysicalObject.Body.AngularVelocity = 20f;
            IsHidden = false; // Unhide rock in game realm.
            gameAssetManager.AudioManager.PlaySound("ThrowRock");
        }
    }
}
