using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace The7Strains
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class The7StrainsGame : Microsoft.Xna.Framework.Game
    {
        // Resources for drawing.
        public GraphicsDeviceManager graphics;

        private ScreenManager screenManager;
        private AudioManager audioManager;

        public The7StrainsGame()
        {
            // With simulation off, IsTrialMode reflects the real licence.
            Guide.SimulateTrialMode = false; 

            graphics = new GraphicsDeviceManager(this);
            // A 1280x720 back buffer, which the menu layouts' pixel offsets assume.
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "Content";

            // Create managers for Audio and Screens and its Content
            audioManager = new AudioManager(this);
            // The audio manager is added before the screen manager, so it is assigned before any
            // screen can use it.
            Components.Add(audioManager);

            screenManager = new ScreenManager(this);
            screenManager.AudioManager = audioManager;
            screenManager.TraceEnabled = false;
            Components.Add(screenManager);


            // add the gamer services component
            GamerServicesComponent gamerServices = new GamerServicesComponent(this);
            // Guide and SignedInGamers, used by the main menu, need this component.
            Components.Add(gamerServices);
        }


        protected override void Initialize()
        {
            // The screen manager will add screens and do the rest of the work        
            screenManager.AddScreen(new HomeScreen(),null);
            // IntroScreen is added after HomeScreen, so it sits above it.
            screenManager.AddScreen(new IntroScreen(), null);
         
            base.Initialize();
        }


        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            // Clear the backbuffer
            graphics.GraphicsDevice.Clear(new Color(66, 66, 68));

            // The clear comes before base.Draw so components draw over the grey.
            base.Draw(gameTime);
        }
    }
}
