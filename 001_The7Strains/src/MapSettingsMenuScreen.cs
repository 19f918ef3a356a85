/*
 * Shows a four-entry menu in which each entry cycles one map setting (board size, mountains,
 * trees, rocks) of a GameOptions passed in by the caller. Selecting an entry moves its index
 * 0→1→2→0 and then rewrites all four labels from the current indices. Because the screen keeps the
 * caller's instance, each change is visible to the rest of the game at once. LoadContent loads an
 * instruction image, and Draw paints it near the bottom of the title-safe area before the base
 * menu drawing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace The7Strains
{
    class MapSettingsMenuScreen : MenuScreen
    {
        ContentManager content;

        /// <summary>
        /// This is the caller's instance, not a copy, so every handler below edits the shared
        /// settings.
        /// </summary>
        GameOptions gameOptions;

        Texture2D instructions;

        MenuEntry mapSizeMenuEntry;
        MenuEntry mountainsMenuEntry;
        MenuEntry treesMenuEntry;
        MenuEntry rocksMenuEntry;

        /// <summary>
        /// Entries start with empty text and are labelled by SetMenuEntryText. HasOptions is set on
        /// all four.
        /// </summary>
        public MapSettingsMenuScreen(GameOptions gameOptions) 
        {
            this.gameOptions = gameOptions;

            // Create our menu entries.
            mapSizeMenuEntry = new MenuEntry(string.Empty);
            mapSizeMenuEntry.HasOptions = true;
            mountainsMenuEntry = new MenuEntry(string.Empty);
            mountainsMenuEntry.HasOptions = true;
            treesMenuEntry = new MenuEntry(string.Empty);
            treesMenuEntry.HasOptions = true;
            rocksMenuEntry = new MenuEntry(string.Empty);
            rocksMenuEntry.HasOptions = true;

            // This must run after all four entries exist, because SetMenuEntryText writes to every
            // one of them.
            SetMenuEntryText();

            mapSizeMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(MapSizeMenuEntrySelected);
            mountainsMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(MountainsMenuEntrySelected);
            treesMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(TreesMenuEntrySelected);
            rocksMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(RocksMenuEntrySelected);

            // Add entries to the menu.
            MenuEntries.Add(mapSizeMenuEntry);
            MenuEntries.Add(mountainsMenuEntry);
            MenuEntries.Add(treesMenuEntry);
            MenuEntries.Add(rocksMenuEntry);

            // ENTRANCE / EXIT  *********
            TransitionOnTime = TimeSpan.FromSeconds(0.5f);
            TransitionOffTime = TimeSpan.FromSeconds(0.5f);
        }

        /// <summary>
        /// The instruction texture is loaded here, so Draw depends on LoadContent having run first.
        /// </summary>
        public override void LoadContent()
        {
            content = ScreenManager.Game.Content;
            instructions = content.Load<Texture2D>("Images/Instructions/GeneralMenuScreen");

            base.LoadContent();
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            // The image is centered horizontally. Its origin is its center, placed half its height
            // above TitleSafe.Bottom, so its lower edge rests on the title-safe bottom. The tint
            // uses TransitionAlpha so it fades with the screen's transitions.
            spriteBatch.Draw(instructions, new Vector2(ScreenManager.Game.GraphicsDevice.Viewport.Width / 2, ScreenManager.TitleSafe.Bottom - instructions.Height / 2),
                 null, new Color(Color.White, TransitionAlpha), 0.0f, new Vector2(instructions.Width / 2, instructions.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
            spriteBatch.End();

            base.Draw(gameTime);
        }

        /// <summary>
        /// Maps each index to a label. An index outside 0–2 leaves that entry's text unchanged,
        /// which is empty right after construction.
        /// </summary>
        void SetMenuEntryText()
        {
            if (gameOptions.GameBoardSizeOption == 0)
            {
                mapSizeMenuEntry.Text = "Small Map";
            }
            else if (gameOptions.GameBoardSizeOption == 1)
            {
                mapSizeMenuEntry.Text = "Medium Map";
            }
            else if(gameOptions.GameBoardSizeOption == 2)
            {
                mapSizeMenuEntry.Text = "Large Map";
            }

            if (gameOptions.MountainsOption == 0)
            {
                mountainsMenuEntry.Text = "No Mountains";
            }
            else if (gameOptions.MountainsOption == 1)
            {
                mountainsMenuEntry.Text = "Few Mountains";
            }
            else if (gameOptions.MountainsOption == 2)
            {
                mountainsMenuEntry.Text = "Many Mountains";
            }

            if (gameOptions.TreesOption == 0)
            {
                treesMenuEntry.Text = "No Trees";
            }
            else if (gameOptions.TreesOption == 1)
            {
                treesMenuEntry.Text = "Few Trees";
            }
            else if (gameOptions.TreesOption == 2)
            {
                treesMenuEntry.Text = "Many Trees";
            }

            if (gameOptions.RocksOption == 0)
            {
                rocksMenuEntry.Text = "No Rocks";
            }
            else if (gameOptions.RocksOption == 1)
            {
                rocksMenuEntry.Text = "Few Rocks";
            }
            else if (gameOptions.RocksOption == 2)
            {
                rocksMenuEntry.Text = "Many Rocks";
            }
        }

        /// <summary>
        /// Wraps at 2; for example, Large (2) goes back to Small (0). Each handler changes only its
        /// own option but relabels all entries.
        /// </summary>
        void MapSizeMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (gameOptions.GameBoardSizeOption < 2)
            {
                gameOptions.GameBoardSizeOption += 1;
            }
            else
            {
                gameOptions.GameBoardSizeOption = 0;
            }
            SetMenuEntryText();
        }

        void MountainsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (gameOptions.MountainsOption < 2)
            {
                gameOptions.MountainsOption += 1;
            }
            else
            {
                gameOptions.MountainsOption = 0;
            }
            SetMenuEntryText();
        }

        void TreesMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (gameOptions.TreesOption < 2)
            {
                gameOptions.TreesOption += 1;
            }
            else
            {
                gameOptions.TreesOption = 0;
            }
            SetMenuEntryText();
        }

        void RocksMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (gameOptions.RocksOption < 2)
            {
                gameOptions.RocksOption += 1;
            }
            else
            {
                gameOptions.RocksOption = 0;
            }
            SetMenuEntryText();
        }
    }
}
