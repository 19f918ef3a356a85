/*
 * Maps a clamped value onto a horizontal position for a marker object across the slider sprite's
 * width. Every setter and each MoveUp or MoveDown step ends in UpdateSlider. UpdateSlider turns
 * the value into a 0-1 fraction of the min-max range and places the marker according to the
 * sprite's alignment. Marker and Sprite must both be assigned before any of these are used,
 * because UpdateSlider reads them without checks.
 */
using Microsoft.Xna.Framework;

using MiveFen.Graphics;
using Microsoft.Xna.Framework.Graphics;

namespace MiveFen.GameObjects.Gui
{
    public class MiveFen_Slider : MiveFen_2D_Object
    {
        private MiveFen_2D_Object m_marker;

        private float m_minValue;
        /// <summary>
        /// Changing a bound does not re-clamp Value; UpdateSlider only clamps the marker fraction,
        /// so the stored value can sit outside a narrowed range.
        /// </summary>
        public float MinValue
        {
            get { return m_minValue; }
            set
            {
                m_minValue = value;
                UpdateSlider();
            }
        }

        private float m_maxValue = 100.0f;
        public float MaxValue
        {
            get { return m_maxValue; }
            set {
                m_maxValue = value;
                UpdateSlider();
            }
        }

        private float m_increment = 1.0f;
        public float Increment
        {
            get { return m_increment; }
            set {
                m_increment = value;
                UpdateSlider();
            }
        }

        private float m_value = 50.0f;
        public float Value
        {
            get { return m_value; }
            set
            {
                //make sure we never go out of bounds
                if (value > m_maxValue)
                    m_value = m_maxValue;
                else if (value < m_minValue)
                    m_value = m_minValue;
                else
                    m_value = value;

                UpdateSlider();
            }
        }

        public MiveFen_2D_Object Marker
        {
            get { return m_marker; }
            set { m_marker = value; }
        }

        private float m_currentSliderPos = .5f;

        public MiveFen_Slider() : base()
        { }

        public override void Init()
        {

        }

        public virtual void MoveUp()
        {
            m_value += m_increment;
            if (m_value > m_maxValue)
                m_value = m_maxValue;
            UpdateSlider();
        }

        public virtual void MoveDown()
        {
            m_value -= m_increment;
            if (m_value < m_minValue)
                m_value = m_minValue;
            UpdateSlider();
        }

        /// <summary>
        /// Example: min 0, max 100, value 25 and a 200-wide sprite give a fraction of 0.25. The
        /// marker x is then 50 for MIDDLE_LEFT, -150 for MIDDLE_RIGHT and -50 for MIDDLE or any
        /// other alignment, which keeps the marker inside the sprite's span relative to its origin.
        /// </summary>
        public virtual void UpdateSlider()
        {
            //find the current percentage of the value
            m_currentSliderPos = (m_value - m_minValue) / (m_maxValue - m_minValue);

            if (m_currentSliderPos > 1.0f)
                m_currentSliderPos = 1.0f;
            else if (m_currentSliderPos < 0.0f)
                m_currentSliderPos = 0.0f;

            //position the slider position according to alignment
            switch (Sprite.Alignment)
            {
                case OriginStates.MIDDLE_LEFT:
                    Marker.Position = new Vector3(Sprite.Width * m_currentSliderPos, 0, 0);
                    break;
                case OriginStates.MIDDLE_RIGHT:
                    Marker.Position = new Vector3(Sprite.Width * m_currentSliderPos - Sprite.Width, 0, 0);
                    break;
                case OriginStates.MIDDLE:
                default:
                    Marker.Position = new Vector3(Sprite.Width * m_currentSliderPos - Sprite.Width * .5f, 0, 0);
                    break;
            }
        }
    }
}
