/*
 * Extension methods on Random that draw booleans, floats and vectors from ranges, built on Next
 * and NextDouble.
 */
using System;
using Microsoft.Xna.Framework;
namespace Obbenix
{
	public static class RandomExtensions
	{
		public static bool NextBool(this Random rng) => rng.Next(2) == 0;
		/// <summary>
		/// Weighted coin: NextBool(3, 1) draws from 0 to 3, and only 3 is at least 3, so it gives
		/// true one time in four.
		/// </summary>
		public static bool NextBool(this Random rng, int falseChance, int trueChance) =>
		rng.Next(falseChance + trueChance) >= falseChance;
		public static float NextFloat(this Random rng) => (float)rng.NextDouble();
		/// <summary>
		/// Scales NextDouble's [0, 1) onto [min, max).
		/// </summary>
		public static float NextFloat(this Random rng, float min, float max) => min + (float)rng.NextDouble() * (max - min);
		public static Vector2 NextVector2(this Random rng, Vector2 min, Vector2 max) => new Vector2(NextFloat(rng, min.X, max.X), NextFloat(rng, min.Y, max.Y));
	}
}
