/*
 * Maps each of nine rectangle positions to a vector in three conventions. Cartes gives offsets
 * from -1 to +1 with Y growing upward, Client gives the same offsets with Y growing downward, and
 * Sprite gives fractions from 0 to 1 measured from the top-left corner. ForSprite scales the
 * Sprite fraction by a size or by texture dimensions. An enum value outside the nine named ones
 * falls through to the MiddleCenter result in all three mappings.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Obbenix.Geometry
{
	/// <summary>
	/// A position on a given rectangle
	/// Also provides translation helpers for several coordinate systems
	/// From XNA to Cartesean to Computer to Fractional percent.
	/// </summary>
	public enum Alignment
	{
		TopLeft,
		TopCenter,
		TopRight, 
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		BottomLeft,
		BottomCenter,
		BottomRight
	}

	/// <summary>
	/// Extension methods for converting an Alignment to a coordinate type.
	/// </summary>
	public static class AlignmentExtensions
	{
		/// <summary>
		/// Y is positive toward the top, so TopLeft is (-1, +1) and BottomRight is (+1, -1).
		/// </summary>
		public static Vector2 Cartes(this Alignment alignment)
		{
			switch (alignment)
			{
				case Alignment.TopLeft:
					return new Vector2(-1, +1);

				case Alignment.TopCenter:
					return new Vector2(+0, +1);

				case Alignment.TopRight:
					return new Vector2(+1, +1);

				case Alignment.MiddleLeft:
					return new Vector2(-1, +0);

				// Unnamed enum values land here and are treated as MiddleCenter.
				default:
				case Alignment.MiddleCenter:
					return new Vector2(+0, +0);

				case Alignment.MiddleRight:
					return new Vector2(+1, +0);

				case Alignment.BottomLeft:
					return new Vector2(-1, -1);

				case Alignment.BottomCenter:
					return new Vector2(+0, -1);

				case Alignment.BottomRight:
					return new Vector2(+1, -1);
			}
		}

		/// <summary>
		/// Same X as Cartes but with Y flipped, so top rows get -1 and bottom rows get +1, as in
		/// screen coordinates where Y grows downward.
		/// </summary>
		public static Vector2 Client(this Alignment alignment)
		{
			switch (alignment)
			{
				case Alignment.TopLeft:
					return new Vector2(-1, -1);

				case Alignment.TopCenter:
					return new Vector2(+0, -1);

				case Alignment.TopRight:
					return new Vector2(+1, -1);

				case Alignment.MiddleLeft:
					return new Vector2(-1, +0);

				default:
				case Alignment.MiddleCenter:
					return new Vector2(+0, +0);

				case Alignment.MiddleRight:
					return new Vector2(+1, +0);

				case Alignment.BottomLeft:
					return new Vector2(-1, +1);

				case Alignment.BottomCenter:
					return new Vector2(+0, +1);

				case Alignment.BottomRight:
					return new Vector2(+1, +1);
			}
		}

		/// <summary>
		/// Each value equals (Client + 1) / 2. For example, TopCenter (0, -1) becomes (0.5, 0) and
		/// BottomRight (1, 1) stays (1, 1).
		/// </summary>
		public static Vector2 Sprite(this Alignment alignment)
		{
			switch (alignment)
			{
				case Alignment.TopLeft:
					return new Vector2(0, 0);

				case Alignment.TopCenter:
					return new Vector2(0.5f, 0);

				case Alignment.TopRight:
					return new Vector2(1, 0);

				case Alignment.MiddleLeft:
					return new Vector2(0, 0.5f);

				default:
				case Alignment.MiddleCenter:
					return new Vector2(0.5f, 0.5f);

				case Alignment.MiddleRight:
					return new Vector2(1, 0.5f);

				case Alignment.BottomLeft:
					return new Vector2(0, 1);

				case Alignment.BottomCenter:
					return new Vector2(0.5f, 1);

				case Alignment.BottomRight:
					return new Vector2(1, 1);
			}
		}

		/// <summary>
		/// Componentwise product of fraction and size, so BottomCenter with size (64, 32) gives
		/// (32, 32).
		/// </summary>
		public static Vector2 ForSprite(this Alignment alignment, Vector2 size)
		{
			return alignment.Sprite() * size;
		}

		/// <summary>
		/// Same as the size overload, using the texture's pixel width and height, so the result is
		/// in texture pixels.
		/// </summary>
		public static Vector2 ForSprite(this Alignment alignment, Texture2D texture)
		{
			return alignment.Sprite() * new Vector2(texture.Width, texture.Height);
		}
	}
}
