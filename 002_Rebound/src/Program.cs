namespace Rebound
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (Rebound.Main game = new Rebound.Main())
            {
                game.Run();
            }
        }
    }
}
