using MiveFen;
using MiveFen.Graphics;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace ChangeOfColor
{
    public class GrayScale : MiveFen_2DShader
    {
        public override void Init()
        {
            Effect = ManagerManager.ContentManager.GetContentManagerWithKey( "Content" ).Load<Effect> ("Effects/GreyScale");
        }
        
        public override void Draw( MiveFen_Sprite toDraw )
        {
            // The batch uses immediate sorting, so its states are set at Begin and the effect pass
            // begun afterwards applies to each sprite. End still has to come before the pass ends.
            ManagerManager.GraphicsManager.SpriteBatch.Begin( toDraw.BlendMode, SpriteSortMode.Immediate, SaveStateMode.None );


            Effect.Begin();
            Effect.CurrentTechnique.Passes[0].Begin();


            toDraw.DrawSprite();
            
            ManagerManager.GraphicsManager.SpriteBatch.End();

            Effect.CurrentTechnique.Passes[0].End();
            Effect.End();
        }
    }
}
