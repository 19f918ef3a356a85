/*
 * Shows a centred logo splash that fades in over 1.5 seconds and is replaced by TransitionScreen
 * after about 2 seconds. Update accumulates elapsed milliseconds in timer; Draw reads the same
 * value to decide whether to clear the background.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace The7Strains
{
    /// <summary>
    /// Creates the title title screen for Farseer Physics.
    /// </summary>
    internal class FarseerPhysicsScreen : Screen
    {
        #region Fields

        Texture2D farseerPhysicsTexture;

        /// <summary>
        /// Elapsed milliseconds since the screen started updating, accumulated in Update.
        /// </summary>
        int timer = 0;
        bool loadScreenOnce = false;

        #endregion

        public FarseerPhysicsScreen()
        {
            TransitionOnTime  = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.7);
        }

        public override void LoadContent()
        {
            farseerPhysicsTexture = ScreenManager.Game.Content.Load<Texture2D>("Images/Logos/FarseerPhysics");

            base.LoadContent();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // TimeSpan.Milliseconds is the millisecond component (0 to 999), not the total, so
            // this count is only accurate while each frame lasts under a second.
            timer += gameTime.ElapsedGameTime.Milliseconds;

            // The flag matters because Update keeps running during the 0.7 second transition off,
            // when timer is still past 2000; without it a new TransitionScreen would be added
            // every frame.
            if ((timer >= 2000) && (!loadScreenOnce))
            {
                ScreenManager.AddScreen(new TransitionScreen(), null);
                ExitScreen();

                loadScreenOnce = true; // Makes the above event and animation only happen once in the lifetime of the game
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            // Clear the screen to black (the standard XNA studio standard colors)
            if (timer < 1500)
                ScreenManager.GraphicsDevice.Clear(Color.Black);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            spriteBatch.Draw(farseerPhysicsTexture,
                             new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2, ScreenManager.GraphicsDevice.Viewport.Height / 2),
                             null,
                             new Color(Color.White, TransitionAlpha),
                             0f,
                             new Vector2(farseerPhysicsTexture.Width / 2, farseerPhysicsTexture.Height / 2),
                             1f,
                             SpriteEffects.None,
                             0f);

            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
