using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace The7Strains
{
    /// <summary>
    /// Removes every current screen, waits until a frame has been drawn without them, then adds
    /// screensToLoad in array order.
    /// </summary>
    class LoadingScreen : Screen
    {
        /// <summary>
        /// Once the background and other static content such as menu's are loaded
        /// everytime we start the game, a "loading screen" transition happens.  It
        /// removes the old screens and gives the idea a fresh game is starting.  It
        /// is our transition screen after pressing Start or going to a new screen.
        /// </summary>
        #region Fields
        private bool loadingIsSlow;
        /// <summary>
        /// This is set only in Draw and acted on in Update, so the load happens on the update after
        /// a frame drawn with no other screens.
        /// </summary>
        private bool otherScreensAreGone;
        private Screen[] screensToLoad;

        #endregion
        #region Initialization
        /// <summary>
        /// The constructor is private; loading screens should
        /// be activated via the static Load method instead.
        /// </summary>
        private LoadingScreen(ScreenManager screenManager, bool loadingIsSlow,Screen[] screensToLoad)
        {
            this.loadingIsSlow = loadingIsSlow;
            this.screensToLoad = screensToLoad;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// This is the static loader method.  It lets us decide what screenManger is being used,
        /// whether loading is actually slow, and what screens we are going to load.  This function
        /// gives this class functionality.
        /// </summary>
        
        public static void Load(ScreenManager screenManager, bool loadingIsSlow,
                                PlayerIndex? controllingPlayer,
                                params Screen[] screensToLoad)
        {
            // Tell all the current screens to transition off.
            foreach (Screen screen in screenManager.GetScreens())
                screenManager.RemoveScreen(screen);

            // Create and activate the loading screen.
            LoadingScreen loadingScreen = new LoadingScreen(screenManager,
                                                            loadingIsSlow,
                                                            screensToLoad);

            // The loading screen is added after the others are told to leave. When it is the only
            // screen left, the previous screens are gone.
            screenManager.AddScreen(loadingScreen,controllingPlayer);
        }
        #endregion

        #region Update and Draw

        /// <summary>
        /// This update function allows us to remove the existing screens after it is done
        /// transitioning off, and allows us to add new screens as we said in loadingscreen.
        /// The method ends with ResetElapsedTime() to purposely skip a few cycles of the update
        /// phase while the screen is loading.
        /// </summary>

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // If all the previous screens have finished transitioning off, it is time to
            // actually perform the load.
            if (otherScreensAreGone)
            {
                // It removes itself before adding the new screens, so it is not among them
                // afterwards.
                ScreenManager.RemoveScreen(this);

                foreach (Screen screen in screensToLoad)
                {
                    // Null entries are skipped, so a caller may leave array slots empty.
                    if (screen != null)
                    {
                        ScreenManager.AddScreen(screen, ControllingPlayer);
                    }
                }

                // Once the load has finished, we use ResetElapsedTime to tell the game's
                // timing mechanism that we have just finished a very long frame, and that
                // it should not try to catch up.
                ScreenManager.Game.ResetElapsedTime();
            }
        }
        /// <summary>
        /// Draws the loading screen.
        /// </summary>

        public override void Draw(GameTime gameTime)
        {
            // If we are the only active screen, that means all the previous screens
            // must have finished transitioning off.  We check for this in the Draw
            // method, rather than in Update, because it isn't enough just for the
            // screens to be gone: in order for the transition to look good we must have
            // actually drawn a frame without them before we perform the load.

            if ((ScreenState == ScreenState.Active) &&
                (ScreenManager.GetScreens().Length == 1))
            {
                otherScreensAreGone = true;
            }

            // The gameplay screen takes a while to load, so we display a loading
            // message while that is going on, but the menus load very quickly, and
            // it would look silly if we flashed this up for just a fraction of a
            // second while returning from the game to the menus.  This parameter
            // tells us how long the loading is going to take, so we know whether
            // to bother drawing the message.
            if (loadingIsSlow)
            {
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                SpriteFont font = ScreenManager.BoldFont;

                const string message = "Generating Map. This may take a moment.";

                // Center the text in the viewport.
                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
                Vector2 textSize = font.MeasureString(message);
                // Worked example: a 1280x720 viewport and 400x30 text give a position of (440,
                // 345).
                Vector2 textPosition = (viewportSize - textSize) / 2;

                // The message fades in with the screen's transition.
                Color color = new Color(255, 255, 255, (int)TransitionAlpha);

                // Draw the text.
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                spriteBatch.DrawString(font, message, textPosition, color);
                spriteBatch.End();
            }
        }

        #endregion
    }
}
