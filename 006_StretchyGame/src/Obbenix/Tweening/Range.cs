/*
 * An immutable pair of start and end floats, with factories that chain a new range onto the end of
 * an earlier one.
 */
using System;
using Microsoft.Xna.Framework;
namespace Obbenix.Tweening
{
	public struct Range
	{
		public static readonly Range Circle = new Range(-MathHelper.Pi, MathHelper.Pi);
		public static readonly Range HalfCircle = new Range(0, MathHelper.Pi);
		public readonly float start, end;
		public Range(float start, float end)
		{
			this.start = start;
			this.end = end;
		}
		/// <summary>
		/// Keeps the earlier range's direction: after (5, 2), a length of 3 gives (2, -1), but
		/// after (2, 5) it gives (5, 8).
		/// </summary>
		public static Range StartLength(Range startAfter, float length) => new Range(startAfter.end, startAfter.end + length * (startAfter.end < startAfter.start ? -1 : 1));
		public static Range StartEnd(Range startAfter, float end) => new Range(startAfter.end, end);
		public static Range StartLength(float start, float length) => new Range(start, start + length);
		public static Range StartEnd(float start, float end) => new Range(start, end);
	}
}
