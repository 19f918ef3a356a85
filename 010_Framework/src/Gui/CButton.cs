/*
 * A focusable GUI window that shows a background texture and a text label, and switches to a
 * second texture and color while it has focus. The text sprite exists only between OnOpen and
 * OnClose, so each method that touches it checks for null. Label and color changes are also stored
 * in the parameters, so the next OnOpen uses them.
 */
using Microsoft.Xna.Framework;

using Framework;
using Framework.Gfx;

namespace Framework.Gui
{
    public class CButton : CWindow
    {
        /// <summary>
        /// mRenderOrder is the background's order, and the label is drawn one above it.
        /// </summary>
        public struct TParams
        {
            public string mWindowName;
            public Rectangle mRect;
            public string mBackgroundTextureName;
            public string mSelectedBackgroundTextureName;
            public string mFontName;
            public string mTextLabel;
            public bool mCenterText;
            public TColor mColor;
            public TColor mSelectedColor;
            public CScene mScene;
            public int mRenderOrder;
        }

        private TParams mParams;

        private CSprite mTextSprite;


        public CButton( TParams param )
            :
            base(param.mWindowName, param.mRect, param.mScene, param.mRenderOrder, true)
        {
            mParams = param;
            mTextSprite = null;

            // Only this stored copy of the rectangle is scaled, because the base window received
            // param.mRect before scaling. The text sprite is placed from the scaled copy.
            CWindowManager.ScaleWindow(ref mParams.mRect);

            SetBackground(mParams.mBackgroundTextureName);
            SetCanGetFocus(true);
        }

        internal TParams GetParams()
        {
            return mParams;
        }

        protected override void OnOpen()
        {
            // The label always starts in the unfocused color with the normal background.
            mTextSprite = GetScene().CreateTextSprite(mParams.mFontName, mParams.mTextLabel, mParams.mCenterText);
            mTextSprite.SetPosition(mParams.mRect.X, mParams.mRect.Y, 0);
            mTextSprite.SetDestWidth(mParams.mRect.Width);
            mTextSprite.SetDestHeight(mParams.mRect.Height);
            mTextSprite.SetRenderOrder(mParams.mRenderOrder + 1);
            mTextSprite.SetColor(mParams.mColor);

            SetBackground(mParams.mBackgroundTextureName);
        }

        protected override void OnClose()
        {
            base.OnClose();
            // The sprite is created by OnOpen, so it is null if the button closes without having
            // been opened.
            if (mTextSprite != null)
                GetScene().DestroySprite(ref mTextSprite);
        }

        protected override void OnUpdate(TTime elapsed)
        {
        }

        protected override void OnGainFocus()
        {
            base.OnGainFocus();
            SetBackground(mParams.mSelectedBackgroundTextureName);
            if (mTextSprite != null)
                mTextSprite.SetColor(mParams.mSelectedColor);
        }

        protected override void OnLoseFocus()
        {
            base.OnLoseFocus();
            SetBackground(mParams.mBackgroundTextureName);
            if (mTextSprite != null)
                mTextSprite.SetColor(mParams.mColor);
        }

        public override void OnAccept()
        {
            base.OnAccept();
        }

        public override void OnCancel()
        {
            base.OnCancel();
        }

        public override void OnSelectLeft()
        {
            base.OnSelectLeft();
        }

        public override void OnSelectRight()
        {
            base.OnSelectRight();
        }

        public override void Hide(bool hide)
        {
            base.Hide(hide);
            if (mTextSprite != null)
                mTextSprite.Enable(!hide);
        }

        public string GetText()
        {
            return mParams.mTextLabel;
        }

        public void ChangeText(string text)
        {
            // The text is stored even while the button is closed, so it shows when the button is
            // next opened.
            mParams.mTextLabel = text;
            if (mTextSprite != null)
                mTextSprite.SetText(text);
        }

        public TColor GetColor()
        {
            return mParams.mColor;
        }

        public void ChangeColor(TColor col)
        {
            mParams.mColor = col;
            if (mTextSprite != null)
                mTextSprite.SetColor(col);
        }
    }
}
