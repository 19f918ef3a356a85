/*
 * Fades a sprite in and out on a loop: Update moves a seconds counter up to Intervall and back
 * down to zero, and sets the sprite's alpha from the counter's share of Intervall.
 */
using Microsoft.Xna.Framework;
using MiveFen.GameObjects;
using MiveFen.Graphics;

namespace ChangeOfColor
{
    public class BlinkingGraphics : MiveFen_2D_Object
    {
        #region VARIABLES
        private bool m_goingUp = true;
        private double m_intervall = 1.0;
        private double m_counter = 0;
        #endregion

        #region PROPERTIES
        public double Intervall
        {
            get { return m_intervall; }
            set { m_intervall = value; }
        }
        #endregion

        #region CONSTRUCTOR
        public BlinkingGraphics(string content, string graphics)
        {
            // This constructor builds a 30 by 30 sprite with one "BASE" animation and starts it
            // fully transparent; the other constructor leaves the sprite to the base constructor.
            Sprite = new MiveFen_Sprite(0, 0, 30, 30);

            Animation anim = new Animation();
            anim.SetupAnimation(content,
                graphics);
            Sprite.AddAnimation("BASE", anim);
            Sprite.ChangeAnimation("BASE");
            Sprite.Alpha = 0;

        }
        public BlinkingGraphics(string content, string asset, int width, int height)
            : base(content, asset, width, height) { }
        #endregion

        #region PUBLIC
        public override void Update(GameTime gameTime)
        {
            if (m_goingUp)
            {
                m_counter += gameTime.ElapsedGameTime.TotalSeconds;
                if (m_counter > m_intervall)
                {
                    // Clamping removes overshoot, so 1.02 seconds with Intervall 1.0 becomes 1.0
                    // and the alpha peaks at exactly 255.
                    m_counter = m_intervall;
                    m_goingUp = false;
                }

            }
            else
            {
                m_counter -= gameTime.ElapsedGameTime.TotalSeconds;
                if (m_counter < 0)
                {
                    m_counter = 0;
                    m_goingUp = true;
                }
            }
            // Example: Intervall 1.0 and counter 0.5 give 0.5 × 255 = 127.5, which the byte cast
            // truncates to 127.
            Sprite.Alpha = (byte)((m_counter / m_intervall) * 255.0);
            base.Update(gameTime);
        }
        #endregion
    }
}
