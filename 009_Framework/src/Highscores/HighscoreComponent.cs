using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace Highscores
{
	/// <summary>
	/// Hi-score table of this machine, best score first. It is kept in a container named after the
	/// table's title on the profile's storage device, once SetStorageDevice has given one.
	/// </summary>
	public class HighscoreComponent : GameComponent
	{
		private const int mMaxEntries = 50;
		private const string mFileName = "Highscores.xml";

		private static HighscoreComponent mInstance;

		private HighscoresChanged mChanged;
		private string mTitle;
		private List<Highscore> mScores;
		private StorageDevice mDevice;

		public HighscoreComponent(Game game, HighscoresChanged changed, string title)
			: base(game)
		{
			mInstance = this;
			mChanged = changed;
			mTitle = title;
			mScores = new List<Highscore>();
			mDevice = null;
		}

		public static HighscoreComponent Global
		{
			get { return mInstance; }
		}

		/// <summary>
		/// Loads the table kept on the device; later scores are saved there.
		/// </summary>
		public void SetStorageDevice(StorageDevice device)
		{
			mDevice = device;
			mScores.Clear();
			using (StorageContainer container = device.OpenContainer(mTitle))
			{
				string path = Path.Combine(container.Path, mFileName);
				if (File.Exists(path))
				{
					using (FileStream stream = File.OpenRead(path))
					{
						mScores.AddRange((Highscore[])new XmlSerializer(typeof(Highscore[])).Deserialize(stream));
					}
				}
			}
		}

		/// <summary>
		/// Copies the best entries into the array, best first.
		/// </summary>
		/// <returns>The number of entries copied</returns>
		public int GetHighscores(Highscore[] scores)
		{
			int count = Math.Min(scores.Length, mScores.Count);
			mScores.CopyTo(0, scores, 0, count);
			return count;
		}

		/// <summary>
		/// Enters a score of the gamer signed in at the index; the tag is not kept. A gamer's score
		/// that is already in the table is not entered twice.
		/// </summary>
		public void SetNewScore(PlayerIndex index, long score, string tag)
		{
			SignedInGamer gamer = Gamer.SignedInGamers[index];
			if (gamer == null || mScores.Exists(h => h.Gamer == gamer.Gamertag && h.Score == score))
			{
				return;
			}

			int pos = mScores.FindIndex(h => h.Score < score);
			if (pos < 0)
			{
				pos = mScores.Count;
			}
			if (pos >= mMaxEntries)
			{
				return;
			}
			mScores.Insert(pos, new Highscore { Gamer = gamer.Gamertag, Score = score });
			if (mScores.Count > mMaxEntries)
			{
				mScores.RemoveAt(mMaxEntries);
			}
			Save();

			if (pos == 0 && mChanged != null)
			{
				mChanged(this, mScores[0]);
			}
		}

		private void Save()
		{
			if (mDevice != null && mDevice.IsConnected)
			{
				using (StorageContainer container = mDevice.OpenContainer(mTitle))
				using (FileStream stream = File.Create(Path.Combine(container.Path, mFileName)))
				{
					new XmlSerializer(typeof(Highscore[])).Serialize(stream, mScores.ToArray());
				}
			}
		}
	}
}
