/*
 * Draws each sprite through a loaded effect whose "Time" parameter follows a clock that runs three
 * times faster than game time. Init loads the effect once, Update advances the clock, and Draw
 * wraps a single sprite batch in the effect's first pass.
 */
using MiveFen;
using MiveFen.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ChangeOfColor
{
    public class MentalBinderShader : MiveFen_2DShader
    {
        double m_time;

        public override void Init()
        {
            Effect = ManagerManager.ContentManager.GetContentManagerWithKey("Content").Load<Effect>("Effects/MentalBinderEffect");
        }

        public override void Draw(MiveFen_Sprite toDraw)
        {
            // With Deferred sorting the sprite is only sent to the device at SpriteBatch.End, so
            // End must run while the pass is still begun.
            ManagerManager.GraphicsManager.SpriteBatch.Begin(toDraw.BlendMode,  SpriteSortMode.Deferred, SaveStateMode.None);
            Effect.Parameters["Time"].SetValue((float)m_time);
            Effect.Begin();
            Effect.CurrentTechnique.Passes[0].Begin();
            toDraw.DrawSprite();
            ManagerManager.GraphicsManager.SpriteBatch.End();
            Effect.CurrentTechnique.Passes[0].End();
            Effect.End();
        }

        public override void Update(GameTime gameTime)
        {
            // After one real second the clock reaches 3.0.
            m_time += gameTime.ElapsedGameTime.TotalSeconds * 3.0;
            base.Update(gameTime);
        }
    }
}
