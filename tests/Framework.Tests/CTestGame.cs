using Framework;
using Framework.Gui;
using Framework.Input;
using Microsoft.Xna.Framework;

namespace FrameworkTests
{
    /// <summary>
    /// The smallest program on the framework: one scene, the two input readers and the window
    /// manager, updated the way the game updates them.
    /// </summary>
    public class CTestGame : Game
    {
        public CTestGame()
        {
            new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            // One update a frame, as the game runs.
            IsFixedTimeStep = false;
        }

        protected override void Initialize()
        {
            base.Initialize();
            Framework.Gfx.CEngine.Init(GraphicsDevice, Content, 1);
            CReader.Init();
            CReader.First().EnableGroup(TAction.EGroup.GUI, true);
            CWindowManager.Init(1280, 720, null, null);
        }

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            CReader.First().Poll();
            CReader.First().Dispatch();
            CReader.Second().Poll();
            CReader.Second().Dispatch();
            CWindowManager.Update(new TTime(gameTime.ElapsedGameTime));
        }
    }
}
