using System;
using Microsoft.Xna.Framework;

namespace The7Strains
{
    /// <summary>
    /// A collection of helper functions.
    /// </summary>
    public static class HelperFunctions
    {
        /// <summary>
        /// Linearly interpolate between two rotational values.
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="step"></param>
        /// <returns></returns>
        public static float Clerp(float from, float to, float step)
        {
            // The difference is wrapped first, so interpolation goes the short way. Example: from
            // 3.0 to -3.0, with step 0.5, gives about 3.14 rather than 0.
            float num = MathHelper.WrapAngle(to - from) * step;
            return from + num;
        }

        /// <summary>
        /// Determines the angle in which the camera = sprite needs
        /// to face the target to.
        /// </summary>
        /// <param name="position"></param>
        /// <param name="faceThis"></param>
        /// <param name="currentAngle"></param>
        /// <param name="turnSpeed"></param>
        /// <returns></returns>
        public static float TurnToFace(Vector2 position, Vector2 faceThis, float currentAngle, float turnSpeed)
        {
            float x = faceThis.X - position.X;
            float y = faceThis.Y - position.Y;

            float desiredAngle = (float)Math.Atan2(y, x);
            // Atan2 gives 0 along +X. The 90° offset suits sprites whose forward direction is up,
            // so facing a target straight above (negative Y) gives 0.
            desiredAngle += MathHelper.ToRadians(90);

            float difference = WrapAngle(desiredAngle - currentAngle);

            // Limits the turn to turnSpeed per call, in either direction. The result is wrapped
            // again so the angle stays within -pi to pi.
            difference = MathHelper.Clamp(difference, -turnSpeed, turnSpeed);

            return WrapAngle(currentAngle + difference);
        }

        /// <summary>
        /// Helper function that changes a radian that wraps from (-)pi to pi, and back.
        /// Typically we use this function for checking rotational values for a target
        /// turning to face another target. Without wrapping these values can't be
        /// properly normalized.
        /// 
        /// http://forums.create.msdn.com/forums/p/4217/24152.aspx#24152
        /// 
        /// </summary>
        /// <param name="radians"></param>
        /// <returns></returns>
        private static float WrapAngle(float radians)
        {
            // Loops rather than using a single modulo. Any finite input ends in -pi to pi, but
            // very large values take many passes.
            while (radians < -MathHelper.Pi)
            {
                radians += MathHelper.TwoPi;
            }
            while (radians > MathHelper.Pi)
            {
                radians -= MathHelper.TwoPi;
            }
            return radians;
        }
    }
}
