using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FarseerGames.FarseerPhysics;

namespace Rebound
{
    /// <summary>
    /// The game: StateManager runs the menus, ScenarioManager the stage and the thrown items, and
    /// each fighter is a Ragdoll in the simulator drawn as an AvatarDoll.
    /// </summary>
    public class Main : Game
    {
        /// <summary>
        /// Downward pull in physics units (Scenario.SCALE to a model unit) per second squared.
        /// </summary>
        private const float GRAVITY = 250.0f;
        private const float TRAINING_SECONDS = 180.0f;
        private const float THROW_SECONDS = 1.0f;
        /// <summary>
        /// A fighter below this physics Y has fallen off, as Items counts a cleared item.
        /// </summary>
        private const float FALLEN_Y = 1000.0f;

        private GraphicsDeviceManager graphics;
        private SpriteBatch spriteBatch;
        internal PhysicsSimulator physicsSimulator;
        private SoundManager soundManager;
        internal Input input;
        internal StateManager stateManager;
        internal ScenarioManager scenarioManager;
        private Camera3d camera;
        private Debug debug;
        private bool debugView;

        /// <summary>
        /// The fighters of the loaded stage, one per pad in players.
        /// </summary>
        internal PlayerIndex[] players = new PlayerIndex[0];
        internal Ragdoll[] ragdolls = new Ragdoll[0];
        private AvatarDoll[] avatars = new AvatarDoll[0];
        private float throwTime;
        /// <summary>
        /// Set once the loading screen has been drawn, so it shows before the stage loads.
        /// </summary>
        private bool loadingShown;

        public Main()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "Content";
        }

        protected override void LoadContent()
        {
            physicsSimulator = new PhysicsSimulator(new Vector2(0, GRAVITY));
            soundManager = new SoundManager(Content);
            input = new Input();
            stateManager = new StateManager(Content, soundManager, input);
            scenarioManager = new ScenarioManager(this, GraphicsDevice, physicsSimulator, Content, soundManager);
            camera = new Camera3d();
            camera.Zoom(1.5f);
            spriteBatch = new SpriteBatch(GraphicsDevice);
            debug = new Debug(this);
            stateManager.NextState(Event.START);
        }

