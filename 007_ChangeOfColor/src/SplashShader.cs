/*
 * Draws a sprite's current texture through the Splash effect into an off-screen render target
 * sized to the sprite, then makes that target's texture the sprite's new single-frame sprite
 * sheet. AtPosition, Strength, Length and the sprite size are passed to the effect on each draw,
 * and Color tints the texture. Two targets are kept so a repeated splash reads the previous result
 * from one and draws into the other.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveFen;
using MiveFen.Managers;
using MiveFen.Graphics;

namespace ChangeOfColor
{
    public class SplashShader : MiveFen_2DShader
    {
        private Vector2 m_atPosition = Vector2.Zero;
        private Color m_color = Color.Red;
        public Vector2 AtPosition { get { return m_atPosition; } set { m_atPosition = value; } }
        public Color Color { get { return m_color; } set { m_color = value; } }
        private RenderTarget2D m_renderTarget, m_lastTarget;
        private float m_strength, m_length;
        public float Strength { get { return m_strength; } set { m_strength = value; } }
        public float Length { get { return m_length; } set { m_length = value; } }
        public SplashShader(MiveFen_Sprite sprite)
        {
            // Both targets take the sprite's size at construction; every draw stretches the source
            // texture to this size.
            m_renderTarget = new RenderTarget2D(ManagerManager.GameManager.GraphicsDevice, sprite.Width, sprite.Height, false, ManagerManager.GameManager.GraphicsDevice.PresentationParameters.BackBufferFormat, DepthFormat.None, ManagerManager.GameManager.GraphicsDevice.PresentationParameters.MultiSampleQuality, RenderTargetUsage.DiscardContents);
            m_lastTarget = new RenderTarget2D(ManagerManager.GameManager.GraphicsDevice, sprite.Width, sprite.Height, false, ManagerManager.GameManager.GraphicsDevice.PresentationParameters.BackBufferFormat, DepthFormat.None, ManagerManager.GameManager.GraphicsDevice.PresentationParameters.MultiSampleQuality, RenderTargetUsage.DiscardContents);
        }

        public override void Init()
        {
            Effect = ManagerManager.ContentManager.GetContentManagerWithKey("Content").Load<Effect>("Effects/Splash");
        }

        public override void Draw(MiveFen_Sprite toDraw)
        {
            Animation anim = toDraw.CurrentAnimation;
            // A later splash draws over the last one's result, so that target is read and the
            // other one drawn into.
            if (anim.SpriteSheet == m_renderTarget.GetTexture())
            {
                RenderTarget2D last = m_renderTarget;
                m_renderTarget = m_lastTarget;
                m_lastTarget = last;
            }

            ManagerManager.GameManager.GraphicsDevice.SetRenderTarget(0, m_renderTarget);
            // Clearing to transparent black removes whatever the target held from an earlier draw.
            ManagerManager.GameManager.GraphicsDevice.Clear(Color.TransparentBlack);

            // Blend mode None writes the effect's output, alpha included, straight into the target
            // instead of blending it with the cleared pixels.
            ManagerManager.GraphicsManager.SpriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);
            Effect.Parameters["AtPosition"].SetValue(m_atPosition);
            Effect.Parameters["Strength"].SetValue(m_strength);
            Effect.Parameters["SpriteSize"].SetValue(new Vector2(toDraw.Width, toDraw.Height));
            Effect.Parameters["Length"].SetValue(m_length);
            Effect.Begin();
            Effect.CurrentTechnique.Passes[0].Begin();

            ManagerManager.GraphicsManager.SpriteBatch.Draw(anim.SpriteSheet, new Rectangle(0, 0, m_renderTarget.Width, m_renderTarget.Height), m_color);

            ManagerManager.GraphicsManager.SpriteBatch.End();
            Effect.CurrentTechnique.Passes[0].End();
            Effect.End();

            // Setting target 0 back to the back buffer comes before GetTexture, so the texture
            // read below holds this draw.
            ManagerManager.GameManager.GraphicsDevice.SetRenderTarget(0, null);

            Texture2D texture = m_renderTarget.GetTexture();
            anim.SpriteSheet = texture;
            // Frame size becomes the whole texture, so the animation shows the splashed image as
            // one frame.
            anim.FrameWidth = texture.Width;
            anim.FrameHeight = texture.Height;
            toDraw.CurrentAnimation = anim;
        }
    }
}
