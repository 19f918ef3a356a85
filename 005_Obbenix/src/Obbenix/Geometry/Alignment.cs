/*
 * Three anchor choices for placing text relative to a position.
 */
using Microsoft.Xna.Framework;

namespace Obbenix.Geometry
{
    public enum Alignment
    {
        TopLeft,
        Center,
        BottomRight,
    }
}
