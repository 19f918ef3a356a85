using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using MiveFen;

namespace MiveFen.Graphics
{
    /// <summary>
    /// Refraction shader that wraps displacementmap
    /// </summary>
    public class MiveFen_RefractionShader : MiveFen_2DShader
    {
        #region Fields

        /// <summary>
        /// The "displacementmap"
        /// </summary>
        Texture2D m_refractText;

        /// <summary>
        /// The displacement controlls of the displacementmap
        /// </summary>
        Vector2 m_displacement = Vector2.Zero;

        #endregion Fields

        #region Properties

        /// <summary>
        /// The displacement controlls of the displacementmap
        /// </summary>
        public Vector2 Displacement
        {
            get { return m_displacement; }
            set { m_displacement = value; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Setup effect and displacementmap
        /// </summary>
        public override void Init()
        {
            // Both assets come from the content manager registered as "MiveFen_Content"; Init must
            // run before Draw or Effect is null.
            Effect = ManagerManager.ContentManager.GetContentManagerWithKey("MiveFen_Content").Load<Effect>("Shaders/refraction");
            m_refractText = ManagerManager.ContentManager.GetContentManagerWithKey("MiveFen_Content").Load<Texture2D>("ShaderTextures/waterfall");
        }
        
        /// <summary>
        /// Draw with shader
        /// </summary>
        /// <param name="toDraw"></param>
        public override void Draw(MiveFen_Sprite toDraw)
        {
            // The displacement map goes in sampler slot 1 because SpriteBatch binds the sprite
            // texture to slot 0 when it draws.
            ManagerManager.GameManager.GraphicsDevice.Textures[1] = m_refractText;
            // The scroll offset is set before the pass begins so the pass reads the current value.
            Effect.Parameters["DisplacementScroll"].SetValue(Displacement);
            ManagerManager.GraphicsManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
            Effect.Begin();
            Effect.CurrentTechnique.Passes[0].Begin();
            toDraw.DrawSprite();
            // SpriteBatch is ended while the pass is still active, because the batch may still
            // submit sprites at End; ending the pass first would draw them without the
            // shader.
            ManagerManager.GraphicsManager.SpriteBatch.End();
            Effect.CurrentTechnique.Passes[0].End();
            Effect.End();
        }

        #endregion Methods
    }
}
