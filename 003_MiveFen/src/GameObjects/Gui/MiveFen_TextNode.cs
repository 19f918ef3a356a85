/*
 * Draws a string with a SpriteFont and keeps it within an optional maximum width and height.
 * Whenever Text is set while a font is present, and on every Update, CheckSize measures the
 * string. If a limit is exceeded, it shrinks the horizontal or vertical scale or wraps the text at
 * spaces, and it recomputes the draw origin from the alignment. DrawSprite draws the text in its
 * own SpriteBatch Begin/End, at the position, scale and rotation taken from the global matrix. A
 * limit of zero means no limit on that axis.
 */
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using MiveFen.Graphics;

namespace MiveFen.GameObjects.Gui
{
    public class MiveFen_TextNode : MiveFen_2D_Object
    {
        private string m_text = string.Empty;

        public string Text
        {
            get { return m_text; }
            set {
                m_text = value;
                if (m_font != null)
                    CheckSize();
            }
        }

        private SpriteFont m_font;
        public SpriteFont Font
        {
            get { return m_font; }
            set { m_font = value; }
        }

        private int m_maxWidth;
        public int MaxWidth
        {
            get { return m_maxWidth; }
            set { m_maxWidth = value; }
        }

        private int m_maxHeight;
        public int MaxHeight
        {
            get { return m_maxHeight; }
            set { m_maxHeight = value; }
        }

        private Color m_color = Color.White;
        public Color Color
        {
            get { return m_color; }
            set { m_color = value; }
        }

        private Vector2 m_origin = Vector2.Zero;

        private OriginStates m_originState = OriginStates.MIDDLE;
        public OriginStates Alignment
        {
            get { return m_originState; }
            set { m_originState = value; }
        }

        /// <summary>
        /// SCALE shrinks the horizontal scale to fit. NEWLINE wraps at spaces and switches itself
        /// to SCALE when the text has no space to break at.
        /// </summary>
        private IfToWideAction m_toWideAction = IfToWideAction.SCALE;
        public IfToWideAction ToWideAction
        {
            get { return m_toWideAction; }
            set { m_toWideAction = value; }
        }

        /// <summary>
        /// Reads Font directly, so Font must be set before this is used.
        /// </summary>
        public float Width
        {
            get
            {
                return m_font.MeasureString(m_text).X;
            }
        }

        public float Height
        {
            get
            {
                return m_font.MeasureString(m_text).Y;
            }
        }

        public MiveFen_TextNode() : base()
        { }

        /// <summary>
        /// Text is assigned before Font, so the size check in the Text setter is skipped here and
        /// first runs on Update.
        /// </summary>
        public MiveFen_TextNode(string text, SpriteFont font)
            : base ()
        {
            Text = text;
            Font = font;
        }

        public MiveFen_TextNode(string text, string content, string font) : base()
        {
            Text = text;
            Font = ManagerManager.ContentManager.GetContentManagerWithKey(content).Load<SpriteFont>(font);
        }

        public MiveFen_TextNode(string text, SpriteFont font, int maxWidth, int maxHeight) : base()
        {
            Text = text;
            Font = font;
            // Negative limits are clamped to 0, which CheckSize treats as no limit.
            MaxWidth = (int)MathHelper.Max((float)maxWidth, 0);
            MaxHeight = (int)MathHelper.Max((float)maxHeight, 0);
        }

        public MiveFen_TextNode(string text, string content, string font, int maxWidth) : this(text, content, font, maxWidth, 0)
        { }

        public MiveFen_TextNode(string text, string content, string font, int maxWidth, int maxHeight) : base()
        {
            Text = text;
            Font = ManagerManager.ContentManager.GetContentManagerWithKey(content).Load<SpriteFont>(font);
            MaxWidth = (int)MathHelper.Max((float)maxWidth, 0);
            MaxHeight = (int)MathHelper.Max((float)maxHeight, 0);
        }

        public override void Update(GameTime gameTime)
        {
            if (m_font != null)
                CheckSize();
            base.Update(gameTime);
        }

        /// <summary>
        /// The scaled size is truncated to int before the comparison. For example, text measured
        /// 200 wide at Scale.X 1 against MaxWidth 150 exceeds the limit, and SCALE then sets
        /// Scale.X to 150/200 = 0.75. A scaled width of 150.9 truncates to 150 and counts as
        /// fitting.
        /// </summary>
        public virtual void CheckSize()
        {
            //check if the object is too big. It is either too wide, or too high or both
            Vector2 actualSize = m_font.MeasureString(m_text);

            if (MaxWidth != 0 && (int)(actualSize.X * Scale.X) > m_maxWidth)
                ToWide(actualSize.X);             

            if (MaxHeight != 0 && (int)(actualSize.Y * Scale.Y) > m_maxHeight)
                ToHigh(actualSize.Y);

            // The origin uses the unscaled size because DrawString applies the origin before
            // scaling.
            m_origin = AlignOrigin(m_originState, actualSize);
        }

