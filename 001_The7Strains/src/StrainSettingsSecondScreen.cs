/*
 * Menu page for setting how many of strains four to seven appear, shown as entries that pair a
 * strain image with a quantity word. Selecting an entry moves that strain's GameQuantity up one
 * step and wraps from Tons back to None. The Y button instead steps a shared bulk level and copies
 * it to all seven strains. Each change is written straight into the stored gameOptions, and
 * SetMenuEntryText then refreshes the labels. In trial mode strain five shows Locked and ignores
 * selection, and Y keeps strains two, three and five at None.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace The7Strains
{
    class StrainSettingsSecondScreen : MenuScreen
    {
        ContentManager content;
        
        GameOptions gameOptions;
        
        Texture2D instructions;

        MenuEntry strain4MenuEntry;
        MenuEntry strain5MenuEntry;
        MenuEntry strain6MenuEntry;
        MenuEntry strain7MenuEntry;

        public StrainSettingsSecondScreen(GameOptions gameOptions)
            : base()
        {
            this.gameOptions = gameOptions;

            // Half-second slide on and off, the same timing as the title screen.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            // Loads through the game's ContentManager rather than creating one for this screen.
            content = ScreenManager.Game.Content;

            // Text starts empty and is filled in by SetMenuEntryText, which must run only after
            // all four entries exist because it writes to each of them.
            strain4MenuEntry = new MenuEntry(String.Empty, content.Load<Texture2D>(@"Images/Strains/DisplayStrain4"));
            strain4MenuEntry.HasOptions = true;

            strain5MenuEntry = new MenuEntry(String.Empty, content.Load<Texture2D>(@"Images/Strains/DisplayStrain5"));
            strain5MenuEntry.HasOptions = true;
            
            strain6MenuEntry = new MenuEntry(String.Empty, content.Load<Texture2D>(@"Images/Strains/DisplayStrain6"));
            strain6MenuEntry.HasOptions = true;
            
            strain7MenuEntry = new MenuEntry(String.Empty, content.Load<Texture2D>(@"Images/Strains/DisplayStrain7"));
            strain7MenuEntry.HasOptions = true;

            SetMenuEntryText();

            // Each entry gets its own handler, which cycles one strain's level.
            strain4MenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(strain4MenuEntrySelected);
            strain5MenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(strain5MenuEntrySelected);
            strain6MenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(strain6MenuEntrySelected);
            strain7MenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(strain7MenuEntrySelected);

            // Added in order four to seven, which sets their order in MenuEntries.
            MenuEntries.Add(strain4MenuEntry);
            MenuEntries.Add(strain5MenuEntry);
            MenuEntries.Add(strain6MenuEntry);
            MenuEntries.Add(strain7MenuEntry);

            // Help image drawn at the bottom of the title-safe area in Draw.
            instructions = content.Load<Texture2D>(@"Images/Instructions/StrainSettingsMenuScreen");

            base.LoadContent();
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // Y is checked only for ControllingPlayer.
            if (input.IsNewButtonPress(Buttons.Y, ControllingPlayer, out playerIndex))
            {
                ScreenManager.AudioManager.PlaySound("MenuSelect");

                // The bulk level steps like a single entry: e.g. Many becomes Tons on one press,
                // and the next press takes the else branch back to None.
                if (gameOptions.BulkStrainSettings < GameQuantity.Tons)
                {
                    gameOptions.BulkStrainSettings++;
                    // Every strain gets the same level, overwriting any per-strain choices already
                    // stored in gameOptions.
                    gameOptions.StrainLevelOne = gameOptions.BulkStrainSettings;
                    gameOptions.StrainLevelTwo = gameOptions.BulkStrainSettings;
                    gameOptions.StrainLevelThree = gameOptions.BulkStrainSettings;
                    gameOptions.StrainLevelFour = gameOptions.BulkStrainSettings;
                    gameOptions.StrainLevelFive = gameOptions.BulkStrainSettings;
                    gameOptions.StrainLevelSix = gameOptions.BulkStrainSettings;
                    gameOptions.StrainLevelSeven = gameOptions.BulkStrainSettings;
                }
                else
                {
                    // Wrapping puts the bulk level and all seven strains back to None together.
                    gameOptions.BulkStrainSettings = GameQuantity.None;
                    gameOptions.StrainLevelOne = GameQuantity.None;
                    gameOptions.StrainLevelTwo = GameQuantity.None;
                    gameOptions.StrainLevelThree = GameQuantity.None;
                    gameOptions.StrainLevelFour = GameQuantity.None;
                    gameOptions.StrainLevelFive = GameQuantity.None;
                    gameOptions.StrainLevelSix = GameQuantity.None;
                    gameOptions.StrainLevelSeven = GameQuantity.None;
                }

                // The trial keeps its locked strains at None.
                if (Guide.IsTrialMode)
                {
                    // This runs after both branches, so it overrides whatever bulk level was just
                    // copied.
                    gameOptions.StrainLevelTwo = GameQuantity.None;
                    gameOptions.StrainLevelThree = GameQuantity.None;
                    gameOptions.StrainLevelFive = GameQuantity.None;
                }

                // Only strains four to seven have labels here; the other strains change without
                // any visible label on this page.
                SetMenuEntryText();
            }

            base.HandleInput(input);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            // Centred horizontally with its bottom edge on the title-safe bottom, fading with the
            // screen through TransitionAlpha.
            spriteBatch.Draw(instructions, new Vector2(ScreenManager.Game.GraphicsDevice.Viewport.Width / 2, ScreenManager.TitleSafe.Bottom - instructions.Height / 2),
                null, new Color(Color.White, TransitionAlpha), 0f, new Vector2(instructions.Width / 2, instructions.Height / 2), 1f, SpriteEffects.None, 0f);

            spriteBatch.End();

            base.Draw(gameTime);
        }

        /// <summary>
        /// Maps each level to its word; a value outside the five listed leaves the previous text
        /// unchanged.
        /// </summary>
        void SetMenuEntryText()
        {
            if (gameOptions.StrainLevelFour == GameQuantity.None)
            {
                strain4MenuEntry.Text = "None";
            }
            else if (gameOptions.StrainLevelFour == GameQuantity.Few)
            {
                strain4MenuEntry.Text = "Few";
            }
            else if (gameOptions.StrainLevelFour == GameQuantity.Average)
            {
                strain4MenuEntry.Text = "Average";
            }
            else if (gameOptions.StrainLevelFour == GameQuantity.Many)
            {
                strain4MenuEntry.Text = "Many";
            }
            else if (gameOptions.StrainLevelFour == GameQuantity.Tons)
            {
                strain4MenuEntry.Text = "Tons";
            }

            // Trial mode shows Locked whatever level is stored.
            if (Guide.IsTrialMode)
            {
                strain5MenuEntry.Text = "Locked";
            }
            else
            {
                if (gameOptions.StrainLevelFive == GameQuantity.None)
                {
                    strain5MenuEntry.Text = "None";
                }
                else if (gameOptions.StrainLevelFive == GameQuantity.Few)
                {
                    strain5MenuEntry.Text = "Few";
                }
                else if (gameOptions.StrainLevelFive == GameQuantity.Average)
                {
                    strain5MenuEntry.Text = "Average";
                }
                else if (gameOptions.StrainLevelFive == GameQuantity.Many)
                {
                    strain5MenuEntry.Text = "Many";
                }
                else if (gameOptions.StrainLevelFive == GameQuantity.Tons)
                {
                    strain5MenuEntry.Text = "Tons";
                }
            }

            if (gameOptions.StrainLevelSix == GameQuantity.None)
            {
                strain6MenuEntry.Text = "None";
            }
            else if (gameOptions.StrainLevelSix == GameQuantity.Few)
            {
                strain6MenuEntry.Text = "Few";
            }
            else if (gameOptions.StrainLevelSix == GameQuantity.Average)
            {
                strain6MenuEntry.Text = "Average";
            }
            else if (gameOptions.StrainLevelSix == GameQuantity.Many)
            {
                strain6MenuEntry.Text = "Many";
            }
            else if (gameOptions.StrainLevelSix == GameQuantity.Tons)
            {
                strain6MenuEntry.Text = "Tons";
            }

            if (gameOptions.StrainLevelSeven == GameQuantity.None)
            {
                strain7MenuEntry.Text = "None";
            }
            else if (gameOptions.StrainLevelSeven == GameQuantity.Few)
            {
                strain7MenuEntry.Text = "Few";
            }
            else if (gameOptions.StrainLevelSeven == GameQuantity.Average)
            {
                strain7MenuEntry.Text = "Average";
            }
            else if (gameOptions.StrainLevelSeven == GameQuantity.Many)
            {
                strain7MenuEntry.Text = "Many";
            }
            else if (gameOptions.StrainLevelSeven == GameQuantity.Tons)
            {
                strain7MenuEntry.Text = "Tons";
            }
        }


        /// <summary>
        /// Steps to the next GameQuantity value until Tons, then wraps to None.
        /// </summary>
        void strain4MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (gameOptions.StrainLevelFour < GameQuantity.Tons)
            {
                gameOptions.StrainLevelFour++;
            }
            else
            {
                gameOptions.StrainLevelFour = GameQuantity.None;
            }

            SetMenuEntryText();
        }

        void strain5MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // In trial mode a press only plays an error sound, and the level stays as it is.
            if (Guide.IsTrialMode)
            {
                ScreenManager.AudioManager.PlaySound("MenuWrong");
            }
            else
            {
                if (gameOptions.StrainLevelFive < GameQuantity.Tons)
                {
                    gameOptions.StrainLevelFive++;
                }
                else
                {
                    gameOptions.StrainLevelFive = GameQuantity.None;
                }
            }

            // Refreshed in both cases, so in trial mode the entry keeps showing Locked.
            SetMenuEntryText();
        }

        /// <summary>
        /// Same step-and-wrap as strain four.
        /// </summary>
        void strain6MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (gameOptions.StrainLevelSix < GameQuantity.Tons)
            {
                gameOptions.StrainLevelSix++;
            }
            else
            {
                gameOptions.StrainLevelSix = GameQuantity.None;
            }

            SetMenuEntryText();
        }

        /// <summary>
        /// Same step-and-wrap as strain four.
        /// </summary>
        void strain7MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (gameOptions.StrainLevelSeven < GameQuantity.Tons)
            {
                gameOptions.StrainLevelSeven++;
            }
            else
            {
                gameOptions.StrainLevelSeven = GameQuantity.None;
            }

            SetMenuEntryText();
        }
    }
}
