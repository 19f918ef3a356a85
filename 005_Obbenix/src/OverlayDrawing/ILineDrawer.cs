/*
 * Declares a line-drawing interface and the LineStyle struct passed to it, which bundles a line
 * colour, a background colour and an integer width.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace OverlayDrawing
{
    public interface ILineDrawer
    {
        void Line(LineStyle style, Vector2 start, Vector2 end);
    }

    public struct LineStyle
    {
        private const int defaultWidth = 3;
        public Color color, background;
        public int width;

        public LineStyle(Color color) { this.color = color; background = Color.TransparentBlack; width = defaultWidth; }
        /// <summary>
        /// Lets a plain Color be passed as a style, giving a transparent background and the default
        /// width of 3.
        /// </summary>
        public static implicit operator LineStyle(Color color) { return new LineStyle(color); }

        public LineStyle(Color color, int width) { this.color = color; background = Color.TransparentBlack; this.width = width; }
        public LineStyle(Color color, Color background) { this.color = color; this.background = background; width = defaultWidth; }
        public LineStyle(Color color, Color background, int width) { this.color = color; this.background = background; this.width = width; }
    }
}
