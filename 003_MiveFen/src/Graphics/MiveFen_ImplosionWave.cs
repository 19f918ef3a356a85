/*
 * A time-limited full-screen post-process effect. Each update adds elapsed seconds to its clock
 * and sets Remove once the clock passes MaxTime, which lets the graphics manager drop it.
 * PerformPostProcess copies the current back buffer into a texture and passes timing, position,
 * screen size and wave-shape values to the ImplosionWave shader. It then redraws that copy over
 * the screen through each shader pass. Init must run before PerformPostProcess because it creates
 * the texture and loads the effect.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiveFen.Graphics
{
    public class MiveFen_ImplosionWave : MiveFen_PostProcessShader
    {
        /// <summary>
        /// Created at back-buffer size and format so the resolve can copy the whole frame into it.
        /// </summary>
        private ResolveTexture2D m_postProcessedTexture;
        private float m_time;
        private float m_maxTime = 1f;
        private Vector2 m_atPosition = Vector2.Zero;
        private float m_size = 0.8f;
        private float m_speed = 50.0f;
        private float m_rippleLength = 0.5f;

        public float Time
        {
            get { return m_time; }
            set { m_time = value; }
        }
        public float MaxTime
        {
            get { return m_maxTime; }
            set { m_maxTime = value; }
        }
        public Vector2 AtPosition
        {
            get { return m_atPosition; }
            set { m_atPosition = value; }
        }
        public float Size
        {
            get { return m_size; }
            set { m_size = value; }
        }
        public float Speed
        {
            get { return m_speed; }
            set { m_speed = value; }
        }
        public float RippleLength
        {
            get { return m_rippleLength; }
            set { m_rippleLength = value; }
        }

        public override void Init()
        {
            m_postProcessedTexture = new ResolveTexture2D(ManagerManager.GameManager.GraphicsDevice, ManagerManager.GameManager.GraphicsDevice.PresentationParameters.BackBufferWidth, ManagerManager.GameManager.GraphicsDevice.PresentationParameters.BackBufferHeight, 1, ManagerManager.GameManager.GraphicsDevice.PresentationParameters.BackBufferFormat);
            // Loads from the "MiveFen_Content" key that ManagerManager.CreateManagers registers,
            // so the managers must exist before Init.
            this.Effect = ManagerManager.ContentManager.GetContentManagerWithKey("MiveFen_Content").Load<Effect>("Shaders/ImplosionWave");
        }

        public override void Update(GameTime gameTime)
        {
            m_time += (float)gameTime.ElapsedGameTime.TotalSeconds;

            // The test is strictly greater than. With MaxTime 1 and 1/60 s steps, removal is
            // flagged on the update that takes the clock past 1.0. The graphics manager drops the
            // shader on its next Update, before calling Update on it again.
            if (m_time > m_maxTime)
            {
                this.Remove = true;
            }
            base.Update(gameTime);
        }

        public override void PerformPostProcess()
        {
            // Copies the frame rendered so far into the texture. This copy is the only image the
            // shader distorts.
            ManagerManager.GameManager.GraphicsDevice.ResolveBackBuffer(m_postProcessedTexture);
            this.Effect.Parameters["Time"].SetValue(m_time);
            this.Effect.Parameters["AtPosition"].SetValue(m_atPosition);
            // Passes the texture's pixel dimensions, which match the back buffer it was sized
            // from.
            this.Effect.Parameters["ScreenSize"].SetValue(new Vector2(m_postProcessedTexture.Width, m_postProcessedTexture.Height));
            this.Effect.Parameters["MaxTime"].SetValue(m_maxTime);
            this.Effect.Parameters["Size"].SetValue(m_size);
            this.Effect.Parameters["Speed"].SetValue(m_speed);
            this.Effect.Parameters["RippleLength"].SetValue(m_rippleLength);
            this.Effect.Begin();

            foreach (EffectPass pass in this.Effect.CurrentTechnique.Passes)
            {
                // Clears to transparent black and then draws the copy at the origin at full size
                // with blending off. The pass output therefore replaces the screen instead of
                // mixing with the old contents.
                ManagerManager.GameManager.GraphicsDevice.Clear(Color.TransparentBlack);
                // Immediate sort mode makes SpriteBatch submit the sprite inside Draw, while the
                // pass begun just after it is active. That lets the shader replace SpriteBatch's
                // own drawing state.
                ManagerManager.GraphicsManager.SpriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);
                pass.Begin();
                ManagerManager.GraphicsManager.SpriteBatch.Draw(m_postProcessedTexture, Vector2.Zero, Color.White);
                ManagerManager.GraphicsManager.SpriteBatch.End();
                pass.End();
            }
            this.Effect.End();
        }

    }
}
