#region Using Statements
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;
#endregion

namespace The7Strains
{
    /// <summary>
    /// The strain settings menu screen. This screen has options for strain
    /// settings. Note that at first you will be able to adjust quantities of
    /// each strain, but you can move to another screen to fine tune the rest
    /// of the strain options.
    /// </summary>
    class StrainSettingsFirstScreen : MenuScreen
    {
        #region Local Variables
        /// <summary>
        /// Taken from the game's shared ContentManager, so assets loaded here are not owned or
        /// unloaded by this screen.
        /// </summary>
        ContentManager content;
        GameOptions gameOptions;
        Texture2D instructions;
        MenuEntry strain1MenuEntry;
        MenuEntry strain2MenuEntry;
        MenuEntry strain3MenuEntry;
        MenuEntry moreStrainSettings;
        #endregion
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the StrainSettingsFirstScreen class.
        /// </summary>
        public StrainSettingsFirstScreen(GameOptions gameOptions)
        {
            this.gameOptions = gameOptions;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }
        #endregion
        #region Methods
        /// <summary>
        /// Loads the graphics content for this screen.
        /// </summary>
        public override void LoadContent()
        {
            content = ScreenManager.Game.Content;
            // Strain entries are image entries whose text shows the current quantity. The text
            // starts empty and SetMenuEntryText fills it before the first draw.
            strain1MenuEntry = new MenuEntry(string.Empty, content.Load<Texture2D>(@"Images/Strains/DisplayStrain1"));
            strain1MenuEntry.HasOptions = true;
            strain2MenuEntry = new MenuEntry(string.Empty, content.Load<Texture2D>(@"Images/Strains/DisplayStrain2"));
            strain2MenuEntry.HasOptions = true;
            strain3MenuEntry = new MenuEntry(string.Empty, content.Load<Texture2D>(@"Images/Strains/DisplayStrain3"));
            strain3MenuEntry.HasOptions = true;
            moreStrainSettings = new MenuEntry("More...");
            // Must run after all three strain entries exist, because it writes to each of them.
            SetMenuEntryText();
            strain1MenuEntry.Selected += strain1MenuEntrySelected;
            strain2MenuEntry.Selected += strain2MenuEntrySelected;
            strain3MenuEntry.Selected += strain3MenuEntrySelected;
            moreStrainSettings.Selected += MoreStrainSettingsMenuEntrySelected;
            MenuEntries.Add(strain1MenuEntry);
            MenuEntries.Add(strain2MenuEntry);
            MenuEntries.Add(strain3MenuEntry);
            MenuEntries.Add(moreStrainSettings);
            instructions = content.Load<Texture2D>(@"Images/Instructions/StrainSettingsMenuScreen");
            base.LoadContent();
        }

        /// <summary>
        /// Check each update to see if a selection has been made, and update text of
        /// strain first screen if so.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Text is refreshed every frame, not only when this screen changes a value. Changes
            // made elsewhere, such as on the second strain screen or by the trial state changing,
            // show up once focus returns here.
            SetMenuEntryText();
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Responds to user input; the Y button cycles the quantity of all strains at once.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;
            // Y cycles a single bulk level and copies it onto all seven strains; in the trial the
            // locked strains two, three and five are then set back to None.
            if (input.IsNewButtonPress(Buttons.Y, ControllingPlayer, out playerIndex))
            {
                ScreenManager.AudioManager.PlaySound("MenuSelect");
                // The bulk level wraps like a single entry: it goes up one step until Tons and
                // then drops back to None. This relies on the GameQuantity values running in order
                // from None to Tons.
                if (gameOptions.BulkStrainSettings < GameQuantity.Tons)
                {
                    gameOptions.BulkStrainSettings += 1;
                    // A strain changed on its own is overwritten the next time Y is pressed. The
                    // bulk value does not follow single-strain edits, so the next step is taken
                    // from the bulk value.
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
                    gameOptions.StrainLevelTwo = GameQuantity.None;
                    gameOptions.StrainLevelThree = GameQuantity.None;
                    gameOptions.StrainLevelFive = GameQuantity.None;
                }
                SetMenuEntryText();
            }
            base.HandleInput(input);
        }

