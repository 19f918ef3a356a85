/*
 * Title screen that shows the game logo with a pulsing "Press Start..." prompt, and opens the main
 * menu when any controller presses Start or A. Update drives the prompt's alpha through a loop: it
 * fades in to 255, holds for about 750 ms, fades out to 50, then fades in again. While the screen
 * is sliding on or off, Draw hides the prompt. LoadContent also turns on the background and
 * ambient audio.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace The7Strains
{
    class PressStartScreen : Screen
    {
        SpriteBatch spriteBatch;
        Viewport viewport;

        ContentManager content;

        Color fadeColor;
        FadeDirection fadeDirection;

        /// <summary>
        /// Any frame longer than 3 ms passes this threshold, so in practice the fade moves 5 alpha
        /// units per Update.
        /// </summary>
        int transitionSpeed = 3; // the lower, the faster
        int transitionTimer;

        Texture2D the7strainsLogo;

        public PressStartScreen()
            : base()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            if (content == null)
            {
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            }

            spriteBatch = ScreenManager.SpriteBatch;
            viewport = ScreenManager.Game.GraphicsDevice.Viewport;
            
            the7strainsLogo = content.Load<Texture2D>(@"Images/Logos/7strainsTheInfectious");
            
            // Alpha starts at 0, and only A changes after this.
            fadeColor = new Color(91, 45, 139, 0);

            ScreenManager.AudioManager.TurnAutoPlayingOn();
            ScreenManager.AudioManager.TurnAmbientPlayingOn();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Milliseconds is only the millisecond part of the TimeSpan, so a frame of a second or
            // more adds less than its full length.
            transitionTimer += gameTime.ElapsedGameTime.Milliseconds;

            if ((fadeDirection == FadeDirection.Hold) && (transitionTimer > 750))
            {
                transitionTimer = 0;
                fadeDirection = FadeDirection.Off;
            }

            if ((fadeDirection == FadeDirection.On) && (transitionTimer > transitionSpeed))
            {
                transitionTimer = 0;

                // Alpha climbs in steps of 5, e.g. from 50 it takes 41 steps to reach exactly 255;
                // the else branch then pins it at 255 and enters Hold.
                if (fadeColor.A < 255)
                {
                    fadeColor.A += 5;
                }
                else
                {
                    fadeColor.A = 255;
                    fadeDirection = FadeDirection.Hold;
                }
            }

            if ((fadeDirection == FadeDirection.Off) && (transitionTimer > transitionSpeed))
            {
                transitionTimer = 0;

                // Stops at 50 rather than 0, so the prompt dims but never disappears while it
                // cycles.
                if (fadeColor.A > 50)
                {
                    fadeColor.A -= 5;
                }
                else
                {
                    fadeColor.A = 50;
                    fadeDirection = FadeDirection.On;
                }
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            PlayerIndex playerIndex;

            // A null player index accepts any controller, and the one that pressed becomes the new
            // menu's controlling player.
            if (input.IsNewButtonPress(Buttons.Start, null, out playerIndex) ||
                input.IsNewButtonPress(Buttons.A, null, out playerIndex))
            {
                ScreenManager.AddScreen(new MainMenuScreen(), playerIndex);
                ScreenManager.AudioManager.PlaySound("MenuSelect");
            }

            base.HandleInput(input);
        }

        public override void Draw(GameTime gameTime)
        {
            // Zeroing alpha here means that once the transition ends, the fade cycle restarts from
            // transparent.
            if ((ScreenState == ScreenState.TransitionOff) || (ScreenState == ScreenState.TransitionOn))
            {
                fadeColor.A = 0;
            }
            
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            spriteBatch.Draw(the7strainsLogo, new Vector2(viewport.Width / 2, viewport.Height / 2),
                    null, new Color(Color.White, TransitionAlpha), 0f, new Vector2(the7strainsLogo.Width / 2, the7strainsLogo.Height / 2), 
                    1f, SpriteEffects.None, 0f);
            
            SpriteFont font = ScreenManager.BoldFont;
            Vector2 textSize = font.MeasureString("Press Start...") / 2;

            // textSize is half the string size and also serves as the origin, so the text's bottom
            // edge sits on the title-safe bottom.
            spriteBatch.DrawString(font, "Press Start...", new Vector2(viewport.Width / 2, ScreenManager.TitleSafe.Bottom - textSize.Y),
                fadeColor, 0f, textSize, 1f, SpriteEffects.None, 0f);
            
            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
