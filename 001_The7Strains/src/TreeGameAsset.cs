/*
 * Places a static round obstacle on the board that wobbles briefly when something calls
 * RustleTree, as the rock collision handler does. RustleTree plays the given sounds, saves the
 * current rotation and starts a shake. Update then alternates the rotation every 50 ms and
 * restores the saved angle after 500 ms. With a physics simulator the tree is drawn from its body;
 * without one it is drawn unrotated at Position.
 */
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
    public class TreeGameAsset : GameAsset
    {
        public Vector2 Position;
        float radius;
        /// <summary>
        /// While this is set, RustleTree does nothing. This keeps repeat hits during a shake from
        /// replaying sounds or saving an already-wobbled angle as originalRotation.
        /// </summary>
        bool treeHasCollided;
        int treeCollisionTimer;
        bool treeIsShaking;
        float originalRotation;
        bool shakingSwitch;
        int treeShakingTimer;

        public override DeadZone DeadZone
        {
            get
            {
                // The dead zone reuses the 18-unit radius set in Initialize.
                deadZone.Origin = origin;
                deadZone.Radius = radius;
                return deadZone;
            }
        }

        public TreeGameAsset(GameAssetManager gameAssetManager)
            : base(gameAssetManager)
        {
 	        Initialize();
        }

        public override void Initialize()
        {
            // The same radius sizes the physics body and geometry. Alpha 220 makes the tree
            // slightly translucent.
            radius = 18f;
            color = new Color(Color, (byte)220);
 	        base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            // Once 500 ms have passed, rotation snaps back to the saved angle and both flags
            // clear, so the tree can be rustled again.
            if (treeHasCollided == true)
            {
                treeCollisionTimer += gameTime.ElapsedGameTime.Milliseconds;
                if (treeCollisionTimer >= 500)
                {
                    treeCollisionTimer = 0;
                    Body.Rotation = originalRotation;
                    treeHasCollided = false;
                    treeIsShaking = false;
                }
            }
            if (treeIsShaking == true)
            {
                treeShakingTimer += gameTime.ElapsedGameTime.Milliseconds;
                // Every 50 ms the rotation moves 7 degrees in alternating directions. Starting
                // with shakingSwitch false, it goes original−7°, then original, and so on, for
                // roughly ten ticks before the restore. The switch carries over between shakes.
                if (treeShakingTimer >= 50)
                {
                    treeShakingTimer = 0;
                    float rotation = MathHelper.ToRadians(7);
                    if (shakingSwitch == true)
                    {
                        Body.Rotation += rotation;
                        shakingSwitch = false;
                    }
                    else
                    {
                        Body.Rotation -= rotation;
                        shakingSwitch = true;
                    }
                }
            }
 	        base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (gameAssetManager.HasPhysicsSimulator == true)
            {
                // The texture center is the origin, so the tree rotates about its middle.
                spriteBatch.Draw(Texture, Body.Position, null, Color, Body.Rotation,
                             new Vector2(Texture.Width / 2, Texture.Height / 2), 1.0f, SpriteEffects.None, 0f);
            }
            else
            {
                spriteBatch.Draw(Texture, Position, null, Color, 0f,
                            new Vector2(Texture.Width / 2, Texture.Height / 2), 1.0f, SpriteEffects.None, 0f);
            }
 	        base.Draw(spriteBatch);
        }

        public override bool GeneratePhysics()
        {
            if (gameAssetManager.HasPhysicsSimulator == false)
            {
                return false;
            }

            // This is a circle body of mass 1, marked static so collisions never move it. The
            // geometry approximates the circle with 6 edges.
            Body = BodyFactory.Instance.CreateCircleBody(gameAssetManager.PhysicsSimulator, radius, 1f);
            Body.Position = Position;
            float rotation = randomNumber.Next(360);
            Body.Rotation = MathHelper.ToRadians(rotation);
            Body.IsStatic = true;
            Geometry = GeomFactory.Instance.CreateCircleGeom(gameAssetManager.PhysicsSimulator, Body, radius, 6);
            // The tag lets other collision handlers recognize this object as a TreeGameAsset and
            // call RustleTree on it.
            Geometry.Tag = this;

            return base.GeneratePhysics();
        }

        /// <summary>
        /// The sounds play in the order given, and only when no shake is already running.
        /// </summary>
        public void RustleTree(params string[] sounds)
        {
            if (treeHasCollided == false)
            {
                foreach (string s in sounds)
                {
                    gameAssetManager.AudioManager.PlaySound(s);
                }

                // This saved angle is what Update restores when the shake ends.
                originalRotation = Body.Rotation;
                treeIsShaking = true;
                treeHasCollided = true;
            }
        }
    }
}
