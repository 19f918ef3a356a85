/*
 * Builds per-section driving hints for a spline track: the lane to hold, the lane to overtake on,
 * a speed cap and a gear to use. The constructor's first pass classifies every section from its
 * own curvature. The second pass lets each section adjust the one before it, wrapping from the
 * first section to the last. Straights ahead of sharp curves then switch to the opposite lanes,
 * and sections ahead of curves get a speed cap.
 */
using Framework;

//-----------------------------------------------------------------------------
// CTrackGuide
//-----------------------------------------------------------------------------
public class CTrackGuide
{
	//-------------------------------------------------------------------------
	// Section type
	//-------------------------------------------------------------------------
	public enum ESectionType
	{
		STRAIGHT = 0,
		CURVE_LEFT_WIDE,
		CURVE_LEFT_90,
		CURVE_LEFT_CLOSED,
		CURVE_RIGHT_WIDE,
		CURVE_RIGHT_90,
		CURVE_RIGHT_CLOSED,
	};

	//-------------------------------------------------------------------------
	// Section information
	//-------------------------------------------------------------------------
	public struct TSectionInfo
	{
		public int mIndex;
		public ESectionType mType;
		public int mBestLane;
		public int mOvertakingLane;
		public TAngle mAngleInc;
		public float mMaxSpeed;
		public int mRecommendedGear;
    }

	//-------------------------------------------------------------------------
	// Members
	//-------------------------------------------------------------------------
	private TSectionInfo[] mSections;
	private int mNumGears;
	
	private const float mUnlimitedSpeed = 1000f;

	//-------------------------------------------------------------------------
	public CTrackGuide(CBezierSpline spline, int numGears, int category)
	{
		mSections = new TSectionInfo[spline.GetSectionCount()];
		mNumGears = numGears;
		
		for (int i = 0; i < mSections.Length; ++i)
		{
			// TSectionInfo is a struct, so each entry is copied out, changed and written back.
			TSectionInfo section = mSections[i];
			section.mIndex = i;
			section.mMaxSpeed = mUnlimitedSpeed;
			section.mRecommendedGear = numGears;
			ComputeSection(spline, ref section, category);
			mSections[i] = section;
        }

		for (int i = 0; i < mSections.Length; ++i)
		{
			// Section 0's predecessor is the last section, which treats the track as a loop.
			int j = ((i == 0) ? (mSections.Length - 1) : (i - 1));
			TSectionInfo section = mSections[j];
			if (OptimizeSection(spline, mSections[i], ref section))
			{
				mSections[j] = section;
			}
		}
	}
	
	//-------------------------------------------------------------------------
	private void ComputeSection(CBezierSpline spline, ref TSectionInfo section, int category)
	{
		if (spline.SectionIsCurve(section.mIndex))
		{
			TVector3 start = spline.GetSectionTangent(section.mIndex, 0.0f);
			TAngle startAngle = start.GetAngleXZ();
			
			TVector3 end = spline.GetSectionTangent(section.mIndex, 1.0f);
			TAngle endAngle = end.GetAngleXZ();

			// Curve sections shorter than 150 count as short and get the lower gear number of
			// their pair below.
			bool isShortCurveSection = (spline.GetSectionLength(section.mIndex) < 150.0f);
			bool isHighCategory = (category > 1);

			// Compute the 'gears' to be used on this section
			int highGear = mNumGears - (isHighCategory ? 3 : 2);
			// Gears count down from mNumGears. With 6 gears, categories above 1 give high 3,
			// medium 4 and low 5, and other categories give 4, 5 and 6.
			int mediumGear = mNumGears - (isHighCategory ? 2 : 1);
			int lowGear = mNumGears - (isHighCategory ? 1 : 0);

			section.mAngleInc = (endAngle - startAngle);
			int angle = CMathUtils.Round(section.mAngleInc.ToDegrees(false));
			// Positive rounded degrees mean a left turn, and a curve rounding to 0 falls into the
			// right branch as a wide right curve. Below 50 degrees is wide, above 120 is closed,
			// and the rest counts as 90.
			if (angle > 0)
			{
				// Left.
				section.mBestLane = -1;
				section.mOvertakingLane = 1;
				
				if (angle < 50)
				{
					section.mType = ESectionType.CURVE_LEFT_WIDE;
                }
				else if (angle > 120)
				{
					section.mType = ESectionType.CURVE_LEFT_CLOSED;
					// Closed curves use the lowest numbers, high when short and medium when long.
					// 90-degree curves use medium or low, and wide curves keep mNumGears.
					section.mRecommendedGear = isShortCurveSection ? highGear : mediumGear;
                }
				else
				{
					section.mType = ESectionType.CURVE_LEFT_90;
					section.mRecommendedGear = isShortCurveSection ? mediumGear : lowGear;
                }
            }
			else
            {
				// Right.
				section.mBestLane = 1;
				section.mOvertakingLane = -1;

				if (angle > -50)
				{
					section.mType = ESectionType.CURVE_RIGHT_WIDE;
                }
				else if (angle < -120)
				{
					section.mType = ESectionType.CURVE_RIGHT_CLOSED;
					section.mRecommendedGear = isShortCurveSection ? highGear : mediumGear;
                }
				else
				{
					section.mType = ESectionType.CURVE_RIGHT_90;
					section.mRecommendedGear = isShortCurveSection ? mediumGear : lowGear;
                }
            }
		}
		else
        {
			section.mType = ESectionType.STRAIGHT;
			section.mBestLane = 0;
			section.mOvertakingLane = 1;
        }
	}
	
	//-------------------------------------------------------------------------
	private bool OptimizeSection(CBezierSpline spline, TSectionInfo current, ref TSectionInfo prev)
	{
		bool retVal = false;
		
		if (current.mType == ESectionType.CURVE_LEFT_90 || current.mType == ESectionType.CURVE_LEFT_CLOSED)
		{
			// Only a straight before a sharp curve changes lanes, and a preceding curve keeps its
			// own lane hints.
			if (prev.mType == ESectionType.STRAIGHT)
			{
				// Go to the right and start overtaking.
				prev.mBestLane = 1;
				prev.mOvertakingLane = -1;
				retVal = true;
			}
        }
		else if (current.mType == ESectionType.CURVE_RIGHT_90 || current.mType == ESectionType.CURVE_RIGHT_CLOSED)
		{
			if (prev.mType == ESectionType.STRAIGHT)
			{
				// Go to the left and start overtaking.
				prev.mBestLane = -1;
				prev.mOvertakingLane = 1;
				retVal = true;
			}
        }
		
		// Compute max speed & breaking distance.
		float gradCurve = CMathUtils.Abs(current.mAngleInc.ToDegrees(false) / spline.GetSectionLength(current.mIndex));
		if (!CMathUtils.FloatEquals(gradCurve, 0f))
		{
			float breakingDistance = 30f; // meters.
			prev.mMaxSpeed = CMathUtils.Clamp(breakingDistance / gradCurve, 0f, mUnlimitedSpeed);
			retVal = true;
        }

		// The constructor writes prev back only when this is true.
		return retVal;
    }

	//-------------------------------------------------------------------------
	public TSectionInfo GetSectionInfo(int section)
	{
		// Returns a copy of the struct, so changing it does not alter the guide.
		return mSections[section];
    }
}
