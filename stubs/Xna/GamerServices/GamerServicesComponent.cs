// Stand-in for XNA's GamerServicesComponent and GamerServicesDispatcher, which pumped the
// Xbox services once a frame; here Update raises the sign-in events that are due.
namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }

        public override void Update(GameTime gameTime)
        {
            GamerServicesDispatcher.Update();
            base.Update(gameTime);
        }
    }

    public static class GamerServicesDispatcher
    {
        public static void Update()
        {
            SignedInGamer.RaisePendingEvents();
            Guide.RaiseClosedDialogs();
        }
    }
}
