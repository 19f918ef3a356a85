/*
 * Static, stateless math helpers used across the framework: angle conversions and constants, min,
 * max, clamp and sign for ints and floats, trigonometry whose inverse functions return TAngle
 * values in radians, float-to-int rounding, bounding-box growth and speed unit conversions.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Framework
{
    public static class CMathUtils
    {
        public static float Deg2Rad( float fDeg )
        {
            return fDeg * ( ((float)Math.PI) / 180.0f );
        }

        public static float Rad2Deg( float fRad )
        {
            return fRad * ( 180.0f / ((float)Math.PI) );
        }

        public static float Pi()
        {
            return (float)Math.PI;
        }
    
        public static float TwoPi()
        {
            return ((float)Math.PI) * 2.0f;
        }

        public static float HalfPi()
        {
            return ((float)Math.PI) / 2.0f;
        }

        public static float LargeFloat()
        {
            return 1.0e9f;
        }

        public static int Abs(int nNum)
        {
            return nNum >= 0 ? nNum : -nNum;
        }

        public static int Sign(int nNum)
        {
            // Zero counts as positive here and yields 1, not 0.
            return nNum >= 0 ? 1 : -1;
        }

        public static int Min(int nA, int nB)
        {
            return nA <= nB ? nA : nB;
        }

        public static int Max(int nA, int nB)
        {
            return nA >= nB ? nA : nB;
        }

        public static int Clamp(int nVal, int nMin, int nMax)
        {
            if (nVal < nMin) return nMin;
            if (nVal > nMax) return nMax;
            return nVal;
        }

        public static float Abs(float fNum)
        {
            return fNum < 0.0f ? -fNum : fNum;
        }

        public static float Sign(float fNum)
        {
            // As with the int overload, zero yields 1.0f; -0.0f also yields 1.0f because it is not
            // less than zero.
            return fNum < 0.0f ? -1.0f : 1.0f;
        }

        public static float Min(float fA, float fB)
        {
            return fA <= fB ? fA : fB;
        }

        public static float Max(float fA, float fB)
        {
            return fA >= fB ? fA : fB;
        }

        public static float Clamp(float fVal, float fMin, float fMax)
        {
            if (fVal < fMin) return fMin;
            if (fVal > fMax) return fMax;
            return fVal;
        }

        public static float Lerp(float fMin, float fMax, float fFactor)
        {
            // fFactor is not clamped, so values outside 0..1 extrapolate: Lerp(2, 4, 1.5) gives 5.
            return fMin + fFactor * (fMax - fMin);
        }

        public static bool FloatEquals(float a, float b)
        {
            // Uses a fixed absolute tolerance of 0.00001 on both sides whatever the magnitude, so
            // large values compare equal only when nearly identical.
            return a >= b - 0.00001f && a <= b + 0.00001f;
        }

        public static float Sqrt(float fVal)
        {
            return (float)Math.Sqrt(fVal);
        }

        public static float Sin(float fRad)
        {
            return (float)Math.Sin(fRad);
        }
        
        public static float Cos(float fRad)
        {
            return (float)Math.Cos(fRad);
        }

        public static TAngle Asin(float fVal)
        {
            // The input is clamped to -1..1 first, so a slight float overshoot such as 1.0000001
            // still yields a valid angle instead of NaN.
            return new TAngle((float)Math.Asin(Clamp(fVal, -1.0f, 1.0f)), false);
        }

        public static TAngle Acos(float fVal)
        {
            return new TAngle((float)Math.Acos(Clamp(fVal, -1.0f, 1.0f)), false);
        }

        public static TAngle Atan(float fVal)
        {
            return new TAngle((float)Math.Atan(fVal), false);
        }

        /// <summary>
        /// Parameters arrive as x then y, but Math.Atan2 takes y first, so Atan2(1, 0) gives 0 and
        /// Atan2(0, 1) gives a quarter turn.
        /// </summary>
        public static TAngle Atan2(float x, float y)
        {
            return new TAngle((float)Math.Atan2(y, x), false);
        }

        public static int Round(float fVal)
        {
            // Math.Round defaults to banker's rounding, so 2.5 becomes 2 and 3.5 becomes 4.
            return (int)Math.Round((double)fVal);
        }

        public static int Floor(float fVal)
        {
            return (int)Math.Floor((double)fVal);
        }

        public static int Ceiling(float fVal)
        {
            return (int)Math.Ceiling((double)fVal);
        }

        /// <summary>
        /// Grows the box in place so it includes the point on each axis independently; the box
        /// passed in must already hold a meaningful Min and Max, or start with Min above Max so the
        /// first point sets the extent.
        /// </summary>
        public static void AddPointToBBox(ref BoundingBox box, Vector3 point)
        {
            // X
            box.Min.X = CMathUtils.Min(box.Min.X, point.X);
            box.Max.X = CMathUtils.Max(box.Max.X, point.X);
            
            // Y
            box.Min.Y = CMathUtils.Min(box.Min.Y, point.Y);
            box.Max.Y = CMathUtils.Max(box.Max.Y, point.Y);
            
            // Z
            box.Min.Z = CMathUtils.Min(box.Min.Z, point.Z);
            box.Max.Z = CMathUtils.Max(box.Max.Z, point.Z);
        }

        public static int MetersPerSecondToKMH(float mps)
        {
            // Multiplying by 0.001 and then 3600 is the same as multiplying by 3.6, and the cast
            // truncates toward zero: 10 m/s gives 36, 9.99 m/s gives 35.
            return (int)((mps * 0.001f) * 3600f);
        }

        public static int MetersPerSecondToMPH(float mps)
        {
            // Truncates toward zero: 10 m/s is about 22.37 mph and returns 22.
            return (int)((mps * 3600f) / 1609.344f);
        }

        public static float KMHToMetersPerSecond(int kmh)
        {
            // Inverse of the km/h conversion with no truncation: 36 km/h gives 10 m/s.
            return kmh / 3.6f;
        }
    }
}
