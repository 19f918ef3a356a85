/*
 * Stores an axis-aligned box as its min and max corners. Factories build it from two corners, from
 * a center and size, or from a list of points, and queries give its corners, edges, size,
 * containment and overlap. Two sets of corner names read the same box under opposite vertical
 * conventions: Cartes* treat larger Y as top and Client* treat smaller Y as top. Create,
 * CreateBySize and SetToEnclose put each axis's smaller value in min themselves; the constructors
 * store whatever they are given.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Diagnostics;

namespace Obbenix.Geometry
{
    public struct AABB
    {
        public Vector2 min;
        public Vector2 max;

        public override string ToString()
        {
            return string.Format("{{ {0} {1} }}", min.ToString(), max.ToString());
        }

        [Conditional("DEBUG")]
        public void Validate ()
        {
        }

        /// <summary>
        /// Builds a zero-size box at a single point, which ExpandToEnclose can then grow.
        /// </summary>
        public AABB(Vector2 minAndMax)
        {
            min = minAndMax;
            max = minAndMax;
        }

        public AABB(Vector2 min, Vector2 max)
        {
            this.min = min;
            this.max = max;
        }

        public AABB(ref Vector2 min, ref Vector2 max)
        {
            this.min = min;
            this.max = max;
        }

        public AABB(float minX, float minY, float maxX, float maxY)
        {
            this.min = new Vector2(minX, minY);
            this.max = new Vector2(maxX, maxY);
        }

        /// <summary>
        /// Sorts each axis on its own, so any two opposite corners give the same box; e.g. a=(5,1),
        /// b=(2,4) gives min (2,1), max (5,4). Equal coordinates take the else branch and give the
        /// same result.
        /// </summary>
        public static AABB Create(Vector2 a, Vector2 b)
        {
            AABB aabb;
            if (a.X < b.X)
            {
                aabb.min.X = a.X;
                aabb.max.X = b.X;
            }
            else
            {
                aabb.min.X = b.X;
                aabb.max.X = a.X;
            }

            if (a.Y < b.Y)
            {
                aabb.min.Y = a.Y;
                aabb.max.Y = b.Y;
            }
            else
            {
                aabb.min.Y = b.Y;
                aabb.max.Y = a.Y;
            }

            return aabb;
        }

        /// <summary>
        /// The size is halved and made absolute, so a negative size gives the same box as a
        /// positive one; e.g. center (10,10) and size (4,-6) give min (8,7), max (12,13).
        /// </summary>
        public static AABB CreateBySize(Vector2 center, Vector2 size)
        {
            AABB aabb;
            aabb = new AABB();

            size.X = Math.Abs(size.X / 2);
            size.Y = Math.Abs(size.Y / 2);

            aabb.min.X = center.X - size.X;
            aabb.min.Y = center.Y - size.Y;
            aabb.max.X = center.X + size.X;
            aabb.max.Y = center.Y + size.Y;

            return aabb;
        }

        public static AABB CreateBySize(Vector2 center, float size)
        {
            AABB aabb;
            aabb = new AABB();

            size = Math.Abs(size / 2);

            aabb.min.X = center.X - size;
            aabb.min.Y = center.Y - size;
            aabb.max.X = center.X + size;
            aabb.max.Y = center.Y + size;

            return aabb;
        }

        /// <summary>
        /// Cartes* reads the box with Y growing upward, so the top is max.Y and the bottom is
        /// min.Y.
        /// </summary>
        public Vector2 CartesTL { get { return new Vector2(min.X, max.Y); } }
        public Vector2 CartesTR { get { return max; } }
        public Vector2 CartesBL { get { return min; } }
        public Vector2 CartesBR { get { return new Vector2(max.X, min.Y); } }
        public Vector2 CartesML { get { return new Vector2(min.X, (min.Y + max.Y) * 0.5f); } }
        public Vector2 CartesMR { get { return new Vector2(max.X, (min.Y + max.Y) * 0.5f); } }
        public Vector2 CartesTC { get { return new Vector2((min.X + max.X) * 0.5f, max.Y); } }
        public Vector2 CartesBC { get { return new Vector2((min.X + max.X) * 0.5f, min.Y); } }
        public float CartesL { get { return min.X; } }
        public float CartesR { get { return max.X; } }
        public float CartesT { get { return max.Y; } }
        public float CartesB { get { return min.Y; } }

        /// <summary>
        /// Client* reads the same box with Y growing downward, so the top is min.Y; the left and
        /// right members match their Cartes* counterparts.
        /// </summary>
        public Vector2 ClientTL { get { return min; } }
        public Vector2 ClientTR { get { return new Vector2(max.X, min.Y); } }
        public Vector2 ClientBL { get { return new Vector2(min.X, max.Y); } }
        public Vector2 ClientBR { get { return max; } }
        public Vector2 ClientML { get { return new Vector2(min.X, (min.Y + max.Y) * 0.5f); } }
        public Vector2 ClientMR { get { return new Vector2(max.X, (min.Y + max.Y) * 0.5f); } }
        public Vector2 ClientTC { get { return new Vector2((min.X + max.X) * 0.5f, min.Y); } }
        public Vector2 ClientBC { get { return new Vector2((min.X + max.X) * 0.5f, max.Y); } }
        public float ClientL { get { return min.X; } }
        public float ClientR { get { return max.X; } }
        public float ClientT { get { return min.Y; } }
        public float ClientB { get { return max.Y; } }

        public float Width { get { return max.X - min.X; } }
        public float Height { get { return max.Y - min.Y; } }
        public Vector2 Center { get { return (min + max) * 0.5f; } }
        public Vector2 Size { get { return max - min; } }

        public float Area { get { return (max.X - min.X) * (max.Y - min.Y); } }

        public Rectangle GetRectangle()
        {
            // Each value is cast to int, which truncates toward zero, and width and height are
            // truncated after the subtraction; e.g. min (1.7,2.2) and max (5.9,6.1) give
            // Rectangle(1,2,4,3).
            return new Rectangle( (int)min.X, (int)min.Y, (int)(max.X - min.X), (int)(max.Y - min.Y));
        }

        /// <summary>
        /// Keeps the center and multiplies the size. Because CreateBySize takes the absolute
        /// half-size, a negative scale acts like its magnitude; e.g. (0,0)-(4,2) scaled by 0.5
        /// becomes (1,0.5)-(3,1.5).
        /// </summary>
        public static AABB Scale (AABB aabb, float scale)
        {
            return CreateBySize(aabb.Center, aabb.Size * scale);
        }

        /// <summary>
        /// Only grows the box and never shrinks it, so min and max must already hold a valid
        /// starting box; vertices before index start are ignored.
        /// </summary>
        public void ExpandToEnclose (List<Vector2> vertices, int start)
        {
            for (int i = start; i < vertices.Count; ++i)
            {
                Vector2 v = vertices[i];
                if (v.X < min.X) { min.X = v.X; }
                if (v.X > max.X) { max.X = v.X; }
                if (v.Y < min.Y) { min.Y = v.Y; }
                if (v.Y > max.Y) { max.Y = v.Y; }
            }
        }

        public void ExpandToEnclose (List<Vector2> vertices)
        {
            ExpandToEnclose(vertices, 0);
        }

        /// <summary>
        /// An empty list gives a zero-size box at the origin. Otherwise the first vertex seeds both
        /// corners, so the box's earlier contents play no part in the result.
        /// </summary>
        public void SetToEnclose( List<Vector2> vertices )
        {
            if (vertices.Count == 0)
            {
                min = max = Vector2.Zero;
                return;
            }

            min = max = vertices[0];
            ExpandToEnclose(vertices, 1);
        }

        /// <summary>
        /// Edges are inclusive, so a point on the boundary counts as inside.
        /// </summary>
        public bool Contains(Vector2 point)
        {
            return min.X <= point.X && point.X <= max.X && min.Y <= point.Y && point.Y <= max.Y;
        }
        public bool Contains(ref Vector2 point)
        {
            return min.X <= point.X && point.X <= max.X && min.Y <= point.Y && point.Y <= max.Y;
        }

        /// <summary>
        /// Tests for a gap on each axis. The comparisons are strict, so boxes that only share an
        /// edge or a corner still count as intersecting.
        /// </summary>
        public static bool Intersect(ref AABB aabb1, ref AABB aabb2)
        {
            if (aabb1.min.X > aabb2.max.X || aabb2.min.X > aabb1.max.X)
                return false;
            if (aabb1.min.Y > aabb2.max.Y || aabb2.min.Y > aabb1.max.Y)
                return false;
            return true;
        }

        /// <summary>
        /// Takes the larger mins and the smaller maxes and reports whether that overlap is
        /// non-empty. result is written even when the method returns false, and then its min
        /// exceeds its max on at least one axis. E.g. (0,0)-(2,2) and (1,1)-(3,3) give (1,1)-(2,2)
        /// and true.
        /// </summary>
        public static bool Intersect(ref AABB aabb1, ref AABB aabb2, out AABB result)
        {
            result.min.X = Math.Max(aabb1.min.X, aabb2.min.X);
            result.min.Y = Math.Max(aabb1.min.Y, aabb2.min.Y);
            result.max.X = Math.Min(aabb1.max.X, aabb2.max.X);
            result.max.Y = Math.Min(aabb1.max.Y, aabb2.max.Y);
            return (result.min.X <= result.max.X && result.min.Y <= result.max.Y);
        }
    }
}
