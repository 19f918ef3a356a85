/*
 * Drives a computer-controlled car by chasing a target point that a CBotGuide moves along the
 * track spline. The base CDriver update runs first each frame. The bot then scans nearby cars for
 * danger, pushes the target further ahead as speed rises, steers toward it, sets throttle and
 * brake, and picks a gear from the guide's recommendation. Mistakes come from mRandomNumber, which
 * is redrawn only when the guide reports a new section. It is compared against the driver's skill
 * to sometimes drift toward the overtaking lane or pick a lower gear in curves.
 */
using Framework;
using Framework.Gfx;
using Framework.Logic;

public class CBotDriver : CDriver
{
    private struct TDanger
    {
        public bool mSlowCarAhead;
        public bool mCarInParallel;
    }

    private CBotGuide mGuide;
    /// <summary>
    /// Bounds for how far ahead the guide target is kept, set to five and two checkpoint spacings;
    /// AdvanceTarget picks a point between them by speed.
    /// </summary>
    private float mMaxTargetDistance;
    private float mMinTargetDistance;
    private float mCurrentTargetDistance;
    private float mLinearVelocity;
    private float mCollisionAnticipationSeconds;
    private bool mEmergencyBrake;
    private int mOldSection;
    /// <summary>
    /// Compared against 1 - skill in TimeToMakeMistake; starting at 1 means no mistakes for any
    /// skill of zero or more until the first section change draws a value from the driver's random
    /// generator.
    /// </summary>
    private float mRandomNumber;

    public CBotDriver(int entityId, TParams param)
        : base(entityId, param)
    {
        CCar.TParams carParams = GetCar().GetParams();
        mGuide = new CBotGuide(
            param.mTrackGuide,
            carParams.mSpline,
            carParams.mStartSection,
            carParams.mStartDistance,
            param.mRoadWidth * 0.25f,
            0,
            GetCar().GetPosition().mY
        );
        mMaxTargetDistance = GetDistBetweenCheckPoints() * 5;
        mMinTargetDistance = GetDistBetweenCheckPoints() * 2;
        mCurrentTargetDistance = mMinTargetDistance;
        mLinearVelocity = 0;
        // Looks ahead for twice the guide's lane-change duration, for example 2 s when a change
        // takes 1 s.
        mCollisionAnticipationSeconds = 2 * mGuide.GetLaneChangeDuration().ToFloatSeconds();
        mEmergencyBrake = false;
        mOldSection = carParams.mStartSection;
        mRandomNumber = 1;

        mGuide.Advance(new TTime(), mMinTargetDistance, GetCar().GetPosition().mY);

        CScene scene = CEngine.GetScene((int)ESceneId.SCREEN);
        // Stored in the protected base field so CDriver.UpdateMinimapIcon places it and
        // CDriver.Release destroys it.
        mMinimapIcon = scene.CreateSprite(@"gui\textures\MinimapBot", null);
        mMinimapIcon.SetRenderOrder(115);
    }

    public override void Release()
    {
        base.Release();
        mGuide.Release();
    }

    public override void Update(TTime elapsed)
    {
        base.Update(elapsed);

        // Cleared every frame, so the brake only applies in frames where AvoidCollisions sets it
        // again.
        mEmergencyBrake = false;
        mLinearVelocity = GetCar().GetLinearVelocity();

        switch (GetState())
        {
            case EState.RUNNING:
                AvoidCollisions();
                AdvanceTarget(elapsed);
                TurnWheelsToTarget();
                // Runs before ShiftGears, which may override throttle and brake with Accelerate(0)
                // and Brake(1) while downshifting.
                Accelerate();
                ShiftGears();
                break;

            case EState.FINISHED:
                AvoidCollisions();
                AdvanceTarget(elapsed);
                TurnWheelsToTarget();
                GetCar().Accelerate(0);
                ShiftGears();
                break;
        }
    }

    private void AvoidCollisions()
    {
        // While a lane change is in progress no new lane is chosen and the emergency brake stays
        // off for this frame.
        if (mGuide.IsChangingLane())
        {
            return;
        }

        TDanger danger = EvaluateDanger(mCollisionAnticipationSeconds);

        if (danger.mSlowCarAhead)
        {
            // We got a crash anticipation.

            if (danger.mCarInParallel)
            {
                // There is a slow vehicle in our path and a faster one by our
                // side. Use emergency brake.

                mEmergencyBrake = true;
            }
            else
            {
                // Just overtake the car in front.

                mGuide.ChangeLane();
            }
        }
        else
        {
            // Everything seems clear.

            if (danger.mCarInParallel)
            {
                // There is a car in a next lane, just keep going.

                mGuide.SetLane(CBotGuide.ELane.CURRENT);
            }
            else
            {
                // The road is clear, go to the middle with some imprecision, this
                // should simulate human errors.

                mGuide.SetLane(
                    TimeToMakeMistake() ? CBotGuide.ELane.OVERTAKING : CBotGuide.ELane.CURRENT
                );
            }
        }
    }

