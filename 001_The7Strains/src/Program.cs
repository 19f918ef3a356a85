/*
 * Entry point: creates the game, runs its loop, then disposes it.
 */
namespace The7Strains
{
    static class Program
    {
        static void Main(string[] args)
        {
            using (The7StrainsGame game = new The7StrainsGame())
            {
                game.Run();
            }
        }
    }
}
