/*
 * Shows the quick-setup menu, where a player cycles the round count and difficulty, then starts a
 * match with Start, switches to the advanced setup with Y, or returns to the players menu with B
 * or Back. On Start, the chosen difficulty expands into a fixed bundle of strain speed, friendly
 * fire, rock and per-level strain settings in the shared GameOptions. Trial mode then removes
 * three strain levels, and board, mountain and tree options are forced to set values before the
 * loading screen builds the game. From construction until UnloadContent the screen listens for
 * profile sign-outs; a sign-out by an assigned player drops that player and sends everyone back to
 * the home and press-start screens.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace The7Strains
{
    class SimplePlayMenuScreen : MenuScreen
    {
        /// <summary>
        /// Holds the game's shared ContentManager, so this screen does not unload the instructions
        /// texture itself.
        /// </summary>
        ContentManager content;
        Texture2D instructions;

        /// <summary>
        /// The same GameOptions object is passed on to the next screen or to the game, so choices
        /// made here carry forward.
        /// </summary>
        GameOptions gameOptions;

        MenuEntry roundsMenuEntry;
        MenuEntry difficultyMenuEntry;

        public SimplePlayMenuScreen(GameOptions gameOptions)
        {
            this.gameOptions = gameOptions;

            // Both entries start with empty text and take their labels from SetMenuEntryText,
            // which reads the current options, so a screen reopened with earlier choices shows
            // them.
            roundsMenuEntry = new MenuEntry(string.Empty);
            roundsMenuEntry.HasOptions = true;
            difficultyMenuEntry = new MenuEntry(string.Empty);
            difficultyMenuEntry.HasOptions = true;
            SetMenuEntryText();

            roundsMenuEntry.Selected += RoundsMenuEntrySelected;
            difficultyMenuEntry.Selected += DifficultyMenuEntrySelected;

            MenuEntries.Add(roundsMenuEntry);
            MenuEntries.Add(difficultyMenuEntry);

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            // SignedOut is a static event, so the subscription must be removed in UnloadContent;
            // without that, the event would keep a reference to this screen and call it after it
            // closes.
            SignedInGamer.SignedOut += PlayerIsLoggingOutEventHandler;
        }

        public override void LoadContent()
        {
            content = ScreenManager.Game.Content;
            instructions = content.Load<Texture2D>("Images/Instructions/SimplePlayMenuScreen");

            base.LoadContent();
        }

        public override void UnloadContent()
        {
            SignedInGamer.SignedOut -= PlayerIsLoggingOutEventHandler;

            base.UnloadContent();
        }

        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            PlayerIndex playerIndex;

            // Difficulty 0 to 3 selects one preset, and any other value leaves the strain, rock
            // and friendly-fire settings as they already were.
            if (input.IsNewButtonPress(Buttons.Start, ControllingPlayer, out playerIndex))
            {
                if (gameOptions.DifficultyOption == 0)
                {
                    gameOptions.StrainSpeedOption = StrainSpeed.VerySlow;
                    gameOptions.FriendlyFireOption = OnOff.Off;
                    gameOptions.RockCapacityOption = 4;
                    gameOptions.StrainLevelOne = GameQuantity.Tons;
                    gameOptions.StrainLevelTwo = GameQuantity.Average;
                    gameOptions.StrainLevelThree = GameQuantity.Average;
                    gameOptions.StrainLevelFour = GameQuantity.Few;
                    gameOptions.StrainLevelFive = GameQuantity.Few;
                    gameOptions.StrainLevelSix = GameQuantity.Few;
                    gameOptions.StrainLevelSeven = GameQuantity.Few;
                    gameOptions.RocksOption = 2;
                }
                else if (gameOptions.DifficultyOption == 1)
                {
                    gameOptions.StrainSpeedOption = StrainSpeed.Slow;
                    gameOptions.FriendlyFireOption = OnOff.Off;
                    gameOptions.RockCapacityOption = 2;
                    gameOptions.StrainLevelOne = GameQuantity.Tons;
                    gameOptions.StrainLevelTwo = GameQuantity.Average;
                    gameOptions.StrainLevelThree = GameQuantity.Average;
                    gameOptions.StrainLevelFour = GameQuantity.Few;
                    gameOptions.StrainLevelFive = GameQuantity.Average;
                    gameOptions.StrainLevelSix = GameQuantity.Average;
                    gameOptions.StrainLevelSeven = GameQuantity.Few;
                    gameOptions.RocksOption = 2;
                }
                else if (gameOptions.DifficultyOption == 2)
                {
                    gameOptions.StrainSpeedOption = StrainSpeed.Normal;
                    gameOptions.FriendlyFireOption = OnOff.Off;
                    gameOptions.RockCapacityOption = 2;
                    gameOptions.StrainLevelOne = GameQuantity.Tons;
                    gameOptions.StrainLevelTwo = GameQuantity.Average;
                    gameOptions.StrainLevelThree = GameQuantity.Average;
                    gameOptions.StrainLevelFour = GameQuantity.Average;
                    gameOptions.StrainLevelFive = GameQuantity.Few;
                    gameOptions.StrainLevelSix = GameQuantity.Average;
                    gameOptions.StrainLevelSeven = GameQuantity.Average;
                    gameOptions.RocksOption = 1;
                }
                else if (gameOptions.DifficultyOption == 3)
                {
                    // The top preset is the only one that uses Many for any level, and it lowers
                    // level one from Tons to Average while raising level two to Tons.
                    gameOptions.StrainSpeedOption = StrainSpeed.Fast;
                    gameOptions.FriendlyFireOption = OnOff.Off;
                    gameOptions.RockCapacityOption = 1;
                    gameOptions.StrainLevelOne = GameQuantity.Average;
                    gameOptions.StrainLevelTwo = GameQuantity.Tons;
                    gameOptions.StrainLevelThree = GameQuantity.Average;
                    gameOptions.StrainLevelFour = GameQuantity.Average;
                    gameOptions.StrainLevelFive = GameQuantity.Average;
                    gameOptions.StrainLevelSix = GameQuantity.Many;
                    gameOptions.StrainLevelSeven = GameQuantity.Average;
                    gameOptions.RocksOption = 1;
                }

                // Runs after the preset, so in trial mode levels two, three and five end up as
                // None whatever difficulty was chosen.
                if (Guide.IsTrialMode)
                {
                    gameOptions.StrainLevelTwo = GameQuantity.None;
                    gameOptions.StrainLevelThree = GameQuantity.None;
                    gameOptions.StrainLevelFive = GameQuantity.None;
                }

                // These three indices are set on every quick start, regardless of difficulty, and
                // replace any values chosen on another screen.
                gameOptions.GameBoardSizeOption = 1;
                gameOptions.MountainsOption = 2;
                gameOptions.TreesOption = 2;
                ScreenManager.AudioManager.TurnAutoPlayingOff(false);
                ScreenManager.AudioManager.TurnAmbientPlayingOff(false);
                ScreenManager.AudioManager.PlaySound("MenuSelect");
                // The new GameScreen receives the same GameOptions object, with every change made
                // above.
                LoadingScreen.Load(ScreenManager, true, null, new GameScreen(gameOptions));
            }

            // Y passes the options to the advanced setup screen, adds it for the player index that
            // pressed the button, and closes this screen.
            if (input.IsNewButtonPress(Buttons.Y, ControllingPlayer, out playerIndex))
            {
                ScreenManager.AudioManager.PlaySound("MenuSelect");
                gameOptions.MenuMode = MenuMode.Advance;
                ScreenManager.AddScreen(new AdvancePlayMenuScreen(gameOptions), playerIndex);
                ExitScreen();
            }

            // B and Back both open a new players menu with the current options and close this
            // screen. The new screen is added for ControllingPlayer, not for the index that
            // pressed the button.
            if (input.IsNewButtonPress(Buttons.B, ControllingPlayer, out playerIndex) ||
                input.IsNewButtonPress(Buttons.Back, ControllingPlayer, out playerIndex))
            {
                PlayersMenuScreen playersMenuScreen = new PlayersMenuScreen();
                playersMenuScreen.GameOptions = gameOptions;
                ScreenManager.AddScreen(playersMenuScreen, ControllingPlayer);
                ExitScreen();
            }

            base.HandleInput(input);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            // The image is centred horizontally. Its origin is its own centre and its y is
            // TitleSafe.Bottom minus half its height, so its bottom edge sits on the title-safe
            // bottom. Its alpha follows TransitionAlpha, so it fades in and out with the screen.
            spriteBatch.Draw(instructions, new Vector2(ScreenManager.Game.GraphicsDevice.Viewport.Width / 2, ScreenManager.TitleSafe.Bottom - instructions.Height / 2), null, new Color(Color.White, TransitionAlpha), 0, new Vector2(instructions.Width / 2, instructions.Height / 2), 1, SpriteEffects.None, 0);

            spriteBatch.End();

            // base.Draw runs after the image, so the menu entries are drawn on top of it.
            base.Draw(gameTime);
        }

        /// <summary>
        /// RoundsOption n from 0 to 4 maps to 2n+1 rounds, so 2 gives "5 Rounds". Values outside
        /// either range leave the current label unchanged.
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

            if (gameOptions.DifficultyOption == 0)
                difficultyMenuEntry.Text = "Easy";
            else if (gameOptions.DifficultyOption == 1)
                difficultyMenuEntry.Text = "Intermediate";
            else if (gameOptions.DifficultyOption == 2)
                difficultyMenuEntry.Text = "Hard";
            else if (gameOptions.DifficultyOption == 3)
                difficultyMenuEntry.Text = "Insane";
        }

        /// <summary>
        /// Each selection steps to the next round count, wraps from 4 (9 rounds) back to 0 (1
        /// round), then refreshes both labels.
        /// </summary>
        void RoundsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (gameOptions.RoundsOption < 4)
                gameOptions.RoundsOption += 1;
            else
                gameOptions.RoundsOption = 0;

            SetMenuEntryText();
        }

        /// <summary>
        /// Steps difficulty from 0 to 3 and wraps from Insane back to Easy.
        /// </summary>
        void DifficultyMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (gameOptions.DifficultyOption < 3)
                gameOptions.DifficultyOption += 1;
            else
                gameOptions.DifficultyOption = 0;

            SetMenuEntryText();
        }

        /// <summary>
        /// Only the first options entry whose PlayerIndex matches the signed-out gamer is handled.
        /// The loop breaks right after Remove, so enumeration stops as soon as the collection
        /// changes.
        /// </summary>
        void PlayerIsLoggingOutEventHandler(object sender, SignedOutEventArgs e)
        {
            foreach (PlayerOptions playerOptions in gameOptions.Players)
            {
                if (playerOptions.PlayerIndex == e.Gamer.PlayerIndex)
                {
                    string loginChangeMessage = playerOptions.Gamertag +
                        " has logged out of his or her profile. Unfortunately,\n" +
                        "when this happens, we must restart the game. Please refrain from\n"
                        + "logging out of a profile that has been assigned a game character.";

                    gameOptions.Players.Remove(playerOptions);
                    MessageBoxScreen messageBoxScreen =
                        new MessageBoxScreen(
                            "Player Logged Out", loginChangeMessage
                            );
                    // Both handlers are attached after the screen is added, and accepting or
                    // cancelling leads to the same restart.
                    ScreenManager.AddScreen(messageBoxScreen, null);
                    messageBoxScreen.Accepted += PlayerLoggedOutEventHandler;
                    messageBoxScreen.Cancelled += PlayerLoggedOutEventHandler;
                    break;
                }
            }
        }

        /// <summary>
        /// Either answer in the message box reloads the home and press-start screens through the
        /// loading screen, leaving this setup behind.
        /// </summary>
        void PlayerLoggedOutEventHandler(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(ScreenManager, false, null, new HomeScreen(), new PressStartScreen());
        }
    }
}
