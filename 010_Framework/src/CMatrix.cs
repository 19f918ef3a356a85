/*
 * Wraps an XNA Matrix that starts as identity. It can be built from a position and yaw-pitch-roll
 * angles, multiplied by another matrix, and read back as a position.
 */
using Microsoft.Xna.Framework;

using Framework;

namespace Framework
{
    class CMatrix
    {
        private Matrix mMat;

        internal CMatrix()
        {
            mMat = Matrix.Identity;
        }

        internal void FromPositionRotation(TVector3 pos, TAngle3 rot)
        {
            float ryaw = rot.mYaw.ToRadians(false);
            float rpitch = rot.mPitch.ToRadians(false);
            float rroll = rot.mRoll.ToRadians(false);
            // XNA multiplies row vectors, so the rotation applies before the translation and the
            // position itself is not rotated.
            mMat = Matrix.CreateFromYawPitchRoll(ryaw, rpitch, rroll);
            mMat *= Matrix.CreateTranslation(pos.ToXnaVector3());
        }

        internal void FromXnaMatrix(Matrix mat)
        {
            mMat = mat;
        }

        internal Matrix ToXnaMatrix()
        {
            return mMat;
        }

        internal void Multiply(CMatrix other)
        {
            mMat = mMat * other.ToXnaMatrix();
        }

        internal TVector3 GetPosition()
        {
            return new TVector3(mMat.Translation);
        }
    }
}
