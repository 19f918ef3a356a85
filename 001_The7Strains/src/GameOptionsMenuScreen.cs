#region File Description
//-----------------------------------------------------------------------------
// GameOptionsMenuScreen.cs
//-----------------------------------------------------------------------------
#endregion

namespace The7Strains
{
    #region Using Directives
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    #endregion

    /// <summary>
    /// The game options menu screen.
    /// </summary>
    class GameOptionsMenuScreen : MenuScreen
    {
        #region Fields

        private ContentManager content;
        /// <summary>
        /// Each Selected handler changes one option on this object and then calls SetMenuEntryText,
        /// so the labels always show the values just set.
        /// </summary>
        private GameOptions gameOptions;
        /// <summary>
        /// Help image shown at the bottom of the title-safe area while this menu is open.
        /// </summary>
        private Texture2D instructions;
        private MenuEntry rockCapacityMenuEntry;
        private MenuEntry friendlyFireMenuEntry;
        private MenuEntry infectedMenuEntry;
        private MenuEntry strainSpeedMenuEntry;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public GameOptionsMenuScreen(GameOptions gameOptions)
        {
            // Half a second each way, for both the transition on and the transition off.
            this.gameOptions = gameOptions;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// Load graphics content for the menu.
        /// </summary>
        public override void LoadContent()
        {
            // The game's shared ContentManager loads the instructions image below.
            content = ScreenManager.Game.Content;

            //Initialize MenuEntries
            rockCapacityMenuEntry = new MenuEntry(string.Empty);
            rockCapacityMenuEntry.HasOptions = true;
            friendlyFireMenuEntry = new MenuEntry(string.Empty);
            friendlyFireMenuEntry.HasOptions = true;
            infectedMenuEntry = new MenuEntry(string.Empty);
            infectedMenuEntry.HasOptions = true;
            strainSpeedMenuEntry = new MenuEntry(string.Empty);
            strainSpeedMenuEntry.HasOptions = true;
            SetMenuEntryText();

            // hook up menu event handlers
            rockCapacityMenuEntry.Selected += RockCapacityMenuEntrySelected;
            // Each entry gets its own handler, which moves its setting to the next value.
            friendlyFireMenuEntry.Selected += FriendlyFireMenuEntrySelected;
            infectedMenuEntry.Selected += InfectedMenuEntrySelected;
            strainSpeedMenuEntry.Selected += StrainSpeedMenuEntrySelected;

            // The four entries are added in the same order their handlers were hooked up above.
            MenuEntries.Add(rockCapacityMenuEntry);
            MenuEntries.Add(friendlyFireMenuEntry);
            MenuEntries.Add(infectedMenuEntry);
            MenuEntries.Add(strainSpeedMenuEntry);

            instructions = content.Load<Texture2D>("Images/Instructions/GeneralMenuScreen");

            // The base class runs after the entries are in MenuEntries.
            base.LoadContent();
        }

        /// <summary>
        /// The instructions image uses its own Begin/End pair, which is closed before base.Draw
        /// runs, so the two sprite batches never nest.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            // The origin is the image's center, the x value is the middle of the viewport, and the
            // y value is TitleSafe.Bottom minus half the image height. So the image's bottom edge
            // rests on the title-safe bottom; with a height of 100 and a bottom of 680, its center
            // is at 630 and it spans 580 to 680. TransitionAlpha fades it in step with the screen.
            spriteBatch.Draw(instructions, new Vector2(ScreenManager.Game.GraphicsDevice.Viewport.Width / 2, ScreenManager.TitleSafe.Bottom - instructions.Height / 2), null, new Color(Color.White, TransitionAlpha), 0f, new Vector2(instructions.Width / 2, instructions.Height / 2), 1f, SpriteEffects.None, 0f);
            spriteBatch.End();

            base.Draw(gameTime);
        }

        #endregion

        #region Menu Entry Types

