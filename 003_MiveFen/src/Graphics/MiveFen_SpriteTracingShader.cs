/*
 * Draws one sprite through the SpriteTracing effect, passing it the tracer color and the sprite's
 * size. The effect must be loaded by Init before Draw is called.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;
using MiveFen.GameObjects;

namespace MiveFen.Graphics
{
    public class MiveFen_SpriteTracingShader:MiveFen_2DShader
    {
        private Color m_tracerColor = Color.Red;

        public Color TracerColor
        {
            get { return m_tracerColor;}
            set { m_tracerColor = value; }
        }
        public MiveFen_SpriteTracingShader() { }
        public override void Init()
        {
            
            Effect = ManagerManager.ContentManager.GetContentManagerWithKey("MiveFen_Content").Load<Effect>("Shaders/SpriteTracing");

        }
    
        public override void Draw(MiveFen_Sprite toDraw)
        {
            // The pass begins after SpriteBatch.Begin so that its pixel shader overrides
            // SpriteBatch's. The batch draws at once in Immediate mode, while the pass is active.
            ManagerManager.GraphicsManager.SpriteBatch.Begin(toDraw.BlendMode, SpriteSortMode.Immediate, SaveStateMode.None);

            Effect.Parameters["TracerColor"].SetValue(m_tracerColor.ToVector4());
            // TracerColor is passed as a Vector4 with channels from 0 to 1, and SpriteSize as the
            // sprite's width and height in pixels.
            Effect.Parameters["SpriteSize"].SetValue(new Vector2(toDraw.Width, toDraw.Height));

            Effect.Begin();
            Effect.CurrentTechnique.Passes[0].Begin();
            toDraw.DrawSprite();
            // Ending the batch here, before the pass ends, is what submits the immediate-mode draw
            // while the pass's shader is still active.
            ManagerManager.GraphicsManager.SpriteBatch.End();
            Effect.CurrentTechnique.Passes[0].End();
            Effect.End();
        }
    }
}
