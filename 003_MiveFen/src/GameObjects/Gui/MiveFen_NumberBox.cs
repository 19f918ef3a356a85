using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Globalization;

using MiveFen.Graphics;

namespace MiveFen.GameObjects.Gui
{
    /// <summary>
    /// Text node showing a number in a range, cut to Decimals digits after the separator.
    /// </summary>
    public class MiveFen_NumberBox : MiveFen_TextNode
    {
        private MiveFen_TextNode m_text;

        public float Value
        {
            get { return m_value; }
            // A value out of range is ignored rather than clamped, so an increment that would pass
            // a limit leaves the value unchanged.
            set
            {
                if(value >= m_minValue && value <= m_maxValue)
                {
                    m_value = value;
                }

                UpdateText();
            }
        }

        public float MaxValue
        {
            get { return m_maxValue; }
            set 
            { 
                m_maxValue = value;

                //if the current value is too high then lower it to the max and put it out to the user
                if (m_value > m_maxValue)
                {
                    m_value = m_maxValue;
                    UpdateText();
                }
            }
        }

        private float m_minValue;
        public float MinValue
        {
            get { return m_minValue; }
            set { 
                m_minValue = value;

                //if the current value is too low then raise it to the minimum and put it out to the user.
                if (m_value < m_minValue)
                {
                    m_value = m_minValue;
                    UpdateText();
                }
            }
        }

        public float Increment
        {
            get { return m_increment; }
            set { m_increment = value; }
        }

        public int Decimals
        {
            get { return m_numberDecimals; }
            set
            {
                m_numberDecimals = value;
                UpdateText();
            }
        }

        public override float Depth2D
        {
            get
            {
                return base.Depth2D;
            }
            set
            {
                //set myself first
                base.Depth2D = value;
                //set my text as well
                if (m_text != null)
                    m_text.Depth2D = value;
            }
        }

        float m_value = .5f;
        float m_maxValue = 1f;
        float m_increment = .1f;
        int m_numberDecimals = 2;

        public MiveFen_NumberBox(SpriteFont font) : base(string.Empty, font)
        { }

        public override void Init()
        {
            Sprite = new MiveFen_Sprite(0, 0, 0, 0);
            base.Init();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        /// <summary>
        /// Digits are cut off, not rounded, using the current culture's separator. Example: 0.456
        /// with 2 decimals shows "0.45".
        /// </summary>
        public virtual void UpdateText()
        {
            string val = m_value.ToString();
            string decimalSeparator = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
            if (val.Contains(decimalSeparator))
            {
                int decimalIndex = val.LastIndexOf(decimalSeparator);
                int cutIndex = m_numberDecimals > 0 ? decimalIndex + decimalSeparator.Length + m_numberDecimals : decimalIndex;
                // No cut is needed when the string already has no more digits than requested.
                if (cutIndex >= val.Length)
                    //no need to modify since what he wants to show already matches the number
                    Text = m_value.ToString();
                else
                    Text = m_value.ToString().Remove(cutIndex);
            }
            else
                Text = val;
        }

        public virtual void IncrementValue()
        {
            Value += m_increment;
        }

        public virtual void DecrementValue()
        {
            Value -= m_increment;
        }
    }
}
