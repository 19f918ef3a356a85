/*
 * Counts frames in one-second windows from the elapsed times passed to Update. It keeps the latest
 * count plus the best and worst counts, and can show them in a text sprite on a scene.
 */
using System.Linq;

using Framework;

namespace Framework.Gfx
{
    internal class CFrameRateCounter
    {
        private TTime mAccumTime;
        private int mFrameCount;
        private int mCurrentFps;
        private int mBestFps;
        private int mWorstFps;

        private CSprite mSprite;
        private int mUpdateCount;


        internal CFrameRateCounter()
        {
            Reset();
            mSprite = null;
        }

        internal void Update(TTime elapsed)
        {
            mAccumTime += elapsed;
            mFrameCount++;
            // Subtracting one second instead of zeroing keeps the excess, so 1.016 s leaves 16 ms
            // toward the next window.
            if (mAccumTime.ToIntSeconds() >= 1)
            {
                mUpdateCount++;
                mAccumTime -= new TTime(1000);
                mCurrentFps = mFrameCount;
                mFrameCount = 0;
                // The first two windows after a reset do not count toward best or worst, and the
                // sprite text is first set on the third window.
                if (mUpdateCount > 2)
                {
                    mBestFps = CMathUtils.Max(mBestFps, mCurrentFps);
                    mWorstFps = CMathUtils.Min(mWorstFps, mCurrentFps);

                    if (mSprite != null)
                        mSprite.SetText(GetString());
                }
            }
        }

        internal void Reset()
        {
            mAccumTime = new TTime();
            mFrameCount = 0;
            mCurrentFps = 0;
            mBestFps = 0;
            // Worst starts at 1000, so the first counted window replaces it.
            mWorstFps = 1000;
            mUpdateCount = 0;
        }

        internal int GetCurrentFps()
        {
            return mCurrentFps;
        }

        internal int GetBestFps()
        {
            return mBestFps;
        }

        internal int GetWorstFps()
        {
            return mWorstFps;
        }

        private string GetString()
        {
            return string.Format(" Fps:{0,3:D} (best:{1,3:D}, worst:{2,3:D})", mCurrentFps, mBestFps, mWorstFps);
        }

        /// <summary>
        /// Reset leaves the sprite alone, so the display keeps its last text until the third window
        /// after a reset.
        /// </summary>
        internal void EnableDisplay(CScene scene, string fontName, TVector3 pos)
        {
            mSprite = scene.CreateTextSprite(fontName, "", false);
            mSprite.SetPosition(pos);
            mSprite.SetRenderOrder(1000);
        }

        internal void DisableDisplay(CScene scene)
        {
            scene.DestroySprite(ref mSprite);
        }
    }

}
