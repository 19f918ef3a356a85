/*
 * Base for race drivers that follow a car through a loop of checkpoints. Each running Update tests
 * the segment from last frame's car position to the current one against the next checkpoint.
 * Crossing it advances race progress, section and lap count. The same segment is tested against
 * the pair of checkpoints around the car, which set the road borders for the off-road test. The
 * class also adds up lap and race times and places a minimap icon that subclasses create. For
 * human drivers it applies a slipstream bonus from the nearby-car list that callers fill through
 * ClearNearbyCars and AddNearbyCar. Subclasses hook in through virtual checkpoint and best-lap
 * callbacks.
 */
using System;
using Framework;
using Framework.Gfx;
using Framework.Logic;
using Framework.Gui;

public class CDriver : CEntity
{
    /// <summary>
    /// Shared screen position for the next driver's debug text; each constructor moves mTextY down
    /// 115 pixels and Release moves it back up, stacking one text block per driver.
    /// </summary>
    private static float mTextX = 40;
    private static float mTextY = 51;

    public struct TParams
    {
        public string mName;
        public CCar mCar;
        public float mSkill;
        public CCheckPointList mCheckPointList;
        public int mFirstCheckPoint;
        public float mRoadWidth;
        public int mMaxLaps;
        public int mNumDrivers;
        public int mStartPos;
        public CTrackGuide mTrackGuide;
        public string mTrackMinimapName;
        public System.Random mRandGen;
    }

    /// <summary>
    /// Filled by AddNearbyCar relative to this driver's car: positions flattened to height 0,
    /// mAngle as the unsigned angle off our heading, and mSineLen as the sideways offset from our
    /// path.
    /// </summary>
    public struct TCarInfo
    {
        public TVector3 mPos;
        public float mSpeed;
        public float mDistance;
        public TAngle mAngle;
        public float mSineLen;
    }

    public enum EState
    {
        WAITING,
        RUNNING,
        FINISHED
    }

    private TParams mParams;
    private CSprite mTextSprite;
    private CArray<TCarInfo> mNearbyCars;
    private TVector3 mCarPos;
    private CCheckPoint mNextCheckPoint;
    /// <summary>
    /// Checkpoints around the car's current stretch of road; unlike mNextCheckPoint they move back
    /// when the car reverses past mCheckPointBehind.
    /// </summary>
    private CCheckPoint mCheckPointAhead;
    private CCheckPoint mCheckPointBehind;
    private TVector3 mRoadCenter;
    private TLine mRoadLeftBorder;
    private TLine mRoadRightBorder;
    private int mLapCount;
    private TTime mCurrentLapTime;
    private TTime mLastLapTime;
    private TTime mBestLapTime;
    private TTime mTotalRaceTime;
    private EState mState;
    protected CSprite mMinimapIcon;
    private CWindow mMinimapWindow;
    private int mCurrentSection;
    private int mNextSection;
    private float mSplineDistance;

    protected CDriver(int entityId, TParams param)
        : base(entityId)
    {
        mParams = param;
        mCarPos = param.mCar.GetPosition();
        mNextCheckPoint = param.mCheckPointList.GetCheckPoint(param.mFirstCheckPoint);
        mCheckPointAhead = mNextCheckPoint;
        mCheckPointBehind = mNextCheckPoint.GetPrev();
        mNearbyCars = new CArray<TCarInfo>();
        mLapCount = 0;
        mCurrentLapTime = new TTime();
        mLastLapTime = new TTime();
        mBestLapTime = new TTime();
        mTotalRaceTime = new TTime();
        mState = EState.WAITING;
        mMinimapIcon = null;
        mMinimapWindow = null;

        CCar.TParams carParams = GetCar().GetParams();
        mCurrentSection = carParams.mStartSection;
        // Wraps at the end of the spline: with 10 sections, section 9 is followed by 0.
        mNextSection = (mCurrentSection + 1) % carParams.mSpline.GetSectionCount();
        mSplineDistance = carParams.mStartDistance;

        CalcRoadBorders();

        mTextSprite = CEngine.GetScene((int)ESceneId.SCREEN).CreateTextSprite(
            @"fonts\debugfont", "", false
        );
        mTextSprite.SetPosition(new TVector3(mTextX, mTextY, 0));
        mTextY += 115;
    }

    public virtual void Release()
    {
        mMinimapWindow = null;
        // Sprite cleanup and the mTextY rewind happen only while the text sprite is non-null.
        if (mTextSprite != null)
        {
            if (mMinimapIcon != null)
            {
                CEngine.GetScene((int)ESceneId.SCREEN).DestroySprite(ref mMinimapIcon);
            }
            CEngine.GetScene((int)ESceneId.SCREEN).DestroySprite(ref mTextSprite);
            mParams.mCar = null;
            mTextY -= 115;
        }
    }

