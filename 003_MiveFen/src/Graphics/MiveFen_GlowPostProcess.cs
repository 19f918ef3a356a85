/*
 * Adds a glow over the finished frame. PerformPostProcess copies the back buffer into one texture,
 * then runs each pass of the Glow effect over a second texture that is resolved after every pass,
 * so each pass reads the previous pass's output. Finally it redraws the original frame opaque and
 * blends the glow result over it. Intensity and MaxAllowedAlpha are sent to the effect on every
 * call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiveFen.Graphics
{
    public class MiveFen_GlowPostProcess : MiveFen_PostProcessShader
    {
        /// <summary>
        /// Both textures match the back buffer's size and format and are created along with the
        /// object, so the game's graphics device must exist before this class is constructed.
        /// </summary>
        private ResolveTexture2D m_backBuffer =
            new ResolveTexture2D(ManagerManager.GameManager.GraphicsDevice,
                ManagerManager.GameManager.GraphicsDevice.PresentationParameters.BackBufferWidth,
                ManagerManager.GameManager.GraphicsDevice.PresentationParameters.BackBufferHeight, 1,
                ManagerManager.GameManager.GraphicsDevice.PresentationParameters.BackBufferFormat);

        private ResolveTexture2D m_blur =
            new ResolveTexture2D(ManagerManager.GameManager.GraphicsDevice,
                ManagerManager.GameManager.GraphicsDevice.PresentationParameters.BackBufferWidth,
                ManagerManager.GameManager.GraphicsDevice.PresentationParameters.BackBufferHeight, 1,
                ManagerManager.GameManager.GraphicsDevice.PresentationParameters.BackBufferFormat);

        private float m_intensity = 1.0f;
        private float m_maxAllowedAlpha = 0.5f;

        public float Intensity
        {
            get { return m_intensity; }
            set { m_intensity = value; }
        }

        public float MaxAllowedAlpha
        {
            get { return m_maxAllowedAlpha; }
            set { m_maxAllowedAlpha = value; }
        }

        public override void Init()
        {
            Effect = ManagerManager.ContentManager.GetContentManagerWithKey("MiveFen_Content").Load<Effect>("Shaders/Glow");
        }

        public override void PerformPostProcess()
        {
            //resolve the back buffer since the rectangle shape we are drawing with will need to read from it
            ManagerManager.GameManager.GraphicsDevice.ResolveBackBuffer(m_backBuffer);

            //set parameters that may have changed
            Effect.Parameters["ScreenSize"]
                .SetValue(new Vector2(
                    ManagerManager.GameManager.GraphicsDevice.PresentationParameters.BackBufferWidth,
                    ManagerManager.GameManager.GraphicsDevice.PresentationParameters.BackBufferHeight));
            Effect.Parameters["Intensity"].SetValue(m_intensity);
            Effect.Parameters["MaxAlpha"].SetValue(m_maxAllowedAlpha);

            //now perform the actual shader magic
            ManagerManager.GameManager.GraphicsDevice.Textures[1] = m_backBuffer;

            // The original frame is bound to texture slot 1 just above, leaving slot 0 to the
            // texture that each SpriteBatch.Draw sets. This lets the effect read both the frame
            // and the glow buffer.
            Effect.Begin();
            foreach (EffectPass pass in Effect.CurrentTechnique.Passes)
            {
                // The first pass draws m_blur as the previous call left it. Each pass clears,
                // draws through the pass with blending off, and resolves the result back into
                // m_blur for the next pass.
                ManagerManager.GameManager.GraphicsDevice.Clear(Color.TransparentBlack);
                ManagerManager.GraphicsManager.SpriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);
                pass.Begin();
                ManagerManager.GraphicsManager.SpriteBatch.Draw(m_blur, Vector2.Zero, Color.White);
                ManagerManager.GraphicsManager.SpriteBatch.End();
                pass.End();

                //resolve the blur buffer since the next pass will read from it if there are anymore
                ManagerManager.GameManager.GraphicsDevice.ResolveBackBuffer(m_blur);
            }
            Effect.End();

            // Blending None writes the saved frame back unchanged; the glow is then alpha-blended
            // on top, so the glow's alpha decides how strongly it shows.
            ManagerManager.GameManager.GraphicsDevice.Clear(Color.TransparentBlack);
            ManagerManager.GraphicsManager.SpriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.None);
            ManagerManager.GraphicsManager.SpriteBatch.Draw(m_backBuffer, Vector2.Zero, Color.White);
            ManagerManager.GraphicsManager.SpriteBatch.End();
            ManagerManager.GraphicsManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
            ManagerManager.GraphicsManager.SpriteBatch.Draw(m_blur, Vector2.Zero, Color.White);
            ManagerManager.GraphicsManager.SpriteBatch.End();
        }
    }
}
