/*
 * Turns a nine-way Alignment into an offset vector in three conventions: Cartes gives unit steps
 * with Y up, Client flips Y so it points down, and Sprite rescales the Client offset into the 0..1
 * range, used as a fraction of a drawn size.
 */
using Microsoft.Xna.Framework;
using Vector2 = Microsoft.Xna.Framework.Vector2;

namespace Obbenix.Geometry
{
    public static class AlignmentPosition
    {
        public static Vector2 Cartes(Alignment alignment)
        {
            switch (alignment)
            {
                case Alignment.TopLeft: return new Vector2(-1, 1);
                case Alignment.TopCenter: return new Vector2(0, 1);
                case Alignment.TopRight: return new Vector2(1, 1);
                case Alignment.MiddleLeft: return new Vector2(-1, 0);
                case Alignment.MiddleCenter: return new Vector2(0, 0);
                case Alignment.MiddleRight: return new Vector2(1, 0);
                case Alignment.BottomLeft: return new Vector2(-1, -1);
                case Alignment.BottomCenter: return new Vector2(0, -1);
                case Alignment.BottomRight: return new Vector2(1, -1);
            }
            return Vector2.Zero;
        }

        public static Vector2 Client(Alignment alignment)
        {
            return Cartes(alignment) * new Vector2(1, -1);
        }

        public static Vector2 Sprite(Alignment alignment)
        {
            // Example: TopLeft has Client offset (-1,-1), plus one gives (0,0), halved stays
            // (0,0); BottomRight ends at (1,1). A value outside the nine cases gives (0.5,0.5).
            return (Client(alignment) + Vector2.One) / 2;
        }
    }
}
