using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;

namespace MiveFen.Graphics
{
    /// <summary>
    /// Works like the FadeToMiddleShader but writes a normalmap first
    /// and then fades the sprite
    /// </summary>
    public class MiveFen_PixelByTimeShader : MiveFen_FadeToMiddleShader
    {
        #region Fields

        /// <summary>
        /// The normalmap
        /// </summary>
        Texture2D m_normalMap;

        #endregion Fields

        #region Properties

        /// <summary>
        /// The normalmap
        /// </summary>
        public Texture2D NormalMap
        {
            get { return m_normalMap; }
            set { m_normalMap = value; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Setup effect and normalmap
        /// </summary>
        public override void Init()
        {
            Effect = ManagerManager.ContentManager.GetContentManagerWithKey("MiveFen_Content").Load<Effect>("Shaders/PixelByTime");
            m_normalMap = ManagerManager.ContentManager.GetContentManagerWithKey("MiveFen_Content").Load<Texture2D>("ShaderTextures/normal_snake");
        }

        /// <summary>
        /// Draw with shader
        /// </summary>
        /// <param name="toDraw"></param>
        public override void Draw(MiveFen_Sprite toDraw)
        {
            // Unlike the refraction shader, Begin comes before the texture and time are set;
            // either order works because nothing is submitted before the pass begins.
            ManagerManager.GraphicsManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
            // The normal map uses sampler slot 1, leaving slot 0 for the sprite texture that
            // SpriteBatch binds.
            ManagerManager.GameManager.GraphicsDevice.Textures[1] = m_normalMap;
            // Time is inherited from the fade shader, and it drives the effect's time-based pixel
            // change.
            Effect.Parameters["Time"].SetValue(Time);
            Effect.Begin();
            Effect.CurrentTechnique.Passes[0].Begin();
            toDraw.DrawSprite();
            ManagerManager.GraphicsManager.SpriteBatch.End();
            Effect.CurrentTechnique.Passes[0].End();
            Effect.End();
        }

        #endregion Methods
    }
}