    private void AdvanceTarget(TTime elapsed)
    {
        const float kMaxRelativeLinVel = 60;

        // Speed maps linearly onto the target range up to 60: at 30 the unit is 0.5, giving 3.5
        // checkpoint spacings ahead.
        float unit = CMathUtils.Clamp(mLinearVelocity / kMaxRelativeLinVel, 0f, 1f);
        float currTargetDistance = CMathUtils.Lerp(
            mMinTargetDistance, mMaxTargetDistance, unit
        );

        // The guide is only pushed forward by the shortfall, so the target never moves back when
        // the bot slows.
        if (mCurrentTargetDistance < currTargetDistance)
        {
            float dist = currTargetDistance - mCurrentTargetDistance;
            mGuide.Advance(elapsed, dist, GetCar().GetPosition().mY);
        }
    }

    private void TurnWheelsToTarget()
    {
        TVector3 toTarget = mGuide.GetPosition() - GetCar().GetPosition();
        toTarget.mY = 0;
        mCurrentTargetDistance = toTarget.Length();
        TAngle angle = toTarget.GetAngleXZ();
        TAngle diff = TAngle.GetShortestDistance(
            GetCar().GetRotation().mYaw, angle
        );
        float degrees = diff.ToDegrees(false);
        float maxSteeringDegrees = GetCar().GetMaxSteeringAngle().ToDegrees(true);
        // Steering is the yaw error as a fraction of the maximum angle, with the sign flipped: 15
        // degrees off with a 30 degree maximum gives -0.5.
        GetCar().SetSteering(-degrees / maxSteeringDegrees);
    }

    private void Accelerate()
    {
        float accelerator = 1;
        float brake = mEmergencyBrake ? 1 : 0;
        GetCar().Accelerate(accelerator);
        GetCar().Brake(brake);
    }

    private TDanger EvaluateDanger(float anticipationSec)
    {
        const float kAnticipationRange = 8; // In meters.
        const float kAnticipationAngle = 15; // In degrees.
        const float kParallelMinAngle = 25; // In degrees.
        const float kParallelMaxAngle = 135; // In degrees.
        const float kMaxSineLen = 4; // In meters.

        TDanger danger = new TDanger();

        int size = GetNearbyCarsCount();
        if (size > 0)
        {
            for (int i = 0; i < size; ++i)
            {
                TCarInfo car;
                GetNearbyCar(i, out car);
                float carAngle = car.mAngle.ToDegrees(false);
                // A car counts as ahead when it is within 15 degrees of our heading and less than
                // 4 m to the side of our path.
                if (carAngle < kAnticipationAngle && car.mSineLen < kMaxSineLen)
                {
                    if (car.mSpeed < mLinearVelocity)
                    {
                        // The denominator is always a positive closing speed, since this branch
                        // only runs for slower cars: 20 m at a speed gap of 10 gives 2 s.
                        float timeToHit =
                            car.mDistance / (mLinearVelocity - car.mSpeed);
                        if (timeToHit < anticipationSec)
                        {
                            danger.mSlowCarAhead = true;
                        }
                    }
                    else if (car.mDistance < kAnticipationRange)
                    {
                        // A car ahead that is as fast or faster still counts as a danger when
                        // closer than 8 m.
                        danger.mSlowCarAhead = true;
                    }
                }
                else if (carAngle > kParallelMinAngle && carAngle < kParallelMaxAngle)
                {
                    // Cars between 25 and 135 degrees off our heading are beside us; those between
                    // 15 and 25 degrees or beyond 135 degrees raise neither flag.
                    danger.mCarInParallel = true;
                }
            }
        }

        return danger;
    }

    private void ShiftGears()
    {
        const float kShiftDistance = 0.6f;

        CGearBox gearBox = GetCar().GetGearBox();

        float rpm = gearBox.GetRpm();
        int currentGear = gearBox.GetCurrentGear();
        int targetGear = mGuide.GetRecommendedGear();
        float relativeDistFromSectionMiddle = mGuide.GetRelativeSectionDistance();

        // A mistake in a curving section aims one gear lower than the guide recommends.
        if (TimeToMakeMistake() && !mGuide.CurrentSectionIsStraight())
        {
            --targetGear;
        }

        // Downshifts happen only before 0.6 of the section's relative distance, with full brake
        // and no throttle while shifting.
        if (currentGear > targetGear && relativeDistFromSectionMiddle < kShiftDistance)
        {
            GetCar().Accelerate(0);
            GetCar().Brake(1);
            gearBox.ShiftGear(false);
        }
        else if (rpm > 0.999f && currentGear < CGearBox.GetNumGears())
        {
            // Upshifting needs rpm at its 0.999 ceiling and a gear below the top; at the target
            // gear it waits until past 0.6 of the section.
            if (currentGear < targetGear)
            {
                gearBox.ShiftGear(true);
            }
            else if (currentGear == targetGear &&
                relativeDistFromSectionMiddle > kShiftDistance)
            {
                gearBox.ShiftGear(true);
            }
        }
    }

    private bool TimeToMakeMistake()
    {
        // With skill 0.8 the threshold is 0.2, so about one section in five draws a value that
        // triggers mistakes.
        float skill = 1 - GetSkill();
        return mRandomNumber < skill;
    }

    protected override void OnNextCheckPointCrossed(CCheckPoint check)
    {
        base.OnNextCheckPointCrossed(check);

        int newSection = mGuide.GetCurrentSection();
        // The value is redrawn only when the guide's section changes, so mistake decisions hold
        // for a whole section.
        if (newSection != mOldSection)
        {
            mRandomNumber = (float)GetRandGen().NextDouble();

            mOldSection = newSection;
        }
    }
};
