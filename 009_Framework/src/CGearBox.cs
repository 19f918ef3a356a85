/*
 * Simulates a car gearbox on a normalised rpm of 0 to 1. Acceleration is the sum of the torques of
 * gears 1 up to the current one, while reverse uses gear 0 alone. Each gear owns an engine sound.
 * The current gear's sound crossfades with the previous gear's sound at low rpm. Update must run
 * each frame; it clamps throttle and then advances rpm, torque, acceleration and sound in that
 * order. It shifts up or down automatically only in auto mode, while ShiftGear, SetReversing and
 * ReduceGearsToMatchSpeed change gears on request.
 */
using Microsoft.Xna.Framework;

using Framework;
using Framework.Audio;

public class CGearBox
{
    private const float mCrossFadeRpmThreshold = 0.1f;
    private const float mMaxPitch = 0.85f;
    /// <summary>
    /// Forward gears are indices 1 to 5 and index 0 is reverse, so mGears holds six entries.
    /// </summary>
    private const int mNumGears = 5;

    bool mAuto;
    float mEnginePower;
    int mCurrentGear;
    /// <summary>
    /// Normalised engine speed, clamped to 0 to 1 in UpdateRpm.
    /// </summary>
    float mRpm;
    TGear[] mGears;
    float mCurrentAccel;

    TVector3 mCarPos;

    CSource mCurrentSound;
    CSource mPrevSound;

    public CGearBox(bool auto, CCarDatabase.TRecord data, TVector3 carPos, int listenerIndex)
    {
        mAuto = auto;
        mEnginePower = data.mEngineForce;
        mCurrentGear = 1;
        mRpm = 0;
        mCurrentAccel = 0;
        mCarPos = carPos;

        // Entries 0 (reverse) and 1 share the same settings and sample name but get separate sound
        // sources.
        mGears = new TGear[] 
        { 
            new TGear(mEnginePower, 2.0f, 1.5f, 1.00f, data.mGear1Sound, listenerIndex),   // revUp,revDown,ratio,sound
            new TGear(mEnginePower, 2.0f, 1.5f, 1.00f, data.mGear1Sound, listenerIndex),   // revUp,revDown,ratio,sound
            new TGear(mEnginePower, 2.5f, 1.5f, 0.81f, data.mGear2Sound, listenerIndex),
            new TGear(mEnginePower, 3.0f, 1.5f, 0.62f, data.mGear3Sound, listenerIndex),
            new TGear(mEnginePower, 3.5f, 1.5f, 0.43f, data.mGear4Sound, listenerIndex),
            new TGear(mEnginePower, 4.0f, 1.5f, 0.25f, data.mGear5Sound, listenerIndex)
        };

        StartSound();
    }

    public int GetCurrentGear()
    {
        return mCurrentGear;
    }

    public static int GetNumGears()
    {
        return mNumGears;
    }

    public float GetRpm()
    {
        return mRpm;
    }

    public bool IsAutomatic()
    {
        return mAuto;
    }

    public void Update(Framework.TTime elapsed, float throttle, TVector3 carPos, float speed)
    {
        throttle = Framework.CMathUtils.Clamp(throttle, 0.0f, 1.0f);
        mCarPos = carPos;

        // Records the fastest speed reached in the current gear; ReduceGearsToMatchSpeed uses
        // these learned values.
        mGears[mCurrentGear].mMaxSpeed = CMathUtils.Max(speed, mGears[mCurrentGear].mMaxSpeed);

        // Order matters: torque reads the new rpm, acceleration sums the new torques, and sound
        // pitch follows rpm. Auto shifting runs last, so a shift's rpm reset takes effect on the
        // next frame.
        UpdateRpm(elapsed, throttle);
        UpdateTorque(elapsed);
        mCurrentAccel = CalcTotalTorque(throttle);
        UpdateSound();

        if (mAuto)
        {
            UpdateAutoShift(throttle);
        }
    }

