/*
 * A line's colour, background colour and pixel width, with defaults of a transparent black
 * background and width 3.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace OverlayDrawing
{
	public struct LineStyle
	{
		private const int defaultWidth = 3;
		public Color color, background;
		public int width;
		public LineStyle(Color color)
		{
			this.color = color;
			background = Color.TransparentBlack;
			width = defaultWidth;
		}
		/// <summary>
		/// Lets a plain Color stand wherever a LineStyle is expected, taking the defaults for the
		/// background and the width.
		/// </summary>
		public static implicit operator LineStyle(Color color) => new LineStyle(color);
		public LineStyle(Color color, int width)
		{
			this.color = color;
			background = Color.TransparentBlack;
			this.width = width;
		}
		public LineStyle(Color color, Color background)
		{
			this.color = color;
			this.background = background;
			this.width = defaultWidth;
		}
		public LineStyle(Color color, Color background, int width)
		{
			this.color = color;
			this.background = background;
			this.width = width;
		}
	}
}
