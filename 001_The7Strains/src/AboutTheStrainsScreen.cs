/*
 * Shows one full-screen instructions image that fades in and out over half a second each way. The
 * screen closes itself when the controlling player presses B or Back, and it plays the menu-back
 * sound as it does.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace The7Strains
{
    class AboutTheStrainsScreen : Screen
    {
        private Texture2D howToPlayScreen;

        public AboutTheStrainsScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            howToPlayScreen = ScreenManager.Game.Content.Load<Texture2D>("Images/Instructions/AboutTheStrains");

            base.LoadContent();
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // Either button closes the screen. playerIndex receives whichever player pressed it,
            // but it is not read afterwards.
            if (input.IsNewButtonPress(Buttons.B, ControllingPlayer, out playerIndex) ||
                input.IsNewButtonPress(Buttons.Back, ControllingPlayer, out playerIndex))
            {
                ScreenManager.AudioManager.PlaySound("MenuBack");
                ExitScreen();
            }
            base.HandleInput(input);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            // Tinting with white leaves the image's colours unchanged and only sets its alpha to
            // TransitionAlpha, so the picture fades along with the screen transition.
            spriteBatch.Draw(howToPlayScreen, Vector2.Zero, new Color(Color.White, TransitionAlpha));
            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
