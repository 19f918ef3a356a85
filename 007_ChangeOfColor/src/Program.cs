namespace ChangeOfColor
{
#if WINDOWS || XBOX || LINUX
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
            using (ChangeOfColor_Game game = new ChangeOfColor_Game())
            {
                game.Run();
            }
        }
    }
#endif
}