        /// <summary>
        /// Rebuilds all four labels from the current option values; it runs once at load and again
        /// after every change.
        /// </summary>
        private void SetMenuEntryText()
        {
            //Rock Capacity Option
            if (gameOptions.RockCapacityOption == 0)
                rockCapacityMenuEntry.Text = "Rock Capacity: 1";
            else if (gameOptions.RockCapacityOption == 1)
                rockCapacityMenuEntry.Text = "Rock Capacity: 3";
            else if (gameOptions.RockCapacityOption == 2)
                rockCapacityMenuEntry.Text = "Rock Capacity: 5";
            else if (gameOptions.RockCapacityOption == 3)
                rockCapacityMenuEntry.Text = "Rock Capacity: 7";
            else if (gameOptions.RockCapacityOption == 4)
                rockCapacityMenuEntry.Text = "Rock Capacity: 9";

            //Friendly Fire Option
            if (gameOptions.FriendlyFireOption == OnOff.Off)
                friendlyFireMenuEntry.Text = "Friendly Fire Off";
            else if (gameOptions.FriendlyFireOption == OnOff.On)
                friendlyFireMenuEntry.Text = "Friendly Fire On";

            //Infected Option
            if (gameOptions.InfectedOption == OnInfected.Strain)
                infectedMenuEntry.Text = "Infected = Strain";
            else if (gameOptions.InfectedOption == OnInfected.Death)
                infectedMenuEntry.Text = "Infected = Death";

            //Strain Speed Option
            if (gameOptions.StrainSpeedOption == StrainSpeed.VerySlow)
                strainSpeedMenuEntry.Text = "Strains: Very Slow";
            else if(gameOptions.StrainSpeedOption == StrainSpeed.Slow)
                strainSpeedMenuEntry.Text = "Strains: Slow";
            else if (gameOptions.StrainSpeedOption == StrainSpeed.Normal)
                strainSpeedMenuEntry.Text = "Strains: Normal";
            else if (gameOptions.StrainSpeedOption == StrainSpeed.Fast)
                strainSpeedMenuEntry.Text = "Strains: Fast";
            else if (gameOptions.StrainSpeedOption == StrainSpeed.VeryFast)
                strainSpeedMenuEntry.Text = "Strains: Very Fast";
        }

        /// <summary>
        /// Event handler for when the Rock Capacity menu entry is selected.
        /// </summary>
        void RockCapacityMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Counts up through 0 to 4 and wraps back to 0. Selecting at 4 therefore shows "Rock
            // Capacity: 1" again.
            if (gameOptions.RockCapacityOption < 4)
                gameOptions.RockCapacityOption += 1;
            else
                gameOptions.RockCapacityOption = 0;

            SetMenuEntryText();
        }

        /// <summary>
        /// Event handler for when the Friendly Fire menu entry is selected.
        /// </summary>
        void FriendlyFireMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Steps one enum value up while below Off; otherwise it sets On.
            if (gameOptions.FriendlyFireOption < OnOff.Off)
                gameOptions.FriendlyFireOption += 1;
            else
                gameOptions.FriendlyFireOption = OnOff.On;

            SetMenuEntryText();
        }

        /// <summary>
        /// Event handler for when the Infected option menu entry is selected.
        /// </summary>
        void InfectedMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Steps one enum value up while below Death; otherwise it returns to Strain.
            if (gameOptions.InfectedOption < OnInfected.Death)
                gameOptions.InfectedOption += 1;
            else
                gameOptions.InfectedOption = OnInfected.Strain;

            SetMenuEntryText();
        }

        /// <summary>
        /// Event handler for when the Strain Speed option menu entry is selected.
        /// </summary>
        void StrainSpeedMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Steps one enum value up until VeryFast, then wraps back to VerySlow, so repeated
            // presses cycle through the speeds.
            if (gameOptions.StrainSpeedOption < StrainSpeed.VeryFast)
                gameOptions.StrainSpeedOption += 1;
            else
                gameOptions.StrainSpeedOption = StrainSpeed.VerySlow;

            SetMenuEntryText();
        }

        #endregion
    }
}
