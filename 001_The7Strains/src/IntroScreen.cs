/*
 * Shows a splash logo that fades in and back out on a black screen, then replaces itself with a
 * FarseerPhysicsScreen. LoadContent takes the shared content manager, sprite batch and viewport
 * from ScreenManager, loads the logo and starts the intro sound. Update moves the logo's alpha
 * according to the game's total running time. Draw renders the logo centered and tinted by that
 * alpha.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace The7Strains
{
    class IntroScreen : Screen
    {
        Viewport viewport;
        /// <summary>
        /// Starts fully transparent. Alpha moves in steps of 5, and 51 steps reach 255 exactly, so
        /// the bounds checks keep the byte from wrapping.
        /// </summary>
        Color fadeColor;
        int transitionSpeed = 2;
        /// <summary>
        /// Collects the milliseconds since the last alpha step. Alpha changes only after more than
        /// transitionSpeed (2 ms) has passed, and then at most one step per Update.
        /// </summary>
        int transitionTimer;
        public Texture2D PetrichorLogo { get; set; }

        ContentManager content;
        SpriteBatch spriteBatch;

        public override void  LoadContent()
        {
            content = ScreenManager.Game.Content;
            spriteBatch = ScreenManager.SpriteBatch;
            viewport = ScreenManager.Game.GraphicsDevice.Viewport;

            PetrichorLogo = content.Load<Texture2D>("Images/Logos/PetrichorLogo");

            fadeColor = new Color(Color.White, (byte)0);

            ScreenManager.AudioManager.PlayIntroSound();

 	        base.LoadContent();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            transitionTimer += gameTime.ElapsedGameTime.Milliseconds;

            // The phases are keyed to TotalGameTime, which counts from game start rather than from
            // when this screen was added.
            if (gameTime.TotalGameTime.Seconds > 0.5 && gameTime.TotalGameTime.Seconds <= 3 &&
                transitionTimer > transitionSpeed)
            {
                transitionTimer = 0;
                if (fadeColor.A < 255)
                {
                    fadeColor.A += 5;
                }
            }
            else if (gameTime.TotalGameTime.Seconds > 3 && gameTime.TotalGameTime.Seconds < 4.5 &&
                transitionTimer > transitionSpeed)
            {
                transitionTimer = 0;
                if (fadeColor.A > 0)
                {
                    fadeColor.A -= 5;
                }
            }

            // This runs after the fade-out window, queuing the next screen and then closing this
            // one.
            if (gameTime.TotalGameTime.Seconds > 4.5)
            {
                ScreenManager.AddScreen(new FarseerPhysicsScreen(), null);
                ExitScreen();
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void  Draw(GameTime gameTime)
        {
            ScreenManager.GraphicsDevice.Clear(Color.Black);
            // Alpha blending is what lets fadeColor's alpha channel fade the logo.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.BackToFront, SaveStateMode.None);

            // Centers the logo by subtracting half the texture size from half the viewport size.
            // Both use integer division.
            spriteBatch.Draw(PetrichorLogo, new Vector2(viewport.Width / 2 - PetrichorLogo.Width / 2,
                viewport.Height / 2 - PetrichorLogo.Height / 2), fadeColor);

            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
