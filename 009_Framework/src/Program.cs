/// <summary>
/// Entry point: creates the game, runs it, then disposes it.
/// </summary>
static class Program
{
	static void Main(string[] args)
	{
		using (Game1 game = new Game1())
		{
			game.Run();
		}
	}
}
