using System;
using Microsoft.Xna.Framework;

namespace MathTools
{
    /// <summary>
    /// Rotation of vectors by an angle in radians, the way sprites turn on screen.
    /// </summary>
    public static class VectorTools
    {
        private static float s_fAngle;
        private static float s_fSin;
        private static float s_fCos;

        /// <summary>
        /// Sets the cached sine and cosine to the angle 0.
        /// </summary>
        public static void Initialize()
        {
            s_fAngle = 0;
            s_fSin = 0;
            s_fCos = 1;
        }

        /// <summary>
        /// Writes v turned by angle into result. The sine and cosine of the last angle are kept,
        /// since a sprite is often tested many times at one rotation.
        /// </summary>
        public static void Rotate(ref Vector2 v, float angle, ref Vector2 result)
        {
            if (angle != s_fAngle)
            {
                s_fAngle = angle;
                s_fSin = (float)Math.Sin(angle);
                s_fCos = (float)Math.Cos(angle);
            }
            result = new Vector2(v.X * s_fCos - v.Y * s_fSin, v.X * s_fSin + v.Y * s_fCos);
        }
    }
}
