using System;

namespace MiveFen
{
    /// <summary>
    /// The main class.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // The using block disposes the game even when Run throws.
            using (MiveFen_Game game = new MiveFen_Game())
            {
                try
                {
                    game.Run();
                }
                catch (Exception e)
                {
                    // Only the message is kept. The original exception and its stack trace are not
                    // passed on.
                    throw new Exception("Onoes, unhandled exception: \n" + e.Message);
                }
            }
        }
    }
}