        /// <summary>
        /// Draws the strain settings menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Helpful references
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            // The instructions image is drawn in its own batch before the base menu draw, so the
            // menu entries end up painted over it.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            spriteBatch.Draw(instructions,
                             new Vector2(ScreenManager.Game.GraphicsDevice.Viewport.Width / 2, ScreenManager.TitleSafe.Bottom - instructions.Height / 2),
                             null,
                             new Color(Color.White, TransitionAlpha),
                             0,
                             new Vector2(instructions.Width / 2, instructions.Height / 2),
                             1f,
                             SpriteEffects.None,
                             0f);
            spriteBatch.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// Sets text the strain first screen based on options selected.
        /// </summary>
        private void SetMenuEntryText()
        {
            // Set text of Strain 1 depending on selection
            if (gameOptions.StrainLevelOne == GameQuantity.None)
            {
                // A level outside the five named values leaves the previous text in place.
                strain1MenuEntry.Text = "None";
            }
            else if (gameOptions.StrainLevelOne == GameQuantity.Few)
            {
                strain1MenuEntry.Text = "Few";
            }
            else if (gameOptions.StrainLevelOne == GameQuantity.Average)
            {
                strain1MenuEntry.Text = "Average";
            }
            else if (gameOptions.StrainLevelOne == GameQuantity.Many)
            {
                strain1MenuEntry.Text = "Many";
            }
            else if (gameOptions.StrainLevelOne == GameQuantity.Tons)
            {
                strain1MenuEntry.Text = "Tons";
            }

            // Set text of Strain 2 depending on selection & lock if on
            // Trial Game.
            if (Guide.IsTrialMode)
            {
                strain2MenuEntry.Text = "Locked";
            }
            else
            {
                if (gameOptions.StrainLevelTwo == GameQuantity.None)
                {
                    strain2MenuEntry.Text = "None";
                }
                else if (gameOptions.StrainLevelTwo == GameQuantity.Few)
                {
                    strain2MenuEntry.Text = "Few";
                }
                else if (gameOptions.StrainLevelTwo == GameQuantity.Average)
                {
                    strain2MenuEntry.Text = "Average";
                }
                else if (gameOptions.StrainLevelTwo == GameQuantity.Many)
                {
                    strain2MenuEntry.Text = "Many";
                }
                else if (gameOptions.StrainLevelTwo == GameQuantity.Tons)
                {
                    strain2MenuEntry.Text = "Tons";
                }
            }

            // Set text of Strain 3 depending on selection & lock if on
            // Trial Game.
            if (Guide.IsTrialMode)
            {
                strain3MenuEntry.Text = "Locked";
            }
            else
            {
                if (gameOptions.StrainLevelThree == GameQuantity.None)
                {
                    strain3MenuEntry.Text = "None";
                }
                else if (gameOptions.StrainLevelThree == GameQuantity.Few)
                {
                    strain3MenuEntry.Text = "Few";
                }
                else if (gameOptions.StrainLevelThree == GameQuantity.Average)
                {
                    strain3MenuEntry.Text = "Average";
                }
                else if (gameOptions.StrainLevelThree == GameQuantity.Many)
                {
                    strain3MenuEntry.Text = "Many";
                }
                else if (gameOptions.StrainLevelThree == GameQuantity.Tons)
                {
                    strain3MenuEntry.Text = "Tons";
                }
            }
        }
        #endregion
        #region Handle Input
        /// <summary>
        /// Event handler for when the Strain 1 menu entry is selected.
        /// </summary>
        void strain1MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Each select steps the quantity up one and wraps from Tons back to None. Four presses
            // from Few, for example, go Average, Many, Tons, None.
            if (gameOptions.StrainLevelOne < GameQuantity.Tons)
            {
                gameOptions.StrainLevelOne += 1;
            }
            else
            {
                gameOptions.StrainLevelOne = GameQuantity.None;
            }
            SetMenuEntryText();
        }

        /// <summary>
        /// Event handler for when the Strain 2 menu entry is selected.
        /// </summary>
        void strain2MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // In trial mode a select only plays the refusal sound and leaves the stored level
            // unchanged.
            if (Guide.IsTrialMode == true)
                ScreenManager.AudioManager.PlaySound("MenuWrong");
            else
            {
                if (gameOptions.StrainLevelTwo < GameQuantity.Tons)
                {
                    gameOptions.StrainLevelTwo += 1;
                }
                else
                {
                    gameOptions.StrainLevelTwo = GameQuantity.None;
                }
            }
            SetMenuEntryText();
        }

        /// <summary>
        /// Event handler for when the Strain 3 menu entry is selected.
        /// </summary>
        void strain3MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (Guide.IsTrialMode == true)
                ScreenManager.AudioManager.PlaySound("MenuWrong");
            else
            {
                if (gameOptions.StrainLevelThree < GameQuantity.Tons)
                {
                    gameOptions.StrainLevelThree += 1;
                }
                else
                {
                    gameOptions.StrainLevelThree = GameQuantity.None;
                }
            }
            SetMenuEntryText();
        }

        /// <summary>
        /// Event handler for when the more strain settings menu entry
        /// is selected.
        /// </summary>
        void MoreStrainSettingsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The second screen is handed the same GameOptions instance, so edits made there
            // change the values this screen displays.
            ScreenManager.AddScreen(new StrainSettingsSecondScreen(gameOptions), ControllingPlayer);       
        }
        #endregion
    }
}
