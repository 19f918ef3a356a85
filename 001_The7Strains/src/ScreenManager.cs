/*
 * Holds a list of screens that acts as a stack. Each frame, screens are updated from newest to
 * oldest, so only the topmost active screen receives input and screens under a non-popup are told
 * they are covered; they are then drawn from oldest to newest. The manager also owns the shared
 * SpriteBatch, the fonts and a blank texture used for fading, and it computes a title-safe
 * rectangle at 80% of the viewport. Screens added before initialization get their content in
 * LoadContent, while screens added later load theirs immediately in AddScreen.
 */
#region Using Statements
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Diagnostics;
#endregion

namespace The7Strains
{
    public class ScreenManager : DrawableGameComponent
    {
        public AudioManager AudioManager { get; set; }
        List<Screen> screens = new List<Screen>();
        /// <summary>
        /// Working copy of the screen list, so a screen can add or remove screens during its Update
        /// without changing the list being walked. RemoveScreen also takes screens out of this
        /// copy, so a removed screen is skipped for the rest of the frame.
        /// </summary>
        List<Screen> screensToUpdate = new List<Screen>();

        private bool isInitialized;
        private bool traceEnabled;

        private SpriteBatch spriteBatch;
        private SpriteFont regularFont;
        private SpriteFont boldFont;
        private Texture2D blankTexture;
        InputState input = new InputState();
        public Rectangle TitleSafe;
        public PlayerIndex ActiveController;
        public SpriteBatch SpriteBatch { get { return spriteBatch; } }
        public SpriteFont BoldFont { get { return boldFont; } }
        public SpriteFont RegularFont { get { return regularFont; } }

        public bool TraceEnabled { get { return traceEnabled; } set { traceEnabled = value; } }

        public ScreenManager(Game game) : base(game) { }

        public override void Initialize()
        {
            base.Initialize();
            TitleSafe = GetTitleSafeArea(.8f);
            isInitialized = true;
        }

        protected override void LoadContent()
        {
            ContentManager content = Game.Content;
            spriteBatch = new SpriteBatch(GraphicsDevice);
            regularFont = content.Load<SpriteFont>("Fonts/Miramonte18Regular");
            regularFont.LineSpacing = 23; //a lot of edge clipping without this
            boldFont = content.Load<SpriteFont>("Fonts/Miramonte22Bold");
            blankTexture = content.Load<Texture2D>("Images/Misc/Blank");

            // Loads content for screens added before the device was ready. AddScreen skipped those
            // loads because isInitialized was still false.
            foreach (Screen screen in screens)
            {
                screen.LoadContent();
            }
        }
        protected override void UnloadContent()
        {
            foreach (Screen screen in screens)
            {
                screen.UnloadContent();
            }
        }

        public override void Update(GameTime gameTime)
        {
            input.Update();
            screensToUpdate.Clear();
            foreach (Screen screen in screens)
                screensToUpdate.Add(screen);

            // When the game window is not active, focus counts as taken from the start, so no
            // screen gets input.
            bool otherScreenHasFocus = !Game.IsActive;
            bool coveredByOtherScreen = false;

            while (screensToUpdate.Count > 0)
            {
                // Taking from the end visits the most recently added screen first.
                Screen screen = screensToUpdate[screensToUpdate.Count - 1];

                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                if (screen.ScreenState == ScreenState.TransitionOn ||
                    screen.ScreenState == ScreenState.Active)
                {
                    // The first screen met that is active or transitioning on takes the input and
                    // claims focus. Every screen below it is then updated with otherScreenHasFocus
                    // set to true.
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput(input);
                        otherScreenHasFocus = true;
                    }
                    // A popup leaves coveredByOtherScreen false, so the screens underneath are not
                    // told they are covered.
                    if (!screen.IsPopup)
                    {
                        coveredByOtherScreen = true;
                    }
                }
            }
            if (traceEnabled)
                TraceScreens();
        }

        private void TraceScreens()
        {
            List<string> screenNames = new List<string>();
            foreach (Screen screen in screens)
                screenNames.Add(screen.GetType().Name);

            Trace.WriteLine(string.Join(", ", screenNames.ToArray()));
        }

        public override void Draw(GameTime gameTime)
        {
            foreach (Screen screen in screens)
            {
                // Hidden screens are skipped. The others draw in list order, oldest first, so
                // newer screens paint over older ones.
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                screen.Draw(gameTime);
            }
        }

        public void AddScreen(Screen screen, PlayerIndex? controllingPlayer)
        {
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;
            screen.IsExiting = false;

            // Initialize runs on every add, but LoadContent only runs once the manager is
            // initialized. This prevents a screen from loading twice when the manager's own
            // LoadContent later walks the list.
            screen.Initialize();

            if (isInitialized)
                screen.LoadContent();

            screens.Add(screen);
        }

        public void RemoveScreen(Screen screen)
        {
            // Content is unloaded only if it could have been loaded, meaning the manager has
            // already initialized.
            if (isInitialized)
                screen.UnloadContent();

            screens.Remove(screen);
            screensToUpdate.Remove(screen);
        }

        public Screen[] GetScreens()
        {
            return screens.ToArray();
        }

        public void FadeBackBufferToBlack(int alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            // Casting alpha to byte keeps its low eight bits, so 0 to 255 map directly to opacity
            // and, for example, 300 becomes 44.
            spriteBatch.Draw(
                blankTexture,
                new Rectangle(0, 0, viewport.Width, viewport.Height),
                new Color(0, 0, 0, (int)(byte)alpha));
            spriteBatch.End();
        }

        protected Rectangle GetTitleSafeArea(float percent)
        {
            Rectangle retval;
            Viewport vp = Game.GraphicsDevice.Viewport;
            // The viewport's X and Y are overwritten below, so the result is measured from (0,0).
            // For a 1280x720 viewport at 0.8, the border is 0.1, giving X=128, Y=72, Width=1024
            // and Height=576.
            retval = new Rectangle(vp.X, Game.GraphicsDevice.Viewport.Y, Game.GraphicsDevice.Viewport.Width, Game.GraphicsDevice.Viewport.Height);
            float border = (1f - percent) / 2f;
            retval.X = (int)(border * retval.Width);
            retval.Y = (int)(border * retval.Height);
            retval.Width = (int)(percent * retval.Width);
            retval.Height = (int)(percent * retval.Height);
            return retval;
        }
    }
}
