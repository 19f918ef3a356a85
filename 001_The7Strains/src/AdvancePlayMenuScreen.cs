/*
 * Lets the player adjust game settings before starting a match, passing one GameOptions object to
 * each screen it opens. The constructor builds four menu entries, wires their handlers and
 * subscribes to the static gamer sign-out event, which UnloadContent removes again. HandleInput
 * maps Start to launching the game, Y to the simple menu, X to a reset confirmation, and B or Back
 * to the players screen. Any code that changes RoundsOption must then call SetMenuEntryText so the
 * rounds label matches the stored value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace The7Strains
{
    /// <summary>
    /// This menu screen will give the user the ability to choose any and all of the Strains, Terrain,
    /// and other various settings available to the game.
    /// </summary>
    internal class AdvancePlayMenuScreen : MenuScreen
    {
        #region Fields

        ContentManager content;

        /// <summary>
        /// Passed on to every sub-screen and to the game screen this menu opens, and edited
        /// directly by the rounds entry and the reset handler.
        /// </summary>
        GameOptions gameOptions;

        /// <summary>
        /// Instruction strip drawn along the bottom of the title-safe area in Draw.
        /// </summary>
        Texture2D instructions;

        MenuEntry roundsMenuEntry;
        MenuEntry optionsMenuEntry;
        MenuEntry strainSettingsMenuEntry;
        MenuEntry mapSettingsMenuEntry;

        #endregion

        public AdvancePlayMenuScreen(GameOptions gameOptions)
        {
            this.gameOptions = gameOptions;

            // Created with empty text because SetMenuEntryText, called a few lines below, derives
            // the label from the current RoundsOption.
            roundsMenuEntry = new MenuEntry(string.Empty);
            roundsMenuEntry.HasOptions = true;

            optionsMenuEntry = new MenuEntry("Options...");
            strainSettingsMenuEntry = new MenuEntry("Strains...");
            mapSettingsMenuEntry = new MenuEntry("Terrain...");

            SetMenuEntryText();

            roundsMenuEntry.Selected += RoundsMenuEntrySelected;
            optionsMenuEntry.Selected += OptionsMenuEntrySelected;
            strainSettingsMenuEntry.Selected += StrainSettingsMenuEntrySelected;
            mapSettingsMenuEntry.Selected += MapSettingsMenuEntrySelected;

            // Only these four entries are added, so they are the only items base menu handling
            // sees.
            MenuEntries.Add(roundsMenuEntry);
            MenuEntries.Add(optionsMenuEntry);
            MenuEntries.Add(strainSettingsMenuEntry);
            MenuEntries.Add(mapSettingsMenuEntry);

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            // Event handler for the player logging completely out of her/his profile.
            // This is a *bad* senario, as we have to restart the game and make sure the player
            // doesn't log himself/herself out again.
            SignedInGamer.SignedOut += PlayerIsLoggingOutEventHandler;
        }

        public override void LoadContent()
        {
            content = ScreenManager.Game.Content;

            instructions = content.Load<Texture2D>("Images/Instructions/AdvancePlayMenuScreen");

            base.LoadContent();
        }

        public override void UnloadContent()
        {
            // Remove the log out event handler
            SignedInGamer.SignedOut -= PlayerIsLoggingOutEventHandler;

            base.UnloadContent();
        }

        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            PlayerIndex playerIndex;

            // Play button
            if (input.IsNewButtonPress(Buttons.Start, ControllingPlayer, out playerIndex))
            {
                ScreenManager.AudioManager.TurnAutoPlayingOff(false);
                ScreenManager.AudioManager.TurnAmbientPlayingOff(false);
                ScreenManager.AudioManager.PlaySound("MenuSelect");

                // Trial mode forces strain levels two, three and five to None right before the
                // game starts, so these levels never appear in a trial match whatever the menus
                // were set to.
                if (Guide.IsTrialMode)
                {
                    gameOptions.StrainLevelTwo = GameQuantity.None;
                    gameOptions.StrainLevelThree = GameQuantity.None;
                    gameOptions.StrainLevelFive = GameQuantity.None;
                }

                LoadingScreen.Load(ScreenManager, true, null, new GameScreen(gameOptions));
            }

            // Simple instructions
            if (input.IsNewButtonPress(Buttons.Y, ControllingPlayer, out playerIndex))
            {
                ScreenManager.AudioManager.PlaySound("MenuSelect");

                gameOptions.MenuMode = MenuMode.Simple;

                ScreenManager.AddScreen(new SimplePlayMenuScreen(gameOptions), playerIndex);
                
                ExitScreen(); // Home Menu Screen
            }

            // Reset to defaults option
            if (input.IsNewButtonPress(Buttons.X, ControllingPlayer, out playerIndex))
            {
                MessageBoxScreen messageBox = new MessageBoxScreen("Back to Defaults?", "Are you sure you would like to reset all of your customer game settings\n" +
                                                                                        "back to default?\n");
                messageBox.Accepted += ResetToDefaultsMessageBoxAccepted;

                ScreenManager.AddScreen(messageBox, playerIndex);
            }

            // Exit menu screen
            if (input.IsNewButtonPress(Buttons.B, ControllingPlayer, out playerIndex) ||
                input.IsNewButtonPress(Buttons.Back, ControllingPlayer, out playerIndex))
            {
                PlayersMenuScreen playersMenuScreen;

                playersMenuScreen = new PlayersMenuScreen();
                playersMenuScreen.GameOptions = gameOptions;

                ScreenManager.AddScreen(playersMenuScreen, ControllingPlayer);
                
                ExitScreen(); // Home Menu Screen
            }

            base.HandleInput(input);
        }

        /// <summary>
        /// Runs only when the confirmation box is accepted. It writes fixed default values into the
        /// shared options, applies the same trial-mode strain limits as the Start button, then
        /// refreshes the rounds label; for example RoundsOption = 1 makes the label read "3
        /// Rounds".
        /// </summary>
        public void ResetToDefaultsMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Reset all the game settings back to default
            gameOptions.DifficultyOption = 1;
            gameOptions.RoundsOption = 1;
            gameOptions.RockCapacityOption = 2;
            gameOptions.FriendlyFireOption = OnOff.On;
            gameOptions.InfectedOption = OnInfected.Strain;
            gameOptions.StrainSpeedOption = StrainSpeed.Normal;

            gameOptions.StrainLevelOne = GameQuantity.Tons;
            gameOptions.StrainLevelTwo = GameQuantity.Many;
            gameOptions.StrainLevelThree = GameQuantity.Many;
            gameOptions.StrainLevelFour = GameQuantity.Few;
            gameOptions.StrainLevelFive = GameQuantity.Few;
            gameOptions.StrainLevelSix = GameQuantity.Few;
            gameOptions.StrainLevelSeven = GameQuantity.Few;

            gameOptions.BulkStrainSettings = GameQuantity.Tons;

            gameOptions.GameBoardSizeOption = 1;
            gameOptions.MountainsOption = 2;
            gameOptions.TreesOption = 1;
            gameOptions.RocksOption = 1;

            // Repeated here so a reset in trial mode cannot bring back the strain levels that
            // trial play excludes.
            if (Guide.IsTrialMode)
            {
                gameOptions.StrainLevelTwo = GameQuantity.None;
                gameOptions.StrainLevelThree = GameQuantity.None;
                gameOptions.StrainLevelFive = GameQuantity.None;
            }

            // Only the rounds label is derived from options on this screen, so it is the only text
            // that needs refreshing after the reset.
            SetMenuEntryText();
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            // The origin is the texture's centre and the y position is TitleSafe.Bottom minus half
            // the height, so the strip's bottom edge sits on the title-safe bottom, centred
            // horizontally; for example a 100-pixel-high texture is centred 50 pixels above that
            // edge. Alpha follows TransitionAlpha so it fades with the screen.
            spriteBatch.Draw(instructions,
                             new Vector2(ScreenManager.Game.GraphicsDevice.Viewport.Width / 2, ScreenManager.TitleSafe.Bottom - instructions.Height / 2),
                             null,
                             new Color(Color.White, TransitionAlpha),
                             0f,
                             new Vector2(instructions.Width / 2, instructions.Height / 2),
                             1f,
                             SpriteEffects.None,
                             0f);

            spriteBatch.End();

            base.Draw(gameTime);
        }

        #region Helper Methods

        /// <summary>
        /// Maps RoundsOption 0 to 4 onto 1, 3, 5, 7 and 9 rounds (2n + 1). A value outside 0 to 4
        /// matches no branch and leaves the label unchanged, which on first construction means it
        /// stays empty.
        /// </summary>
        public void SetMenuEntryText()
        {
            if (gameOptions.RoundsOption == 0)
                roundsMenuEntry.Text = "1 Round";
            else if (gameOptions.RoundsOption == 1)
                roundsMenuEntry.Text = "3 Rounds";
            else if (gameOptions.RoundsOption == 2)
                roundsMenuEntry.Text = "5 Rounds";
            else if (gameOptions.RoundsOption == 3)
                roundsMenuEntry.Text = "7 Rounds";
            else if (gameOptions.RoundsOption == 4)
                roundsMenuEntry.Text = "9 Rounds";
        }

        /// <summary>
        /// Each selection steps RoundsOption up by one and wraps from 4 back to 0, for example 4
        /// becomes 0 and the label becomes "1 Round".
        /// </summary>
        void RoundsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (gameOptions.RoundsOption < 4)
                gameOptions.RoundsOption += 1;
            else
                gameOptions.RoundsOption = 0;

            SetMenuEntryText();
        }

        void OptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new GameOptionsMenuScreen(gameOptions), ControllingPlayer);
        }

        void StrainSettingsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new StrainSettingsFirstScreen(gameOptions), ControllingPlayer);
        }

        void MapSettingsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new MapSettingsMenuScreen(gameOptions), ControllingPlayer);
        }

        /// <summary>
        /// Finds the player tied to the controller that signed out, removes that player from the
        /// options, and shows a message box announcing the required restart.
        /// </summary>
        void PlayerIsLoggingOutEventHandler(object sender, SignedOutEventArgs e)
        {
            // A sign-out for a controller with no assigned player matches nothing, so no message
            // box appears.
            foreach (PlayerOptions tempPlayer in gameOptions.Players)
            {
                if (tempPlayer.PlayerIndex == e.Gamer.PlayerIndex)
                {
                    string restartGame;

                    restartGame = tempPlayer.Gamertag + " has logged out of his or her profile. Unfortunately,\n" +
                                    "when this happens, we must restart the game. Please refrain from\n" +
                                    "logging out of a profile that has been assigned a game character.";

                    gameOptions.Players.Remove(tempPlayer);

                    MessageBoxScreen messageBoxScreen = new MessageBoxScreen("Player Logged Out", restartGame);

                    ScreenManager.AddScreen(messageBoxScreen, null);

                    messageBoxScreen.Accepted += PlayerLoggedOutEventHandler;
                    messageBoxScreen.Cancelled += PlayerLoggedOutEventHandler;

                    // Stops after the first match, so only one player is removed and only one
                    // message box is shown.
                    break;
                }
            }
        }

        /// <summary>
        /// Both Accepted and Cancelled lead here, so dismissing the box either way reloads the home
        /// and press-start screens.
        /// </summary>
        void PlayerLoggedOutEventHandler(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(ScreenManager, false, null, new HomeScreen(), new PressStartScreen());
        }

        #endregion
    }
}
