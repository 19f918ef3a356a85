/*
 * Shows progress as a full-texture sprite drawn over an empty-texture background, with the
 * sprite's visible width set from a fraction between 0 and 1. The sprite is created in OnOpen and
 * destroyed in OnClose, which also resets the fraction to 0. Only horizontal bars are resized.
 */
using Microsoft.Xna.Framework;

using Framework;
using Framework.Gfx;

namespace Framework.Gui
{
    public class CProgressBar: CWindow
    {
        public struct TParams
        {
            public string mWindowName;
            public Rectangle mRect;
            public string mEmptyTexture;
            public string mFullTexture;
            public bool mHorizontal;
            public CScene mScene;
            public int mRenderOrder;
        }

        private TParams mParams;

        private CSprite mSprite;

        private int mSourceWidth;
        private float mPercent;

        public CProgressBar(TParams param)
            :
            base(param.mWindowName, param.mRect, param.mScene, param.mRenderOrder, true)
        {
            mParams = param;
            mSprite = null;
            mPercent = 0;
            // The width before scaling is kept as the source width, and the scaled rectangle gives
            // the width on screen.
            mSourceWidth = mParams.mRect.Width;
            CWindowManager.ScaleWindow(ref mParams.mRect);

            SetBackground(mParams.mEmptyTexture);

            SetCanGetFocus(false);
        }

        protected override void OnOpen()
        {
            mSprite = GetScene().CreateSprite(mParams.mFullTexture, null);
            mSprite.SetPosition(mParams.mRect.X, mParams.mRect.Y, 0);
            AdjustSpriteWidth();
            mSprite.SetDestHeight(mParams.mRect.Height);
            mSprite.SetRenderOrder(mParams.mRenderOrder + 1);            

            SetBackground(mParams.mEmptyTexture);
        }

        protected override void OnClose()
        {
            base.OnClose();
            if (mSprite != null)
                GetScene().DestroySprite(ref mSprite);

            mPercent = 0;
        }

        protected override void OnUpdate(TTime elapsed)
        {
        }

        /// <summary>
        /// Before the bar is opened this only stores the value, and OnOpen applies it through
        /// AdjustSpriteWidth.
        /// </summary>
        public void SetPercentComplete(float percent)
        {
            mPercent = CMathUtils.Clamp(percent, 0, 1);
            AdjustSpriteWidth();
        }

        private void AdjustSpriteWidth()
        {
            if (mParams.mHorizontal && mSprite != null)
            {
                // With source width 200, scaled width 300 and fraction 0.5, the sprite shows 100
                // source pixels stretched to 150. At 0 both widths clamp to 1, so one pixel column
                // still shows.
                int currentWidth = CMathUtils.Clamp(CMathUtils.Floor(mSourceWidth * mPercent), 1, 50000);
                mSprite.SetSourceWidth(currentWidth);

                currentWidth = CMathUtils.Clamp(CMathUtils.Floor(mParams.mRect.Width * mPercent), 1, 50000);
                mSprite.SetDestWidth(currentWidth);
            }
        }

        public override void Hide(bool hide)
        {
            base.Hide(hide);
            if (mSprite != null)
                mSprite.Enable(!hide);
        }
    }
}
