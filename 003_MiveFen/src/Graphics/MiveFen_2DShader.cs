/*
 * Provides a 2D shader base whose hooks do nothing, plus a terrain shader that bakes an effect
 * into a sprite's sprite sheet. The base constructor calls the virtual Init, so a subclass's Init
 * (here, loading the effect) runs during construction. Each Draw renders the sprite through the
 * effect into a render target the size of the back buffer. It then copies the result into a new
 * texture that becomes the animation's sheet.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiveFen.Graphics
{
    public class MiveFen_2DShader
    {
        private Effect m_effect;

        public Effect Effect
        {
            get { return m_effect; }
            set { m_effect = value; }
        }

        public MiveFen_2DShader()
        {
            Init();
        }

        public void CleanUp()
        {

        }

        public virtual void Init()
        {

        }

        public virtual void Update(GameTime gameTime)
        {

        }

        public virtual void Draw(MiveFen_Sprite toDraw)
        {

        }
    }

    public class MiveFen_TerrainModifierShader : MiveFen_2DShader
    {
        private Vector2 m_positionToChangeAt = Vector2.Zero;
        private float m_radius = 50;
        private float m_strength = -0.1f;

        public Vector2 AtPosition
        {
            get { return m_positionToChangeAt; }
            set { m_positionToChangeAt = value; }
        }

        public float Radius
        {
            get { return m_radius; }
            set { m_radius = value; }
        }

        public float Strength
        {
            get { return m_strength; }
            set { m_strength = value; }
        }

        /// <summary>
        /// The field initializer runs before the constructor, so a graphics device must already
        /// exist when this shader is created. This single target is reused by every Draw call.
        /// </summary>
        private RenderTarget2D m_renderTarget = new RenderTarget2D(ManagerManager.GameManager.GraphicsDevice,
          ManagerManager.GameManager.GraphicsDevice.PresentationParameters.BackBufferWidth,
          ManagerManager.GameManager.GraphicsDevice.PresentationParameters.BackBufferHeight,
          false,
          ManagerManager.GameManager.GraphicsDevice.PresentationParameters.BackBufferFormat,
          DepthFormat.None,
          ManagerManager.GameManager.GraphicsDevice.PresentationParameters.MultiSampleQuality, RenderTargetUsage.DiscardContents);



        public MiveFen_TerrainModifierShader()
        {

        }

        public override void Init()
        {
            // The effect must define the AtPosition, Radius, Strength and ScreenSize parameters
            // that Draw sets.
            Effect = ManagerManager.ContentManager.GetContentManagerWithKey("MiveFen_Content").Load<Effect>("Shaders/AlterTerrainShader");
        }

        public override void Draw(MiveFen_Sprite toDraw)
        {
            Animation a = toDraw.CurrentAnimation;
            // The sprite's scale is saved here and restored at the end, so the caller's scale is
            // unchanged.
            Vector2 oldScale = new Vector2(toDraw.ScaleX, toDraw.ScaleY);

            float w = a.SpriteSheet.Width;
            float h = a.SpriteSheet.Height;
            // These factors stretch the sheet to fill the back buffer. For example, a 400x300
            // sheet with an 800x600 back buffer gives scale 2 and 2. After one Draw the sheet is
            // back-buffer sized, so later calls give scale 1.
            float xResScale = (float)ManagerManager.GameManager.GraphicsDevice.PresentationParameters.BackBufferWidth / w;
            float yResScale = (float)ManagerManager.GameManager.GraphicsDevice.PresentationParameters.BackBufferHeight / h;

            toDraw.ScaleX = xResScale;
            toDraw.ScaleY = yResScale;

            ManagerManager.GameManager.GraphicsDevice.SetRenderTarget(0, m_renderTarget);

            ManagerManager.GameManager.GraphicsDevice.Clear(Color.TransparentBlack);
            // Immediate sort mode is opened before the effect pass begins, so the effect's shader
            // is active when the sprite is drawn.
            ManagerManager.GraphicsManager.SpriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);

            Effect.Parameters["AtPosition"].SetValue(m_positionToChangeAt);
            Effect.Parameters["Radius"].SetValue(m_radius);
            Effect.Parameters["Strength"].SetValue(m_strength);
            Effect.Parameters["ScreenSize"].SetValue(new Vector2(ManagerManager.GameManager.GraphicsDevice.PresentationParameters.BackBufferWidth, ManagerManager.GameManager.GraphicsDevice.PresentationParameters.BackBufferHeight));

           Effect.Begin();
           Effect.CurrentTechnique.Passes[0].Begin();

           toDraw.DrawSprite();

           ManagerManager.GraphicsManager.SpriteBatch.End();

           Effect.CurrentTechnique.Passes[0].End();
           Effect.End();

            // The target is unbound before its texture is read.
            ManagerManager.GameManager.GraphicsDevice.SetRenderTarget(0, null);

            Texture2D rendered = m_renderTarget.GetTexture();
            Color[] texels = new Color[rendered.Width * rendered.Height];
            rendered.GetData(texels);
            // The pixels are copied into a new texture because the shared render target is
            // overwritten on the next Draw. Without the copy, every modified sprite would point at
            // the same changing texture.
            Texture2D sheet = new Texture2D(ManagerManager.GameManager.GraphicsDevice, rendered.Width, rendered.Height, false, rendered.Format);
            sheet.SetData(texels);
            a.SpriteSheet = sheet;
            a.FrameWidth = ManagerManager.GameManager.GraphicsDevice.PresentationParameters.BackBufferWidth;
            a.FrameHeight = ManagerManager.GameManager.GraphicsDevice.PresentationParameters.BackBufferHeight;
            // The animation is assigned back to the sprite so the new sheet and frame size take
            // effect there.
            toDraw.CurrentAnimation = a;
            toDraw.ScaleX = oldScale.X;
            toDraw.ScaleY = oldScale.Y;

        }
    }
}
