using Microsoft.Xna.Framework;

namespace The7Strains
{
    /// <summary>
    /// A pop-up over gameplay. gameOptions is kept to choose which play menu to return to and to
    /// hand those settings back.
    /// </summary>
    class PauseMenuScreen : MenuScreen
    {
        GameOptions gameOptions;

        public PauseMenuScreen(GameOptions gameOptions)
        {

            // makes the screen translucent
            IsPopup = true;

            this.gameOptions = gameOptions;

            MenuEntry resumeGameMenuEntry = new MenuEntry("Resume Game");
            MenuEntry howToPlayGameMenuEntry = new MenuEntry("How To Play");
            MenuEntry controlsGameMenuEntry = new MenuEntry("Game Controls");
            MenuEntry quitGameMenuEntry = new MenuEntry("Quit Game");
            // Resume uses OnCancel, so it behaves the same as backing out of the menu.
            resumeGameMenuEntry.Selected += OnCancel;
            howToPlayGameMenuEntry.Selected += HowToPlayMenuEntrySelected;
            controlsGameMenuEntry.Selected += ControlsMenuEntrySelected;
            quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;
            MenuEntries.Add(resumeGameMenuEntry);
            MenuEntries.Add(howToPlayGameMenuEntry);
            MenuEntries.Add(controlsGameMenuEntry);
            MenuEntries.Add(quitGameMenuEntry);
            
        }

        void HowToPlayMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new HowToPlayScreen(), ControllingPlayer);
        }

        void ControlsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new ControllerScreen(), ControllingPlayer);
        }

        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen("Leaving?", "Are you sure you wish to leave this game?");
            confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;
            ScreenManager.AddScreen(confirmQuitMessageBox, ControllingPlayer);
        }

        /// <summary>
        /// Runs only after the quit box is accepted. The load is not slow, so no loading message is
        /// drawn.
        /// </summary>
        void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // go back to a menu screen depending on what screen they came from
            MenuScreen screen;
            // Any MenuMode other than Simple returns to the advanced menu. Home, PressStart
            // and MainMenu are re-added first, then the play menu, with the same gameOptions.
            if (this.gameOptions.MenuMode == MenuMode.Simple)
                screen = new SimplePlayMenuScreen(gameOptions);
            else
                screen = new AdvancePlayMenuScreen(gameOptions);

            // we must load the menu screens as well as the background
            LoadingScreen.Load(ScreenManager, false, e.PlayerIndex, new Screen[] { new HomeScreen(), new PressStartScreen(), new MainMenuScreen(), screen });
        }

        public override void Draw(GameTime gameTime)
        {
            // Darkens by at most 30%. At a full TransitionAlpha of 255, the fade is (int)76.5,
            // which is 76.
            ScreenManager.FadeBackBufferToBlack((int)(TransitionAlpha * 0.3f));

            base.Draw(gameTime);
        }
    }
}
