/*
 * Difficulty levels, the levels at which features come in, and a random block count that shrinks
 * as difficulty rises.
 */
using System;
namespace StretchyGame
{
	static class DifficultyInfo
	{
		public const int StartDifficulty = -1;
		public const int MinDifficulty = 0;
		public const int MaxDifficulty = 15;
		public const int blocksBelowPathIntroduced = 0;
		public const int MediumGapsIntroduced = 1;
		public const int SharpCornersIntroduced = 3;
		public const int RequireMomentumIntroduced = 5;
		public const int LongGapsIntroduced = 6;
		public const int MomentumCheckEasyRemoved = 7;
		public const int VeryLongGapsIntroduced = 8;
		public const int MomentumCheckHardRemoved = 16;
		public const int Impossible = 16;
		public const int LowerSectionDifficulty = 7;
		/// <summary>
		/// Example: 10 columns at difficulty 5 give a ratio of 2/3 and a target of 9, so the result
		/// is 7 to 10, because Next's upper bound is exclusive. At difficulty 15 the result is 0 or
		/// 1.
		/// </summary>
		public static int RandomBlocksInColumns(int columns, int difficulty)
		{
			float difficultyRatio = 1 - difficulty / (float)MaxDifficulty;
			int targetBlockCount = (int)(1.4f * columns * difficultyRatio);
			int min = Math.Max(0, targetBlockCount - 2);
			int max = Math.Max(0, targetBlockCount + 2);
			return Game1.RNG.Next(min, max);
		}
	}
}
