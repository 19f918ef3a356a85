/*
 * Declares an enum of coordinate systems, with zero reserved for Undefined.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using OverlayDrawing;
using System.Runtime.CompilerServices;
namespace Obbenix.Geometry
{
	public enum CoordinateSystem
	{
		Undefined = 0, 
		Cartes = 1,
		Client = -1,
	}
}
