namespace Renderer
{
    /// <summary>
    /// The game steps and draws its particles through here each frame. Nothing in this part
    /// emits particles, so there is nothing to step or draw.
    /// </summary>
    public static class ParticleManager
    {
        public static void Initialize()
        {
        }

        public static void Update(TimeTracker gameTime)
        {
        }

        public static void Draw(TimeTracker gameTime)
        {
        }
    }
}
