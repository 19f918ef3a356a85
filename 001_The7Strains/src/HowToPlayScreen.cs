/*
 * Shows a full-screen instruction image that fades in and out over half a second, tied to the
 * screen transition. The controlling player backs out with B or Back. A pushes an
 * AboutTheStrainsScreen on top. The A check is separate from the exit check, so this screen stays
 * open beneath the new one.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace The7Strains
{
    class HowToPlayScreen : Screen
    {
        #region Fields

        Texture2D howToPlayScreen;

        #endregion

        #region Initializer
        public HowToPlayScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }
        #endregion

        #region Methods
        public override void LoadContent()
        {
            howToPlayScreen = ScreenManager.Game.Content.Load<Texture2D>(@"Images/Instructions/HowToPlay");

            base.LoadContent();
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            if (input.IsNewButtonPress(Buttons.B, ControllingPlayer, out playerIndex) || input.IsNewButtonPress(Buttons.Back, ControllingPlayer, out playerIndex))
            {
                ScreenManager.AudioManager.PlaySound("MenuBack");
                ExitScreen();
            }

            if (input.IsNewButtonPress(Buttons.A, ControllingPlayer, out playerIndex))
            {
                ScreenManager.AudioManager.PlaySound("MenuSelect");
                // The index returned by the A press is handed to the new screen, so the player who
                // pressed A is the one passed on.
                ScreenManager.AddScreen(new AboutTheStrainsScreen(), playerIndex);
            }

            base.HandleInput(input);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            // White tinted with TransitionAlpha makes the whole image fade with the transition
            // position, from 0 when hidden to 255 when fully active.
            spriteBatch.Draw(howToPlayScreen, Vector2.Zero, new Color(Color.White, TransitionAlpha));
            spriteBatch.End();

            base.Draw(gameTime);
        }
        #endregion
    }
}
