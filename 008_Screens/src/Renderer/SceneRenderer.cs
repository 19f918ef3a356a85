using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Renderer
{
    /// <summary>
    /// The fonts the screens write with, loaded from Content/fonts under these names.
    /// </summary>
    public enum fonts
    {
        Overlook_28,
        Overlook_20,
        DISPLAY,
        Calibri
    }

    /// <summary>
    /// Holds the graphics device, the projection space the game lays out in (1280 units across)
    /// and the fonts. Text is queued and written over the sprites when SpriteManager draws.
    /// </summary>
    public static class SceneRenderer
    {
        private struct QueuedString
        {
            public SpriteFont Font;
            public string Text;
            public Vector2 Position;
            public Color Color;
            public Vector2 Scale;
            public float Rotation;
        }

        private static Rectangle s_projectionRect;
        private static GraphicsDevice s_device;
        private static BasicEffect s_effect;
        private static SpriteBatch s_spriteBatch;
        private static SpriteFont[] s_fonts;
        private static Random s_random = new Random();
        private static List<QueuedString> s_strings = new List<QueuedString>();

        public static void SetProjectionRectSpace(Rectangle r)
        {
            s_projectionRect = r;
        }

        public static void SetGraphicsDevice(GraphicsDevice device, BasicEffect effect, SpriteBatch spriteBatch, ContentManager content)
        {
            s_device = device;
            s_effect = effect;
            s_spriteBatch = spriteBatch;

            string[] names = Enum.GetNames(typeof(fonts));
            s_fonts = new SpriteFont[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                s_fonts[i] = content.Load<SpriteFont>("fonts/" + names[i]);
            }
        }

        /// <summary>
        /// The screen's size as the screens lay out in it: 1280x720 on 16:9; on 4:3 the
        /// projection shows y = -96 to 864, and 1280x768 puts half of it at the screen's middle.
        /// </summary>
        public static Vector2 GetScreenDim()
        {
            return new Vector2(s_projectionRect.Width, s_projectionRect.Height + 2 * s_projectionRect.Y);
        }

        /// <summary>
        /// The title-safe part of the projection space: a tenth in from each edge.
        /// </summary>
        public static Rectangle GetScreenSafeArea()
        {
            Rectangle r = s_projectionRect;
            r.Inflate(-r.Width / 10, -r.Height / 10);
            return r;
        }

        /// <summary>
        /// A random number from min up to max.
        /// </summary>
        public static float GetRand(float min, float max)
        {
            return min + (float)s_random.NextDouble() * (max - min);
        }

        public static void SetActiveTexture(Texture2D texture)
        {
            s_device.Textures[0] = texture;
        }

        /// <summary>
        /// Starts a batch: text queued and not written is dropped, and the back buffer is
        /// cleared when asked.
        /// </summary>
        public static void IniFrame(bool clear)
        {
            s_strings.Clear();
            if (clear)
            {
                s_device.Clear(Color.Black);
            }
        }

        public static BasicEffect GetEffect()
        {
            return s_effect;
        }

        public static void DrawString(fonts font, string text, Vector2 position, Color color)
        {
            DrawString(font, text, position, color, Vector2.One, false, 0);
        }

        /// <summary>
        /// Queues text with its top left corner at position; when rotate is set the text is
        /// turned by rotation about that corner.
        /// </summary>
        public static void DrawString(fonts font, string text, Vector2 position, Color color, Vector2 scale, bool rotate, float rotation)
        {
            QueuedString s = new QueuedString();
            s.Font = s_fonts[(int)font];
            s.Text = text;
            s.Position = position;
            s.Color = color;
            s.Scale = scale;
            s.Rotation = rotate ? rotation : 0;
            s_strings.Add(s);
        }

        public static float GetStringWidth(fonts font, string text)
        {
            return s_fonts[(int)font].MeasureString(text).X;
        }

        internal static SpriteBatch SpriteBatch
        {
            get { return s_spriteBatch; }
        }

        /// <summary>
        /// How many back buffer pixels one projection unit takes.
        /// </summary>
        internal static float ScreenScale
        {
            get { return s_device.Viewport.Width / (float)s_projectionRect.Width; }
        }

        internal static Vector2 ToScreen(Vector2 position)
        {
            return (position - new Vector2(s_projectionRect.X, s_projectionRect.Y)) * ScreenScale;
        }

        /// <summary>
        /// Writes the queued text and empties the queue.
        /// </summary>
        internal static void DrawStrings()
        {
            foreach (QueuedString s in s_strings)
            {
                s_spriteBatch.DrawString(s.Font, s.Text, ToScreen(s.Position), s.Color, s.Rotation, Vector2.Zero, s.Scale * ScreenScale, SpriteEffects.None, 0);
            }
            s_strings.Clear();
        }
    }
}
