/*
 * Draws one sprite through the ColorExtractor_Small effect, applying only the first pass of its
 * current technique.
 */
using MiveFen.GameObjects;
using Microsoft.Xna.Framework.Graphics;
using MiveFen.Graphics;
using Microsoft.Xna.Framework;
using MiveFen;

namespace ChangeOfColor
{
    public class ColorExtractor_Small:MiveFen_2DShader
    {      
        public override void Init()
        {
            Effect = ManagerManager.ContentManager.GetContentManagerWithKey("Content").Load<Microsoft.Xna.Framework.Graphics.Effect>("Effects/ColorExtractor_Small");
        }

        public override void Draw(MiveFen_Sprite toDraw)
        {
            // The batch begins before the effect pass and is ended while that pass is still
            // active, so the sprite is drawn inside the pass.
            ManagerManager.GraphicsManager.SpriteBatch.Begin(toDraw.BlendMode, SpriteSortMode.Immediate, SaveStateMode.None);

            Effect.Begin();
            Effect.CurrentTechnique.Passes[0].Begin();
            toDraw.DrawSprite();
            ManagerManager.GraphicsManager.SpriteBatch.End();
            Effect.CurrentTechnique.Passes[0].End();
            Effect.End();
        }
    }
}
