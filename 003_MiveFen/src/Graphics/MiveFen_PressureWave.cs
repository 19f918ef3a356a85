/*
 * A timed full-screen ripple that runs as a post-process shader. Update adds up the elapsed
 * seconds and flags the effect for removal once Time passes MaxTime. PerformPostProcess copies the
 * back buffer into a texture, passes the timing, position and shape values to the effect, and
 * draws that texture back across the screen through each pass. Init must run first, because it
 * creates the texture and loads the effect.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;
using MiveFen.GameObjects;
namespace MiveFen.Graphics
{
    public class MiveFen_PressureWave:MiveFen_PostProcessShader
    {
        private float m_maxTime =1.0f;
        private float m_time ;
        private ResolveTexture2D m_postProcessedTexture ;
        private Vector2 m_atPosition = Vector2.Zero;
        private float m_size =0.8f;
        private float m_speed =50.0f;
        private float m_rippleLength =0.5f;

        public float Time
        {
            get { return m_time; }
            set { m_time = value; }
        }
        public float MaxTime
        {
            get{ return m_maxTime; }
            set {m_maxTime = value;}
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
            // The resolve target is sized and formatted like the back buffer, so the whole screen
            // fits into it when ResolveBackBuffer copies it.
            m_postProcessedTexture = new ResolveTexture2D(ManagerManager.GameManager.GraphicsDevice,
                ManagerManager.GameManager.GraphicsDevice.PresentationParameters.BackBufferWidth,
                ManagerManager.GameManager.GraphicsDevice.PresentationParameters.BackBufferHeight,
                1,
                ManagerManager.GameManager.GraphicsDevice.PresentationParameters.BackBufferFormat);

            Effect = ManagerManager.ContentManager.GetContentManagerWithKey("MiveFen_Content").Load<Effect>("Shaders/PressureWave");
        }
        public override void Update(GameTime gameTime)
        {
            m_time += (float)gameTime.ElapsedGameTime.TotalSeconds;
            // The comparison is strict, so with MaxTime 1.0 the effect is flagged on the first
            // update after more than one second has added up.
            if(m_time > m_maxTime)
            {
                Remove = true;
            }
            base.Update(gameTime);
        }

        public override void PerformPostProcess()
        {
            // Copies what has been drawn so far into the texture, so the effect can read the frame
            // as its input.
            ManagerManager.GameManager.GraphicsDevice.ResolveBackBuffer(m_postProcessedTexture);

            // Each name must exist as a parameter in the loaded PressureWave effect. ScreenSize is
            // taken from the texture, which matches the back buffer.
            Effect.Parameters["Time"].SetValue(m_time);
            Effect.Parameters["AtPosition"].SetValue(m_atPosition);
            Effect.Parameters["ScreenSize"].SetValue(new Vector2(m_postProcessedTexture.Width,m_postProcessedTexture.Height));
            Effect.Parameters["MaxTime"].SetValue(m_maxTime);
            Effect.Parameters["Size"].SetValue(m_size);
            Effect.Parameters["Speed"].SetValue(m_speed);
            Effect.Parameters["RippleLength"].SetValue(m_rippleLength);
          
            Effect.Begin();
            foreach (EffectPass p in Effect.CurrentTechnique.Passes)
            {
               
                // The screen is cleared and the batch uses SpriteBlendMode.None, so each pass
                // overwrites the frame with the shaded copy of the texture.
                ManagerManager.GameManager.GraphicsDevice.Clear(Color.TransparentBlack);
                // The batch begins before the pass in Immediate mode, so the pass's shader is the
                // one active when the texture is drawn.
                ManagerManager.GraphicsManager.SpriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);
                p.Begin();
                ManagerManager.GraphicsManager.SpriteBatch.Draw(m_postProcessedTexture,Vector2.Zero,Color.White);
                ManagerManager.GraphicsManager.SpriteBatch.End();
                p.End();
            }
            Effect.End();
        }
    }
}
