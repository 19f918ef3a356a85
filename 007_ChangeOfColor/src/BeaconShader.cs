/*
 * Draws a time-animated full-screen effect: each Draw copies the current back buffer into a
 * texture and redraws that copy through the BeaconEffect shader, fed with a position, a radius and
 * a time value. Init must run before Draw, because it creates the texture and loads the effect.
 * Update moves the time value back and forth between 0 and about 160.
 */
using MiveFen.Graphics;
using MiveFen;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace ChangeOfColor
{
    public class BeaconShader : MiveFen_2DShader
    {
        public Vector2 Position
        {
            get { return m_position; }
            set { m_position = value; }
        } Vector2 m_position = Vector2.Zero;

        public float Radius
        {
            get { return m_radius; }
            set { m_radius = value; }
        } float m_radius = 10;

        /// <summary>
        /// Holds the copy of the back buffer that Draw resolves into; it stays null until Init
        /// runs.
        /// </summary>
        ResolveTexture2D m_resolveTexture = null;

        public override void Init()
        {
            // The texture takes the back buffer's width, height and format, so the resolved copy
            // covers the whole screen.
            m_resolveTexture = new ResolveTexture2D(ManagerManager.GameManager.GraphicsDevice, ManagerManager.GameManager.GraphicsDevice.PresentationParameters.BackBufferWidth,
                             ManagerManager.GameManager.GraphicsDevice.PresentationParameters.BackBufferHeight, 1,
                             ManagerManager.GameManager.GraphicsDevice.PresentationParameters.BackBufferFormat);

            Effect =
                (ManagerManager.ContentManager.GetContentManagerWithKey("Content")
                    .Load<Effect>("Effects/BeaconEffect"));
            
        }

        bool m_goingUp = true;
        double m_time = 0;

        /// <summary>
        /// The passed sprite's own texture is not drawn; only its blend mode and colour are used,
        /// and they are applied to the resolved screen image.
        /// </summary>
        public override void Draw(MiveFen_Sprite toDraw)
        {

            ManagerManager.GameManager.GraphicsDevice.ResolveBackBuffer(m_resolveTexture);

            // Immediate mode sends each sprite as soon as it is drawn, so the draw below runs
            // while the effect pass begun after this call is active.
            ManagerManager.GraphicsManager.SpriteBatch.Begin(toDraw.BlendMode, SpriteSortMode.Immediate, SaveStateMode.None); //Standard 2DDraw

            Effect.Parameters["Position"].SetValue(m_position);
            Effect.Parameters["Radius"].SetValue(m_radius);
            // The shader receives the ping-pong time, converted from double to float.
            Effect.Parameters["Time"].SetValue((float)m_time);

            Effect.Begin();
            Effect.CurrentTechnique.Passes[0].Begin();

            ManagerManager.GraphicsManager.SpriteBatch.Draw(m_resolveTexture, Vector2.Zero, toDraw.Color);
            
            // The batch ends before the pass ends, so the effect is still active for anything the
            // batch draws at End.
            ManagerManager.GraphicsManager.SpriteBatch.End(); //End

            Effect.CurrentTechnique.Passes[0].End();// Stop the effect pass.
            Effect.End();

            
        }

        /// <summary>
        /// Moves m_time up or down at three units per second of game time. At 60 frames per second
        /// each frame adds 1/60 × 3 = 0.05, so a climb from 0 to 160 takes about 53 seconds.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (m_goingUp)
            {
                m_time += (gameTime.ElapsedGameTime.TotalSeconds * 3);
                // The direction flips only after the value has passed the bound, so m_time can end
                // a little above 160 or a little below 0 before it turns.
                if (m_time > 160)
                    m_goingUp = false;
            }
            else
            {
                m_time -= (gameTime.ElapsedGameTime.TotalSeconds * 3);
                if (m_time < 0)
                    m_goingUp = true;
            }

            base.Update(gameTime);
        }
    }
}
