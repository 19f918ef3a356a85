/*
 * Builds shape helpers on top of the single ILineDrawer.Line primitive, so any line drawer can
 * draw points, box outlines and polylines by issuing one segment per edge.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Obbenix;
using Obbenix.Geometry;

namespace OverlayDrawing {
    public static class LineDrawerExtensions {
        /// <summary>
        /// A point is drawn as a zero-length segment, so how it looks depends on the drawer's width
        /// handling.
        /// </summary>
        public static void Point(this ILineDrawer drawer, LineStyle style, Vector2 point) {
            drawer.Line(style, point, point);
        }

        public static void Outline(this ILineDrawer drawer, LineStyle style, AABB aabb) {
            drawer.Line(style, aabb.CartesTL, aabb.CartesTR);
            drawer.Line(style, aabb.CartesTR, aabb.CartesBR);
            drawer.Line(style, aabb.CartesBR, aabb.CartesBL);
            drawer.Line(style, aabb.CartesBL, aabb.CartesTL);
        }

        /// <summary>
        /// With closed set, the modulo wraps the last edge back to the first point. For example,
        /// three points draw 0-1, 1-2 and 2-0 when closed, but only 0-1 and 1-2 when open. An empty
        /// open list gives a bound of -1, so nothing is drawn.
        /// </summary>
        public static void PointList(this ILineDrawer drawer, LineStyle style, bool closed, IList<Vector2> points) {
            int iterationMax = points.Count;

            if(!closed)
                iterationMax -= 1;

            for(int i = 0; i < iterationMax; i++) {
                int nextIndex = (i+1)%points.Count;
                drawer.Line(style, points[i], points[nextIndex]);
            }
        }

        public static void Outline(this ILineDrawer drawer, LineStyle style, IList<Vector2> points) {
            PointList(drawer, style, true, points);
        }

        public static void Line(this ILineDrawer drawer, LineStyle style, IList<Vector2> points) {
            PointList(drawer, style, false, points);
        }
    }

}
