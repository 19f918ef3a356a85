using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Framework.Gfx;

namespace Framework.Gui
{
    // Spinner gui control allows the user to change a value within predefined limits with single input
    // of either left or right axis. It could be used to alter player characteristics, system configuration
    // as well as allows changes to other scene parameters.
    //
    // Spinner can be constructed via TParams interface. It is recommended to construct spinner only inside 
    // CreateWindows() method.
    //
    // Call to ChangeValueCallback method can be certified via SetChangeValueCallback.

    public class CSpinner : CWindow
    {
        // Types

        public struct TParams
        {
            // Public

            public string mWindowName;
            public Rectangle mRect;
            public string mBackgroundTextureName;
            public string mFontName;
            public string[] mTextLabels;
            public CScene mScene;
            public int mDefaultValue;
            public int mRenderOrder;
            public TColor mColor;
        }

        public delegate void ChangeValueCallback(int value);

        public CSpinner(TParams param)
            : base(param.mWindowName, param.mRect, param.mScene, param.mRenderOrder, false)
        {
            // save params
            mParams = param;

            // init members
            mTextSprite = null;
            mMinValue = 0;
            // The value is an index into the labels, so an empty label array leaves max at -1 and
            // OnOpen will fail.
            mMaxValue = param.mTextLabels.Length - 1;
            mValue = CMathUtils.Clamp(param.mDefaultValue, 0, mMaxValue);
            mCallback = null;

            // set texture
            SetBackground(mParams.mBackgroundTextureName);

            // allow window to receive focus
            SetCanGetFocus(true);
        }

        public void SetChangeValueCallback(ChangeValueCallback cb)
        {
            mCallback = cb;
        }

        protected override void OnOpen()
        {
            // create text sprite
            mTextSprite = GetScene().CreateTextSprite(mParams.mFontName, mParams.mTextLabels[mValue], true);

            // set position, size and render order
            mTextSprite.SetPosition(mParams.mRect.X, mParams.mRect.Y, 0.0f);
            mTextSprite.SetDestWidth(mParams.mRect.Width);
            mTextSprite.SetDestHeight(mParams.mRect.Height);
            mTextSprite.SetRenderOrder(mParams.mRenderOrder + 1);
            mTextSprite.SetColor(mParams.mColor);

            // update old texture in transition state (if exists)
            SetBackground(mParams.mBackgroundTextureName);

            // inform client
            if (mCallback != null)
                mCallback(mValue);
        }

        protected override void OnClose()
        {
            base.OnClose();
            // destroy text sprite
            if (mTextSprite != null)
                GetScene().DestroySprite(ref mTextSprite);
        }

        protected override void OnUpdate(TTime elapsed)
        {
        }

        public override void OnAccept()
        {
            base.OnAccept();
            // Accept steps the value forward like a right press.
            OnSelectRight();
        }

        public override void OnCancel()
        {
            base.OnCancel();
        }

        public override void OnSelectLeft()
        {
            base.OnSelectLeft();

            // decrease value
            int oldvalue = mValue;
            // Stepping below the minimum wraps to the maximum.
            mValue = mValue > mMinValue ? mValue - 1 : mMaxValue;
            if (oldvalue != mValue)
            {
                // Left and right presses assume the control is open, since the sprite is null
                // before OnOpen.
                mTextSprite.SetText(mParams.mTextLabels[mValue]);
                if (mCallback != null)
                    mCallback(mValue);
            }
        }

        public override void OnSelectRight()
        {
            base.OnSelectRight();

            // increase value
            int oldvalue = mValue;
            // Stepping past the maximum wraps to 0 and is then clamped up to the minimum, so with
            // min 2 and max 4, 4 goes to 2.
            mValue = (mValue + 1) % (mMaxValue + 1);
            mValue = CMathUtils.Clamp(mValue, mMinValue, mMaxValue);
            if (oldvalue != mValue)
            {
                mTextSprite.SetText(mParams.mTextLabels[mValue]);
                if (mCallback != null)
                    mCallback(mValue);
            }
        }

        // Returns current value.
        public int GetValue()
        {
            return mValue;
        }

        // Returns string associated with current value.
        public string GetValueLabel()
        {
            return mParams.mTextLabels[mValue];
        }

        // Sets minimum value of the spinner. All conditions to put index in range are enforced automatically.
        public void SetMinValue(int val)
        {
            mMinValue = CMathUtils.Clamp(val, 0, mParams.mTextLabels.Length - 1);
            // Min is not checked against max, so a min above max leaves the range inverted.
            mValue = CMathUtils.Clamp(mValue, mMinValue, mMaxValue);
        }

        // Sets maximum value of the spinner. All conditions to put index in range are enforced automatically.
        public void SetMaxValue(int maxValue)
        {
            mMaxValue = CMathUtils.Clamp(maxValue, 0, mParams.mTextLabels.Length - 1);
            mValue = CMathUtils.Clamp(mValue, mMinValue, mMaxValue);
        }

        // Sets current value of spinner. All conditions to put index in range are enforced automatically.
        public void SetValue(int value)
        {
            // Unlike the arrow presses, SetValue never calls the change callback.
            mValue = CMathUtils.Clamp(value, mMinValue, mMaxValue);
            if (mTextSprite != null)
            {
                mTextSprite.SetText(mParams.mTextLabels[mValue]);
            }
        }

        // Tries to find string in its data, if found sets the spinner to that value, otherwise no changes
        public void SetValue(string label)
        {
            for (int i = 0; i < mParams.mTextLabels.Length; i++)
            {
                if (mParams.mTextLabels[i] == label)
                {
                    SetValue(i);
                    return;
                }
            }
        }

        public override void Hide(bool hide)
        {
            base.Hide(hide);

            if (mTextSprite != null)
            {
                mTextSprite.Enable(!hide);
            }
        }

        ///////////////
        // variables

        private TParams mParams;
        private CSprite mTextSprite;
        private int mValue;
        private int mMinValue;
        private int mMaxValue;
        ChangeValueCallback mCallback;

    }//class CSpinner

}//namespace Framework.Gui
