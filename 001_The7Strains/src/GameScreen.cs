/*
 * Runs one multi-round match. Initialize builds the board, a Farseer simulator with four walls
 * around the board, terrain, players, strains, HUD and wave manager, and wires them to one
 * another. Each active frame, Update steps physics and every manager, steers the camera and ends
 * the round once no uninfected player is alive, writing that round's figures into
 * gameOptions.PlayerStats. HandleInput moves gameState through RoundStart, GameInSession and
 * RoundOver, then either back to RoundStart or on to GameOver and a fresh GameScreen built on the
 * same gameOptions. Draw renders the world through the camera, then a screen-fixed overlay chosen
 * by gameState.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

#endregion

namespace The7Strains
{
    class GameScreen: Screen
    {
        #region Fields
        GameOptions gameOptions;
        SpriteBatch spriteBatch;
        GameBoard gameBoard;
        Body borderBody;
        /// <summary>
        /// Four static rectangles around the board's edges, all attached to borderBody, so bodies
        /// in the simulator collide with the board's outline.
        /// </summary>
        Geom[] borderGeometry ;
        Camera camera;
        TerrainManager terrainManager;
        PlayerManager playerManager;
        /// <summary>
        /// Set true on every active Update; the inactive branch of Update reads it to stop each
        /// player's controller vibration.
        /// </summary>
        bool controllerRumbleIsOn;
        StrainManager strainManager;
        PhysicsSimulator physicsSimulator;
        HUD hud;
        WaveManager waveManager;
        /// <summary>
        /// Current phase of the match. Update, HandleInput and Draw all branch on it, and only
        /// HandleInput moves it forward, except for the switch to RoundOver in Update.
        /// </summary>
        GameState gameState;
        Texture2D roundsBackground;
        Texture2D statsLegend;
        /// <summary>
        /// Indexed by PlayerGameAsset.ColorIndex, in the order LoadContent fills it: blue, green,
        /// orange, purple, red.
        /// </summary>
        Texture2D[] quickStats = new Texture2D[5]; //One for each player color.
        Texture2D instructionsStartRound;
        Texture2D instructionsNextRound;
        Texture2D instructionsGameStats;
        Texture2D instructionsGameOver;
        Texture2D gameOptionsTitle;
        Texture2D gameOptionsBackground;
        SpriteFont statsFont;
        SpriteFont gameOptionsFont;
        /// <summary>
        /// Guards the round-end stats write in Update. It is cleared once the write runs and set
        /// again when the next round starts, so each round appends exactly one entry per player.
        /// </summary>
        bool updateStatsSwitch = true;
        #endregion

        #region Initialization
        /// <summary>
        /// Only stores the options. Every object is built in Initialize, so no other member can be
        /// used before Initialize has run.
        /// </summary>
        public GameScreen(GameOptions gameOptions)
        {
            this.gameOptions = gameOptions;
        }

        /// <summary>
        /// Order matters here: gameBoard must exist before the camera, terrain and players that
        /// read its size, and physicsSimulator before the managers that receive it. Terrain is
        /// generated before its rocks are copied into strainManager, and players are added before
        /// strainManager and the HUD take their player arrays.
        /// </summary>
        public override void Initialize()
        {
            #region Create Objects
            //Create Objects.
            gameBoard = new GameBoard(ScreenManager.Game, gameOptions.GameBoardSize);
            // Registers a circular zone of radius 50 at the board's center with the board.
            DeadZone d = new DeadZone();
            d.Origin = new Vector2(gameBoard.Width/2, gameBoard.Height/2);
            d.Radius = 50;
            gameBoard.AddDeadZone(d);
            camera = new Camera(this.ScreenManager.Game.GraphicsDevice, gameBoard);

            #region Farseer
            //Create Simulator.
            physicsSimulator = new PhysicsSimulator();

            //Create border for the map, keeps floor collidable.
            borderBody = BodyFactory.Instance.CreateRectangleBody(gameBoard.Width, gameBoard.Height, 1);
            // Static, so the simulator never moves the walls, whatever hits them.
            borderBody.IsStatic = true;
            // The body sits at the board's center, and each wall's offset below is measured from
            // that point.
            borderBody.Position = new Vector2(gameBoard.Width / 2, gameBoard.Height / 2);
            borderGeometry = new Geom[4];
            // Each wall is 20 thick and sits half the board plus 10 from the center, so its inner
            // face lies exactly on the board edge. For a board 1000 wide, the left wall's center
            // is at -510 from the body, so it spans world x from -20 to 0.
            borderGeometry[0] = GeomFactory.Instance.CreateRectangleGeom(physicsSimulator, borderBody,
                20, gameBoard.Height, new Vector2(-gameBoard.Width * .5f-10, 0), 0);
            borderGeometry[1] = GeomFactory.Instance.CreateRectangleGeom(physicsSimulator, borderBody,
                20, gameBoard.Height, new Vector2(gameBoard.Width * .5f+10, 0), 0);
            borderGeometry[2] = GeomFactory.Instance.CreateRectangleGeom(physicsSimulator, borderBody,
                gameBoard.Width, 20, new Vector2(0, -gameBoard.Height * .5f-10), 0);
            // The top and bottom walls are as wide as the board, with no corner overlap. The side
            // walls are as tall as the board.
            borderGeometry[3] = GeomFactory.Instance.CreateRectangleGeom(physicsSimulator, borderBody,
                gameBoard.Width, 20, new Vector2(0, gameBoard.Height * .5f+10), 0);
            #endregion

            terrainManager = new TerrainManager(ScreenManager.Game, gameBoard, gameOptions);
            terrainManager.AudioManager = ScreenManager.AudioManager;
            terrainManager.PhysicsSimulator = physicsSimulator;
            terrainManager.NumberOfMountains = gameOptions.NumberOfMountains;
            terrainManager.NumberOfTrees = gameOptions.NumberOfTrees;
            terrainManager.NumberOfRocks = gameOptions.NumberOfRocks;
            // Counts for mountains, trees and rocks must be set before this call, since generation
            // reads them.
            terrainManager.GenerateTerrain();

            playerManager = new PlayerManager(ScreenManager.Game, gameBoard, gameOptions, physicsSimulator, ScreenManager.AudioManager);
            foreach (PlayerOptions p in gameOptions.Players)
            {
                playerManager.AddPlayer(p);
            }

            strainManager = new StrainManager(ScreenManager.Game, gameBoard, gameOptions);
            strainManager.PhysicsSimulator = physicsSimulator;
            strainManager.AudioManager = ScreenManager.AudioManager;
            strainManager.Players = playerManager.Players;
            // An array snapshot of the current rocks. When rocks are reset for a new round,
            // HandleInput takes a fresh snapshot so strains do not keep the old set.
            strainManager.Rocks = terrainManager.Rocks.ToArray();

            // The HUD receives its own array of players taken at this point, so players added
            // later would not appear in it.
            hud = new HUD(this.ScreenManager, camera, playerManager.Players.ToArray());
            waveManager = new WaveManager(strainManager, hud, gameOptions);

            //Set State.
            gameState = GameState.RoundStart;
            ScreenManager.AudioManager.TurnAutoPlayingOn();
            ScreenManager.AudioManager.TurnAmbientPlayingOn();
            #endregion

            #region Update Stats
            // One Stats per player, added in playerManager.Players order. The round-end code in
            // Update indexes PlayerStats by a player's position in that array, so this relies on
            // PlayerStats being empty beforehand. UnloadContent clears it for the next match.
            for(int i = 0; i < playerManager.Players.Length; i++)
            {
                Stats s = new Stats();
                s.NumberOfPlayers = playerManager.Players.Length;
                s.Player = playerManager.Players[i];
                gameOptions.PlayerStats.Add(s);
            }
            // Rounds are counted from 1. HandleInput compares CurrentRound with NumberOfRounds to
            // choose between the next round and game over.
            gameOptions.CurrentRound = 1;
            #endregion

            #region Event Handling
            // The subscriptions to sign-in and sign-out stay live until UnloadContent detaches
            // them.
            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(PlayerIsLoggingInEventHandler);
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(PlayerIsLoggingOutEventHandler);
            #endregion

            base.Initialize();
        }

        /// <summary>
        /// Loads the panel textures, instruction images and two fonts used only by Draw's overlay.
        /// The quick-stats textures must stay in the color order that ColorIndex expects.
        /// </summary>
        public override void LoadContent()
        {
            spriteBatch = new SpriteBatch(ScreenManager.Game.GraphicsDevice);
            roundsBackground = ScreenManager.Game.Content.Load<Texture2D>(@"Images/Rounds/RoundsBackground");
            statsLegend = ScreenManager.Game.Content.Load<Texture2D>(@"Images/Rounds/StatsLegend");
            quickStats[0] = ScreenManager.Game.Content.Load<Texture2D>(@"Images/Rounds/QuickStatsBlue");
            quickStats[1] = ScreenManager.Game.Content.Load<Texture2D>(@"Images/Rounds/QuickStatsGreen");
            quickStats[2] = ScreenManager.Game.Content.Load<Texture2D>(@"Images/Rounds/QuickStatsOrange");
            quickStats[3] = ScreenManager.Game.Content.Load<Texture2D>(@"Images/Rounds/QuickStatsPurple");
            quickStats[4] = ScreenManager.Game.Content.Load<Texture2D>(@"Images/Rounds/QuickStatsRed");
            instructionsStartRound = ScreenManager.Game.Content.Load<Texture2D>(@"Images/Instructions/GameScreenStartRound");
            instructionsNextRound = ScreenManager.Game.Content.Load<Texture2D>(@"Images/Instructions/GameScreenNextRound");
            instructionsGameStats = ScreenManager.Game.Content.Load<Texture2D>(@"Images/Instructions/GameScreenGameStats");
            instructionsGameOver = ScreenManager.Game.Content.Load<Texture2D>(@"Images/Instructions/GameScreenGameOver");
            gameOptionsTitle = ScreenManager.Game.Content.Load<Texture2D>(@"Images/Instructions/GameScreenGameOptions");
            gameOptionsBackground = ScreenManager.Game.Content.Load<Texture2D>(@"Images/Instructions/GameScreenGameOptionsBackground");
            statsFont = ScreenManager.Game.Content.Load<SpriteFont>(@"Fonts/Miramonte14Regular");
            gameOptionsFont = ScreenManager.Game.Content.Load<SpriteFont>(@"Fonts/Miramonte18Bold");
            base.LoadContent();
        }

        public override void UnloadContent()
        {
            // Each manager and the board release their own content before the shared option lists
            // are cleared.
            terrainManager.UnloadContent();
            playerManager.UnloadContent();
            strainManager.UnloadContent();
            gameBoard.UnloadContent();
            // Detaching with a new delegate works because delegates compare equal by target and
            // method, so this removes the handlers added in Initialize.
            SignedInGamer.SignedIn -= new EventHandler<SignedInEventArgs>(PlayerIsLoggingInEventHandler);
            SignedInGamer.SignedOut -= new EventHandler<SignedOutEventArgs>(PlayerIsLoggingOutEventHandler);
            // Clearing both lists lets a later GameScreen built on the same gameOptions, as the
            // GameOver restart does, start with empty infection order and stats.
            gameOptions.InfectedPlayers.Clear();
            gameOptions.PlayerStats.Clear();
            base.UnloadContent();
        }
        #endregion

        #region Update and Draw
        /// <summary>
        /// UpdateGameScreen.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The base call runs first so IsActive reflects this frame's screen stack before the
            // check below.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (IsActive)
            {

                // Outside GameInSession players are held in place, but physics, strains, terrain,
                // camera and waves still update.
                if (gameState != GameState.GameInSession)
                {
                    playerManager.HoldPlayer();
                }
                controllerRumbleIsOn = true;
                // Farseer is stepped in seconds. A 16 ms frame gives 0.016.
                physicsSimulator.Update((gameTime.ElapsedGameTime.Milliseconds * 0.001f));
                playerManager.Update(gameTime);
                strainManager.Update(gameTime);
                terrainManager.Update(gameTime);
                
                // The camera aims at the players who are still uninfected, so it keeps them in
                // view.
                camera.SetDestination(playerManager.PositionsOfNotInfectedPlayers);
                camera.Update();

                waveManager.Update(gameTime);

                #region Check for end of round
                // end becomes true only when the loop finds no player who is NotInfected and
                // alive. Example: A infected, B uninfected and alive gives a break with false.
                // Both infected gives true. With no players the loop never runs and end stays
                // false.
                bool end = false;
                foreach (PlayerGameAsset p in playerManager.Players)
                {
                    if (p.PlayerState == PlayerState.NotInfected && p.IsAlive)
                    {
                        end = false;
                        break;
                    }
                    end = true;
                }
                // The end condition stays true for every frame of RoundOver, so updateStatsSwitch
                // limits the write to a single pass.
                if (end && updateStatsSwitch)
                {
                    gameState = GameState.RoundOver;
                    ScreenManager.AudioManager.PlaySound("MenuWrong");
                    // playersIndex walks PlayerStats in step with playerManager.Players, which
                    // keeps the Initialize ordering aligned.
                    int playersIndex = 0;

                    //Update Stats.
                    foreach (PlayerGameAsset p in playerManager.Players)
                    {
                        // Each list gains one value per finished round, giving the per-round
                        // history that the Stats totals read on the GameOver panel.
                        gameOptions.PlayerStats[playersIndex].StatsScore.Add(p.StatsScore);
                        gameOptions.PlayerStats[playersIndex].StatsNumberOfThrows.Add(p.StatsNumberOfThrows);
                        gameOptions.PlayerStats[playersIndex].StatsNumberOfStrainsHit.Add(p.StatsNumberOfStrainsHit);
                        gameOptions.PlayerStats[playersIndex].StatsNumberOfStrainsSquashed.Add(p.StatsNumberOfStrainsSquashed);
                        // infectedIndex tracks the position in InfectedPlayers, and number turns
                        // it into a 1-based place capped at 4. Example: a player found at position
                        // 1 records 2, and one at position 5 records 4.
                        int infectedIndex = 0;
                        int number = 0;
                        for (int i = 0; i < gameOptions.InfectedPlayers.Count; i++)
                        {   
                            if (gameOptions.InfectedPlayers[i].PlayerIndex == p.PlayerIndex)
                            {
                                if (infectedIndex == 0)
                                {
                                    number = 1;
                                }
                                else if (infectedIndex == 1)
                                {
                                    number = 2;
                                }
                                else if (infectedIndex == 2)
                                {
                                    number = 3;
                                }
                                else
                                {
                                    number = 4;
                                }
                                // Only players found in InfectedPlayers get an entry, so
                                // StatsInfectedOrder can end up shorter than the other per-round
                                // lists.
                                gameOptions.PlayerStats[playersIndex].StatsInfectedOrder.Add(number);
                                break;
                            }
                            infectedIndex++;
                        }
                        playersIndex++;
                    }
                    updateStatsSwitch = false;
                }
                #endregion
            }
            else if (controllerRumbleIsOn)
            {
                foreach(PlayerGameAsset p in playerManager.Players)
                {
                    p.IsRumbling = false;
                    GamePad.SetVibration(p.PlayerIndex, 0, 0);
                }
            }
        }

        /// <summary>
        /// HandleInput.
        /// </summary>
        /// <param name="input">Player input.</param>
        public override void HandleInput(InputState input)
        {
            // A null input state is rejected before any branch reads it.
            if (input == null)
                throw new ArgumentNullException("input");

            if (IsActive)
            {
                PlayerIndex playerIndex;
                #region Leave game.
                // Back from any controller opens the quit prompt, but only if that controller
                // belongs to a player in this match.
                if (input.IsNewButtonPress(Buttons.Back, null, out playerIndex))
                {
                    foreach (PlayerGameAsset p in playerManager.Players)
                    {
                        if (p.PlayerIndex == playerIndex)
                        {
                            MessageBoxScreen quitConfirm = new MessageBoxScreen("Leaving?", "Are you sure you wish to leave this game?");
                            quitConfirm.Accepted += ConfirmQuitMessageBoxAccepted;
                            ScreenManager.AddScreen(quitConfirm, playerIndex);
                            // input.Update() runs on the same InputState before the Start checks
                            // later in this method read it.
                            input.Update();
                            break;
                        }
                    }   
                }
                #endregion


                // Each state accepts only its own presses. Start begins a round, pauses, advances
                // to the next round, shows game over or restarts, depending on gameState.
                if (gameState == GameState.RoundStart)
                {
                    #region Check for game start.
                    PlayerIndex startRoundPlayerIndex;
                    // Start from a player in this match begins the round. InfectedPlayers is
                    // cleared here so the infection order reflects only this round.
                    if (input.IsNewButtonPress(Buttons.Start, null, out startRoundPlayerIndex))
                    {
                        foreach(PlayerGameAsset p in playerManager.Players)
                        {
                            if (p.PlayerIndex == startRoundPlayerIndex)
                            {
                                ScreenManager.AudioManager.PlaySound("MenuSelect");
                                gameState = GameState.GameInSession;
                                input.Update();
                                waveManager.StartWaves();
                                gameOptions.InfectedPlayers.Clear();
                            }
                        }
                    }
                    #endregion
                }
                else if (gameState == GameState.GameInSession)
                {
                    #region Check for disconnected controller.
                    // A controller counts as disconnected when its current state is not connected
                    // but GamePadWasConnected says it was. Only the first such player in
                    // gameOptions.Players is reported.
                    bool disconnect = false;
                    // PlayerIndex's default value. It is read only when disconnect is true, and by
                    // then the loop has assigned it.
                    PlayerIndex disconnectPlayerIndex = new PlayerIndex();
                    foreach (PlayerOptions p in gameOptions.Players)
                    {
                        disconnect = !input.CurrentGamePadStates[(int)p.PlayerIndex].IsConnected && input.GamePadWasConnected[(int)p.PlayerIndex];
                        if (disconnect) {
                            disconnectPlayerIndex = p.PlayerIndex;
                            break;
                        }
                    }
                    #endregion


                    #region Pause game.
                    // Start during play pauses the game, again only for controllers that belong to
                    // this match.
                    if (input.IsNewButtonPress(Buttons.Start, null, out playerIndex))
                    {
                        foreach (PlayerGameAsset p in playerManager.Players)
                        {
                            if (p.PlayerIndex == playerIndex)
                            {
                                ScreenManager.AudioManager.PlaySound("MenuSelect");
                                ScreenManager.AddScreen(new PauseMenuScreen(gameOptions), playerIndex);
                            }
                        }
                    }
                    // A disconnect forces a pause menu with no controlling player, with a message
                    // box naming the player on top of it.
                    if (disconnect)
                    {
                        foreach(PlayerOptions p in gameOptions.Players)
                        {
                            if (disconnectPlayerIndex == p.PlayerIndex)
                            {
                                ScreenManager.AddScreen(new PauseMenuScreen(gameOptions), null);
                                String message = p.Gamertag + "'s controller has become disconnected. Please\nreconnect the controller, or restart the game without " + p.Gamertag + ".";
                                MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen("Controller Disconnected", message);
                                ScreenManager.AddScreen(confirmExitMessageBox, ControllingPlayer);
                                break;
                            }
                        }
                    }
                    #endregion

                    // Player input reaches the player manager only while a round is in session.
                    playerManager.HandleInput(input);
                }
                else if (gameState == GameState.RoundOver)
                {
                    // StopWaves runs on every RoundOver frame, not only once.
                    waveManager.StopWaves();
                    // Example: with 3 rounds, rounds 1 and 2 lead to the next round. Round 3 fails
                    // the test and leads to game over.
                    if (gameOptions.CurrentRound < gameOptions.NumberOfRounds)
                    {
                        #region Start next round.
                        if (input.IsNewButtonPress(Buttons.Start, null, out playerIndex))
                        {
                            foreach (PlayerGameAsset p in playerManager.Players)
                            {
                                if (p.PlayerIndex == playerIndex)
                                {
                                    gameState = GameState.RoundStart;
                                    input.Update();
                                    // Strains, players and rocks are reset, and then strainManager
                                    // gets a new rock snapshot. Taking it before ResetRocks would
                                    // leave the strains with the old rocks. Re-arming
                                    // updateStatsSwitch lets the next round's end be recorded.
                                    strainManager.ResetStrains();
                                    playerManager.ResetPlayers();
                                    terrainManager.ResetRocks();
                                    strainManager.Rocks = terrainManager.Rocks.ToArray();
                                    gameOptions.CurrentRound += 1;
                                    updateStatsSwitch = true;
                                    ScreenManager.AudioManager.PlaySound("MenuSelect");
                                }
                            }
                        }
                        #endregion
                    }
                    else
                    {
                        #region Go to game over screen.
                        if (input.IsNewButtonPress(Buttons.Start, null, out playerIndex))
                        {
                            foreach (PlayerGameAsset p in playerManager.Players)
                            {
                                if (p.PlayerIndex == playerIndex)
                                {
                                    // GameOver only changes what Draw shows. Nothing is unloaded
                                    // until Start is pressed again.
                                    gameState = GameState.GameOver;
                                    ScreenManager.AudioManager.PlaySound("MenuSelect");
                                    input.Update();
                                }
                            }
                        }
                        #endregion
                    }
                }
                else if (gameState == GameState.GameOver)
                {
                    // Start on the game-over panel stops music and ambient sound, then loads a new
                    // GameScreen that reuses this gameOptions, including its players and round
                    // count.
                    waveManager.StopWaves();
                    if (input.IsNewButtonPress(Buttons.Start, null, out playerIndex))
                    {
                        foreach (PlayerGameAsset p in playerManager.Players)
                        {
                            if (p.PlayerIndex == playerIndex)
                            {
                                ScreenManager.AudioManager.PlaySound("MenuSelect");
                                ScreenManager.AudioManager.TurnAutoPlayingOff(false);
                                ScreenManager.AudioManager.TurnAmbientPlayingOff(false);
                                LoadingScreen.Load(ScreenManager, true, null, new GameScreen(gameOptions));
                            }
                        }
                    }
                }
            }
            // The base handler runs on every call, whether or not this screen is active.
            base.HandleInput(input);
        }

        /// <summary>
        /// DrawGameScreen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // The world pass draws through the camera matrix. With BackToFront sorting, sprites at
            // layer depth 0 appear in front of those at .1, which is why text on the overlay uses
            // 0.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.BackToFront, SaveStateMode.None, camera.Matrix);
            gameBoard.Draw(spriteBatch);
            terrainManager.Draw(spriteBatch);
            playerManager.Draw(spriteBatch);
            strainManager.Draw(spriteBatch);
            spriteBatch.End();

            // The second pass has no matrix, so overlays and the HUD stay fixed on screen while
            // the camera moves.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.BackToFront, SaveStateMode.None);
            #region Draw Instruction Screens.
            // The anchor is the horizontal middle of the viewport, 90 pixels below the top of the
            // title-safe area.
            Vector2 center = new Vector2(this.ScreenManager.GraphicsDevice.Viewport.Width / 2, this.ScreenManager.TitleSafe.Top + 90);
            if (gameState != GameState.GameInSession)
            {
                // Shifted down by half the background's height, so the heading panel's top edge
                // sits on the anchor because panels are drawn around their centers.
                center += new Vector2(0, roundsBackground.Height / 2);
                if (gameState == GameState.RoundStart)
                {
                    spriteBatch.Draw(roundsBackground, center, null, Color.White, 0f, new Vector2(roundsBackground.Width / 2, roundsBackground.Height / 2), 1, SpriteEffects.None, .1f);
                    String round = "Round " + gameOptions.CurrentRound + " of " + gameOptions.NumberOfRounds;
                    Vector2 size = ScreenManager.BoldFont.MeasureString(round);
                    spriteBatch.DrawString(ScreenManager.BoldFont, round, center, Color.White, 0f, size / 2f, 1, SpriteEffects.None, 0f);
                    // From here center steps downward. Each step is roughly half the height of the
                    // element above plus half of the next one, plus a small gap, so rows stack
                    // without overlapping.
                    center += new Vector2(0, (roundsBackground.Height + 30));
                    spriteBatch.Draw(gameOptionsTitle, center, null, Color.White, 0f, new Vector2(gameOptionsTitle.Width / 2, gameOptionsTitle.Height / 2), 1, SpriteEffects.None, .1f);
                    center += new Vector2(0, (roundsBackground.Height / 2 + gameOptionsBackground.Height / 2 + 5));
                    //Rock Capacity.
                    spriteBatch.Draw(gameOptionsBackground, center, null, Color.White, 0f, new Vector2(gameOptionsBackground.Width / 2, gameOptionsBackground.Height / 2), 1, SpriteEffects.None, .1f);
                    String s = "Rock Capacity: " + gameOptions.NumberOfRocksPlayerCanHold;
                    size = gameOptionsFont.MeasureString(s);
                    spriteBatch.DrawString(gameOptionsFont, s, center, Color.White, 0f, size / 2f, 1, SpriteEffects.None, 0f);
                    // Friendly fire and the infection outcome only matter with other players, so
                    // those rows appear only when there is more than one player.
                    if (playerManager.Players.Length > 1)
                    {
                        //Friendly Fire Options
                        center += new Vector2(0, (gameOptionsBackground.Height + 5));
                        spriteBatch.Draw(gameOptionsBackground, center, null, Color.White, 0f, new Vector2(gameOptionsBackground.Width / 2, gameOptionsBackground.Height / 2), 1, SpriteEffects.None, .1f);
                        String ff;
                        if (gameOptions.FriendlyFireOption == OnOff.On)
                        {
                            ff = "Friendly Fire On";
                        }
                        else
                        {
                            ff = "Friendly Fire Off";
                        }
                        size = gameOptionsFont.MeasureString(ff);
                        spriteBatch.DrawString(gameOptionsFont, ff, center, Color.White, 0f, size / 2f, 1, SpriteEffects.None, 0f);
                        //Infected Options
                        center += new Vector2(0, (gameOptionsBackground.Height + 5));
                        spriteBatch.Draw(gameOptionsBackground, center, null, Color.White, 0f, new Vector2(gameOptionsBackground.Width / 2, gameOptionsBackground.Height / 2), 1, SpriteEffects.None, .1f);
                        String strain;
                        if (gameOptions.InfectedOption == OnInfected.Strain)
                        {
                            strain = "Infected: Become strain";
                        }
                        else
                        {
                            strain = "Infected: Death";
                        }
                        size = gameOptionsFont.MeasureString(strain);
                        spriteBatch.DrawString(gameOptionsFont, strain, center, Color.White, 0f, size / 2f, 1, SpriteEffects.None, 0f);
                    }
                    //Strain Speed Options
                    center += new Vector2(0, (gameOptionsBackground.Height + 5));
                    spriteBatch.Draw(gameOptionsBackground, center, null, Color.White, 0f, new Vector2(gameOptionsBackground.Width / 2, gameOptionsBackground.Height / 2), 1, SpriteEffects.None, .1f);
                    // Starts empty, so an unlisted StrainSpeed value draws an empty row rather
                    // than failing.
                    String speed = String.Empty;
                    if (gameOptions.StrainSpeedOption == StrainSpeed.VerySlow)
                    {
                        speed = "Strain Speed: Very Slow";
                    }
                    else if (gameOptions.StrainSpeedOption == StrainSpeed.Slow)
                    {
                        speed = "Strain Speed: Slow";
                    }
                    else if (gameOptions.StrainSpeedOption == StrainSpeed.Normal)
                    {
                        speed = "Strain Speed: Normal";
                    }
                    else if (gameOptions.StrainSpeedOption == StrainSpeed.Fast)
                    {
                        speed = "Strain Speed: Fast";
                    }
                    else if (gameOptions.StrainSpeedOption == StrainSpeed.VeryFast)
                    {
                        speed = "Strain Speed: Very Fast";
                    }
                    size = gameOptionsFont.MeasureString(speed);
                    spriteBatch.DrawString(gameOptionsFont, speed, center, Color.White, 0f, size / 2f, 1, SpriteEffects.None, 0f);
                    center += new Vector2(0, (gameOptionsBackground.Height / 2 + instructionsNextRound.Height / 2 + 30));
                    spriteBatch.Draw(instructionsStartRound, center, null, Color.White, 0f, new Vector2(instructionsStartRound.Width / 2, instructionsStartRound.Height / 2), 1, SpriteEffects.None, .1f);
                }
                else if(gameState == GameState.RoundOver)
                {
                    spriteBatch.Draw(roundsBackground, center, null, Color.White, 0f, new Vector2(roundsBackground.Width / 2, roundsBackground.Height / 2), 1, SpriteEffects.None, .1f);
                    String round = "Round " + gameOptions.CurrentRound + " Over!";
                    Vector2 size = ScreenManager.BoldFont.MeasureString(round);
                    spriteBatch.DrawString(ScreenManager.BoldFont, round, center, Color.White, 0f, size / 2f, 1, SpriteEffects.None, 0f);
                    // On RoundOver the stats legend sits under the heading, followed by one
                    // quick-stats row per player for the round just played.
                    center += new Vector2(0, (roundsBackground.Height / 2 + statsLegend.Height / 2 + 35));
                    spriteBatch.Draw(statsLegend, center, null, Color.White, 0f, new Vector2(statsLegend.Width / 2, statsLegend.Height / 2), 1, SpriteEffects.None, .1f);
                    #region Draw quickstats in score order.
                    // Selection sort by round score, highest first. Because of the >=, a tie goes
                    // to the player later in the list. highestPlayer is never null, since unsorted is
                    // never empty inside the loop.
                    List<PlayerGameAsset> unsorted = new List<PlayerGameAsset>();
                    unsorted.AddRange(playerManager.Players);
                    List<PlayerGameAsset> players = new List<PlayerGameAsset>();
                    PlayerGameAsset highestPlayer = null;
                    int scoreHigh = Int32.MinValue;
                    for (int x = 0; x < playerManager.Players.Length; x++)
                    {
                        foreach (PlayerGameAsset p in unsorted)
                        {
                            if (p.StatsScore >= scoreHigh)
                            {
                                highestPlayer = p;
                                scoreHigh = p.StatsScore;
                            }
                        }
                        players.Add(highestPlayer);
                        unsorted.Remove(highestPlayer);
                        scoreHigh = Int32.MinValue;
                    }
                    #endregion
                    foreach (PlayerGameAsset p in players)
                    {
                        // Each row moves center down from the previous one, using the legend's
                        // half-height and the row texture's half-height plus 3.
                        center += new Vector2(0, (statsLegend.Height / 2 + quickStats[p.ColorIndex].Height / 2 + 3));
                        Vector2 size2 = ScreenManager.BoldFont.MeasureString(p.Gamertag);
                        // The gamertag is drawn twice: a translucent white copy shifted by (2, 2)
                        // at depth .1 behind the colored copy at depth 0, giving a shadow. Both
                        // sit 20 pixels left of the row panel, centered on their own width.
                        spriteBatch.DrawString(ScreenManager.BoldFont, p.Gamertag, center + new Vector2(-(quickStats[p.ColorIndex].Width / 2) - size2.X / 2 - 20 + 2, 2), new Color(Color.White, .8f), 0f, size2 / 2f, 1, SpriteEffects.None, .1f);
                        spriteBatch.DrawString(ScreenManager.BoldFont, p.Gamertag, center + new Vector2(-(quickStats[p.ColorIndex].Width / 2) - size2.X / 2 - 20, 0), p.FontColor, 0f, size2 / 2f, 1, SpriteEffects.None, 0f);
                        spriteBatch.Draw(quickStats[p.ColorIndex], center, null, new Color(Color.White, .8f), 0f, new Vector2(quickStats[p.ColorIndex].Width / 2, quickStats[p.ColorIndex].Height / 2), 1, SpriteEffects.None, .1f);
                        // Values are placed at fixed x offsets from the row's center: squashed
                        // strains at -151, accuracy at -59, infection order at 52 and score at
                        // 146.
                        spriteBatch.DrawString(statsFont, p.StatsNumberOfStrainsSquashed.ToString(), center + new Vector2(-151, 1), p.FontColor, 0f, statsFont.MeasureString(p.StatsNumberOfStrainsSquashed.ToString()) / 2f, 1, SpriteEffects.None, 0f);
                        float acc;
                        // Zero throws shows 0% and avoids dividing by zero. Otherwise hits over
                        // throws is truncated to a whole percent: 3 hits in 7 throws gives 42.857,
                        // shown as "42%".
                        if (p.StatsNumberOfThrows == 0)
                        {
                            acc = 0;
                        }
                        else
                        {
                            acc = (((float)p.StatsNumberOfStrainsHit / p.StatsNumberOfThrows) * 100);
                            acc = (int)acc;
                        }
                        String accuracy = acc.ToString() + "%";
                        spriteBatch.DrawString(statsFont, accuracy, center + new Vector2(-59, 1), p.FontColor, 0f, statsFont.MeasureString(accuracy) / 2f, 1, SpriteEffects.None, 0f);
                        String infectedOrder = String.Empty;
                        // The place in InfectedPlayers becomes a word. Players never infected show
                        // "NA", and a place of 4 or more leaves the text empty.
                        int number = gameOptions.InfectedPlayers.IndexOf(p);
                        if (number != -1)
                        {
                            if (number == 0)
                            {
                                infectedOrder = "First";
                            }
                            else if(number == 1)
                            {
                                infectedOrder = "Second";
                            }
                            else if(number == 2)
                            {
                                infectedOrder = "Third";
                            }
                            else if(number == 3)
                            {
                                infectedOrder = "Fourth";
                            }
                        }
                        else
                        {
                            infectedOrder = "NA";
                        }
                        spriteBatch.DrawString(statsFont, infectedOrder, center + new Vector2(52, 1), p.FontColor, 0f, statsFont.MeasureString(infectedOrder) / 2f, 1, SpriteEffects.None, 0f);
                        spriteBatch.DrawString(statsFont, p.StatsScore.ToString(), center + new Vector2(146, 1), p.FontColor, 0f, statsFont.MeasureString(p.StatsScore.ToString()) / 2f, 1, SpriteEffects.None, 0f);
                    }
                    // The closing instruction is placed using the first quick-stats texture's
                    // height.
                    center += new Vector2(0, (quickStats[0].Height / 2 + instructionsGameStats.Height / 2 + 35));
                    // After the last round Start leads to the game-over stats, so that instruction
                    // replaces the next-round one.
                    if (gameOptions.CurrentRound >= gameOptions.NumberOfRounds)
                    {
                        spriteBatch.Draw(instructionsGameStats, center, null, Color.White, 0f, new Vector2(instructionsGameStats.Width / 2, instructionsGameStats.Height / 2), 1, SpriteEffects.None, .1f);
                    }
                    else
                    {
                        spriteBatch.Draw(instructionsNextRound, center, null, Color.White, 0f, new Vector2(instructionsNextRound.Width / 2, instructionsNextRound.Height / 2), 1, SpriteEffects.None, .1f);
                    }
                }
                else if (gameState == GameState.GameOver)
                {
                    spriteBatch.Draw(roundsBackground, center, null, Color.White, 0f, new Vector2(roundsBackground.Width / 2, roundsBackground.Height / 2), 1, SpriteEffects.None, .1f);
                    String round = "Cumulative Game Stats";
                    Vector2 size = ScreenManager.BoldFont.MeasureString(round);
                    spriteBatch.DrawString(ScreenManager.BoldFont, round, center, Color.White, 0f, size / 2f, 1, SpriteEffects.None, 0f);
                    center += new Vector2(0, (roundsBackground.Height / 2 + statsLegend.Height / 2 + 35));
                    spriteBatch.Draw(statsLegend, center, null, Color.White, 0f, new Vector2(statsLegend.Width / 2, statsLegend.Height / 2), 1, SpriteEffects.None, .1f);
                    #region Draw quickstats in score order.
                    // The same selection sort as the round-over list, but over Stats entries by
                    // TotalScore(). Each pass picks the highest remaining total, ties go to the
                    // later entry, and the list ends in descending order.
                    List<Stats> players = new List<Stats>();
                    List<Stats> unsorted = new List<Stats>();
                    Stats highestPlayer = null;
                    unsorted.AddRange(gameOptions.PlayerStats.ToArray());
                    int scoreHigh = Int32.MinValue;
                    for (int x = 0; x < gameOptions.PlayerStats.Count; x++)
                    {
                        foreach (Stats s in unsorted)
                        {
                            if (s.TotalScore() >= scoreHigh)
                            {
                                scoreHigh = s.TotalScore();
                                highestPlayer = s;
                            }
                        }
                        players.Add(highestPlayer);
                        unsorted.Remove(highestPlayer);
                        scoreHigh = Int32.MinValue;
                    }
                    #endregion
                    foreach (Stats p in players)
                    {
                        center += new Vector2(0, (statsLegend.Height / 2 + quickStats[p.Player.ColorIndex].Height / 2 + 3));
                        Vector2 size2 = ScreenManager.BoldFont.MeasureString(p.Player.Gamertag);
                        spriteBatch.DrawString(ScreenManager.BoldFont, p.Player.Gamertag, center + new Vector2(-(quickStats[p.Player.ColorIndex].Width / 2) - size2.X / 2 - 20 + 2, 2), new Color(Color.White, .8f), 0f, size2 / 2f, 1, SpriteEffects.None, .1f);
                        spriteBatch.DrawString(ScreenManager.BoldFont, p.Player.Gamertag, center + new Vector2(-(quickStats[p.Player.ColorIndex].Width / 2) - size2.X / 2 - 20, 0), p.Player.FontColor, 0f, size2 / 2f, 1, SpriteEffects.None, 0f);
                        spriteBatch.Draw(quickStats[p.Player.ColorIndex], center, null, new Color(Color.White, .8f), 0f, new Vector2(quickStats[p.Player.ColorIndex].Width / 2, quickStats[p.Player.ColorIndex].Height / 2), 1, SpriteEffects.None, .1f);
                        spriteBatch.DrawString(statsFont, p.TotalStrainsSquashed().ToString(), center + new Vector2(-151, 1), p.Player.FontColor, 0f, statsFont.MeasureString(p.TotalStrainsSquashed().ToString()) / 2f, 1, SpriteEffects.None, 0f);
                        String accuracy = p.TotalAccuracy().ToString() + "%";
                        spriteBatch.DrawString(statsFont, accuracy, center + new Vector2(-59, 1), p.Player.FontColor, 0f, statsFont.MeasureString(accuracy) / 2f, 1, SpriteEffects.None, 0f);
                        // AverageTimeInfected() already returns text, which fills the
                        // infection-order column here.
                        String infectedOrder = p.AverageTimeInfected();
                        spriteBatch.DrawString(statsFont, infectedOrder, center + new Vector2(52, 1), p.Player.FontColor, 0f, statsFont.MeasureString(infectedOrder) / 2f, 1, SpriteEffects.None, 0f);
                        spriteBatch.DrawString(statsFont, p.TotalScore().ToString(), center + new Vector2(146, 1), p.Player.FontColor, 0f, statsFont.MeasureString(p.TotalScore().ToString()) / 2f, 1, SpriteEffects.None, 0f);
                    }
                    center += new Vector2(0, (quickStats[0].Height / 2 + instructionsGameOver.Height / 2 + 35));
                    spriteBatch.Draw(instructionsGameOver, center, null, Color.White, 0f, new Vector2(instructionsGameOver.Width / 2, instructionsGameOver.Height / 2), 1, SpriteEffects.None, .1f);
                }
            }
            // The HUD is drawn in every state, on top of the world and inside the screen-fixed
            // pass.
            hud.Draw(spriteBatch);
            #endregion
            spriteBatch.End();
            base.Draw(gameTime);
        }
        #endregion

        #region Event Handling
        /// <summary>
        /// If this player logs into to the game, we load in his gamertag.
        /// </summary>
        private void PlayerIsLoggingInEventHandler(object sender, SignedInEventArgs e)
        {
            // Only a guest slot on the same controller picks up the new gamertag and stops being a
            // guest. Signing in on a controller with a profile already assigned changes nothing.
            foreach (PlayerOptions p in gameOptions.Players)
            {
                if (p.PlayerIndex == e.Gamer.PlayerIndex)
                {
                    if (p.IsGuest)
                    {
                        p.Gamertag = e.Gamer.Gamertag;
                        p.IsGuest = false;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// If this player logs out of the game, we need to kill the game because it is hard to 
        /// maintain the player after he logs out.
        /// </summary>
        private void PlayerIsLoggingOutEventHandler(object sender, SignedOutEventArgs e)
        {
            // The signed-out player is removed from gameOptions.Players, and the match is then
            // ended through a message box. The break right after Remove also stops the foreach
            // from going on over a collection it has just changed.
            foreach (PlayerOptions p in gameOptions.Players)
            {
                if (p.PlayerIndex == e.Gamer.PlayerIndex)
                {
                    gameOptions.Players.Remove(p);
                    String message = p.Gamertag + " has logged out of his or her profile. Unfortunately,\nwhen this happens, we must restart the game. Please refrain from\nlogging out during the game.";
                    MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen("Player Logged Out", message);
                    ScreenManager.AddScreen(confirmExitMessageBox, ControllingPlayer);
                    // Both accepting and cancelling the box lead to the same handler, so the
                    // player cannot dismiss it and keep playing.
                    confirmExitMessageBox.Accepted += new EventHandler<PlayerIndexEventArgs>(PlayerLoggedOutEventHandler);
                    confirmExitMessageBox.Cancelled += new EventHandler<PlayerIndexEventArgs>(PlayerLoggedOutEventHandler);
                    break;
                }
            }
        }

        /// <summary>
        /// Event handler for confirming the quitting of the game by a person who is logged out.
        /// </summary>
        void PlayerLoggedOutEventHandler(object sender, PlayerIndexEventArgs e)
        {
            // Replaces every screen with the home and press-start screens, with no controlling
            // player.
            LoadingScreen.Load(ScreenManager, false, null, new HomeScreen(), new PressStartScreen());
        }

        /// <summary>
        /// Event handler for confirming the quitting of the game.
        /// </summary>
        void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Rebuilds the menu stack down to the play menu that matches MenuMode. The pressing
            // controller becomes the controlling player, so the player returns to where they
            // started the match.
            MenuScreen menu;
            if (gameOptions.MenuMode == MenuMode.Simple)
            {
                menu = new SimplePlayMenuScreen(gameOptions);
            }
            else
            {
                menu = new AdvancePlayMenuScreen(gameOptions);
            }
            LoadingScreen.Load(ScreenManager, false, e.PlayerIndex, new HomeScreen(), new PressStartScreen(), new MainMenuScreen(), menu);
        }
        #endregion
    }
}
