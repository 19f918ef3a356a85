/*
 * Runs the game loop for a game in which the hero swings along an endlessly streamed tile world
 * under physics. BeginRun builds the simulator, the world, the exploding tiles and the first round
 * through StartGame. Each Update reads input, may rebase all coordinates, steps physics, and
 * updates the hero, AI opponent, clouds, world and camera. It also detects a fatal fall and
 * handles the restart. GrabHandler turns hand grabs into a best distance and a record. Draw
 * renders clouds, tiles and arms, then the debug and UI overlays inside one alpha-blended sprite
 * batch.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Interfaces;
using FarseerGames.FarseerPhysics.Mathematics;
using OverlayDrawing;
using Obbenix.Tweening;
using Obbenix.Geometry;

namespace StretchyGame
{
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;

        public SpriteBatch sb;
        public RoundLineManager rlm;
        public SpriteFont font;
        public SpriteFont bigFont;

        public SoundEffect noooo;
        public static SoundEffect throwSound;
        public static SoundEffect realThrowSound;
        public static SoundEffect grabSound;
        public static SoundEffect releaseSound;

        Texture2D handHold, handThrow, handRelax;
        Texture2D tile;
        /// <summary>
        /// Sized by TileExplosionInfo.textureCount, and LoadContent fills every slot with the asset
        /// named "broken" plus the index.
        /// </summary>
        Texture2D[] brokenTiles = new Texture2D[TileExplosionInfo.textureCount];
        Texture2D cloudBit;

        bool zoomOut = false;

        bool drawGame = true;
        bool drawWorldOverlay = false;
        bool drawPhysicsOverlay = false;
        bool drawTitleSafe = false;
        bool drawAIInfo = false;

        /// <summary>
        /// Toggled with B in Update. It can be forced back on while the world reports PreventAI.
        /// </summary>
        bool allowBadGuy = true;
        /// <summary>
        /// Toggled with Space and passed to SetTile when a tile is placed with the middle mouse
        /// button.
        /// </summary>
        bool placeNormalBlocks = true;

        Camera ClientCamera;
        public Camera Camera { get; private set; }

        /// <summary>
        /// Shared static overlay that any code may add to. Draw renders it and immediately begins a
        /// new frame, so anything added during the next Update appears in the following Draw.
        /// </summary>
        public static Overlay GlobalOverlay = new Overlay();
        Overlay overlay;
        Overlay uiTextOverlay;
        PhysicsOverlay physicsOverlay;

        PhysicsSimulator physics;
        ContinuousWorld continuousWorld;
        MousePickSpring mousePickSpring;
        Hero hero;
        BadGuy badGuy;
        ExplodingTiles explodingBlocks;
        CloudLayer[] cloudLayers = new CloudLayer[3];

        Song music;
        bool musicIsPlaying = false;

        const float musicDefaultVolume = 0.65f;

        bool wantMusic = true;

        const float gameOverFadeOutTime = 1.0f;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "Content";
            IsMouseVisible = true;
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// BeginRun comes after Initialize, which loads content. This means StartGame can already
        /// play the music and use the sounds loaded in LoadContent.
        /// </summary>
        protected override void BeginRun()
        {
            base.BeginRun();
            Camera = new Camera(graphics.GraphicsDevice.Viewport);
            Camera.NominalWorldSize = new Vector2(1280, 720);
            ClientCamera = Camera.CreateClientCamera(GraphicsDevice.Viewport);

            overlay = new Overlay();
            uiTextOverlay = new Overlay();
            physicsOverlay = new PhysicsOverlay(overlay);

            GlobalOverlay.BeginFrame();

            PhysicsSimulator.NarrowPhaseCollider = FarseerGames.FarseerPhysics.NarrowPhaseCollider.SAT;
            // Gravity points toward negative Y, which matches the game-over test that fires when
            // the hero falls below a fixed negative Y.
            physics = new PhysicsSimulator(new Vector2(0, -900));
            mousePickSpring = new MousePickSpring();

            continuousWorld = new ContinuousWorld(physics);

            explodingBlocks = new ExplodingTiles(physics);

            StartGame();
        }

        protected override void LoadContent()
        {
            sb = new SpriteBatch(GraphicsDevice);

            rlm = new OverlayDrawing.RoundLineManager();
            rlm.Init(GraphicsDevice, Content);

            font = Content.Load<SpriteFont>("Small");
            bigFont = Content.Load<SpriteFont>("Large");

            music = Content.Load<Song>("MTA");
            noooo = Content.Load<SoundEffect>("noooo");
            // realThrowSound keeps the loaded clip, because GameOver nulls throwSound and
            // StartGame restores it from here.
            realThrowSound = throwSound = Content.Load<SoundEffect>("throw");
            grabSound = Content.Load<SoundEffect>("grab");
            releaseSound = Content.Load<SoundEffect>("release");

            handHold = Content.Load<Texture2D>("handHold");
            handThrow = Content.Load<Texture2D>("handThrow");
            handRelax = Content.Load<Texture2D>("handRelax");

            tile = Content.Load<Texture2D>("tile");

            for (int i = 0; i < brokenTiles.Length; ++i)
                brokenTiles[i] = Content.Load<Texture2D>("broken" + i);

            cloudBit = Content.Load<Texture2D>("cloudBit");

            BadGuyLaser.PreloadContent(Content);
        }

        private void HandleDeveloperSettingsInput()
        {
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                Exit();

            if (Input.KeyWentDown(Keys.W))
                drawWorldOverlay = !drawWorldOverlay;

            if (Input.KeyWentDown(Keys.P))
                drawPhysicsOverlay = !drawPhysicsOverlay;

            if (Input.KeyWentDown(Keys.G))
                drawGame = !drawGame;

            // This single expression flips zoomOut and sets the zoom to 0.2 when zoomed out, or
            // 1.0 otherwise.
            if (Input.KeyWentDown(Keys.Z))
                Camera.Zoom = (zoomOut = !zoomOut) ? 0.2f : 1.0f;

            if (Input.KeyWentDown(Keys.T))
                drawTitleSafe = !drawTitleSafe;

            if (Input.KeyWentDown(Keys.A))
                drawAIInfo = !drawAIInfo;

            if (Input.KeyWentDown(Keys.Space))
                placeNormalBlocks = !placeNormalBlocks;

            if (badGuy != null && Input.KeyWentDown(Keys.Enter))
                badGuy.FireOn(WorldTileUnderMouse());
        }

        private Vector2 WorldPositionUnderMouse()
        {
            return Camera.ClientToWorld(new Vector2(Input.mouseState.X, Input.mouseState.Y));
        }

        /// <summary>
        /// The mouse's world position is resolved to a tile inside the current world bounding box.
        /// The column is then offset by WorldBeginX before the point is used with GetTile, SetTile
        /// and FireOn.
        /// </summary>
        private Point WorldTileUnderMouse()
        {
            Vector2 clientPos = WorldPositionUnderMouse();
            Point result = clientPos.ResolveToTile(continuousWorld.WorldBoundingBox, ContinuousWorld.worldWidthTiles, ContinuousWorld.sliceHeightTiles);
            result.X += continuousWorld.WorldBeginX;

            return result;
        }

        static public readonly Random RNG = new Random();

        private bool gameOver = false;
        private float gameOverTimer;
        private bool gameOverMouseHasBeenUp;

        private const double unitsToMeters = 0.03;

        double previousRecord;
        bool hasPreviousRecord = false;
        bool setRecord = false;
        bool displayRecord = false;

        double distanceOffset = 0;
        double bestDistance = 0;
        const double drawBestDistanceTime = 1.0;
        double drawBestDistanceTimer = -1.0;
        Vector2 drawBestDistanceLocation;

        /// <summary>
        /// Both arms retract and throwSound is nulled until StartGame restores it. The caller sets
        /// gameOver and the mouse flag.
        /// </summary>
        private void GameOver()
        {
            hero.leftArm.BeginRetract();
            hero.rightArm.BeginRetract();
            throwSound = null;
            noooo.Play();
        }

        /// <summary>
        /// Removes the hero's and the world's physics objects and drops the bad guy.
        /// ProcessAddedAndRemoved then applies the removals right away, so StartGame begins from an
        /// emptied simulator.
        /// </summary>
        private void ClearGame()
        {
            if (hero != null)
                hero.ClearPhysics(physics);
            hero = null;
            badGuy = null;

            continuousWorld.ClearPhysics(physics);
            explodingBlocks.Clear();

            physics.ProcessAddedAndRemoved();
        }

        private void StartGame()
        {
            MediaPlayer.Volume = musicDefaultVolume;
            if (wantMusic) MediaPlayer.Play(music);
            MediaPlayer.IsRepeating = true;
            musicIsPlaying = true;

            throwSound = realThrowSound;

            gameOver = false;
            gameOverTimer = 0;

            // Distance is distanceOffset plus a grab's X. With -672, a grab at X 672 counts as 0
            // units.
            distanceOffset = -672;
            bestDistance = 0.0;
            drawBestDistanceTimer = -1.0;
            setRecord = false;
            displayRecord = false;

            continuousWorld.SetupPhysics(physics);

            hero = new Hero();
            hero.SetupPhysics(physics, ContinuousWorld.PlayerStartPosition);
            hero.leftArm.GrabEvent += GrabHandler;
            hero.rightArm.GrabEvent += GrabHandler;

            Color cloud1Color = Color.Lerp(Color.LightGray, Color.Black, 0.05f);
            Color cloud2Color = Color.Lerp(Color.LightGray, Color.Black, 0.10f);
            Color cloud3Color = Color.Lerp(Color.LightGray, Color.Black, 0.15f);
            cloudLayers[0] = new CloudLayer(cloud1Color, 0.4f, 225, 0, -200);
            cloudLayers[1] = new CloudLayer(cloud2Color, 0.6f, -20, -200, -300);
            cloudLayers[2] = new CloudLayer(cloud3Color, 0.7f, -220, -300, 0);
        }

        /// <summary>
        /// The best distance must be saved before StartGame, because StartGame zeroes bestDistance.
        /// </summary>
        private void ResetGame()
        {
            if (bestDistance > previousRecord)
            {
                previousRecord = bestDistance;
                hasPreviousRecord = true;
            }

            ClearGame();
            StartGame();
        }

        /// <summary>
        /// Invoked by either arm's GrabEvent. For example, with offset -672, a grab at X 1000 gives
        /// 328 units. A new best restarts the one-second label timer at the grab point. "New
        /// Record!" is raised only the first time in a round that the best passes the previous
        /// record. Any later new best clears displayRecord again, so the label shows once.
        /// </summary>
        private void GrabHandler(Vector2 position)
        {
            double distance = distanceOffset + position.X;
            if (distance > bestDistance)
            {
                bestDistance = distance;
                drawBestDistanceTimer = drawBestDistanceTime;
                drawBestDistanceLocation = position;

                displayRecord = false;
                if (hasPreviousRecord && (!setRecord) && (distance > previousRecord))
                {
                    displayRecord = true;
                    setRecord = true;
                }
            }
        }

        /// <summary>
        /// Converts units to metres and rounds to a whole number. For example, 328 units times 0.03
        /// is 9.84, which prints as "10m".
        /// </summary>
        private static string DistanceAsString(double distance)
		{
			return (unitsToMeters * distance).ToString("F0") + "m";
		}

        /// <summary>
        /// Shifts every world object back by whole slices to keep coordinates small. For example,
        /// CurrentSlice 6 gives shift -6, so positions move by -6 slice widths in X. distanceOffset
        /// grows by the same amount, so later grab distances are unchanged. The hero gets the tile
        /// shift, while the bad guy and the world get the slice count. The camera target moves with
        /// everything else, so the view does not jump.
        /// </summary>
        private void DoRebase()
        {
            int shift = -continuousWorld.CurrentSlice;
            int tileShift = shift * ContinuousWorld.sliceWidthTiles;
            Vector2 positionShift = new Vector2(shift * ContinuousWorld.sliceWidth, 0);
            distanceOffset -= positionShift.X;
            drawBestDistanceLocation += positionShift;
            mousePickSpring.Rebase(positionShift);
            if (hero != null)
                hero.Rebase(positionShift, tileShift);
            if (badGuy != null)
                badGuy.Rebase(positionShift, shift);
            continuousWorld.Rebase(shift);
            explodingBlocks.Rebase(positionShift);
            foreach (var cloud in cloudLayers)
                cloud.Rebase(positionShift);
            Camera.WorldTarget += positionShift;
        }

		/// <summary>
		/// Acts only on the frame the middle button goes down. An occupied tile is cleared, and
		/// with Shift held it first spawns an explosion from the tile centre, the mouse position
		/// and whether it is a girder. An empty tile is filled, using placeNormalBlocks as the
		/// third argument.
		/// </summary>
		private void EditLevelUpdate()
		{
			if(Input.mouseState.MiddleButton == ButtonState.Pressed && Input.lastMouseState.MiddleButton == ButtonState.Released) {
				var tileUnderMouse = WorldTileUnderMouse();

				if(continuousWorld.GetTile(tileUnderMouse.X, tileUnderMouse.Y)) {
					if(Input.keyboardState.IsKeyDown(Keys.LeftShift) || Input.keyboardState.IsKeyDown(Keys.RightShift)) {
						explodingBlocks.AddExplosion(
							continuousWorld.TileCenter(tileUnderMouse.X, tileUnderMouse.Y),
							WorldPositionUnderMouse(),
							continuousWorld.IsGirderAt(tileUnderMouse.X, tileUnderMouse.Y)
						);
					}

					continuousWorld.ClearTile(tileUnderMouse.X, tileUnderMouse.Y);
					return;
				}

				continuousWorld.SetTile(
					tileUnderMouse.X, tileUnderMouse.Y, 
					placeNormalBlocks
				);
			}
		}
		
        /// <summary>
        /// MusicUpdate runs even when the window is inactive, so the game-over fade still advances.
        /// Everything after the IsActive check, including input and physics, pauses while the
        /// window is in the background.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            float deltaSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

            MusicUpdate();

            if (!this.IsActive)
                return;

            Input.Update();

            HandleDeveloperSettingsInput();

            // Rebasing happens once the world's current slice is six or more away from zero in
            // either direction, or when R is pressed.
            if (Math.Abs(continuousWorld.CurrentSlice) >= 6 || Input.KeyWentDown(Keys.R))
                DoRebase();

            physics.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
            mousePickSpring.Update(Camera, physics);

            if (hero != null)
            {
                hero.Update(Camera, physics, gameTime.ElapsedGameTime.TotalSeconds);
            }

            // Pressing B inside a PreventAI area toggles the flag, which is then forced back on.
            // The B check below then spawns a bad guy anyway. Outside such areas a bad guy spawns
            // automatically while it is allowed, and turning it off drops it.
            if (Input.KeyWentDown(Keys.B))
                allowBadGuy = !allowBadGuy;
            if (badGuy == null && continuousWorld.PreventAI)
                allowBadGuy = true;
            if (badGuy == null && allowBadGuy && hero != null && ((!continuousWorld.PreventAI) || (Input.KeyWentDown(Keys.B))))
                badGuy = new BadGuy(continuousWorld, hero, explodingBlocks, Content);
            if (badGuy != null && !allowBadGuy)
                badGuy = null;
            if (badGuy != null)
                badGuy.Update(Camera, deltaSeconds);

            for (int i = 0; i < cloudLayers.Length; ++i)
                cloudLayers[i].Update(Camera, deltaSeconds);

            EditLevelUpdate();

            if (hero != null)
            {
                // The camera follows only the hero's X and keeps Y at 0. FocusOn is set before the
                // world update, which uses it.
                Camera.WorldTarget = new Vector2(hero.body.Position.X, 0);
                continuousWorld.FocusOn = hero.body.Position.X;
            }
            continuousWorld.Update(Camera, physics, gameTime.ElapsedGameTime.TotalSeconds);
            explodingBlocks.Update(deltaSeconds);

            // The fall check fires only once per round because of the gameOver test.
            // gameOverMouseHasBeenUp starts false, so a button already held when the hero falls
            // cannot restart the game.
            if(!gameOver && hero != null && hero.body.Position.Y < -823.19995f )
            {
                GameOver();
                gameOverMouseHasBeenUp = false;
                gameOver = true;
            }

            if(gameOver)
            {
                gameOverTimer += deltaSeconds;
                // The hero's physics is removed 10 seconds into game over, which is ten times the
                // fade time.
                if(gameOverTimer > gameOverFadeOutTime * 10 && hero != null)
                {
                    hero.ClearPhysics(physics);
                    hero = null;
                }
                // A restart needs more than one second, a release on this frame, and the button
                // having been seen up after that second. Because the flag is only set afterwards,
                // the first release of a button held since the fall does not restart the game.
                if(gameOverTimer > 1.0f && Input.lastMouseState.LeftButton == ButtonState.Pressed && Input.mouseState.LeftButton == ButtonState.Released && gameOverMouseHasBeenUp)
                {
                    ResetGame();
                }
                if(gameOverTimer > 1.0f && Input.mouseState.LeftButton == ButtonState.Released)
                {
                    gameOverMouseHasBeenUp = true;
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Equal to the one-second threshold after which Update accepts the restart click. Draw
        /// uses it to decide when to show the prompt.
        /// </summary>
        const float gameOverAcceptInput = gameOverFadeOutTime;

        /// <summary>
        /// M toggles the music preference, but the player is only started or stopped while music is
        /// marked as playing. During game over, the volume eases from 0.65 at time 0 down toward 0.
        /// After one second the music stops and musicIsPlaying is cleared, so StartGame plays it
        /// again.
        /// </summary>
        private void MusicUpdate()
        {
            if(Input.KeyWentUp(Keys.M))
            {
                wantMusic = !wantMusic;
                if(musicIsPlaying)
                {
                    if(wantMusic) MediaPlayer.Play(music);
                    else MediaPlayer.Stop();
                }
            }

            if(gameOver && musicIsPlaying)
            {
                if(gameOverTimer > gameOverFadeOutTime)
                {
                    MediaPlayer.Volume = 0.0f;
                    musicIsPlaying = false;
                    MediaPlayer.Stop();
                    return;
                }
                float t = gameOverTimer.MapFrom(0, gameOverFadeOutTime).Clamp().EaseOutQuad();
                MediaPlayer.Volume = t.MapTo(musicDefaultVolume, 0);
            }
        }

        /// <summary>
        /// Clouds are drawn in their own sprite batch and the world and arms issue their own draws.
        /// One alpha-blended batch then wraps every overlay, because Overlay.EndFrame calls
        /// DrawString on it.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            Camera.SetViewport(GraphicsDevice.Viewport);
            GraphicsDevice.Clear(Color.LightGray);

            sb.Begin();
            for (int i = 0; i < cloudLayers.Length; ++i)
                cloudLayers[i].DrawSprites(Camera, sb, cloudBit);
            sb.End();
            
            if (drawGame)
            {
                explodingBlocks.Draw(sb, Camera, brokenTiles);
                continuousWorld.Draw(Camera, sb, tile);
                if (badGuy != null)
                    badGuy.Draw(Camera, sb);

                if (hero != null)
                {
                    hero.leftArm.Draw(Camera, rlm, sb, handHold, handThrow, handRelax);
                    hero.rightArm.Draw(Camera, rlm, sb, handHold, handThrow, handRelax);
                }
            }

            sb.Begin(SpriteBlendMode.AlphaBlend);
            overlay.BeginFrame();
            if (drawPhysicsOverlay)
                physicsOverlay.FillOverlay(physics);
            if (drawAIInfo)
            {
                if (badGuy != null)
                    badGuy.FillInfoOverlay(Camera, overlay);
                else
                    overlay.Text(Camera.ProjectionToWorld(new Vector2(-0.8f, 0.8f)), "No AI", Alignment.TopLeft);
            }

            overlay.EndFrame(Camera, rlm, sb, font);
            if (drawWorldOverlay)
                continuousWorld.DrawDebugOverlay(Camera);

            if (drawTitleSafe)
            {
                GlobalOverlay.Outline(Color.White, AABB.CreateBySize(Camera.WorldTarget, Camera.NominalWorldSize));
                GlobalOverlay.Outline(Color.Black, AABB.CreateBySize(Camera.WorldTarget, Camera.NominalWorldSize * 0.9f));
                GlobalOverlay.Outline(Color.Gray, AABB.CreateBySize(Camera.WorldTarget, Camera.NominalWorldSize * 0.8f));
            }

            // The global overlay is drawn and then restarted right away, so content added before
            // the next Draw is kept for that frame.
            GlobalOverlay.EndFrame(Camera, rlm, sb, font);

            // UI
            GlobalOverlay.BeginFrame();
            uiTextOverlay.BeginFrame();

            // The timer counts down by frame time from the one second set on a new best. The label
            // shows while the timer is positive.
            drawBestDistanceTimer -= gameTime.ElapsedGameTime.TotalSeconds;

            if (drawBestDistanceTimer > 0)
            {
                float fade = (float)drawBestDistanceTimer;
                const float inFadeTime = 1.0f;
                // Alpha is twice the remaining time, clamped to 1. The label stays solid black
                // until the last half second, then fades: at 0.25 s left it is at half alpha.
                Color textColor = Color.Lerp(Color.TransparentBlack, Color.Black, MathHelper.Clamp(2.0f * fade / inFadeTime, 0, 1));

                uiTextOverlay.Text(drawBestDistanceLocation + new Vector2(0, 12), DistanceAsString(bestDistance), Alignment.BottomCenter, textColor);
                if(displayRecord)
                {
                    uiTextOverlay.Text(drawBestDistanceLocation, "New Record!", Alignment.TopCenter, textColor);
                }
            }

            if(gameOver)
            {
                uiTextOverlay.Text(Camera.WorldTarget + new Vector2(0, 50), "Game Over", Alignment.BottomCenter);
                uiTextOverlay.Text(Camera.WorldTarget, "You made it " + DistanceAsString(bestDistance) + " before plummeting to your death.", Alignment.BottomCenter);
                if(hasPreviousRecord)
                {
                    string recordText;
                    if(bestDistance > previousRecord)
                        recordText = "You beat your previous record of " + DistanceAsString(previousRecord) + "!";
                    else
                        recordText = "(Record: " + DistanceAsString(previousRecord) + ")";
                    uiTextOverlay.Text(Camera.WorldTarget + new Vector2(0, -50), recordText, Alignment.BottomCenter);
                }
                // "Click to continue..." appears at the same one-second point after which Update
                // accepts the click.
                if(gameOverTimer > gameOverAcceptInput)
                {
                    uiTextOverlay.Text(Camera.WorldTarget + new Vector2(0, -100), "Click to continue...", Alignment.BottomCenter);
                }
            }

            // The UI text uses the large font, while the debug overlay uses the small one.
            uiTextOverlay.EndFrame(Camera, rlm, sb, bigFont);
            sb.End();

            base.Draw(gameTime);
        }
    }
}
