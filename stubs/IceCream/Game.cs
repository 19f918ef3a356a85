// Stand-in for the IceCream engine's Game: it makes the 1280x720 device and the content manager,
// and each frame reads the pads, updates the active scene (its items, their animations and
// components) and the physics, then draws the scenes.
using IceCream.Drawing;
using IceCream.Farseer;
using IceCream.Input;
using Microsoft.Xna.Framework;

namespace IceCream
{
    public class Game : Microsoft.Xna.Framework.Game
    {
        public Game()
        {
            GraphicsDeviceManager graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "";
            SceneManager.Reset();
            DrawingManager.Reset();
            FarseerManager.Initialize();
            InputCore.Reset();
        }

        protected override void LoadContent()
        {
            DrawingManager.Initialize(GraphicsDevice);
            SceneManager.GlobalDataHolder.ContentManager = Content;
            base.LoadContent();
        }

        protected override void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            InputCore.Update();
            SceneManager.Update(elapsed);
            FarseerManager.Instance.Update(elapsed);
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            if (SceneManager.ActiveScene != null)
                DrawingManager.Draw(SceneManager.Scenes, SceneManager.ActiveScene);
            base.Draw(gameTime);
        }
    }
}
