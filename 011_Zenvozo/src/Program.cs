namespace Zenvozo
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
			// Disposing the game releases its graphics and content resources when Run returns.
			using (var game = new GM_Game())
				game.Run();
		}
	}
}
