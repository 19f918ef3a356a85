/*
 * A sprite shader that draws one sprite through the first pass of a terrain effect, with two extra
 * textures bound to texture slots 1 and 2 while slot 0 holds the sprite sheet supplied by
 * SpriteBatch. Init loads the effect and both textures, so it must run before Draw.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using MiveFen.Graphics;
using MiveFen.Managers;

namespace MiveFen.Graphics
{
    public class MiveFen_TerrainShader : MiveFen_2DShader
    {
        #region Properties
        Texture2D m_topTerrainTexture;
        Texture2D m_bottomTerrainTexture;
        #endregion

        #region Getters & Setters
        public Texture2D TopTerrainTexture
        {
            get { return m_topTerrainTexture; }
            set { m_topTerrainTexture = value; }
        }

        public Texture2D BottomTerrainTexture
        {
            get { return m_bottomTerrainTexture; }
            set { m_bottomTerrainTexture = value; }
        }
        #endregion


        #region Methods
        public MiveFen_TerrainShader()
            : base()
        {
        }

        public override void Init()
        {
            // A content manager under the "MiveFen_Content" key must be registered before Init.
            // Otherwise the lookup returns null and Load throws.
            Effect = ManagerManager.ContentManager.GetContentManagerWithKey("MiveFen_Content").Load<Effect>("Shaders/TerrainLevel");
            TopTerrainTexture = ManagerManager.ContentManager.GetContentManagerWithKey("MiveFen_Content").Load<Texture2D>("ShaderTextures/ditch");
            BottomTerrainTexture = ManagerManager.ContentManager.GetContentManagerWithKey("MiveFen_Content").Load<Texture2D>("ShaderTextures/water");
        }

        public override void Draw(MiveFen_Sprite toDraw)
        {
            // Bound before the batch begins so that the effect's samplers 1 and 2 see them during
            // the draw.
            ManagerManager.GameManager.GraphicsDevice.Textures[1] = TopTerrainTexture;
            ManagerManager.GameManager.GraphicsDevice.Textures[2] = BottomTerrainTexture;

            // Immediate mode sends the sprite to the device as soon as DrawSprite is called, while
            // the effect pass begun next is active; the batch ends before the pass does, so the
            // draw happens under the pass.
            ManagerManager.GraphicsManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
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
