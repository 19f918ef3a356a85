/*
 * Adds a Color extension that returns the color with the given float alpha.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Obbenix.Graphics
{
	public static class ColorHelper
	{
		public static Color Alpha(this Color color, float alpha)
		{
			return new Color(color, alpha);
		}
	}
}
