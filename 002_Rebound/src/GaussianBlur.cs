/*
 * Reads the finished frame back from the device and rebuilds it blurred. Render copies the back
 * buffer into a texture and scales it into small. It blurs small along X into smallBlurred, then
 * blurs that along Y back into small, so two targets serve both passes. Last, it stretches small
 * over the whole viewport. Render must therefore come after the frame is drawn, and it replaces
 * everything on the back buffer.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Rebound
{
    /// <summary>
    /// Blurs what the back buffer holds, in place. The image is taken down to a quarter of its size,
    /// blurred there by a horizontal and a vertical pass, and drawn back up over the back buffer.
    /// Each pass sums shifted copies of the image, weighted by a Gaussian; the clamped sampler
    /// repeats the edge pixels where a copy is shifted off.
    /// </summary>
    class GaussianBlur
    {
        private const int RADIUS = 4;
        private const float SIGMA = 2.0f;
        private const int DOWNSAMPLE = 4;

        private GraphicsDevice device;
        private SpriteBatch spriteBatch;
        private Texture2D source;
        private RenderTarget2D small, smallBlurred;
        private Color[] pixels;
        private float[] weights;
        private BlendState sum;

        public GaussianBlur(Game game)
        {
            device = game.GraphicsDevice;
            spriteBatch = new SpriteBatch(device);
            PresentationParameters pp = device.PresentationParameters;
            source = new Texture2D(device, pp.BackBufferWidth, pp.BackBufferHeight, false, SurfaceFormat.Color);
            // This is integer division: a 1280 by 720 back buffer gives 320 by 180 targets.
            small = new RenderTarget2D(device, pp.BackBufferWidth / DOWNSAMPLE, pp.BackBufferHeight / DOWNSAMPLE);
            smallBlurred = new RenderTarget2D(device, pp.BackBufferWidth / DOWNSAMPLE, pp.BackBufferHeight / DOWNSAMPLE);
            pixels = new Color[pp.BackBufferWidth * pp.BackBufferHeight];

            weights = new float[2 * RADIUS + 1];
            float total = 0;
            for (int i = -RADIUS; i <= RADIUS; i++)
            {
                // These are unnormalised Gaussian weights. With SIGMA 2, the offsets 0 to 4 weigh
                // about 1, 0.88, 0.61, 0.32 and 0.14, which sum to about 4.9 over the nine taps.
                weights[i + RADIUS] = (float)Math.Exp(-(i * i) / (2 * SIGMA * SIGMA));
                total += weights[i + RADIUS];
            }
            // Dividing by that total makes the weights sum to one, so a pass keeps the image's
            // brightness. The centre weight ends near 0.2.
            for (int i = 0; i < weights.Length; i++)
                weights[i] /= total;

            // With additive blending, each weighted copy adds to what the target already holds.
            // Pass clears the target to black first, so the sum starts from zero.
            sum = new BlendState();
            sum.ColorSourceBlend = sum.AlphaSourceBlend = Blend.One;
            sum.ColorDestinationBlend = sum.AlphaDestinationBlend = Blend.One;
        }

        public void Render(GameTime gameTime)
        {
            device.GetBackBufferData(pixels);
            source.SetData(pixels);

            device.SetRenderTarget(small);
            Copy(source, small.Bounds);
            device.SetRenderTarget(smallBlurred);
            Pass(small, new Point(1, 0));
            device.SetRenderTarget(small);
            Pass(smallBlurred, new Point(0, 1));
            device.SetRenderTarget(null);
            Copy(small, device.Viewport.Bounds);
        }

        private void Copy(Texture2D image, Rectangle destination)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone);
            spriteBatch.Draw(image, destination, Color.White);
            spriteBatch.End();
        }

        private void Pass(Texture2D image, Point direction)
        {
            device.Clear(Color.Black);
            spriteBatch.Begin(SpriteSortMode.Deferred, sum, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullNone);
            for (int i = -RADIUS; i <= RADIUS; i++)
            {
                float w = weights[i + RADIUS];
                // A source rectangle that starts at i shows source pixel x + i at destination x.
                // Where that runs past the image, the clamped sampler repeats the edge pixel. The
                // tint scales every channel by the weight, alpha included.
                Rectangle shifted = new Rectangle(direction.X * i, direction.Y * i, image.Width, image.Height);
                spriteBatch.Draw(image, Vector2.Zero, shifted, new Color(w, w, w, w));
            }
            spriteBatch.End();
        }
    }
}
