/*
 * Load builds the texture from the sizes and colours given to the constructor, and Draw sends that
 * texture through a SpriteBatch the caller has already begun. Load must run on a graphics device
 * before the first Draw, because Draw uses the texture that Load creates.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Rebound
{
    /// <summary>
    /// Debug outline of a box geom: a filled rectangle with a one-pixel border, drawn centred on a
    /// physics position.
    /// </summary>
    class RectangleBrush
    {
        private int width, height;
        private Color color, borderColor;
        private Texture2D texture;

        public RectangleBrush(int width, int height, Color color, Color borderColor)
        {
            this.width = width;
            this.height = height;
            this.color = color;
            this.borderColor = borderColor;
        }

        public void Load(GraphicsDevice graphicsDevice)
        {
            // The pixels are stored row by row at index y * width + x. Only the first and last row
            // and column take borderColor, so a 4 by 3 brush has just the two middle pixels of its
            // middle row in color.
            Color[] data = new Color[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    data[y * width + x] = (x == 0 || y == 0 || x == width - 1 || y == height - 1) ? borderColor : color;
            texture = new Texture2D(graphicsDevice, width, height);
            texture.SetData(data);
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 position, float rotation)
        {
            // Because the origin is half the size, position marks the centre and the rotation in
            // radians turns the box about it. Color.White leaves the texture's colours untinted.
            spriteBatch.Draw(texture, position, null, Color.White, rotation,
                new Vector2(width / 2.0f, height / 2.0f), 1.0f, SpriteEffects.None, 0.0f);
        }
    }
}
