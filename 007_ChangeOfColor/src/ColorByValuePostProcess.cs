/*
 * Copies the finished back buffer into a texture and redraws it full screen through the
 * ColorByValue effect, passing Timer as the shader's "Value" parameter. Init must run first, since
 * it creates that texture at the back buffer's size and format and loads the effect;
 * PerformPostProcess then reads both.
 */
using MiveFen.Graphics;
using Microsoft.Xna.Framework.Graphics;
using MiveFen;
using Microsoft.Xna.Framework;

namespace ChangeOfColor
{
    public class ColorByValuePostProcess:MiveFen_PostProcessShader
    {
        private ResolveTexture2D m_postProcessedTexture;
        private float m_timer;

        public float Timer
        {
            get { return m_timer; }
            set { m_timer = value; }
        }
	
        public ColorByValuePostProcess()
        {
        }

        public override void Init()
        {
            m_postProcessedTexture = new ResolveTexture2D(ManagerManager.GameManager.GraphicsDevice,
                ManagerManager.GameManager.GraphicsDevice.PresentationParameters.BackBufferWidth,
                ManagerManager.GameManager.GraphicsDevice.PresentationParameters.BackBufferHeight,
                1, ManagerManager.GameManager.GraphicsDevice.PresentationParameters.BackBufferFormat);
            Effect = ManagerManager.ContentManager.GetContentManagerWithKey("Content").Load<Effect>("Effects/ColorByValue");
        }

        public override void PerformPostProcess()
        {
            // The resolve target has to match the back buffer's size and format, which is why Init
            // builds it from PresentationParameters.
            ManagerManager.GameManager.GraphicsDevice.ResolveBackBuffer(m_postProcessedTexture);

            this.Effect.Parameters["Value"].SetValue(m_timer);

            Effect.Begin();
            foreach (EffectPass pass in Effect.CurrentTechnique.Passes)
            {
                // Every pass clears the target and draws from the same resolved texture, so with
                // more than one pass only the last pass's output stays on screen.
                MiveFen.ManagerManager.GameManager.GraphicsDevice.Clear(Color.TransparentBlack);
                MiveFen.ManagerManager.GraphicsManager.SpriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.None);
                pass.Begin();
                ManagerManager.GraphicsManager.SpriteBatch.Draw(m_postProcessedTexture, Vector2.Zero, Color.White);
                ManagerManager.GraphicsManager.SpriteBatch.End();
                pass.End();
            }
            Effect.End();
        }

    }
}
