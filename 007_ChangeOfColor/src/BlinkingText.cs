/*
 * A text node whose alpha pulses. Each Update moves a counter up or down by the elapsed seconds
 * between 0 and Intervall, and reverses direction at each end. It then writes counter / Intervall,
 * scaled to 0–255, into the alpha of Color before the base update runs. One full blink cycle
 * therefore takes twice Intervall.
 */
using MiveFen.GameObjects.Gui;
using MiveFen.GameObjects;
using MiveFen.Graphics;
using MiveFen;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Controllers;
using FarseerGames.FarseerPhysics.Mathematics;
using FarseerGames.FarseerPhysics.Factories;

namespace ChangeOfColor
{
    public class BlinkingText : MiveFen_TextNode
    {
        #region member variables
        /// <summary>
        /// Seconds for one fade in either direction; it must be positive because Update divides the
        /// counter by it.
        /// </summary>
        private double m_intervall = 1;
        /// <summary>
        /// Position within the current fade, held between 0 and Intervall by the clamps in Update.
        /// </summary>
        private double m_counter;
        private byte m_alpha;
        /// <summary>
        /// Starts false, so the first Update pushes the counter below 0, clamps it there and turns
        /// to fading in: the text starts transparent.
        /// </summary>
        private bool m_fadeIn;
        #endregion
        #region properties

        public double Intervall
        {
            get { return m_intervall; }
            set { m_intervall = value; }
        }

        /// <summary>
        /// Writable so callers can jump to a point in the fade; Update expects a value between 0
        /// and Intervall.
        /// </summary>
        public double Counter
        {
            get { return m_counter; }
            set { m_counter = value; }
        }
        #endregion

        #region Methods
        public BlinkingText() : base() { }
        public BlinkingText(string text, SpriteFont font) : base(text, font) { }
        public BlinkingText(string text, SpriteFont font, int maxWidth, int maxHeight) : base(text, font, maxWidth, maxHeight) { }

        public override void Update(GameTime gameTime)
        {
            if(m_fadeIn)
            {
                m_counter += gameTime.ElapsedGameTime.TotalSeconds;
                if (m_counter > m_intervall)
                {
                    m_fadeIn = false;
                    m_counter = m_intervall;
                }
            }
            else
            {
                m_counter -= gameTime.ElapsedGameTime.TotalSeconds;
                if (m_counter < 0)
                {
                    m_counter = 0;
                    m_fadeIn = true;
                }
                   
            }

            // Example: Intervall 1 and counter 0.5 give 0.5 * 255 = 127.5, which the cast
            // truncates to 127.
            m_alpha = (byte)(m_counter / m_intervall * 255);
            // Color is a struct returned by a property, so it is copied, changed and assigned
            // back; setting A directly on the property would not compile.
            Color tempColor = this.Color;
            tempColor.A = m_alpha;
            this.Color = tempColor;

            
            // update base
            base.Update(gameTime);
        }
        #endregion
    }
}
