/*
 * Draws one sprite through the BrushPainter effect; Init must load the effect before Draw is
 * called.
 */
using MiveFen.Graphics;
using MiveFen;
using Microsoft.Xna.Framework.Graphics;


namespace ChangeOfColor
{
    public class BrushShader : MiveFen_2DShader
    {
        public override void Init()
        {
            Effect =
                (ManagerManager.ContentManager.GetContentManagerWithKey("Content")
                    .Load<Effect>("Effects/BrushPainter"));
        }

        public override void Draw(MiveFen_Sprite toDraw)
        {
            // Deferred mode queues the sprite and sends it at End, so End is called while the
            // effect pass is still active, and the pass ends only afterwards.
            ManagerManager.GraphicsManager.SpriteBatch.Begin(toDraw.BlendMode, SpriteSortMode.Deferred, SaveStateMode.None); //Standard 2DDraw

            Effect.Begin();
            Effect.CurrentTechnique.Passes[0].Begin();

            toDraw.DrawSprite(); //Draw just the sprite.

            ManagerManager.GraphicsManager.SpriteBatch.End(); //End

            Effect.CurrentTechnique.Passes[0].End();// Stop the effect pass.
            Effect.End();
        }
    }
}