    void UpdateRpm(Framework.TTime elapsed, float throttle)
    {
        float seconds = elapsed.ToFloatSeconds();
        float revUp = mGears[mCurrentGear].mRevUpSeconds;
        float revDown = mGears[mCurrentGear].mRevDownSeconds;

        if (throttle > 0)
        {
            // Full throttle with revUp 2.0 and 0.5 s elapsed adds 0.25, so gear 1 climbs from 0 to
            // 1 in 2 s. Off throttle, rpm falls by 1 per 1.5 s.
            mRpm += throttle * seconds / revUp;
        }
        else
        {
            mRpm -= seconds / revDown;
        }

        mRpm = Framework.CMathUtils.Clamp(mRpm, 0.0f, 1.0f);
    }

    void UpdateTorque(Framework.TTime elapsed)
    {
        // Only the current gear's torque follows rpm; lower gears keep their last torque, which
        // CalcTotalTorque still adds.
        mGears[mCurrentGear].mTorque = Framework.CMathUtils.Lerp( 0.0f, mGears[mCurrentGear].mMaxTorque, mRpm);

        if (!mAuto && mCurrentGear > 1 && mRpm >= 1.0f)
        {
            RecoverLowGearsTorque(elapsed);
        }
    }

    float CalcTotalTorque(float throttle)
    {
        float totalTorque = 0;

        if (mCurrentGear > 0)
        {
            // With engine force 100 in gear 3 at rpm 0.5 and gears 1 and 2 full, the total is 100
            // + 81 + 31 = 212.
            for (int i = 1; i <= mCurrentGear; i++)
            {
                totalTorque += mGears[i].mTorque;
            }
        }
        else
        {
            totalTorque = mGears[0].mTorque; // reverse
        }

        return totalTorque;
    }

    void RecoverLowGearsTorque(Framework.TTime elapsed)
    {
        // Refills only the lowest gear that is below its max and then returns, so lower gears
        // recover one at a time from gear 1 up.
        for (int i = 1; i < mCurrentGear; i++)
        {
            if (mGears[i].mTorque < mGears[i].mMaxTorque)
            {
                float percent = mGears[i].mTorque / mGears[i].mMaxTorque;

                // Progress uses that gear's own rev-up time, the same rate UpdateRpm uses for the
                // current gear.
                percent += elapsed.ToFloatSeconds() / mGears[i].mRevUpSeconds;

                mGears[i].mTorque = Framework.CMathUtils.Lerp(0.0f, mGears[i].mMaxTorque, percent);

                return;
            }
        }
    }

    public float GetCurrentAcceleration()
    {
        return mCurrentAccel;
    }

    public void ShiftGear(bool up)
    {
        // Upshifts work from gears 1 to 4 only, never from reverse. Downshifts stop at gear 1;
        // reverse is entered only through SetReversing. Sounds stop before the index changes and
        // restart after, because StartSound picks its sources by the new gear.
        if (up && mCurrentGear > 0 && mCurrentGear < mNumGears)
        {
            StopSound();
            mCurrentGear++;
            // An upshift restarts rpm at 0, while a downshift sets it to 1.
            mRpm = 0.0f;
            StartSound();
        }
        else if (!up && mCurrentGear > 1)
        {
            StopSound();
            mCurrentGear--;
            mRpm = 1.0f;
            StartSound();
        }
    }

    void UpdateAutoShift(float throttle)
    {
        // Shifts up while throttle holds rpm at the top of its clamped range, and down when
        // coasting below 0.25. ShiftGear itself blocks upshifts from gear 5.
        if (throttle > 0 && mRpm > 0.999f)
        {
            ShiftGear(true);
        }
        else if (throttle <= 0 && mRpm < 0.25f && mCurrentGear > 1)
        {
            ShiftGear(false);
        }
    }

    public void SetReversing(bool reverse)
    {
        if (reverse && mCurrentGear > 0)
        {
            StopSound();
            mCurrentGear = 0;
            mRpm = 0.0f;
            StartSound();
        }
        else if (!reverse && mCurrentGear == 0)
        {
            StopSound();
            mCurrentGear = 1;
            mRpm = 0.0f;
            StartSound();
        }
    }