    public string GetName()
    {
        return mParams.mName;
    }

    public CCar GetCar()
    {
        return mParams.mCar;
    }

    public float GetSkill()
    {
        return mParams.mSkill;
    }

    public EState GetState()
    {
        return mState;
    }

    public virtual bool IsHuman()
    {
        return false;
    }

    protected int GetCurrentSection()
    {
        return mCurrentSection;
    }

    protected int GetNextSection()
    {
        return mNextSection;
    }

    protected float GetSplineDistance()
    {
        return mSplineDistance;
    }

    protected System.Random GetRandGen()
    {
        return mParams.mRandGen;
    }

    public override void Update(TTime elapsed)
    {
        base.Update(elapsed);

        if (mState == EState.RUNNING)
        {
            TVector3 currCarPos = mParams.mCar.GetPosition();

            // Testing the segment between the previous and current positions catches a crossing
            // even when the car passes a checkpoint within one frame.
            UpdateCheckPoint(mCarPos, currCarPos);

            CheckOffRoad(currCarPos);

            mCarPos = currCarPos;

            if (IsHuman())
            {
                CheckSlipStream();
            }

            mCurrentLapTime += elapsed;
            mTotalRaceTime += elapsed;
        }

        UpdateMinimapIcon(mCarPos);
    }

    private void UpdateCheckPoint(TVector3 prevCarPos, TVector3 currCarPos)
    {
        // The subclass callback sees the checkpoint before the lap counter changes; crossing index
        // 0 completes a lap.
        if (mNextCheckPoint.Intersects(prevCarPos, currCarPos))
        {
            OnNextCheckPointCrossed(mNextCheckPoint);
            if (mNextCheckPoint.GetIndex() == 0)
            {
                UpdateLapCounter();
            }
            mNextCheckPoint = mNextCheckPoint.GetNext();
        }
        // At most one of the two shifts happens per frame, with the forward shift tested first,
        // and road borders are recomputed after either.
        if (mCheckPointAhead.Intersects(prevCarPos, currCarPos))
        {
            mCheckPointBehind = mCheckPointAhead;
            mCheckPointAhead = mCheckPointAhead.GetNext();
            CalcRoadBorders();
            OnCheckPointAheadCrossed(mCheckPointAhead);
        }
        else if (mCheckPointBehind.Intersects(prevCarPos, currCarPos))
        {
            mCheckPointAhead = mCheckPointBehind;
            mCheckPointBehind = mCheckPointBehind.GetPrev();
            CalcRoadBorders();
            OnCheckPointBehindCrossed(mCheckPointBehind);
        }
    }

    protected virtual void OnNextCheckPointCrossed(CCheckPoint check)
    {
        // Keeps the section and spline distance in step with the last checkpoint crossed;
        // CBotDriver calls this before reading its guide.
        mCurrentSection = check.GetSplineSection();
        mNextSection = (mCurrentSection + 1) % GetCar().GetParams().mSpline.GetSectionCount();
        mSplineDistance = check.GetSplineDistance();
    }

    protected virtual void OnCheckPointAheadCrossed(CCheckPoint check)
    {

    }

    protected virtual void OnCheckPointBehindCrossed(CCheckPoint check)
    {

    }

    protected float GetDistBetweenCheckPoints()
    {
        return mParams.mCheckPointList.GetDistBetweenCheckPoints();
    }

    private void UpdateLapCounter()
    {
        mLapCount++;
        mLastLapTime = mCurrentLapTime;
        mCurrentLapTime.Clear();
        // The first lap sets the best time directly, since taking the minimum with the initial
        // zero time would keep zero.
        if (mLapCount == 1)
        {
            mBestLapTime = mLastLapTime;
        }
        else
        {
            mBestLapTime = TTime.Min(mBestLapTime, mLastLapTime);
        }

        OnBestLapTime(mBestLapTime);

        if (mLapCount >= mParams.mMaxLaps)
        {
            mState = EState.FINISHED;
        }
    }

    public int GetLapCount()
    {
        return mLapCount;
    }

    public TTime GetTotalRaceTime()
    {
        return mTotalRaceTime;
    }

    public TTime GetCurrentLapTime()
    {
        return mCurrentLapTime;
    }

    protected virtual void OnBestLapTime(TTime best)
    {

    }

    public int GetNextCheckPointIndex()
    {
        // Index 0 is reported as the list size, so a driver heading for the finish line ranks past
        // every other checkpoint, e.g. 20 with 20 checkpoints.
        return (mNextCheckPoint.GetIndex() != 0) ?
            mNextCheckPoint.GetIndex() : mParams.mCheckPointList.GetListSize();
    }

    public void ClearNearbyCars()
    {
        mNearbyCars.Clear();
    }

