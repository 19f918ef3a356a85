using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;

using OverlayDrawing;
using Obbenix.Geometry;

namespace StretchyGame
{
    /// <summary>
    /// This is the main type for your game.
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        public static OverlayDrawing.Overlay GlobalOverlay = new OverlayDrawing.Overlay();

        GraphicsDeviceManager graphics;
        public SpriteBatch sb;
        public RoundLineManager rlm;
        public SpriteFont font;
        private Overlay overlay;
        private PhysicsOverlay physicsOverlay;
        private PhysicsSimulator physics;
        private WorldPhysicsBorder worldPhysicsBorder;
        private MousePickSpring mousePickSpring;
        private Hero hero;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            IsMouseVisible = true;
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            sb = new SpriteBatch(GraphicsDevice);
            rlm = new RoundLineManager();
            rlm.Init(GraphicsDevice, Content);
            font = Content.Load<SpriteFont>("Small");
        }

        public Camera Camera { get; private set; }

        protected override void BeginRun()
        {
            base.BeginRun();

            Camera = new Camera(graphics.GraphicsDevice.Viewport);

            overlay = new Overlay();
            physicsOverlay = new PhysicsOverlay(overlay);

            // GlobalOverlay takes lines from any Update (such as the arm), so its frame is opened
            // here before the first Update and reopened right after each draw.
            GlobalOverlay.BeginFrame();

            PhysicsSimulator.NarrowPhaseCollider = NarrowPhaseCollider.SAT;
            // Gravity is negative Y, so world coordinates are cartesian (Y up), which matches the
            // overshoot test in Arm.Update.
            physics = new PhysicsSimulator(new Vector2(0, -900));

            worldPhysicsBorder = new WorldPhysicsBorder(Camera.HalfWorldSize, 40.0f);
            worldPhysicsBorder.AddToSimulator(physics);

            // An 80x80 dynamic box tilted 30 degrees, left loose in the world.
            Body bInitial = BodyFactory.Instance.CreateRectangleBody(physics, 80f, 80f, 1f);
            Geom gInitial = GeomFactory.Instance.CreateRectangleGeom(physics, bInitial, 80f, 80f);
            gInitial.RestitutionCoefficient = 0.6f;
            gInitial.FrictionCoefficient = 0.8f;
            bInitial.Rotation = MathHelper.ToRadians(30.0f);

            mousePickSpring = new MousePickSpring();

            hero = new Hero();
            hero.SetupPhysics(physics);
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Allows the game to exit
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                this.Exit();

            // Physics steps before the hero update, so the arm reads positions and contacts from
            // this step.
            physics.Update((float)gameTime.ElapsedGameTime.TotalSeconds);

            mousePickSpring.Update(Camera, physics);

            hero.Update(Camera, physics, gameTime.ElapsedGameTime.TotalSeconds);

            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.LightGray);

            sb.Begin();
            // The camera follows the current viewport, which can change between frames.
            Camera.SetViewport(GraphicsDevice.Viewport);

            overlay.BeginFrame();
            physicsOverlay.FillOverlay(physics);
            overlay.EndFrame(Camera, rlm, sb, font);

            // Drawn after the per-frame overlay, so global lines appear on top; BeginFrame
            // straight after clears it for the next round of Update calls.
            GlobalOverlay.EndFrame(Camera, rlm, sb, font);
            GlobalOverlay.BeginFrame();

            sb.End();
            base.Draw(gameTime);
        }
    }
}
