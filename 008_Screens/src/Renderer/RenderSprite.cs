using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Renderer
{
    /// <summary>
    /// The rectangle of a texture that a sprite shows. Callers may move and resize it.
    /// </summary>
    public class SpriteImage
    {
        public float X;
        public float Y;
        public float Width;
        public float Height;
    }

    /// <summary>
    /// A textured rectangle centred on its position, SurfaceScale units wide and high in
    /// projection space. Draw queues it for SpriteManager.
    /// </summary>
    public class RenderSprite
    {
        private Texture2D m_texture;
        private SpriteImage m_image;

        public RenderSprite(Texture2D texture, Rectangle source, Vector2 position, float depth)
        {
            m_texture = texture;
            m_image = new SpriteImage();
            m_image.X = source.X;
            m_image.Y = source.Y;
            m_image.Width = source.Width;
            m_image.Height = source.Height;
            SurfaceScale = new Vector2(source.Width, source.Height);
            Position = position;
            Depth = depth;
            Color = Color.White;
            Alpha = 1.0f;
        }

        public Vector2 Position { get; set; }
        /// <summary>
        /// Drawn size in projection units.
        /// </summary>
        public Vector2 SurfaceScale { get; set; }
        public float Rotation { get; set; }
        public float Depth { get; set; }
        public Color Color { get; set; }
        public float Alpha { get; set; }
        public bool BlendAdditive { get; set; }
        /// <summary>
        /// Offset, in surface units from the centre, of the point that sits at Position and that
        /// the sprite turns about.
        /// </summary>
        public Vector2 Origin { get; set; }

        public Texture2D Texture
        {
            get { return m_texture; }
        }

        public SpriteImage GetSpriteImage()
        {
            return m_image;
        }

        /// <summary>
        /// Height over width of the shown rectangle.
        /// </summary>
        public float ScaleProportion
        {
            get { return m_image.Height / m_image.Width; }
        }

        /// <summary>
        /// The drawn width; setting it sizes the height in proportion.
        /// </summary>
        public float WidthScale
        {
            get { return SurfaceScale.X; }
            set { SurfaceScale = new Vector2(value, value * ScaleProportion); }
        }

        public void Draw(TimeTracker gameTime)
        {
            SpriteManager.Queue(this);
        }

        internal void Render(SpriteBatch batch)
        {
            if (SurfaceScale.X == 0 || SurfaceScale.Y == 0 || Alpha <= 0)
            {
                return;
            }
            Vector2 size = new Vector2(m_image.Width, m_image.Height);
            Vector2 scale = SurfaceScale / size;
            Rectangle source = new Rectangle((int)m_image.X, (int)m_image.Y, (int)m_image.Width, (int)m_image.Height);
            batch.Draw(m_texture, SceneRenderer.ToScreen(Position), source, new Color(Color, Alpha), Rotation,
                size / 2 + Origin / scale, scale * SceneRenderer.ScreenScale, SpriteEffects.None, 0);
        }
    }
}