    public void AddNearbyCar(CCar car)
    {
        if (car != null)
        {
            TVector3 carPos = GetCar().GetPosition();
            carPos.mY = 0;
            TAngle carAngle = GetCar().GetRotation().mYaw;
            TVector3 carDir = carAngle.GetDirectionXZ();
            TCarInfo carInfo = new TCarInfo();
            carInfo.mPos = car.GetPosition();
            carInfo.mPos.mY = 0;
            carInfo.mSpeed = car.GetLinearVelocity();
            TVector3 distVector = carInfo.mPos - carPos;
            carInfo.mDistance = distVector.Length();
            // Acos of the dot product with our forward direction gives 0 degrees dead ahead and
            // 180 directly behind, with no left or right sign.
            carInfo.mAngle = CMathUtils.Acos(carDir.Dot(distVector.GetNormalized()));
            // Distance times the sine of that angle is the sideways offset from our heading line:
            // 10 m at 30 degrees gives 5 m.
            carInfo.mSineLen = CMathUtils.Abs(carInfo.mDistance * CMathUtils.Sin(carInfo.mAngle.ToRadians(false)));
            mNearbyCars.Add(carInfo);
        }
    }

    protected int GetNearbyCarsCount()
    {
        return mNearbyCars.Size();
    }

    protected void GetNearbyCar(int index, out TCarInfo car)
    {
        car = mNearbyCars.Get(index);
    }

    private string GetInfoString()
    {
        int gear = mParams.mCar.GetGearBox().GetCurrentGear();
        int rpm = (int)(mParams.mCar.GetGearBox().GetRpm() * 100);
        // Multiplying by 0.001 and 3600 converts metres per second to km/h: 25 becomes 90.
        int speed = (int)(mParams.mCar.GetLinearVelocity() * 0.001f * 3600);
        int wayTo = 0;

        int m0, s0, ms0;
        mCurrentLapTime.GetAsStopWatch(out m0, out s0, out ms0);
        int m1, s1, ms1;
        mLastLapTime.GetAsStopWatch(out m1, out s1, out ms1);
        int m2, s2, ms2;
        mBestLapTime.GetAsStopWatch(out m2, out s2, out ms2);

        return string.Format(
            " --------------------------------\n Gear: {0,1:D} ({1,3:D} rpm)\n Speed:   {2,3:D} kph\n Checkpoint: {3,3:D} ({4,3:D} kph)\n Lap time: {5,1:D}:{6:D2}.{7:D1} / {8,1:D}:{9:D2}.{10:D1} / {11,1:D}:{12:D2}.{13:D1}",
            gear, rpm, speed, mCheckPointAhead.GetIndex(), wayTo,
            m0, s0, ms0 / 100,
            m1, s1, ms1 / 100,
            m2, s2, ms2 / 100
        );
    }

    public void OnStartRace()
    {
        mState = EState.RUNNING;
    }

    public void OnFinishRace()
    {
        // Only a running driver is finished here, so drivers that already completed all laps keep
        // their real total time.
        if (mState == EState.RUNNING)
        {
            mState = EState.FINISHED;

            float percent = GetCurrentLapPercentCompleted();
            // Clamped so a driver who has just crossed a checkpoint divides by 0.001 instead of
            // zero.
            percent = CMathUtils.Clamp(percent, 0.001f, 1);
            // Estimates the unfinished race: the partial lap is removed, scaled up to a full-lap
            // estimate, and multiplied by the laps still owed. With 3 laps, 1 done and 40 s at 50
            // percent, 40 s is removed and 2 laps of 80 s are added.
            mTotalRaceTime -= mCurrentLapTime;
            mCurrentLapTime /= percent;
            int numLaps = mParams.mMaxLaps - mLapCount;
            mTotalRaceTime += mCurrentLapTime * numLaps;
        }
    }

    private float GetCurrentLapPercentCompleted()
    {
        float ratio = 0;
        float distFromNextCheckPoint = (mNextCheckPoint.GetPos(0) - mCarPos).Length();
        // Distance to the next checkpoint, capped at three spacings and scaled to the range 0 to
        // 1.
        float ratioOfDistOnCheckPoint =
            CMathUtils.Clamp(distFromNextCheckPoint / GetDistBetweenCheckPoints(), 0, 3) / 3;
        // A next index of 0 means the car is on the last stretch, so that stretch is counted as
        // the final one. With 20 checkpoints, next index 5 and 1.5 spacings to go, the ratio is (4
        // + 0.5) / 20 = 0.225.
        if (mNextCheckPoint.GetIndex() == 0)
        {
            ratio = (mParams.mCheckPointList.GetListSize() - 1 + ratioOfDistOnCheckPoint) /
                mParams.mCheckPointList.GetListSize();
        }
        else
        {
            ratio = (mNextCheckPoint.GetIndex() - 1 + ratioOfDistOnCheckPoint) /
                mParams.mCheckPointList.GetListSize();
        }
        return ratio;
    }

