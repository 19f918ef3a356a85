using Microsoft.Xna.Framework;

namespace Framework
{
    // 3d vector used by the whole framework. The XZ plane is the ground plane: angles in that
    // plane follow TAngle.GetDirectionXZ, so 0 degrees points along +Z and 90 along +X.

    public struct TVector3
    {
        public TVector3(float x, float y, float z)
        {
            mX = x;
            mY = y;
            mZ = z;
        }

        public TVector3(float value)
        {
            mX = value;
            mY = value;
            mZ = value;
        }

        public TVector3(Vector3 other)
        {
            mX = other.X;
            mY = other.Y;
            mZ = other.Z;
        }

        public static TVector3 operator +(TVector3 v1, TVector3 v2)
        {
            return new TVector3(v1.mX + v2.mX, v1.mY + v2.mY, v1.mZ + v2.mZ);
        }

        public static TVector3 operator -(TVector3 v1, TVector3 v2)
        {
            return new TVector3(v1.mX - v2.mX, v1.mY - v2.mY, v1.mZ - v2.mZ);
        }

        public static TVector3 operator -(TVector3 v)
        {
            return new TVector3(-v.mX, -v.mY, -v.mZ);
        }

        public static TVector3 operator *(TVector3 v, float scalar)
        {
            return new TVector3(v.mX * scalar, v.mY * scalar, v.mZ * scalar);
        }

        public float Length()
        {
            return CMathUtils.Sqrt(LengthSq());
        }

        public float LengthSq()
        {
            return mX * mX + mY * mY + mZ * mZ;
        }

        public float Dot(TVector3 other)
        {
            return mX * other.mX + mY * other.mY + mZ * other.mZ;
        }

        // Right-handed cross product, e.g. (0,0,1) x (0,1,0) = (-1,0,0).
        public TVector3 Cross(TVector3 other)
        {
            return new TVector3(mY * other.mZ - mZ * other.mY,
                                mZ * other.mX - mX * other.mZ,
                                mX * other.mY - mY * other.mX);
        }

        // Point "alpha" percent of the way from this vector to the other one; alpha is not clamped.
        public TVector3 Lerp(TVector3 other, float alpha)
        {
            return this + (other - this) * alpha;
        }

        // A zero vector has no direction and is left as it is.
        public void Normalize()
        {
            float length = Length();
            if (length > 0.0f)
            {
                mX /= length;
                mY /= length;
                mZ /= length;
            }
        }

        public TVector3 GetNormalized()
        {
            TVector3 normalized = this;
            normalized.Normalize();
            return normalized;
        }

        // Angle of the vector projected on the XZ plane, the inverse of TAngle.GetDirectionXZ.
        public TAngle GetAngleXZ()
        {
            return CMathUtils.Atan2(mZ, mX);
        }

        public bool IsZero()
        {
            return mX == 0.0f && mY == 0.0f && mZ == 0.0f;
        }

        public Vector3 ToXnaVector3()
        {
            return new Vector3(mX, mY, mZ);
        }

        public Vector2 ToXnaVector2XZ()
        {
            return new Vector2(mX, mZ);
        }

        public Vector2 ToXnaVector2XY()
        {
            return new Vector2(mX, mY);
        }

        public TVector2 ToVector2XZ()
        {
            return new TVector2(mX, mZ);
        }

        public static void Swap(ref TVector3 v1, ref TVector3 v2)
        {
            TVector3 aux = v1;
            v1 = v2;
            v2 = aux;
        }

        // Component-wise minimum and maximum.
        public static TVector3 Min(TVector3 v1, TVector3 v2)
        {
            return new TVector3(CMathUtils.Min(v1.mX, v2.mX), CMathUtils.Min(v1.mY, v2.mY), CMathUtils.Min(v1.mZ, v2.mZ));
        }

        public static TVector3 Max(TVector3 v1, TVector3 v2)
        {
            return new TVector3(CMathUtils.Max(v1.mX, v2.mX), CMathUtils.Max(v1.mY, v2.mY), CMathUtils.Max(v1.mZ, v2.mZ));
        }

        public float mX;
        public float mY;
        public float mZ;

    }// struct TVector3

}// namespace Framework
