/*
 * Builds a frame's overlay in memory and draws it afterwards. Line calls go to two round-line
 * buffers: an optional wider background band, and the foreground stroke. Text calls are queued.
 * BeginFrame empties every buffer. EndFrame draws background lines, foreground lines, a
 * translucent band behind each text, then the text itself. The extension methods reduce points,
 * polylines and box outlines to single Line calls, so they work with any ILineDrawer.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Obbenix.Geometry;

namespace OverlayDrawing
{

    public interface ILineDrawer
    {
        void Line(LineStyle style, Vector2 start, Vector2 end);
    } // interface ILineDrawer

    public static class LineDrawerExtensions
    {
        /// <summary>
        /// A point is a zero-length line, so it shows as a dot of the style's line radius.
        /// </summary>
        public static void Point(this ILineDrawer drawer, LineStyle style, Vector2 point)
        { drawer.Line(style, point, point); }

        /// <summary>
        /// Traces the edges clockwise in Cartesian terms: TL to TR to BR to BL and back to TL.
        /// </summary>
        public static void Outline(this ILineDrawer drawer, LineStyle style, AABB aabb)
        {
            drawer.Line(style, aabb.CartesTL, aabb.CartesTR);
            drawer.Line(style, aabb.CartesTR, aabb.CartesBR);
            drawer.Line(style, aabb.CartesBR, aabb.CartesBL);
            drawer.Line(style, aabb.CartesBL, aabb.CartesTL);
        }

        /// <summary>
        /// Closed with 3 points draws 3 segments (0-1, 1-2, 2-0); open draws 2. An empty list draws
        /// nothing in either mode. A single point that is closed draws one zero-length segment,
        /// since next wraps to 0.
        /// </summary>
        public static void PointList(this ILineDrawer drawer, LineStyle style, bool closed, IList<Vector2> points)
        {
            int numLines = points.Count;
            if (!closed) numLines--;
            for (int i = 0; i < numLines; ++i)
            {
                int next = (i + 1) % points.Count;
                drawer.Line(style, points[i], points[next]);
            }
        }

        public static void Outline(this ILineDrawer drawer, LineStyle style, IList<Vector2> points)
        { drawer.PointList(style, true, points); }

        public static void Line(this ILineDrawer drawer, LineStyle style, IList<Vector2> points)
        { drawer.PointList(style, false, points); }
    }

    public class Overlay : ILineDrawer
    {
        private struct BufferedText
        {
            public Vector2 position;
            public Alignment alignment;
            public Color color;
            public string text;
        }

        internal LineBuffer backgroundLines = new LineBuffer();
        internal LineBuffer foregroundLines = new LineBuffer();
        private List<BufferedText> textBuffer = new List<BufferedText>();
        private LineBuffer textBackgroundLines = new LineBuffer();

        /// <summary>
        /// Widths of 1 or less clamp to a radius of 0.6. Otherwise the pixel width is halved, so
        /// width 8 gives radius 4, and any background band gets radius 5.
        /// </summary>
        public void Line(LineStyle style, Vector2 start, Vector2 end)
        {
            const float thinWidth = 0.6f;
            float radius;
            if (style.width <= 1) radius = thinWidth;
            else radius = style.width * 0.5f; // width is pixels, but we want radius

            // A fully transparent background color skips the band entirely.
            if (style.background.A != 0) backgroundLines.Add(start, end, style.background, (radius+1));
            foregroundLines.Add(start, end, style.color, radius);
        }

        /// <summary>
        /// A null text is dropped before queuing. Empty strings are still queued.
        /// </summary>
        public void Text(Vector2 position, string text, Alignment alignment, Color color)
        {
            if (text == null) return;

            var buf = new BufferedText();
            buf.position = position;
            buf.text = text;
            buf.color = color;
            buf.alignment = alignment;
            textBuffer.Add(buf);
        }

        public void Text(Vector2 position, string text, Alignment alignment)
        { Text(position, text, alignment, Color.Black); }


        public void Text(Vector2 position, string text, Color color)
        { Text(position, text, Alignment.TopLeft, color); }


        public void Text(Vector2 position, string text)
        { Text(position, text, Alignment.TopLeft, Color.Black); }


        /// <summary>
        /// EndFrame clears nothing, so without this call each frame's shapes and texts pile onto
        /// the previous ones.
        /// </summary>
        public void BeginFrame()
        {
            backgroundLines.Clear();
            foregroundLines.Clear();
            textBackgroundLines.Clear();
            textBuffer.Clear();
        }

        /// <summary>
        /// Line buffers use the camera's world projection and scale. Text positions are converted
        /// to client pixels. When text is queued, the SpriteBatch must be between Begin and End for
        /// DrawString.
        /// </summary>
        public void EndFrame(Camera camera, RoundLineManager rlm, SpriteBatch sb, SpriteFont font)
        {
            rlm.Draw(backgroundLines, camera.WorldProject, camera.Scale);
            rlm.Draw(foregroundLines, camera.WorldProject, camera.Scale);

            foreach (var text in textBuffer)
            {
                Vector2 dimensions = font.MeasureString(text.text);
                int maxHeight = (int)System.Math.Ceiling(dimensions.Y);
                var align = AlignmentPosition.Sprite(text.alignment);
                var alignLoc = align * dimensions;
                // Uses the same floored client point and ceiled alignment offset as DrawString
                // below, then drops by half the text height. The horizontal line from p1 to p2
                // therefore runs through the text's middle.
                var p1 = (camera.WorldToClient(text.position)).Floor() - alignLoc.Ceiling() + new Vector2(0, dimensions.Y / 2);
                var p2 = p1 + new Vector2(dimensions.X, 0);
                // The radius is half the rounded-up text height, so the round line's thickness
                // covers the whole text height, plus rounded caps.
                textBackgroundLines.Add(p1, p2, new Color((byte)224, (byte)224, (byte)224, (byte)128), maxHeight/2.0f);
            }

            // Backdrops are already in client pixels, so they use the client projection with scale
            // 1.
            rlm.Draw(textBackgroundLines, camera.ClientProject, 1);

            foreach (var text in textBuffer)
            {
                Vector2 dimensions = font.MeasureString(text.text);
                // The origin is the alignment fraction times the text size. TopLeft therefore puts
                // the text's corner on the point.
                sb.DrawString(font, text.text, (camera.WorldToClient(text.position)).Floor(),
                    text.color, 0, (AlignmentPosition.Sprite(text.alignment) * dimensions).Ceiling(), 1.0f, SpriteEffects.None, 0);
            }
        }
    }
}
