/*
 * Contract for drawing a styled line between two points.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace OverlayDrawing
{
	public interface ILineDrawer
	{
		void Line(LineStyle style, Vector2 start, Vector2 end);
	}
}
