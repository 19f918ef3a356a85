using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Rebound
{
    /// <summary>
    /// Blurs what the back buffer holds, in place: a horizontal pass into a render target, then a
    /// vertical pass back to the back buffer. Each pass sums shifted copies of the image, weighted
    /// by a Gaussian; the clamped sampler repeats the edge pixels where a copy is shifted off.
    /// </summary>
    class GaussianBlur
    {
        private const int RADIUS = 4;
        private const float SIGMA = 2.0f;

        private GraphicsDevice device;
        private SpriteBatch spriteBatch;
        private Texture2D source;
        private RenderTarget2D horizontal;
        private Color[] pixels;
        private float[] weights;
        private BlendState sum;

        public GaussianBlur(Game game)
        {
            device = game.GraphicsDevice;
            spriteBatch = new SpriteBatch(device);
            PresentationParameters pp = device.PresentationParameters;
            source = new Texture2D(device, pp.BackBufferWidth, pp.BackBufferHeight, false, SurfaceFormat.Color);
            horizontal = new RenderTarget2D(device, pp.BackBufferWidth, pp.BackBufferHeight);
            pixels = new Color[pp.BackBufferWidth * pp.BackBufferHeight];

            weights = new float[2 * RADIUS + 1];
            float total = 0;
            for (int i = -RADIUS; i <= RADIUS; i++)
            {
                weights[i + RADIUS] = (float)Math.Exp(-(i * i) / (2 * SIGMA * SIGMA));
                total += weights[i + RADIUS];
            }
            for (int i = 0; i < weights.Length; i++)
                weights[i] /= total;

            sum = new BlendState();
            sum.ColorSourceBlend = sum.AlphaSourceBlend = Blend.One;
            sum.ColorDestinationBlend = sum.AlphaDestinationBlend = Blend.One;
        }

        public void Render(GameTime gameTime)
        {
            device.GetBackBufferData(pixels);
            source.SetData(pixels);

            device.SetRenderTarget(horizontal);
            device.Clear(Color.Black);
            Pass(source, new Point(1, 0));
            device.SetRenderTarget(null);
            device.Clear(Color.Black);
            Pass(horizontal, new Point(0, 1));
        }

        private void Pass(Texture2D image, Point direction)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, sum, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullNone);
            for (int i = -RADIUS; i <= RADIUS; i++)
            {
                float w = weights[i + RADIUS];
                Rectangle shifted = new Rectangle(direction.X * i, direction.Y * i, image.Width, image.Height);
                spriteBatch.Draw(image, Vector2.Zero, shifted, new Color(w, w, w, w));
            }
            spriteBatch.End();
        }
    }
}
