using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace The7Strains
{
    /// <summary>
    /// Base class for screens that contain a menu of options. The user can
    /// move up and down to select an entry, or cancel to back out of the screen.
    /// </summary>
    abstract class MenuScreen : Screen
    {

        #region Fields

        List<MenuEntry> menuEntries = new List<MenuEntry>();
        /// <summary>
        /// Must stay within 0..Count-1. HandleInput wraps it at both ends.
        /// </summary>
        int selectedEntry = 0;
        ContentManager content;

        Texture2D logo;
        Texture2D buttonBackground;
        Texture2D buttonBackgroundSelected;
        Texture2D buttonNext;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the list of menu entries, so derived classes can add
        /// or change the menu contents.
        /// </summary>
        protected IList<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public MenuScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }


        /// <summary>
        /// Load graphics content for the screen.
        /// </summary>
        public override void LoadContent()
        {
            // The game's shared ContentManager is fetched only once; later LoadContent calls reuse
            // it.
            if (content == null)
                content = ScreenManager.Game.Content;

            logo = content.Load<Texture2D>(@"Images/Logos/7strainsTheInfectious");
            buttonBackground = content.Load<Texture2D>(@"Images/Menu/ButtonBackground");
            buttonBackgroundSelected = content.Load<Texture2D>(@"Images/Menu/ButtonBackgroundSelected");
            buttonNext = content.Load<Texture2D>(@"Images/Menu/ButtonNext");

            base.LoadContent();
        }


        #endregion

        #region Methods


        public override void HandleInput(InputState input)
        {
            // Move to the previous menu entry?
            if (input.IsMenuUp(ControllingPlayer))
            {
                // Wraps around, so moving up from the first entry selects the last one.
                selectedEntry--;

                if (selectedEntry < 0)
                    selectedEntry = menuEntries.Count - 1;
            }

            // Move to the next menu entry?
            if (input.IsMenuDown(ControllingPlayer))
            {
                selectedEntry++;

                if (selectedEntry >= menuEntries.Count)
                    selectedEntry = 0;
            }

            // Plays a single sound even when up and down arrive in the same frame, which leaves
            // the selection where it was.
            if (input.IsMenuUp(ControllingPlayer) || input.IsMenuDown(ControllingPlayer))
            {
                ScreenManager.AudioManager.PlaySound("MenuMove");
            }

            // Accept or cancel the menu? We pass in our ControllingPlayer, which may
            // either be null (to accept input from any player) or a specific index.
            // If we pass a null controlling player, the InputState helper returns to
            // us which player actually provided the input. We pass that through to
            // OnSelectEntry and OnCancel, so they can tell which player triggered them.
            PlayerIndex playerIndex;

            // Select wins over cancel when both are pressed in the same frame.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                ScreenManager.AudioManager.PlaySound("MenuSelect");
                OnSelectEntry(selectedEntry, playerIndex);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                ScreenManager.AudioManager.PlaySound("MenuBack");
                OnCancel(playerIndex);
            }
        }


        /// <summary>
        /// Handler for when the user has chosen a menu entry.
        /// </summary>
        protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            // Dispatches on selectedEntry. The entryIndex argument is not read here.
            menuEntries[selectedEntry].OnSelectEntry(playerIndex);
        }


        /// <summary>
        /// Handler for when the user has cancelled the menu.
        /// </summary>
        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen();
        }


        /// <summary>
        /// Helper overload makes it easy to use OnCancel as a MenuEntry event handler.
        /// </summary>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            // Forwards the player from the event args, so a MenuEntry event can back out of this
            // menu.
            OnCancel(e.PlayerIndex);
        }


        /// <summary>
        /// Updates the screen and each of its menu entries.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // base runs first so IsActive reflects this frame's transition state before the
            // entries are told whether they are selected.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            //Update each nested MenuEntry object.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                // No entry counts as selected while the screen is inactive, for example while
                // fading out or covered by another screen.
                bool isSelected = IsActive && (i == selectedEntry);
                menuEntries[i].Update(this, isSelected, gameTime);
            }
        }


        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            // The first entry is centred 75 px above the screen's middle. The logo is drawn 81 px
            // above it and 55 px to the left.
            Vector2 position = new Vector2(viewport.Width / 2f, viewport.Height / 2f - 75);

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            //draw 7strains logo
            spriteBatch.Draw(logo, new Vector2(position.X - 55, position.Y - 81), null, new Color(Color.White, TransitionAlpha), 0f, new Vector2(logo.Width / 2f, logo.Height / 2f), 1f, SpriteEffects.None, 0f);

            //draw menu entries
            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];

                bool selected = IsActive && (i == selectedEntry);

                if (selected)
                {
                    //draw selected background
                    spriteBatch.Draw(buttonBackgroundSelected, position, null, new Color(Color.White, TransitionAlpha), 0f, new Vector2(buttonBackgroundSelected.Width / 2f, buttonBackgroundSelected.Height / 2f), 1f, SpriteEffects.None, 0f);


                    // When the entry has its own texture, the "Next" arrow moves 65 px further
                    // right to make room for it.
                    int optionsOffSet = 0;
                    if (menuEntry.HasTexture)
                    {
                        optionsOffSet = 65;
                        //draw texture
                        spriteBatch.Draw(menuEntry.Texture, new Vector2(position.X + buttonBackground.Width / 2 + menuEntry.Texture.Width / 2 + 10, position.Y), null, new Color(Color.White, TransitionAlpha), 0f, new Vector2(menuEntry.Texture.Width / 2f, menuEntry.Texture.Height / 2f), 1f, SpriteEffects.None, 0f);
                    }
                    // "Next >" image
                    if (menuEntry.HasOptions)
                    {
                        //draw next button
                        spriteBatch.Draw(buttonNext, new Vector2(position.X + buttonBackground.Width / 2 + buttonNext.Width / 2 + optionsOffSet + 10, position.Y), null, new Color(Color.White, TransitionAlpha), 0f, new Vector2(buttonNext.Width / 2f, buttonNext.Height / 2f), 1f, SpriteEffects.None, 0f);
                    }
                }
                else
                {
                    //draw background
                    spriteBatch.Draw(buttonBackground, position, null, new Color(Color.White, TransitionAlpha), 0f, new Vector2(buttonBackground.Width / 2f, buttonBackground.Height / 2f), 1f, SpriteEffects.None, 0f);

                    // Extras on unselected entries use 30% of the transition alpha, which is 76
                    // when fully on.
                    int optionsOffSet = 0;
                    if (menuEntry.HasTexture)
                    {
                        optionsOffSet = 65;
                        //draw texture
                        spriteBatch.Draw(menuEntry.Texture, new Vector2(position.X + buttonBackground.Width / 2 + menuEntry.Texture.Width / 2 + 10, position.Y), null, new Color(Color.White, (byte)(TransitionAlpha * .3f)), 0f, new Vector2(menuEntry.Texture.Width / 2f, menuEntry.Texture.Height / 2f), 1f, SpriteEffects.None, 0f);
                    }

                    // "Next >" image
                    if (menuEntry.HasOptions)
                    {
                        //draw next button
                        spriteBatch.Draw(buttonNext, new Vector2(position.X + buttonBackground.Width / 2 + buttonNext.Width / 2 + optionsOffSet + 10, position.Y), null, new Color(Color.White, (byte)(TransitionAlpha * .3f)), 0f, new Vector2(buttonNext.Width / 2f, buttonNext.Height / 2f), 1f, SpriteEffects.None, 0f);
                    }
                }
                // The entry draws its own content at the same centre point, on top of the
                // background.
                menuEntry.Draw(this, position, selected, gameTime);
                // Entries are stacked one button height plus 10 px apart. The unselected
                // background's height is used for every row.
                position.Y += buttonBackground.Height + 10;
            }

            spriteBatch.End();
        }

        #endregion
    }
}