        protected override void Update(GameTime gameTime)
        {
            input.Update();
            // StateManager ends a load on any event, so pad events are not handed on while loading.
            foreach (Event ev in input.Events)
                if (stateManager.State != State.LOAD_STAGE && stateManager.State != State.LOAD_TRAINING_STAGE)
                    stateManager.NextState(ev);

            switch (stateManager.State)
            {
                case State.LOAD_STAGE:
                case State.LOAD_TRAINING_STAGE:
                    if (loadingShown)
                    {
                        LoadStage();
                        stateManager.NextState(Event.START);
                        loadingShown = false;
                    }
                    break;

                case State.TRAINING:
                case State.FIGHTING:
                    Play(gameTime);
                    break;

                case State.EXIT:
                    Exit();
                    break;
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Loads the stage the menus chose with its fighters: in training the pad that chose it,
        /// in a fight pads one and two and any other connected pad.
        /// </summary>
        private void LoadStage()
        {
            foreach (Ragdoll ragdoll in ragdolls)
                ragdoll.Dispose();

            if (stateManager.State == State.LOAD_TRAINING_STAGE)
            {
                scenarioManager.Load(-1);
                players = new PlayerIndex[] { input.LastPlayerToPressA };
                throwTime = 0;
            }
            else
            {
                scenarioManager.Load(stateManager.stage);
                int count = 2;
                while (count < 4 && GamePad.GetState((PlayerIndex)count).IsConnected)
                    count++;
                players = new PlayerIndex[count];
                for (int i = 0; i < count; i++)
                    players[i] = (PlayerIndex)i;
            }

            ragdolls = new Ragdoll[players.Length];
            avatars = new AvatarDoll[players.Length];
            Vector2[] taken = new Vector2[0];
            for (int i = 0; i < players.Length; i++)
            {
                avatars[i] = new AvatarDoll(Content, players[i]);
                ragdolls[i] = new Ragdoll(soundManager, (int)players[i]);
                Vector2 position = scenarioManager.AvatarInitialPosition(taken);
                ragdolls[i].LoadHeight(GraphicsDevice, physicsSimulator, position, avatars[i].Height);
                Array.Resize(ref taken, i + 1);
                taken[i] = position;
                Pose(avatars[i], ragdolls[i]);
            }
            camera.futureTarget = scenarioManager.Center();
        }

        /// <summary>
        /// One frame of a round: the simulator step, the fighters' controls, the thrown items in
        /// training, and the round's end.
        /// </summary>
        private void Play(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            debug.StartTimer(0);
            physicsSimulator.Update(dt);
            debug.EndTimer(0);

            int standing = 0, last = -1;
            for (int i = 0; i < ragdolls.Length; i++)
            {
                Control(players[i], ragdolls[i]);
                ragdolls[i].Update();
                Pose(avatars[i], ragdolls[i]);
                if (ragdolls[i].Position.Y < FALLEN_Y)
                {
                    standing++;
                    last = i;
                }
                // Back shows the physics outlines, with the camera's orthographic view that they
                // line up with (a pixel is two physics units).
                if (input.Pressed(players[i], Buttons.Back))
                {
                    debugView = !debugView;
                    scenarioManager.DebugSwitch();
                    camera.SwapProjection();
                }
            }
            debug.Text(ragdolls[0].RotationString);

            Vector2 target = ragdolls[0].Position;
            scenarioManager.Update(target);

            if (stateManager.State == State.TRAINING)
            {
                throwTime += dt;
                if (throwTime >= THROW_SECONDS)
                {
                    throwTime -= THROW_SECONDS;
                    scenarioManager.ThrowItem(target, stateManager.training);
                }
                // Training ends after its three minutes, or when the trainee falls off.
                if (stateManager.fightSeconds > TRAINING_SECONDS || standing == 0)
                    stateManager.NextState(Event.END);
            }
            else if (standing <= 1)
            {
                // The last fighter on the stage wins; if all fell, nobody does.
                stateManager.winner = standing == 1 ? "PLAYER " + ((int)players[last] + 1) : "";
                stateManager.NextState(Event.END);
            }
        }

        /// <summary>
        /// Move with the left stick or D-pad, crouch down, jump A, punch X, kick Y, inverse B.
        /// </summary>
        private void Control(PlayerIndex player, Ragdoll ragdoll)
        {
            if (input.Down(player, Buttons.DPadLeft, Buttons.LeftThumbstickLeft))
                ragdoll.MoveLeft();
            else if (input.Down(player, Buttons.DPadRight, Buttons.LeftThumbstickRight))
                ragdoll.MoveRight();
            if (input.Down(player, Buttons.DPadDown, Buttons.LeftThumbstickDown))
                ragdoll.Down();
            if (input.Pressed(player, Buttons.A))
                ragdoll.Jump();
            if (input.Pressed(player, Buttons.X))
                ragdoll.Punch();
            if (input.Pressed(player, Buttons.Y))
                ragdoll.Kick();
            if (input.Pressed(player, Buttons.B))
                ragdoll.Inverse();
        }

        /// <summary>
        /// Copies the ragdoll's joints and place to its figure, as Items does for the agent.
        /// </summary>
        private static void Pose(AvatarDoll avatar, Ragdoll ragdoll)
        {
            avatar.BodyRotation = ragdoll.BodyRotation;
            avatar.HeadRotation = ragdoll.HeadRotation;
            avatar.LeftUpperArmRotation = ragdoll.LeftUpperArmRotation;
            avatar.LeftArmRotation = ragdoll.LeftArmRotation;
            avatar.RightUpperArmRotation = ragdoll.RightUpperArmRotation;
            avatar.RightArmRotation = ragdoll.RightArmRotation;
            avatar.LeftThighRotation = ragdoll.LeftThighRotation;
            avatar.RightThighRotation = ragdoll.RightThighRotation;
            avatar.LeftCalfRotation = ragdoll.LeftCalfRotation;
            avatar.RightCalfRotation = ragdoll.RightCalfRotation;
            avatar.Position = ragdoll.Position;
            avatar.Update();
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            State state = stateManager.State;

            camera.futureTarget = scenarioManager.Center();
            camera.Update();
            scenarioManager.Draw(spriteBatch, GraphicsDevice, camera.viewMatrix, camera.position, camera.projectionMatrix, gameTime);
            foreach (AvatarDoll avatar in avatars)
                avatar.Draw(camera.viewMatrix, camera.projectionMatrix, false);

            // Colours with alpha are not premultiplied, as sprites were drawn in XNA 3.1.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            stateManager.DrawMenu(spriteBatch);
            if (state == State.TRAINING || state == State.FIGHTING)
                stateManager.DrawTime(spriteBatch, scenarioManager.Items);
            if (debugView)
                debug.Draw(gameTime);
            spriteBatch.End();

            if (debugView)
            {
                // Physics units to the screen as the orthographic camera shows them.
                Vector3 center = scenarioManager.Center() * Scenario.SCALE;
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null,
                    Matrix.CreateTranslation(-center.X, center.Y, 0) * Matrix.CreateScale(0.5f) * Matrix.CreateTranslation(640, 360, 0));
                scenarioManager.DrawDebug(spriteBatch);
                foreach (Ragdoll ragdoll in ragdolls)
                    ragdoll.Draw(spriteBatch);
                spriteBatch.End();
            }

            if (state == State.LOAD_STAGE || state == State.LOAD_TRAINING_STAGE)
                loadingShown = true;
            base.Draw(gameTime);
        }

        /// <summary>
        /// Writes text in white; called between the sprite batch's Begin and End.
        /// </summary>
        public void DrawText(SpriteFont font, string text, Vector2 position)
        {
            spriteBatch.DrawString(font, text, position, Color.White);
        }
    }
}