        public override void DrawSprite()
        {
            // Begin and End run on every call, even when nothing is drawn, and there is no
            // camera-view check as in the base DrawSprite.
            ManagerManager.GraphicsManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
            if (m_font != null && m_text != string.Empty && ShouldDraw)
            {
                Vector3 pos, scale;
                Quaternion rot;

                GlobalMatrix.Decompose(out scale, out rot, out pos);

                ManagerManager.GraphicsManager.SpriteBatch.DrawString(m_font, m_text, new Vector2(pos.X, pos.Y), m_color, Rotation2D, m_origin, new Vector2(scale.X, scale.Y), SpriteEffects.None, Depth2D);
            }
            ManagerManager.GraphicsManager.SpriteBatch.End();
        }

        public virtual void ToWide(float actualWidth)
        {
            //handle the action set for this object
            switch (m_toWideAction)
            {
                case IfToWideAction.NEWLINE:
                    // Setting Text re-runs CheckSize through the setter, so the wrapped text is
                    // measured again straight away.
                    if (Text.Contains(' '))
                        Text = BreakTextIntoLines(Text);
                    else                   //failsafe to avoid endless loop. Use scaling instead
                        ToWideAction = IfToWideAction.SCALE;
                    break;
                case IfToWideAction.SCALE:
                    // The int MaxWidth divided by the float width gives a float ratio, e.g. 150 /
                    // 200 = 0.75.
                    float newScale = m_maxWidth / actualWidth;
                    Scale = new Vector3(newScale, Scale.Y, Scale.Z);
                    break;
            }           
        }

        public virtual void ToHigh(float actualHeight)
        {
            float newScale = m_maxHeight / actualHeight;
            Scale = new Vector3(Scale.X, newScale, Scale.Z);
        }

        /// <summary>
        /// Any value not matched by a case returns Vector2.Zero, the same as TOP_LEFT.
        /// </summary>
        public Vector2 AlignOrigin(OriginStates originState, Vector2 size)
        {
            //Create the origins according to the origin state
            switch (originState)
            {
                case OriginStates.TOP_LEFT:
                    return Vector2.Zero;
                case OriginStates.TOP_MIDDLE:
                    return new Vector2(size.X * 0.5f, 0);
                case OriginStates.TOP_RIGHT:
                    return new Vector2(size.X, 0);
                case OriginStates.MIDDLE_LEFT:
                    return new Vector2(0, size.Y * 0.5f);
                case OriginStates.MIDDLE:
                    return new Vector2(size.X * 0.5f, size.Y * 0.5f);
                case OriginStates.MIDDLE_RIGHT:
                    return new Vector2(size.X, size.Y * 0.5f);
                case OriginStates.BOTTOM_LEFT:
                    return new Vector2(0, size.Y);
                case OriginStates.BOTTOM_MIDDLE:
                    return new Vector2(size.X * 0.5f, size.Y);
                case OriginStates.BOTTOM_RIGHT:
                    return new Vector2(size.X, size.Y);
            }

            return Vector2.Zero;
        }

        /// <summary>
        /// Built from the local Position and the unscaled measured size, then shifted by the
        /// origin. Text 100x20 at (50,50) with MIDDLE alignment has origin (50,10), which gives the
        /// rectangle (0,40,100,20).
        /// </summary>
        public override Rectangle GetHitBox()
        {
            Vector2 size = m_font.MeasureString(Text);
            var rect = new Rectangle((int)Position.X, (int)Position.Y, (int)size.X, (int)size.Y);
            rect.Offset(new Point(-(int)m_origin.X, -(int)m_origin.Y));
            return rect;
        }

        /* If there's a space char then we can use this function to break it down into line by line text
        * to better fit in the max width of the textbox */
        public virtual string BreakTextIntoLines(string text)
        {
            // Example: with a limit that fits "aa bb" but not "aa bb cc", the loop trims to "aa
            // bb" with lastIndex 5. The rest, "cc", is wrapped recursively, and the result is "aa
            // bb\r\ncc".
            Vector2 size = m_font.MeasureString(text);
            // This check also ends the recursion: once the remainder fits or has no spaces, it is
            // returned unchanged.
            if (size.X <= m_maxWidth || !text.Contains(' '))
                return text;

            string newText = text;
            int lastIndex = -1;
            // Drops words from the end until the text fits or one word is left; a single word
            // wider than the limit stays on its own line unchanged.
            while (m_font.MeasureString(newText).X > m_maxWidth && newText.Contains(' '))
            {
                lastIndex = newText.LastIndexOf(' ');
                newText = newText.Remove(lastIndex, newText.Length - lastIndex);
            }

            //now that we have a string that fits in the bounds, take the rest of the string and recursively do this function
            string lastText = text.Substring(lastIndex + 1);
            newText += "\r\n" + BreakTextIntoLines(lastText);
            
            return newText;
        }

    }
}
