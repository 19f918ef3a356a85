/*
 * Post-process pass that marks a screen rectangle: it copies the finished back buffer into a
 * texture and redraws it through the MarkerShader effect, passing the rectangle in normalized
 * coordinates and a running time. Init must run before PerformPostProcess, since it creates the
 * back-buffer-sized texture and loads the effect, and Update advances the time. Nothing is drawn
 * while the current scene has any modal children.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

using MiveFen;
using MiveFen.GameObjects;
using MiveFen.Graphics;

namespace ChangeOfColor
{
    public class MarkerPostProcess : MiveFen_PostProcessShader
    {
        private Rectangle m_areaToMark = Rectangle.Empty;

        /// <summary>
        /// Same size as the back buffer, so it holds a full-screen copy.
        /// </summary>
        private ResolveTexture2D m_postProcessedTexture;
        private float m_timer;

        private Color m_color = Color.White;

        public Rectangle AreaToMark
        {
            get { return m_areaToMark; }
            set { m_areaToMark = value; }
        }
        
        public Color Color
        {
            get { return m_color; }
            set { m_color = value; }
        }

        public MarkerPostProcess(Rectangle areaToMark)
        {
            m_areaToMark = areaToMark;
        }

        public override void Init()
        {
            m_postProcessedTexture = new ResolveTexture2D((ManagerManager.GameManager as Game).GraphicsDevice, (ManagerManager.GameManager as Game).GraphicsDevice.PresentationParameters.BackBufferWidth, (ManagerManager.GameManager as Game).GraphicsDevice.PresentationParameters.BackBufferHeight, 1, (ManagerManager.GameManager as Game).GraphicsDevice.PresentationParameters.BackBufferFormat);
            this.Effect = ManagerManager.ContentManager.GetContentManagerWithKey("Content").Load<Effect>("Effects/MarkerShader");
        }

        public override void PerformPostProcess()
        {
            // The current scene is read as a BaseScene; the marker is skipped while a modal is
            // open.
            if ((ManagerManager.GameManager.SceneHandler.CurrentScene as BaseScene).ModalNode.NrOfChildren == 0)
            {
                GraphicsDevice device = (ManagerManager.GameManager as Game).GraphicsDevice;
                device.ResolveBackBuffer(m_postProcessedTexture);

                // Pixel rectangle to 0..1 texture coordinates; e.g. (200, 150, 100, 50) on 800x600
                // gives TopLeft (0.25, 0.25) and Size (0.125, about 0.083).
                Vector2 topLeft = new Vector2((float)m_areaToMark.Left / (float)m_postProcessedTexture.Width, (float)m_areaToMark.Top / (float)m_postProcessedTexture.Height);
                Vector2 size = new Vector2((float)m_areaToMark.Width / (float)m_postProcessedTexture.Width, (float)m_areaToMark.Height / (float)m_postProcessedTexture.Height);

                this.Effect.Parameters["TopLeft"].SetValue(topLeft);
                this.Effect.Parameters["Size"].SetValue(size);
                this.Effect.Parameters["Timer"].SetValue(m_timer);

                this.Effect.Begin();

                foreach (EffectPass pass in this.Effect.CurrentTechnique.Passes)
                {
                    // Each pass clears the target and redraws the whole copied frame with blending
                    // off, tinted by m_color.
                    device.Clear(Color.TransparentBlack);
                    ManagerManager.GraphicsManager.SpriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);
                    pass.Begin();
                    ManagerManager.GraphicsManager.SpriteBatch.Draw(m_postProcessedTexture, Vector2.Zero, m_color);
                    ManagerManager.GraphicsManager.SpriteBatch.End();
                    pass.End();
                }

                this.Effect.End();
            }
        }

        public override void Update(GameTime gameTime)
        {
            // Seconds since creation, growing without limit, passed to the effect as Timer.
            m_timer += (float)gameTime.ElapsedGameTime.TotalSeconds;
            base.Update(gameTime);
        }
    }
}
