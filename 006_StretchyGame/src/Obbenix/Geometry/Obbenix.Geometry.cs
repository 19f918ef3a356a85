/*
 * Static Vector2 helpers for projection, nearest points on segments, segment intersection,
 * component-wise rounding, NaN handling and mapping positions inside an AABB to grid cells. Each
 * method depends only on its arguments. The two LineIntersect overloads use the same parametric
 * test, and ResolveToTile calls ResolveToSlice once per axis.
 */
using System;
using Microsoft.Xna.Framework;

namespace Obbenix.Geometry
{
    public static class VectorHelper
    {
        /// <summary>
        /// Scales onto by dot(onto,v)/|onto|², so the result is parallel to onto; v=(3,4),
        /// onto=(2,0) gives (2,0)*(6/4)=(3,0).
        /// </summary>
        public static Vector2 Project(Vector2 v, Vector2 onto)
        {
            return onto * (Vector2.Dot(onto, v) / onto.LengthSquared());
        }

        /// <summary>
        /// Signed length of that projection, negative when v points away from onto; the same inputs
        /// give 6/2=3.
        /// </summary>
        public static float ProjectLength(Vector2 v, Vector2 onto)
        {
            return Vector2.Dot(onto, v) / onto.Length();
        }

        /// <summary>
        /// t places the perpendicular foot along start→end, 0 at start and 1 at end; outside that
        /// range the nearer endpoint is returned, so this works on the segment rather than the
        /// infinite line.
        /// </summary>
        public static Vector2 ClosestPointOnLine(Vector2 point, Vector2 start, Vector2 end)
        {
            float t = Vector2.Dot(point - start, end - start) / (end - start).LengthSquared();
            if (t < 0)
            {
                return start;
            }
            if (t > 1)
            {
                return end;
            }
            return start + t * (end - start);
        }

        /// <summary>
        /// Same t as ClosestPointOnLine, clamped to [0,1], so start + result*(end-start) is that
        /// closest point.
        /// </summary>
        public static float ClosestFractionOfLine(Vector2 point, Vector2 start, Vector2 end)
        {
            float t = Vector2.Dot(point - start, end - start) / (end - start).LengthSquared();
            return MathHelper.Clamp(t, 0, 1);
        }

        public static float DistanceToLine(Vector2 point, Vector2 start, Vector2 end)
        {
            return Vector2.Distance(point, ClosestPointOnLine(point, start, end));
        }


        /// <summary>
        /// Solves a0 + tA(a1-a0) = b0 + tB(b1-b0); denom is the cross product of the two directions
        /// and is zero for parallel or collinear segments, which report no hit. Both parameters
        /// must lie in [0,1]. Example: a (0,0)→(2,0), b (1,-1)→(1,1): denom=4, tA=0.5, tB=0.5,
        /// result (1,0).
        /// </summary>
        public static bool LineIntersect(ref Vector2 a0, ref Vector2 a1, ref Vector2 b0, ref Vector2 b1, out Vector2 result)
        {
            result = Vector2.Zero;

            float denom = ((a1.X - a0.X) * (b1.Y - b0.Y)) - ((a1.Y - a0.Y) * (b1.X - b0.X));
            if (denom == 0)
            {
                return false;
            }

            float tA = (((a0.Y - b0.Y) * (b1.X - b0.X)) - ((a0.X - b0.X) * (b1.Y - b0.Y))) / denom;
            if (tA < 0 || tA > 1.0f)
            {
                return false;
            }

            float tB = (((a0.Y - b0.Y) * (a1.X - a0.X)) - ((a0.X - b0.X) * (a1.Y - a0.Y))) / denom;
            if(tB < 0 || tB > 1.0f)
            {
                return false;
            }

            result = a0 + ((a1 - a0) * tA);
            return true;
        }

