using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using static OverlayDrawing.OverlayDrawing;
using OverlayDrawing;
using System.Runtime.CompilerServices;
namespace Obbenix.Geometry
{
	/// <summary>
	/// Each value is row * 3 + column, with rows Top, Middle, Bottom and columns Left, Center,
	/// Right.
	/// </summary>
	public enum Alignment
	{
		TopLeft = 0,
		TopCenter = 1,
		TopRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		BottomLeft = 6,
		BottomCenter = 7,
		BottomRight = 8,
	}
	public enum CoordinateSystem
	{
		Undefined = 0, 
		Cartes = 1,
		Client = -1,
	}
}
