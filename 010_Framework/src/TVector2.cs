using Microsoft.Xna.Framework;

namespace Framework
{
    // 2d vector: screen positions, sizes and texture coordinates, or points of the XZ ground
    // plane with Z kept in mY.

    public struct TVector2
    {
        public TVector2(float x, float y)
        {
            mX = x;
            mY = y;
        }

        // Keeps X and Y of the 3d vector, e.g. a point projected on the screen.
        public TVector2(Vector3 other)
        {
            mX = other.X;
            mY = other.Y;
        }

        public float mX;
        public float mY;

    }// struct TVector2

}// namespace Framework
