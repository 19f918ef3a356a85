/*
 * Draws one sprite through the FadeToMiddle effect, passing it the Time value the caller has set.
 * The sprite batch starts in Immediate mode before the effect's first pass begins. As a result,
 * the sprite is drawn at once while that pass is active instead of waiting for End.
 */
using Microsoft.Xna.Framework.Graphics;

namespace MiveFen.Graphics
{
    public class MiveFen_FadeToMiddleShader : MiveFen_2DShader
    {
        float m_time = 0.0f;
        public float Time
        {
            get { return m_time; }
            set { m_time = value; }
        }

        public override void Init()
        {
            Effect = ManagerManager.ContentManager.GetContentManagerWithKey("MiveFen_Content").Load<Effect>("Shaders/FadeToMiddle");
        }

        public override void Draw(MiveFen_Sprite toDraw)
        {
            ManagerManager.GraphicsManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);

            Effect.Parameters["Time"].SetValue(m_time);
            Effect.Begin();
            Effect.CurrentTechnique.Passes[0].Begin();
            toDraw.DrawSprite();
            ManagerManager.GraphicsManager.SpriteBatch.End();
            Effect.CurrentTechnique.Passes[0].End();

            Effect.End();
        }
    }
}
