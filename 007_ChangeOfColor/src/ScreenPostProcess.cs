/*
 * Copies the finished frame, clears the screen and redraws that copy scaled by Scale about the
 * viewport centre. Values below 1 shrink the image toward the middle and leave transparent black
 * around it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveFen.Graphics;
using MiveFen;

namespace ChangeOfColor
{
    public class ScreenPostProcess : MiveFen_PostProcessShader
    {
        private float m_scale = 1.0f;
        public float Scale { get { return m_scale; } set { m_scale = value; } }

        private ResolveTexture2D m_postProcessedTexture;

        public ScreenPostProcess()
        {
        }

        /// <summary>
        /// Creates the capture texture at the back buffer's size and format. It must run before
        /// PerformPostProcess, which uses that texture.
        /// </summary>
        public override void Init()
        {
            m_postProcessedTexture = new ResolveTexture2D(ManagerManager.GameManager.GraphicsDevice,ManagerManager.GameManager.GraphicsDevice.PresentationParameters.BackBufferWidth,
                ManagerManager.GameManager.GraphicsDevice.PresentationParameters.BackBufferHeight,1,ManagerManager.GameManager.GraphicsDevice.PresentationParameters.BackBufferFormat);
        }

        public override void PerformPostProcess()
        {
            ManagerManager.GameManager.GraphicsDevice.ResolveBackBuffer(m_postProcessedTexture);
            Vector2 center;
            center = new Vector2(ManagerManager.GameManager.GraphicsDevice.Viewport.Width * 0.5f, ManagerManager.GameManager.GraphicsDevice.Viewport.Height * 0.5f);
            ManagerManager.GameManager.GraphicsDevice.Clear(Color.TransparentBlack);
            ManagerManager.GraphicsManager.SpriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.None);
            // The centre serves as both position and origin, so scaling keeps that point fixed.
            // With a 1280x720 back buffer and viewport, a Scale of 0.5 draws a 640x360 image whose
            // top-left corner is at (320,180).
            ManagerManager.GraphicsManager.SpriteBatch.Draw(this.m_postProcessedTexture, center, new Rectangle?(new Rectangle(0, 0, this.m_postProcessedTexture.Width, this.m_postProcessedTexture.Height)), Color.White, 0.0f, center, this.m_scale, SpriteEffects.None, 0.0f);
            ManagerManager.GraphicsManager.SpriteBatch.End();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
    }
}
