using MiveFen.GameObjects.Gui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiveFen.Graphics
{
    /// <summary>
    /// Sprite shader that distorts by time; the caller advances Time, since nothing here changes
    /// it.
    /// </summary>
    public class MiveFen_HeatwaveShader : MiveFen_2DShader
    {
        private double m_time = 0.0;
        public double Time
        {
            get { return m_time; }
            set { m_time = value; }
        }

        private float m_speed = 20.0f;
        public float Speed
        {
            get { return m_speed; }
            set { m_speed = value; }
        }

        private float m_offset = 0.01f;
        public float Offset
        {
            get { return m_offset; }
            set { m_offset = value; }
        }

        public override void Init()
        {
            Effect = ManagerManager.ContentManager.GetContentManagerWithKey("MiveFen_Content").Load<Effect>("Shaders/Heatwave");
        }

        /// <summary>
        /// The sprite batch begins before the effect and the pass, so the pass's shader replaces
        /// the batch's own for the sprites drawn at once in Immediate mode.
        /// </summary>
        public override void Draw(MiveFen_Sprite toDraw)
        {
            //start the sprite batch
            ManagerManager.GraphicsManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);

            //set all the parameters
            Effect.Parameters["Time"].SetValue((float)Time);
            Effect.Parameters["Offset"].SetValue(m_offset);
            Effect.Parameters["Speed"].SetValue(m_speed);

            //start the scromp
            Effect.Begin();
            Effect.CurrentTechnique.Passes[0].Begin();
            toDraw.DrawSprite();

            //send it all to the back buffer. So sexy
            ManagerManager.GraphicsManager.SpriteBatch.End();
            Effect.CurrentTechnique.Passes[0].End();
            Effect.End();
        }
    }
}
