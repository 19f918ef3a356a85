/*
 * A popup confirmation dialog that draws a bold title, a regular message and Continue/Cancel
 * prompts on a translucent dark panel centred in the viewport. Initialize captures the viewport
 * and plays a warning sound. LoadContent measures the text and fixes the panel and text positions
 * once from that viewport, so Initialize must run before LoadContent. HandleInput raises Accepted
 * or Cancelled with the index of the player who pressed, then starts the screen's exit. Because it
 * is flagged as a popup, screens beneath it are darkened rather than transitioned off.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace The7Strains
{
    /// <summary>
    /// A popup message box screen, used to display "are you sure?"
    /// confirmation messages.
    /// </summary>
    class MessageBoxScreen : Screen
    {


        #region Events
        /// <summary>
        /// Both events fire before the sound plays and before ExitScreen, so a handler runs while
        /// this box is still on screen.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Accepted;
        public event EventHandler<PlayerIndexEventArgs> Cancelled;
        #endregion

        #region Fields
        SpriteBatch spriteBatch;
        Viewport viewport;
        string title;
        string message;
        SpriteFont regularFont;
        SpriteFont boldFont;
        Vector2 titleTextSize;
        Vector2 messageTextSize;
        Vector2 textPosition;
        Texture2D background;
        Texture2D buttonA;
        Texture2D buttonB;
        /// <summary>
        /// Bounds of the dark panel, computed once in LoadContent and reused every Draw.
        /// </summary>
        Rectangle backgroundRectangle;
        /// <summary>
        /// Space added on each side of the text block when sizing the panel; verticalPadding does
        /// the same above and below.
        /// </summary>
        const int horizontalPadding = 32;
        const int verticalPadding = 16;
        #endregion

        #region Initialization
        /// <summary>
        /// Constructor automatically includes the standard "A=ok, B=cancel"
        /// usage text prompt.
        /// </summary>
        public MessageBoxScreen(string title, string message)
        {
            this.title = title;
            this.message = message;
            IsPopup = true;

            // A short 0.2 second fade, quicker than the half-second menus.
            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }
        #endregion

        #region Methods

        public override void Initialize()
        {
            // LoadContent centres the text in this captured viewport.
            viewport = ScreenManager.GraphicsDevice.Viewport;
            ScreenManager.AudioManager.PlaySound("MenuWrong");
            base.Initialize();
        }

        /// <summary>
        /// Loads graphics content.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            spriteBatch = ScreenManager.SpriteBatch;
            regularFont = ScreenManager.RegularFont;
            boldFont = ScreenManager.BoldFont;
            background = content.Load<Texture2D>("Images/Misc/Blank");
            buttonA = content.Load<Texture2D>("Images/Buttons/ButtonA");
            buttonB = content.Load<Texture2D>("Images/Buttons/ButtonB");

            //calcuate positions
            titleTextSize = boldFont.MeasureString(title);
            messageTextSize = regularFont.MeasureString(message);
            // The text block's height is the title height plus the message height, and its width
            // is the wider of the two. For example, a 200x30 title and a 350x60 message give
            // 350x90.
            Vector2 textSize = titleTextSize;
            textSize.Y += messageTextSize.Y;

            if (titleTextSize.X >= messageTextSize.X)
                textSize.X = titleTextSize.X;
            else
                textSize.X = messageTextSize.X;

            // Extra panel height for the button row, which is drawn 30 pixels below the message.
            int loadingSpace = 70;
            Vector2 textOuterSize = new Vector2(viewport.Width, viewport.Height);
            // Centres the text block in the viewport. A 1280x720 viewport with 350x90 text gives a
            // textPosition of (465, 315) and a panel of (433, 299, 414, 192).
            textPosition = (textOuterSize - textSize) / 2;

            backgroundRectangle = new Rectangle(
                                    (int)textPosition.X - horizontalPadding,
                                      (int)textPosition.Y - verticalPadding,
                                      (int)textSize.X + 2 * horizontalPadding,
                                      (int)textSize.Y + 2 * verticalPadding + loadingSpace
                                     );
        }

        /// <summary>
        /// Responds to user input, accepting or cancelling the message box.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // The null checks let the box work with no subscribers at all.
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));
                ScreenManager.AudioManager.PlaySound("MenuSelect");
                ExitScreen();
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                if (Cancelled != null)
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));
                ScreenManager.AudioManager.PlaySound("MenuBack");
                ExitScreen();
            }
        }

        /// <summary>
        /// Draws the message box.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            #region show popup text
            // TransitionAlpha already runs 0–255, so it becomes the text alpha directly. The panel
            // uses 60% of that value, so it never becomes fully opaque.
            Color textColor = new Color(255, 255, 255, (int)TransitionAlpha);
            Color backgroundFade = new Color(0, 0, 0, (int)(TransitionAlpha * .6f));
            Vector2 buttonOffset = new Vector2(0, 4);

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            spriteBatch.Draw(background, backgroundRectangle, backgroundFade);
            spriteBatch.DrawString(boldFont, title, textPosition, textColor);
            spriteBatch.DrawString(regularFont, message, new Vector2(textPosition.X, textPosition.Y + titleTextSize.Y), textColor);
            // The A and B icons sit 4 pixels lower than their labels through buttonOffset. The
            // labels and the B icon are placed at fixed x offsets of 35, 175 and 210 from the
            // text's left edge.
            spriteBatch.Draw(buttonA, new Vector2(textPosition.X, textPosition.Y + titleTextSize.Y + messageTextSize.Y + 30) + buttonOffset, textColor);
            spriteBatch.DrawString(boldFont, "Continue", new Vector2(textPosition.X + 35, textPosition.Y + titleTextSize.Y + messageTextSize.Y + 30), textColor);
            spriteBatch.Draw(buttonB, new Vector2(textPosition.X + 175, textPosition.Y + titleTextSize.Y + messageTextSize.Y + 30) + buttonOffset, textColor);
            spriteBatch.DrawString(boldFont, "Cancel", new Vector2(textPosition.X + 210, textPosition.Y + titleTextSize.Y + messageTextSize.Y + 30), textColor);

            spriteBatch.End();


            #endregion
        }

        #endregion
    }
}