    private void CalcRoadBorders()
    {
        // GetPos(0) serves as a checkpoint's centre and GetPos with plus or minus half the road
        // width as its edges; the stretch's centre is the midpoint of the two centres.
        mRoadCenter = mCheckPointAhead.GetPos(0).Lerp(mCheckPointBehind.GetPos(0), 0.5f);
        float halfRoadWidth = mParams.mRoadWidth * 0.5f;
        mRoadLeftBorder.SetStart(mCheckPointAhead.GetPos(-halfRoadWidth));
        mRoadLeftBorder.SetEnd(mCheckPointBehind.GetPos(-halfRoadWidth));
        mRoadRightBorder.SetStart(mCheckPointAhead.GetPos(halfRoadWidth));
        mRoadRightBorder.SetEnd(mCheckPointBehind.GetPos(halfRoadWidth));
    }

    private void CheckOffRoad(TVector3 carPos)
    {
        // A segment from the car to the road centre that crosses either border means the car is
        // outside the current stretch.
        TLine toCarCenter = new TLine(carPos, mRoadCenter);
        GetCar().SetOffRoad(
            toCarCenter.Intersects(mRoadLeftBorder) || toCarCenter.Intersects(mRoadRightBorder)
        );
    }

    public virtual void SetCurrentPosition(int pos)
    {
    }

    private void UpdateMinimapIcon(TVector3 carPos)
    {
        if (mMinimapIcon != null)
        {
            if (mMinimapWindow == null)
            {
                mMinimapWindow = GetMinimapWindow();
            }
            if (mMinimapWindow != null)
            {
                const float kMaxSize = 3000;
                // World X and Z from 0 to 3000 map onto the window reversed: x = 750 gives scaleX
                // 0.75, so the icon sits three quarters across; positions outside that range stay
                // at the edge.
                float scaleX = 1 - CMathUtils.Clamp(carPos.mX / kMaxSize, 0, 1);
                float scaleZ = 1 - CMathUtils.Clamp(carPos.mZ / kMaxSize, 0, 1);
                int x = mMinimapWindow.GetX() + CMathUtils.Round(scaleX * mMinimapWindow.GetWidth());
                int y = mMinimapWindow.GetY() + CMathUtils.Round(scaleZ * mMinimapWindow.GetHeight());

                int width = CMathUtils.Round(
                    mMinimapIcon.GetTextureWidth() * CWindowManager.GetScaleX()
                );
                int height = CMathUtils.Round(
                    mMinimapIcon.GetTextureHeight() * CWindowManager.GetScaleY()
                );
                mMinimapIcon.SetDestWidth(width);
                mMinimapIcon.SetDestHeight(height);

                // To center at car position.
                x -= width / 2;
                y -= height / 2;

                mMinimapIcon.SetPosition((float)x, (float)y, 0f);
            }
        }
    }

    protected virtual CWindow GetMinimapWindow()
    {
        return CWindowManager.GetChildWindow("RaceWindow", "Minimap");
    }

    private void CheckSlipStream()
    {
        const float kSlipStreamRange = 40;
        const float kSpeedThreshold = 30;
        const float kAngleThreshold = 7;
        const float kSlipMaxBonus = 1.1f;

        float slipStreamBonus = 1;

        int size = GetNearbyCarsCount();
        if (size > 0)
        {
            // Our car and the car ahead must both exceed speed 30, and the car ahead must be
            // within 7 degrees of our heading and closer than 40 m.
            if (GetCar().GetLinearVelocity() > kSpeedThreshold)
            {
                float minDist = CMathUtils.LargeFloat();
                for (int i = 0; i < size; ++i)
                {
                    TCarInfo carInfo;
                    GetNearbyCar(i, out carInfo);
                    float angle = carInfo.mAngle.ToDegrees(false);
                    if (carInfo.mSpeed > kSpeedThreshold &&
                        angle < kAngleThreshold &&
                        carInfo.mDistance < minDist &&
                        carInfo.mDistance < kSlipStreamRange)
                    {
                        minDist = carInfo.mDistance;
                        float progress = 1 - CMathUtils.Clamp(
                            carInfo.mDistance / kSlipStreamRange, 0, 1
                        );
                        // The bonus rises linearly from 1 at 40 m to 1.1 at contact: 10 m gives
                        // progress 0.75 and a bonus of 1.075; the minDist check keeps the nearest
                        // qualifying car.
                        slipStreamBonus = CMathUtils.Lerp(1, kSlipMaxBonus, progress);
                    }
                }
            }
        }

        // Set every frame, so the bonus falls back to 1 as soon as no car qualifies.
        GetCar().SetSlipStream(slipStreamBonus);
    }
};
