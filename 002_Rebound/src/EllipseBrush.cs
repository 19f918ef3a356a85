/*
 * Rasterises an ellipse into a texture once, then stamps that texture as a sprite. The constructor
 * only stores the radii and colours. Load must run before Draw, because Draw uses the texture that
 * Load creates. Draw turns the sprite about the texture's centre.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Rebound
{
    /// <summary>
    /// Debug outline of an ellipse geom: a filled ellipse with a thin border, drawn centred on a
    /// physics position.
    /// </summary>
    class EllipseBrush
    {
        private int xRadius, yRadius;
        private Color color, borderColor;
        private Texture2D texture;

        public EllipseBrush(int xRadius, int yRadius, Color color, Color borderColor)
        {
            this.xRadius = xRadius;
            this.yRadius = yRadius;
            this.color = color;
            this.borderColor = borderColor;
        }

        public void Load(GraphicsDevice graphicsDevice)
        {
            // Each side is a whole diameter: radii 10 and 6 give a 20 by 12 texture. Pixels
            // outside the ellipse keep the default colour, which is fully transparent.
            int width = 2 * xRadius, height = 2 * yRadius;
            Color[] data = new Color[width * height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Distances are measured from each pixel's centre to the ellipse centre, which
                    // sits at (xRadius, yRadius) in the texture.
                    float dx = x + 0.5f - xRadius, dy = y + 0.5f - yRadius;
                    // Inside the ellipse is filled; the last 1.5 pixels inward are the border.
                    if (Inside(dx, dy, xRadius, yRadius))
                        data[y * width + x] = Inside(dx, dy, xRadius - 1.5f, yRadius - 1.5f) ? color : borderColor;
                }
            }
            texture = new Texture2D(graphicsDevice, width, height);
            texture.SetData(data);
        }

        private static bool Inside(float dx, float dy, float rx, float ry)
        {
            // A radius of 1 gives a negative inner radius, so that ellipse is all border. The
            // positive check also keeps zero out of the divisors.
            return rx > 0 && ry > 0 && (dx * dx) / (rx * rx) + (dy * dy) / (ry * ry) <= 1.0f;
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 position, float rotation)
        {
            spriteBatch.Draw(texture, position, null, Color.White, rotation,
                new Vector2(xRadius, yRadius), 1.0f, SpriteEffects.None, 0.0f);
        }
    }
}
