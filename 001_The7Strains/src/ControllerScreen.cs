/*
 * Shows a single controls image that fades in and out with the screen's transition and closes on B
 * or Back.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace The7Strains
{
    /// <summary>
    /// This screen provides instructions as to how to play the game. By instructions, I mean
    /// a picture of the controller.
    /// </summary>
    internal class ControllerScreen : Screen
    {
        #region Fields

        Texture2D gameControls;

        #endregion

        public ControllerScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            gameControls = ScreenManager.Game.Content.Load<Texture2D>("Images/Instructions/GameControls");

            base.LoadContent();
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // Exit menu screen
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

            // Drawn at the top-left corner with TransitionAlpha, so the image fades during the 0.5
            // second transitions.
            spriteBatch.Draw(gameControls, Vector2.Zero, new Color(Color.White, TransitionAlpha));

            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
