using Microsoft.Xna.Framework;

namespace Framework
{
    // Implements angle calculations. When direction of angle is irrelevant, Angle class is preferred over radians or degrees.
    // All operations with angle values are wrapped around 360 degrees, so negative angles are not supported.
    // Angle class can operate either in degrees, which are preferred by artists, or in radians, which are preferred
    // by programmers. Angle class by default uses degrees, although all operations can be performed in radians as well.
    // Angle class takes care of all wrapping automatically.

    public struct TAngle
    {
        public TAngle(float angle, bool degrees)
        {
            mDegrees = 0.0f;
            Set(angle, degrees);
        }

        public TAngle(TAngle other)
        {
            mDegrees = other.mDegrees;
        }

        public static TAngle Zero()
        {
            return new TAngle();
        }

        // Sets angle value expressed either in degrees or radians.
        public void Set(float angle, bool degrees)
        {
            // Values are always stored in degrees; radians are converted before wrapping.
            mDegrees = degrees ? angle : CMathUtils.Rad2Deg(angle);
            Wrap();
        }

        // Converts angle to degrees. If parameter is "true", all angles will be returned as 0 - 360. If parameter
        // is "false", all angles will be returned as -180 - 180.
        public float ToDegrees(bool positive)
        {
            // 180 itself is reported as -180 in the signed range.
            return (positive == false && mDegrees >= 180) ? (mDegrees - 360) : (mDegrees);
        }

        // Converts angle to radians. If parameter is "true", all angles will be returned as 0 - 2Pi. If parameter
        // is "false", all angles will be returned as -Pi - Pi.
        public float ToRadians(bool positive)
        {
            return CMathUtils.Deg2Rad(ToDegrees(positive));
        }

        // Inverts angle values, so that angle of 60 degrees becomes angle of 300 degrees and vice-versa. Effectively,
        // inverting clockwise angle results in counterclockwise angle and vice-versa.
        public void InvertClockwise()
        {
            // Zero stays zero, because 360 would wrap back to it anyway.
            if (mDegrees > 0.0f)
                mDegrees = 360.0f - mDegrees;
        }

        public TAngle GetInvertedClockwise()
        {
            TAngle inv = new TAngle(this);
            inv.InvertClockwise();
            return inv;
        }

        // Scales angle value by the specified factor. If factor is greater than 1, angle becomes greater.
        // If factor lesses than 1, angle lesses.
        public void Scale(float factor)
        {
            // Scaling acts on the signed angle, e.g. 300 scaled by 0.5 gives -30, which wraps to
            // 330.
            if (mDegrees < 180)
                Set((mDegrees * factor), true);
            else
                Set(((mDegrees - 360) * factor), true);
        }

        public TAngle GetScaled(float factor)
        {
            TAngle scaled = new TAngle(this);
            scaled.Scale(factor);
            return scaled;
        }

        public static TAngle operator +(TAngle angle1, TAngle angle2)
        {
            float res = angle1.mDegrees + angle2.mDegrees;
            return new TAngle(res, true);
        }

        public static TAngle operator -(TAngle angle1, TAngle angle2)
        {
            float res = angle1.mDegrees - angle2.mDegrees;
            return new TAngle(res, true);
        }

        // Computes shortest angular distance between 2 angles. For example, angle between 0 and 300 would be -60
        // while angle between 0 and 60 would be 60. This function is very useful with chaining mechanism.
        public static TAngle GetShortestDistance(TAngle source, TAngle dest)
        {
            float diff = dest.mDegrees - source.mDegrees;
            // The result is stored wrapped, so -60 becomes 300; read it with ToDegrees(false) to
            // get the sign back.
            if (diff > 180.0f)
                diff -= 360.0f;
            else if (diff < -180.0f)
                diff += 360.0f;
            return new TAngle(diff, true);
        }

        // Linearly interpolates between two values. The resulting angle is guaranteed to pass only over angles
        // between source and dest angles. The function will produce smooth interpolated values for all input angles
        // except for angles 0 and 180.
        // Param has to be in range 0 - 1, where 0 represents angle of source, whereas 1 represents angle of dest.
        public static TAngle Lerp(TAngle source, TAngle dest, float param)
        {
            param = CMathUtils.Clamp(param, 0.0f, 1.0f);
            float diff = dest.mDegrees - source.mDegrees;
            // Taking the short way round means 350 to 10 passes through 0 rather than 180.
            if (diff > 180.0f)
                diff -= 360.0f;
            else if (diff < -180.0f)
                diff += 360.0f;
            return new TAngle(source.mDegrees + diff * param, true);
        }

        // Compute unit direction vector along XZ plane corresponding to this angle
        public TVector3 GetDirectionXZ()
        {
            float sin = CMathUtils.Sin(ToRadians(true));
            float cos = CMathUtils.Cos(ToRadians(true));
            // Zero degrees points along +Z and 90 along +X.
            return new TVector3(sin, 0.0f, cos);
        }

        // Computes angle difference between two points
	    public static TAngle GetSlope(TVector3 point1, TVector3 point2)
	    {
		    // compute distance between the points
		    float mag = (point2 - point1).Length();

		    // compute angle
			return CMathUtils.Asin((point2.mY - point1.mY) / mag);
	    }

        ///////////////
        // variables

        private float mDegrees;

        ///////////////
        // methods

        // Make sure angle value is in 0 - 360 range
        private void Wrap()
        {
            if (mDegrees >= 360.0f)    // (signed) long division is slower than multiplication and/or comparison on xbox, so any use of % should be avoided
            {
                mDegrees %= 360.0f;
            }
            else if (mDegrees < 0.0f) // ditto
            {
                // C# % keeps the sign, e.g. -30 % 360 = -30, so 360 is added to give 330; an exact
                // multiple such as -360 gives 360, which is out of range.
                mDegrees = mDegrees % 360.0f + 360.0f;
            }
        }

    }// struct TAngle

}// namespace Framework
