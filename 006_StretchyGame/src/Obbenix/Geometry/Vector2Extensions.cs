namespace Obbenix.Geometry
{
	using System;
	using Microsoft.Xna.Framework;

	public static class Vector2Extensions
	{
		/// <summary>
		/// Returns the angle, in radians, of a 2D position vector.
		/// </summary>
		public static float Angle(this Vector2 v)
		{
			return (float)Math.Atan2(v.Y, v.X);
		}

		/// <summary>
		/// Scales down to maxLength while keeping direction; shorter vectors come back unchanged,
		/// e.g. (6, 8) trimmed to 5 gives (3, 4).
		/// </summary>
		public static Vector2 Trim(this Vector2 v, float maxLength)
		{
			var l = v.Length();
			if (l > maxLength)
			{
				v.X *= maxLength / l;
				v.Y *= maxLength / l;
			}
			return v;
		}
	}
}
