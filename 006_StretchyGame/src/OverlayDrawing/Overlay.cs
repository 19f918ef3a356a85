/*
 * Collects line segments and text during a frame and draws them later in layers. Line feeds a
 * foreground buffer, and also a wider background buffer when the style's background colour has
 * nonzero alpha. Text calls are queued as BufferedText entries. BeginFrame empties every buffer.
 * EndFrame draws the background lines, then the foreground lines, then a translucent strip behind
 * each text, then the text through the given SpriteBatch. That batch must therefore already be
 * begun.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Obbenix.Geometry;
using OverlayDrawing;

namespace OverlayDrawing {
    public class Overlay : ILineDrawer {
        internal LineBuffer backgroundLines = new LineBuffer();
        internal LineBuffer foregroundLines = new LineBuffer();

        /// <summary>
        /// Widths of 1 or less use a fixed radius of 0.6, and wider lines use half the width. For
        /// example, width 4 gives radius 2 and a background radius of 3, so the background shows as
        /// a one-unit halo around the line.
        /// </summary>
        public void Line(LineStyle style, Vector2 start, Vector2 end) {
            float drawRadius;
            if(style.width <= 1)
                drawRadius = 0.6f;
            else
                drawRadius = style.width * 0.5f;

            if(style.background.A != 0)
                backgroundLines.Add(start, end, style.background, drawRadius + 1.0f);

            foregroundLines.Add(start, end, style.color, drawRadius);
        }

        struct BufferedText {
            public Vector2 position;
            public Alignment alignment;
            public Color color;
            public string text;
        }
        
        List<BufferedText> textBuffer = new List<BufferedText>();

        LineBuffer textBackgroundLines = new LineBuffer();

        /// <summary>
        /// Null text is dropped here, and the shorter overloads forward to this one with black
        /// and/or top-left as defaults.
        /// </summary>
        public void Text(Vector2 position, string text, Alignment alignment, Color color) {
            if(text == null)
                return;

            BufferedText bt;
            bt.position = position;
            bt.text = text;
            bt.color = color;
            bt.alignment = alignment;
            textBuffer.Add(bt);
        }

        public void Text(Vector2 position, string text, Alignment alignment) {
            Text(position, text, alignment, Color.Black);
        }

        public void Text(Vector2 position, string text, Color color) {
            Text(position, text, Alignment.TopLeft, color);
        }

        public void Text(Vector2 position, string text) {
            Text(position, text, Alignment.TopLeft, Color.Black);
        }

        public void BeginFrame() {
            backgroundLines.Clear();
            foregroundLines.Clear();
            textBackgroundLines.Clear();
            textBuffer.Clear();
        }

        /// <summary>
        /// World lines are drawn with the camera's world projection and scale. The text strips are
        /// built in client coordinates and drawn with the client projection at scale 1.
        /// </summary>
        public void EndFrame(Camera camera, RoundLineManager rlm, SpriteBatch sb, SpriteFont font) {
            rlm.Draw(backgroundLines, camera.WorldProject, camera.Scale);
            rlm.Draw(foregroundLines,  camera.WorldProject,  camera.Scale);

            foreach(BufferedText text in textBuffer) {
                Vector2 textSize = font.MeasureString(text.text);
                int baseLineHeight = (int)Math.Ceiling(textSize.Y);
                Vector2 textOffset = text.alignment.ForSprite(textSize);
                // The strip starts at the floored client position minus the ceiled alignment
                // offset, which is where the glyphs land below. It is moved half the text height
                // on Y, so the segment runs through the middle of the text box. Its length equals
                // the text width, and its radius is half the rounded-up height, so it covers the
                // full line.
                Vector2 worldPoint = VectorHelper.Floor(camera.WorldToClient(text.position)) - VectorHelper.Ceiling(textOffset)
                    + new Vector2(0, textSize.Y / 2); 
                Vector2 worldEnd = worldPoint + new Vector2(textSize.X, 0);
                textBackgroundLines.Add(worldPoint, worldEnd,
                    new Color(224, 224, 224, 128), baseLineHeight / 2f);
            }

            rlm.Draw(textBackgroundLines, camera.ClientProject, 1f);

            foreach(BufferedText text in textBuffer) {
                Vector2 textSize = font.MeasureString(text.text);
                // This uses the same floored position and ceiled origin as the strip, so the
                // glyphs line up with their background.
                sb.DrawString(font, text.text, VectorHelper.Floor(camera.WorldToClient(text.position)), text.color, 0.0f,
                    VectorHelper.Ceiling(text.alignment.ForSprite(textSize)), 1.0f, SpriteEffects.None, 0.0f);
            }
        }

    }
}
