/*
 * An axis-aligned box stored as two corners, min and max, with the smallest and the largest X and
 * Y. The Cartes accessors read it with Y pointing up, so the top edge is max.Y. The Client
 * accessors read the same fields with Y pointing down, so the top edge is min.Y. Create,
 * CreateBySize and SetToEnclose always produce min <= max. The plain constructors store the
 * corners exactly as they are given. Contains and Intersect count points and boxes that lie on an
 * edge as inside.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Diagnostics;

namespace Obbenix.Geometry
{
    public struct AABB
    {
        /// <summary>
        /// Nothing here keeps min.X &lt;= max.X or min.Y &lt;= max.Y. Only the factory methods and
        /// SetToEnclose order the components.
        /// </summary>
        public Vector2 min, max; // (min.X, min.Y, max.X, max.Y) are cartesian, since clients are weird

        public override string ToString()
        {
            return String.Format("{{ {0} {1} }}", min.ToString(), max.ToString());
        }

        [Conditional("DEBUG")]
        public void Validate()
        {
        }

        /// <summary>
        /// The constructors do no sorting. Passing a max smaller than min gives a negative Width or
        /// Height, and Contains then always returns false.
        /// </summary>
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
        /// Sorts each axis separately, so any two opposite corners work. For example, a=(3,1) and
        /// b=(1,5) give min (1,1) and max (3,5).
        /// </summary>
        public static AABB Create(Vector2 a, Vector2 b)
        {
            AABB ret = new AABB();
            if (a.X < b.X) { ret.min.X = a.X; ret.max.X = b.X; }
            else { ret.min.X = b.X; ret.max.X = a.X; }
            if (a.Y < b.Y) { ret.min.Y = a.Y; ret.max.Y = b.Y; }
            else { ret.min.Y = b.Y; ret.max.Y = a.Y; }
            return ret;
        }

        /// <summary>
        /// Negative sizes are made positive first. For example, center (0,0) with size (-4,2)
        /// becomes size (4,2), which gives min (-2,-1) and max (2,1).
        /// </summary>
        public static AABB CreateBySize(Vector2 center, Vector2 size)
        {
            AABB ret = new AABB();
            size.X = Math.Abs(size.X);
            size.Y = Math.Abs(size.Y);
            ret.min = center - size/2.0f;
            ret.max = center + size/2.0f;
            return ret;
        }

        /// <summary>
        /// Cartesian top-left is the smallest X paired with the largest Y.
        /// </summary>
        public Vector2 CartesTL
        {
            get { return new Vector2(min.X, max.Y); }
        }

        public Vector2 CartesTR
        {
            get { return max; }
        }

        public Vector2 CartesBL
        {
            get { return min; }
        }

        public Vector2 CartesBR
        {
            get { return new Vector2(max.X, min.Y); }
        }

        public Vector2 CartesML // mid-left
        {
            get { return new Vector2(min.X, (min.Y + max.Y) / 2); }
        }

        public Vector2 CartesMR // mid-right
        {
            get { return new Vector2(max.X, (min.Y + max.Y) / 2); }
        }

        public Vector2 CartesTC // top-center
        {
            get { return new Vector2((min.X + max.X) / 2, max.Y); }
        }

        public Vector2 CartesBC // bottom-center
        {
            get { return new Vector2((min.X + max.X) / 2, min.Y); }
        }

        public float CartesL
        {
            get { return min.X; }
        }

        public float CartesR
        {
            get { return max.X; }
        }

        public float CartesT
        {
            get { return max.Y; }
        }

        public float CartesB
        {
            get { return min.Y; }
        }

        /// <summary>
        /// In client terms min is the top-left corner, because Y grows downward.
        /// </summary>
        public Vector2 ClientTL
        {
            get { return min; }
        }

        public Vector2 ClientTR
        {
            get { return new Vector2(max.X, min.Y); }
        }

        public Vector2 ClientBL
        {
            get { return new Vector2(min.X, max.Y); }
        }

        public Vector2 ClientBR
        {
            get { return max; }
        }

        public Vector2 ClientML // mid-left
        {
            get { return new Vector2(min.X, (min.Y + max.Y) / 2); }
        }

        public Vector2 ClientMR // mid-right
        {
            get { return new Vector2(max.X, (min.Y + max.Y) / 2); }
        }

        public Vector2 ClientTC // top-center
        {
            get { return new Vector2((min.X + max.X) / 2, min.Y); }
        }

        public Vector2 ClientBC // bottom-center
        {
            get { return new Vector2((min.X + max.X) / 2, max.Y); }
        }

        public float ClientL
        {
            get { return min.X; }
        }

        public float ClientR
        {
            get { return max.X; }
        }

        public float ClientT
        {
            get { return min.Y; }
        }

        public float ClientB
        {
            get { return max.Y; }
        }

        /// <summary>
        /// This is positive only when min.X &lt; max.X, which the plain constructors do not ensure.
        /// </summary>
        public float Width
        {
            get { return (max.X - min.X); }
        }

        public float Height
        {
            get { return (max.Y - min.Y); }
        }

        public Vector2 Center
        {
            get { return (min + max) / 2.0f; }
        }

        public Vector2 Size
        {
            get { return (max - min); }
        }

        /// <summary>
        /// A box with one zero-length side, such as one built from a single point, has an area of
        /// 0.
        /// </summary>
        public float Area
        {
            get { return (max.X - min.X) * (max.Y - min.Y); }
        }

        /// <summary>
        /// An empty list gives a zero-sized box at the origin. A single vertex gives a box with min
        /// == max at that point.
        /// </summary>
        public void SetToEnclose(List<Vector2> vertices)
        {
            if (vertices.Count == 0) { min = max = Vector2.Zero; return; }
            min = max = vertices[0];

            for (int i = 1; i < vertices.Count; ++i)
            {
                var v = vertices[i];
                if (v.X < min.X) min.X = v.X;
                if (v.X > max.X) max.X = v.X;
                if (v.Y < min.Y) min.Y = v.Y;
                if (v.Y > max.Y) max.Y = v.Y;
            }
        }

        /// <summary>
        /// Bounds are inclusive, so points on an edge or a corner count as contained.
        /// </summary>
        public bool Contains(Vector2 point)
        {
            return point.X >= min.X && point.X <= max.X
                && point.Y >= min.Y && point.Y <= max.Y;
        }

        public bool Contains(ref Vector2 point)
        {
            return point.X >= min.X && point.X <= max.X
                && point.Y >= min.Y && point.Y <= max.Y;
        }

        /// <summary>
        /// Separating-axis test: the boxes miss only if they are disjoint on X or on Y. Boxes that
        /// merely touch along an edge count as intersecting.
        /// </summary>
        public static bool Intersect(ref AABB aabb1, ref AABB aabb2)
        {
            if (aabb1.min.X > aabb2.max.X || aabb2.min.X > aabb1.max.X) return false;
            if (aabb1.min.Y > aabb2.max.Y || aabb2.min.Y > aabb1.max.Y) return false;
            return true;
        }
    }

}