    public void ReduceGearsToMatchSpeed(float speed)
    {
        if (mCurrentGear > 1)
        {
            int lowerGear = mCurrentGear - 1;
            float speedMax = mGears[lowerGear].mMaxSpeed;
            // The lower gear's band runs from the max speed of the gear below it (0 for gear 1) to
            // its own max. With gear 3, gear 1 max 20 and gear 2 max 40, the threshold is 28. A
            // speed of 25 drops to gear 2, and rpm is set to 0.7, overriding ShiftGear's 1.0.
            float speedMin = lowerGear > 1 ? mGears[lowerGear - 1].mMaxSpeed : 0.0f;

            if (speed < CMathUtils.Lerp(speedMin, speedMax, 0.4f))
            {
                ShiftGear(false);
                mRpm = 0.7f;
            }
        }
    }

    float GetGearSoundVolume(int gear, float rpm)
    {
        float volume = 1.0f;
        // Only gears above 1 crossfade, over rpm 0 to 0.1. At rpm 0.05 this gear gets 0.5 and the
        // previous gear's sound gets 0.5. Right after an upshift rpm is 0, so the new gear is
        // silent and the previous one plays at full volume.
        bool crossFade = (gear > 1 && rpm <= mCrossFadeRpmThreshold);

        if (crossFade)
        {
            volume = rpm / mCrossFadeRpmThreshold;
        }

        return volume;
    }

    void StartSound()
    {
        mCurrentSound = mGears[mCurrentGear].mSound;
        // A previous-gear sound exists only above gear 1; it always plays at max pitch as the fade
        // partner.
        mPrevSound = mCurrentGear > 1 ? mGears[mCurrentGear-1].mSound : null;

        float volume = GetGearSoundVolume(mCurrentGear, mRpm);

        if (mCurrentSound != null)
        {
            // Pitch scales with rpm up to mMaxPitch, e.g. rpm 0.5 gives 0.425.
            mCurrentSound.SetPitch(mRpm * mMaxPitch);
            mCurrentSound.SetVolume(volume);
            mCurrentSound.Play3D(mCarPos);
        }

        if (mPrevSound != null)
        {
            mPrevSound.SetPitch(mMaxPitch);
            mPrevSound.SetVolume(1.0f - volume);
            mPrevSound.Play3D(mCarPos);
        }
    }

    void StopSound()
    {
        if (mCurrentSound != null)
        {
            mCurrentSound.Pause();
        }

        if (mPrevSound != null)
        {
            mPrevSound.Pause();
        }
    }

    void UpdateSound()
    {
        float volume = GetGearSoundVolume(mCurrentGear, mRpm);

        if (mCurrentSound != null)
        {
            mCurrentSound.SetPitch(mRpm * mMaxPitch);
            mCurrentSound.SetVolume(volume);
            // The position follows the car every update so the 3D sound tracks it.
            mCurrentSound.SetPosition(mCarPos);
        }
        if (mPrevSound != null)
        {
            mPrevSound.SetPitch(mMaxPitch);
            mPrevSound.SetVolume(1.0f - volume);
            mPrevSound.SetPosition(mCarPos);
        }
    }

    public void ReleaseSounds()
    {
        // The current and previous references are cleared first. Each gear's source is then
        // destroyed through a ref to its array slot, so the change lands in the array rather than
        // in a copy.
        mCurrentSound = null;
        mPrevSound = null;

        for (int i = 0; i < mGears.Length; ++i)
        {
            if (mGears[i].mSound != null)
            {
                CEngine.DestroySoundSource(ref mGears[i].mSound);
            }
        }
    }

    // gear data
    struct TGear
    {
        public float mRevUpSeconds;
        public float mRevDownSeconds;
        public float mMaxTorque;
        public float mTorque;
        public float mMaxSpeed;

        public CSource mSound;

        public TGear(float enginePower, float revUpSec, float revDownSec, float ratio, string sampleName, int listener)
        {
            mRevUpSeconds = revUpSec;
            mRevDownSeconds = revDownSec;
            // Max torque is engine force times ratio, e.g. 100 * 0.62 = 62 for gear 3.
            mMaxTorque = enginePower * ratio;
            mTorque = 0;
            mMaxSpeed = 0;
            mSound = CEngine.CreateSoundSource(sampleName,listener);
        }
    }
}
