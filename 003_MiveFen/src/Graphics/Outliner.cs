/*
 * Applies the outline effect to one sprite: Init loads the effect through the content manager
 * keyed "Content", and Draw runs the sprite's own drawing inside an immediate-mode sprite batch
 * with the effect's first pass begun.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveFen.GameObjects;
using MiveFen.Managers;
using MiveFen.Graphics;
using Microsoft.Xna.Framework.Content;
namespace MiveFen.Graphics
{
    public class Outliner : MiveFen_FadeToMiddleShader
    {
        #region PUBLIC

        public override void Init()
        {
            Effect = ManagerManager.ContentManager.GetContentManagerWithKey("Content").Load<Effect>("Effects/Outline");
        }
        public override void Draw(MiveFen_Sprite toDraw)
        {
            // Immediate sort mode sends the sprite to the device at once, while the outline pass
            // is active.
            ManagerManager.GraphicsManager.SpriteBatch.Begin(toDraw.BlendMode, SpriteSortMode.Immediate, SaveStateMode.None);
            Effect.Begin();
            Effect.CurrentTechnique.Passes[0].Begin();

            toDraw.DrawSprite();

            ManagerManager.GraphicsManager.SpriteBatch.End();
            Effect.CurrentTechnique.Passes[0].End();
            Effect.End();
        }
        #endregion
    }
}
