// A plain stand-in for Farseer Physics 2.x (no registry serves it), written from the calls that
// the parts make: see README.md (stubs). An outline: a closed list of points.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Collisions
{
    public class Vertices : List<Vector2>
    {
        public Vertices() { }

        public Vertices(int capacity) : base(capacity) { }

        public Vertices(IEnumerable<Vector2> vertices) : base(vertices) { }

        /// <summary>Half the signed area: positive or negative by the winding.</summary>
        internal float GetSignedArea()
        {
            float area = 0;
            for (int i = 0; i < Count; i++)
            {
                Vector2 p = this[i], q = this[(i + 1) % Count];
                area += p.X * q.Y - q.X * p.Y;
            }
            return area / 2;
        }

        public float GetArea()
        {
            return Math.Abs(GetSignedArea());
        }

        /// <summary>The centre of the enclosed area (the mean of the points when it has none).</summary>
        public Vector2 GetCentroid()
        {
            float area = GetSignedArea();
            if (Math.Abs(area) < 1e-6f)
            {
                Vector2 sum = Vector2.Zero;
                foreach (Vector2 vertex in this)
                    sum += vertex;
                return Count == 0 ? sum : sum / Count;
            }
            Vector2 centroid = Vector2.Zero;
            for (int i = 0; i < Count; i++)
            {
                Vector2 p = this[i], q = this[(i + 1) % Count];
                centroid += (p + q) * (p.X * q.Y - q.X * p.Y);
            }
            return centroid / (6 * area);
        }

        /// <summary>The moment of inertia about the centroid of a plate of this outline.</summary>
        internal float GetMomentOfInertia(float mass)
        {
            Vector2 centroid = GetCentroid();
            float numerator = 0, denominator = 0;
            for (int i = 0; i < Count; i++)
            {
                Vector2 p = this[i] - centroid, q = this[(i + 1) % Count] - centroid;
                float cross = Math.Abs(p.X * q.Y - q.X * p.Y);
                numerator += cross * (Vector2.Dot(p, p) + Vector2.Dot(p, q) + Vector2.Dot(q, q));
                denominator += cross;
            }
            return denominator <= 0 ? mass : mass * numerator / (6 * denominator);
        }

        /// <summary>Scales every point (from the origin) by the given factors.</summary>
        public void Scale(ref Vector2 value)
        {
            for (int i = 0; i < Count; i++)
                this[i] *= value;
        }

        /// <summary>Adds points along the edges (the closing one too) so that none is longer than maxEdgeLength.</summary>
        public void SubDivideEdges(float maxEdgeLength)
        {
            if (maxEdgeLength <= 0 || Count < 2)
                return;
            Vertices result = new Vertices();
            for (int i = 0; i < Count; i++)
            {
                Vector2 p = this[i], q = this[(i + 1) % Count];
                int pieces = (int)Math.Ceiling(Vector2.Distance(p, q) / maxEdgeLength);
                result.Add(p);
                for (int k = 1; k < pieces; k++)
                    result.Add(Vector2.Lerp(p, q, (float)k / pieces));
            }
            Clear();
            AddRange(result);
        }

        internal static Vertices CreateRectangle(float width, float height)
        {
            return new Vertices(new[] { new Vector2(-width / 2, -height / 2), new Vector2(width / 2, -height / 2), new Vector2(width / 2, height / 2), new Vector2(-width / 2, height / 2) });
        }

        internal static Vertices CreateEllipse(float xRadius, float yRadius, int edges)
        {
            Vertices vertices = new Vertices();
            for (int i = 0; i < Math.Max(3, edges); i++)
            {
                double angle = MathHelper.TwoPi * i / Math.Max(3, edges);
                vertices.Add(new Vector2(xRadius * (float)Math.Cos(angle), yRadius * (float)Math.Sin(angle)));
            }
            return vertices;
        }

        /// <summary>
        /// Traces the outer outline of the first opaque shape (alpha above zero, found row by row)
        /// in packed RGBA pixel data, on the pixel corners, in pixel units from the top left.
        /// Points within half a pixel of a straight run are left out.
        /// </summary>
        public static Vertices CreatePolygon(uint[] data, int width, int height)
        {
            Func<int, int, bool> solid = (x, y) => x >= 0 && y >= 0 && x < width && y < height && (data[y * width + x] >> 24) != 0;
            int start = Array.FindIndex(data, 0, Math.Min(data.Length, width * height), pixel => (pixel >> 24) != 0);
            Vertices corners = new Vertices();
            if (start < 0)
                return corners;
            Point first = new Point(start % width, start / width), at = first, direction = new Point(0, -1);
            // Walk the corners keeping the shape on the right: turn right where it ends, left
            // where it blocks the way.
            for (int steps = 0; steps <= 4 * (width + 1) * (height + 1); steps++)
            {
                Point right = new Point(-direction.Y, direction.X);
                bool aheadRight = solid(at.X + Half(direction.X + right.X), at.Y + Half(direction.Y + right.Y));
                bool aheadLeft = solid(at.X + Half(direction.X - right.X), at.Y + Half(direction.Y - right.Y));
                Point turn = !aheadRight ? right : aheadLeft ? new Point(-right.X, -right.Y) : direction;
                if (turn != direction)
                    corners.Add(new Vector2(at.X, at.Y));
                direction = turn;
                at = new Point(at.X + direction.X, at.Y + direction.Y);
                if (at == first && direction == new Point(0, -1))
                    break;
            }
            Vertices outline = new Vertices();
            int anchor = 0;
            outline.Add(corners[0]);
            for (int i = 2; i <= corners.Count; i++)
            {
                Vector2 end = corners[i % corners.Count];
                for (int k = anchor + 1; k < i; k++)
                    if (DistanceToSegment(corners[k], corners[anchor], end) > 0.5f)
                    {
                        anchor = i - 1;
                        outline.Add(corners[anchor]);
                        break;
                    }
            }
            return outline;
        }

        // The pixel index half a step from a corner: -1 for a step back, 0 forward.
        static int Half(int twice)
        {
            return twice < 0 ? -1 : 0;
        }

        static float DistanceToSegment(Vector2 point, Vector2 p, Vector2 q)
        {
            Vector2 edge = q - p;
            float lengthSquared = edge.LengthSquared();
            float t = lengthSquared < 1e-12f ? 0 : MathHelper.Clamp(Vector2.Dot(point - p, edge) / lengthSquared, 0, 1);
            return Vector2.Distance(point, p + edge * t);
        }
    }
}
