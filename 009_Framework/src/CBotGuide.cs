/*
 * Steers a bot along a Bezier spline. Advance adds distance, and UpdatePosition gets the point and
 * normal at the current section and distance, then pushes the point sideways along the normal by a
 * lane value times mLaneWidth. The lane value comes from the mode in mLane and the current
 * section's info in the track guide. A lane change is a linear blend from mSourceLane to mDestLane
 * over mLaneChangeDuration. SetLane, ChangeLane, or a new target lane in the next section start
 * that blend.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

using Framework;
using Framework.Gfx;
using Framework.Gui;

public class CBotGuide
{
	/// <summary>
	/// BEST and OVERTAKING take their lane from the current section's info; CURRENT keeps the
	/// nearest whole lane and never looks it up.
	/// </summary>
	public enum ELane
	{
		BEST = 0,
		OVERTAKING,
		CURRENT,
	}
	
	private CTrackGuide			mTrackGuide;
	private CBezierSpline		mSpline;
	private int					mCurrentSection;
	private int					mNextSection;
	
	private float				mSplineDistance;
	
	private float				mLaneWidth;
	
	private float				mSourceLane;
	private int					mDestLane;
	private float				mInterpLane;
	private bool				mChangingLane;
	
	private ELane				mLane;
	private TVector3			mPosition;
	
	//debug:
	private CModel				mModel;
	
	private TTime				mLaneChangeTime;
	private TTime				mLaneChangeDuration;

	public CBotGuide(CTrackGuide trackGuide, CBezierSpline spline, int startSection, float startDistance, float laneWidth, int startLane, float floorHeight)
	{
		mTrackGuide = trackGuide;
		mSpline = spline;
		mCurrentSection = startSection;
		// Wraps past the last section, e.g. with 10 sections, section 9 is followed by 0.
		mNextSection = (mCurrentSection + 1) % mSpline.GetSectionCount();
		mSplineDistance = startDistance;
		mLaneWidth = laneWidth;
		mSourceLane = startLane;
		mDestLane = startLane;
		mInterpLane = startLane;
		mChangingLane = false;
		mLaneChangeTime = new TTime();
		mLaneChangeDuration = new TTime(1000);
		mLane = ELane.CURRENT;
		UpdatePosition(new TTime(), floorHeight);
	}
	
	public void Release()
	{
		if (mModel != null)
		{
			CEngine.GetScene((int)ESceneId.MAIN).DestroyModel(ref mModel);
		}
	}
	
	public bool IsChangingLane()
	{
		return mChangingLane;
	}
	
	public TTime GetLaneChangeDuration()
	{
		return mLaneChangeDuration;
	}
	
	public void SetLane(ELane lane)
	{
		if (lane != mLane)
		{
			if (lane == ELane.CURRENT) {
				// Starts from the present lateral spot and settles on the nearest whole lane, e.g.
				// 1.4 rounds to lane 1, so the bot does not jump.
				mSourceLane = mInterpLane;
				mDestLane = CMathUtils.Round(mSourceLane);
			} else {
				mSourceLane = mInterpLane;
				UpdateDestLane(lane);
			}
			mChangingLane = true;
			mLaneChangeTime.Clear();
			mLane = lane;
		}
	}
	
	public void ChangeLane()
	{
		switch (mLane) {
			case ELane.BEST:
				mLane = ELane.OVERTAKING;
				mChangingLane = true;
				break;
			case ELane.OVERTAKING:
				mLane = ELane.BEST;
				mChangingLane = true;
				break;
			case ELane.CURRENT:
				// Picks whichever of best or overtaking the bot is not already in. The target
				// lane is then taken from the chosen mode below.
				if (CMathUtils.Round(mSourceLane) == mTrackGuide.GetSectionInfo(mCurrentSection).mBestLane) {
					mLane = ELane.OVERTAKING;
				} else {
					mLane = ELane.BEST;
				}
				mChangingLane = true;
				break;
		}
		// Taking the source from the interpolated lane lets a change begun mid-blend continue from
		// where the bot is.
		mSourceLane = mInterpLane;
		UpdateDestLane(mLane);
		mLaneChangeTime.Clear();
	}
	
	/// <summary>
	/// Returns true only when the target lane moved; for CURRENT no case matches, so mDestLane
	/// stays and the result is false.
	/// </summary>
	private bool UpdateDestLane(ELane lane)
	{
		int oldValue = mDestLane;
		switch(lane)
		{
			case ELane.BEST:
				mDestLane = mTrackGuide.GetSectionInfo(mCurrentSection).mBestLane;
				break;
			case ELane.OVERTAKING:
				mDestLane = mTrackGuide.GetSectionInfo(mCurrentSection).mOvertakingLane;
				break;
		}
		return oldValue != mDestLane;
	}
	
	private void UpdatePosition(TTime elapsed, float floorHeight)
	{
		TVector3 derivative, normal;

		// Section and distance go by ref, so GetPoint can rewrite them, which is how the bot
		// passes from one section to the next.
		mSpline.GetPoint(ref mCurrentSection, ref mSplineDistance, out mPosition, out derivative, out normal);
		mNextSection = (mCurrentSection + 1) % mSpline.GetSectionCount();
		
		// Outside a blend the bot sits exactly on its target lane; only a running blend overwrites
		// this.
		mInterpLane = mDestLane;

		if (mChangingLane)
		{
			mLaneChangeTime += elapsed;
			if (mLaneChangeTime < mLaneChangeDuration)
			{
				// E.g. 250 of 1000 elapsed while going from lane 0 to lane 2 gives t = 0.25 and
				// lane 0.5.
				float t = mLaneChangeTime.ToFloatSeconds() / mLaneChangeDuration.ToFloatSeconds();
				mInterpLane = CMathUtils.Lerp(mSourceLane, (float)mDestLane, t);
			}
			else
			{
				// Once the blend is done, the target becomes the new source and the timer restarts
				// for the next change.
				mSourceLane = mDestLane;
				mChangingLane = false;
				mLaneChangeTime.Clear();
			}
		}
		else if (UpdateDestLane(mLane))
		{
			// When not blending, the mode's lane is re-read for the current section; if it
			// differs, a blend starts from the current lateral position.
			mChangingLane = true;
			mSourceLane = mInterpLane;
		}

	    mPosition += normal * mInterpLane * mLaneWidth;	    
	}
	
	public TVector3 GetPosition()
	{
		return mPosition;
	}

	public void Advance(TTime elapsed, float distance, float floorHeight)
	{
		mSplineDistance += distance;
		UpdatePosition(elapsed, floorHeight);
	}
	
	public int GetCurrentSection()
	{
		return mCurrentSection;
	}
	
	public float GetRecommendedSpeed()
	{
		return mTrackGuide.GetSectionInfo(mCurrentSection).mMaxSpeed;
	}
	
	public int GetRecommendedGear()
	{
		return mTrackGuide.GetSectionInfo(mCurrentSection).mRecommendedGear;
	}
	
	/// <summary>
	/// Distance is kept per section, e.g. 30 into a section 120 long gives 0.25.
	/// </summary>
	public float GetRelativeSectionDistance()
	{
		return mSplineDistance / mSpline.GetSectionLength(mCurrentSection);
	}
	
	public bool CurrentSectionIsStraight()
	{
		return mTrackGuide.GetSectionInfo(mCurrentSection).mType == CTrackGuide.ESectionType.STRAIGHT;
	}
}
