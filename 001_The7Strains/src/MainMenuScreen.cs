/*
 * Builds the main menu from four entries whose handlers push further screens or an exit
 * confirmation, draws two textures under the menu items, and in trial mode lets a Y press open the
 * marketplace for that controller's signed-in gamer. LoadContent must run before Draw, since Draw
 * reads the textures it loads. Each handler adds its screen with ControllingPlayer, so the
 * follow-up screen answers to the same controller as this menu.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace The7Strains
{
    class MainMenuScreen : MenuScreen
    {
        /// <summary>
        /// Points at the game-wide ContentManager rather than a screen-owned one, so the two
        /// textures are cached alongside all other game content.
        /// </summary>
        private ContentManager content;

        // textures for the main menu screen
        Texture2D instructions;
        Texture2D unlockFullVersion;

        public MainMenuScreen()
        {

            MenuEntry playGameMenuEntry = new MenuEntry("Play");
            MenuEntry howToPlayGameMenuEntry = new MenuEntry("How To Play");
            MenuEntry controlsGameMenuEntry = new MenuEntry("Game Controls");
            MenuEntry exitGameMenuEntry = new MenuEntry("Exit");
            playGameMenuEntry.Selected += PlayMenuEntrySelected;
            howToPlayGameMenuEntry.Selected += HowToPlayMenuEntrySelected;
            controlsGameMenuEntry.Selected += ControlsMenuEntrySelected;
            exitGameMenuEntry.Selected += ExitMenuEntrySelected;
            // Entries are appended in this order, so MenuEntries holds Play, How To Play, Game
            // Controls, Exit.
            MenuEntries.Add(playGameMenuEntry);
            MenuEntries.Add(howToPlayGameMenuEntry);
            MenuEntries.Add(controlsGameMenuEntry);
            MenuEntries.Add(exitGameMenuEntry);

            // Both fades take half a second; TransitionAlpha, used by Draw, follows these times.
            TransitionOnTime = TimeSpan.FromSeconds(.5);
            TransitionOffTime = TimeSpan.FromSeconds(.5);

        }

        public override void LoadContent()
        {
            content = ScreenManager.Game.Content;

            // load textures
            instructions = content.Load<Texture2D>(@"Images/Instructions/GeneralMenuScreen");
            // The trial-mode texture is loaded even outside trial mode, though Draw only shows it
            // when Guide.IsTrialMode is true.
            unlockFullVersion = content.Load<Texture2D>(@"Images/Instructions/UnlockFullVersion");

            // The base content load runs after the textures are set.
            base.LoadContent();
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex index;
            // The trial check comes first, so the button query is skipped in the full version; the
            // out index is the controller that pressed Y and is used for both the privilege lookup
            // and the marketplace call.
            if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode && input.IsNewButtonPress(Buttons.Y, this.ControllingPlayer, out index))
            {
                // check if that gamer has the privilages to purchase 
                bool purchasePrivilages = false;
                // Only a signed-in gamer whose PlayerIndex equals the pressing controller counts;
                // if no gamer matches, the flag stays false and the message box path is taken.
                foreach (Microsoft.Xna.Framework.GamerServices.SignedInGamer gamer in Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers)
                {
                    if (gamer.PlayerIndex == index)
                    {
                        if (gamer.Privileges.AllowPurchaseContent == true)
                            purchasePrivilages = true;
                    }
                }

                if (purchasePrivilages == true)
                {
                    Microsoft.Xna.Framework.GamerServices.Guide.ShowMarketplace(index);
                }
                else
                {
                    MessageBoxScreen purchasePrivilagesNotFound = new MessageBoxScreen(
                        "Account privileges",
                        "Thank you for your desire to unlock 7strains : The Infectious. We've" +
                        "\ndetected that the controller you are using is not signed into an xbox" +
                        "\nlive account, or that account does not have purchasing privileges." +
                        "\n\nPlease sign in with the correct account and try again. Thanks!" +
                        "\n\nTip: If another controller has purchasing privileges, you may press B to" +
                        "\nreturn to the starting screen. The other controller should start the game" +
                        "\nso it can have menu access.");

                    // The message box is tied to the controller that pressed Y, not to
                    // ControllingPlayer.
                    ScreenManager.AddScreen(purchasePrivilagesNotFound, index);
                }
            }
            // Runs on every call, including after a Y press, so the usual menu input still gets
            // handled.
            base.HandleInput(input);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            // draw the background pop-out image on top of everything
            spriteBatch.Draw(instructions, new Vector2(ScreenManager.Game.GraphicsDevice.Viewport.Width / 2, ScreenManager.TitleSafe.Bottom - instructions.Height/2), null, new Color(Color.White, TransitionAlpha), 0f, new Vector2(instructions.Width / 2, instructions.Height / 2), 1f, SpriteEffects.None, 0);

            // create a new image to show if they are in trial mode
            Vector2 drawV = Vector2.Zero;
            // The trial image is centred on the title-safe centre shifted 300 right and 100 up; if
            // that centre is (640, 360), the image centre lands at (940, 260).
            drawV.X = ScreenManager.TitleSafe.Center.X;
            drawV.Y = ScreenManager.TitleSafe.Center.Y;
            drawV += new Vector2(300, -100);

            if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
            {
                // The origin is the texture's centre, so drawV is where the middle of the image
                // goes, and its alpha follows the screen's transition.
                spriteBatch.Draw(unlockFullVersion, drawV, null, new Color(Color.White, TransitionAlpha), 0f, new Vector2(unlockFullVersion.Width / 2, unlockFullVersion.Height / 2), 1f, SpriteEffects.None, 0);
            }

            // The batch is closed here so the menu items drawn by base.Draw appear over both
            // images.
            spriteBatch.End();

            // lastly draw the rest of the menu items (bubbles)
            base.Draw(gameTime);

        }

        /// <summary>
        /// When the play entry is selected, add the screen that allows the users to select
        /// how many human and computer players are in a match.
        /// </summary>
        void PlayMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // when we select the play entry we must instantiate a new GameOptions object
            PlayersMenuScreen screen = new PlayersMenuScreen();
            // A fresh GameOptions each time Play is chosen means no settings from an earlier match
            // carry into the new setup.
            screen.GameOptions = new GameOptions();
            
            ScreenManager.AddScreen(screen, ControllingPlayer);
        }

        void HowToPlayMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new HowToPlayScreen(), ControllingPlayer);
        }

        void ControlsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new ControllerScreen(), ControllingPlayer);
        }

        void ExitMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            const string message = "\"Blurar-eskit't't\", bubbled out through a coating of slime." +
                                   "\nThe social, duplicating, green strain just wanted to say goodbye" +
                                   "\nand hopes you return soon. Are you sure you wish to go?" +
                                   "\n\nwww.slimegame.example has many challenges, tips, and tricks for the" +
                                   "\ndie hard strain squasher. We're also very interested in any of" +
                                   "\nyour suggestions and feedback. Hope to see you soon!";

            // Uses the two-argument MessageBoxScreen constructor with the goodbye text as the
            // body.
            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen("Goodbye!", message);
            // Only Accepted is handled, so the game exits solely when the box is accepted.
            confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;
            ScreenManager.AddScreen(confirmExitMessageBox, ControllingPlayer);
        }

        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Asks the framework to end the game loop, which lets Main's using block dispose the
            // game.
            ScreenManager.Game.Exit();
        }
    }
}