        /// <summary>
        /// Same arithmetic as the overload above, returning only whether the segments cross.
        /// </summary>
        public static bool LineIntersect(ref Vector2 a0, ref Vector2 a1, ref Vector2 b0, ref Vector2 b1)
        {
            float denom = ((a1.X - a0.X) * (b1.Y - b0.Y)) - ((a1.Y - a0.Y) * (b1.X - b0.X));
            if (denom == 0)
            {
                return false;
            }

            float tA = (((a0.Y - b0.Y) * (b1.X - b0.X)) - ((a0.X - b0.X) * (b1.Y - b0.Y))) / denom;
            if (tA < 0 || tA > 1.0f)
            {
                return false;
            }

            float tB = (((a0.Y - b0.Y) * (a1.X - a0.X)) - ((a0.X - b0.X) * (a1.Y - a0.Y))) / denom;
            if (tB < 0 || tB > 1.0f)
            {
                return false;
            }

            return true;
        }

        public static Vector2 Floor(Vector2 v)
        {
            return new Vector2(
                (float)Math.Floor(v.X),
                (float)Math.Floor(v.Y)
                );
        }

        public static Vector2 Ceiling(Vector2 v)
        {
            return new Vector2(
                (float)Math.Ceiling(v.X),
                (float)Math.Ceiling(v.Y)
                );
        }

        public static class Cartes
        {
            /// <summary>
            /// (1,0) becomes (0,-1); Rotate90CCW turns it into (0,1).
            /// </summary>
            public static Vector2 Rotate90CW(Vector2 v)
            {
                return new Vector2(v.Y, -v.X);
            }

            public static Vector2 Rotate90CCW(Vector2 v)
            {
                return new Vector2(-v.Y, v.X);
            }

            /// <summary>
            /// Unit vector at angle radians from +X; 0 gives (1,0).
            /// </summary>
            public static Vector2 NormalFromAngle(float angle)
            {
                return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
            }
        }

        public static Vector2 ZeroNaN(Vector2 v)
        {
            return new Vector2(
                float.IsNaN(v.X) ? 0 : v.X,
                float.IsNaN(v.Y) ? 0 : v.Y
                );
        }

        /// <summary>
        /// Normalize works on the local copy; if it yields NaN, as a zero-length vector can, UnitX
        /// is returned instead.
        /// </summary>
        public static Vector2 SafeNormalize(Vector2 v)
        {
            v.Normalize();
            if (float.IsNaN(v.X) || float.IsNaN(v.Y))
            {
                v = Vector2.UnitX;
            }
            return v;
        }

        public static Vector2 Abs(this Vector2 v)
        {
            Vector2 result;
            result.X = Math.Abs(v.X);
            result.Y = Math.Abs(v.Y);
            return result;
        }

        /// <summary>
        /// Splits [minX,maxX] into slicesX equal strides and truncates: range 0..100 with 4 slices
        /// gives stride 25, so 60 maps to 2 and 100 to 4, one past the last slice.
        /// </summary>
        public static int ResolveToSlice(float position, float minX, float maxX, int slicesX)
        {
            float stride = (maxX - minX) / slicesX;
            float offsetFromMin = position - minX;
            return (int)(offsetFromMin / stride);
        }

        /// <summary>
        /// tileSizeX and tileSizeY act as cell counts per axis; the result is not range-checked.
        /// </summary>
        public static Point ResolveToTile(this Vector2 position, AABB region, int tileSizeX, int tileSizeY)
        {
            return new Point(
                ResolveToSlice(position.X, region.min.X, region.max.X, tileSizeX),
                ResolveToSlice(position.Y, region.min.Y, region.max.Y, tileSizeY)
                );
        }

        /// <summary>
        /// tile is always set; the return value says whether both indices fall within 0..count-1.
        /// </summary>
        public static bool ResolveToTile(Vector2 position, AABB region, int tileSizeX, int tileSizeY, out Point tile)
        {
            tile = new Point(
                ResolveToSlice(position.X, region.min.X, region.max.X, tileSizeX),
                ResolveToSlice(position.Y, region.min.Y, region.max.Y, tileSizeY)
                );

            return tile.X >= 0 && tile.X < tileSizeX && tile.Y >= 0 && tile.Y < tileSizeY;
        }
    }
}
