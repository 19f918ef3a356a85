using Microsoft.Xna.Framework.GamerServices;

namespace Highscores
{
	/// <summary>
	/// One entry of the hi-score table: the gamer who made it and the score.
	/// </summary>
	public class Highscore
	{
		public string Gamer { get; set; }

		public long Score { get; set; }

		/// <summary>
		/// True when the gamer is signed in on this machine.
		/// </summary>
		public bool IsLocal
		{
			get
			{
				foreach (SignedInGamer gamer in Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers)
				{
					if (gamer.Gamertag == Gamer)
					{
						return true;
					}
				}
				return false;
			}
		}
	}
}
