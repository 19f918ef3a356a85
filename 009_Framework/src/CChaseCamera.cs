/*
 * Keeps a look-at camera trailing a car: every Update places it behind the car along a yaw angle,
 * or ahead of it when inverted. It then sets a bloom shader's intensity from that angle's offset
 * to the sun and adds a decaying shake along the view. With swing on, the angle eases toward the
 * car's yaw instead of copying it. The constructor sets up a full or half-screen viewport,
 * positions the camera once, and registers keyboard or gamepad handlers for height, distance and
 * field of view. These handlers share one action group, which Release clears together with the
 * camera.
 */
using Microsoft.Xna.Framework.Input;
using Framework;
using Framework.Gfx;
using Framework.Input;
using Framework.Logic;
using Framework.Gui;

public class CChaseCamera : CEntity
{
    private CCamera mCamera;
    private CCar mCar;
    private float mDistance;
    private float mHeight;
    private float mDistanceInc;
    private float mHeightInc;
    private float mFovInc;
    private TAngle mAngle; // Current angle.
    /// <summary>
    /// When true the camera angle lags behind the car's yaw; when false it copies the yaw each
    /// frame.
    /// </summary>
    private bool mSwing;
    private bool mInverted;
    private TAngle mSunAngle;
    private CShader mBloomShader;
    /// <summary>
    /// Shake runs while mShakeCurrentTime is below mShakeDuration; Shake resets the timer to
    /// restart it.
    /// </summary>
    private TTime mShakeDuration;
    private TTime mShakeCurrentTime;
    private float mShakeRadius;
    private float mShakeFrequency;

    public enum EViewport
    {
        FULLSCREEN,
        TOPHALF,
        BOTTOMHALF
    }

    public CChaseCamera(
        CCar car,
        int entityId,
        int cameraId,
        bool swing,
        float distance,
        float height,
        float near,
        float far,
        float fov,
        TAngle sunAngleXZ,
        CShader bloomShader,
        EViewport viewport
    ) : base(entityId)
    {
        CScene scene = CEngine.GetScene((int)ESceneId.MAIN);
        mCamera = scene.CreateCamera(cameraId, CCamera.EMode.LOOKAT, near, far, fov);
        mCar = car;
        mDistance = distance;
        mHeight = height;
        mDistanceInc = 0.01f;
        mHeightInc = 0.01f;
        mFovInc = 0.1f;
        mAngle = mCar.GetRotation().mYaw;
        mSwing = swing;
        mInverted = false;
        mSunAngle = sunAngleXZ;
        mBloomShader = bloomShader;
        mShakeRadius = 0;
        mShakeFrequency = 0;

        int width = scene.GetRenderTargetWidth();
        // Half-height viewports leave a 4 pixel gap: at 720 pixels the top view spans rows 0 to
        // 357 and the bottom one starts at row 362, each 358 high.
        int height2 = scene.GetRenderTargetHeight() / 2;

        switch (viewport)
        {
            case EViewport.TOPHALF:
                mCamera.SetViewport(0, 0, width, height2 - 2);
                mCamera.ScaleAspectRatio(2);
                mCamera.ScaleFOV(0.5f);
                // Only a positive follow distance is stretched for the narrower view, e.g. 5
                // becomes 8.5; zero or negative distances are left as they are.
                mDistance *= (mDistance > 0) ? 1.7f : 1;
                break;
            case EViewport.BOTTOMHALF:
                mCamera.SetViewport(0, height2 + 2, width, height2 - 2);
                mCamera.ScaleAspectRatio(2);
                mCamera.ScaleFOV(0.5f);
                mDistance *= (mDistance > 0) ? 1.7f : 1;
                break;
        }

        // Zero elapsed time places the camera at once; mAngle already equals the car's yaw, so
        // swing has nothing to ease.
        Update(new TTime());

        if (CPlatform.IsPC())
        {
            CReader reader0 = CReader.First();
            reader0.RegisterKeyboardAction(
                TAction.EGroup.CHASE_CAMERA_CONTROL,
                TAction.EDescriptor.PRESSED_ONCE,
                Keys.PageUp,
                OnHeightUp
            );
            reader0.RegisterKeyboardAction(
                TAction.EGroup.CHASE_CAMERA_CONTROL,
                TAction.EDescriptor.PRESSED_ONCE,
                Keys.PageDown,
                OnHeightDown
            );
            reader0.RegisterKeyboardAction(
                TAction.EGroup.CHASE_CAMERA_CONTROL,
                TAction.EDescriptor.PRESSED_ONCE,
                Keys.Home,
                OnMoveForward
            );
            reader0.RegisterKeyboardAction(
                TAction.EGroup.CHASE_CAMERA_CONTROL,
                TAction.EDescriptor.PRESSED_ONCE,
                Keys.End,
                OnMoveBackward
            );
            // Add narrows the field of view and Subtract widens it; the gamepad branch has no
            // field-of-view controls.
            reader0.RegisterKeyboardAction(
                TAction.EGroup.CHASE_CAMERA_CONTROL,
                TAction.EDescriptor.PRESSED_ONCE,
                Keys.Add,
                OnDecFov
            );
            reader0.RegisterKeyboardAction(
                TAction.EGroup.CHASE_CAMERA_CONTROL,
                TAction.EDescriptor.PRESSED_ONCE,
                Keys.Subtract,
                OnIncFov
            );
        }
        else
        {
            CReader reader0 = CReader.First();
            reader0.RegisterGamePadAction(
                TAction.EGroup.CHASE_CAMERA_CONTROL,
                TAction.EDescriptor.PRESSED_ONCE,
                Microsoft.Xna.Framework.Input.Buttons.DPadRight,
                OnHeightUp
            );
            reader0.RegisterGamePadAction(
                TAction.EGroup.CHASE_CAMERA_CONTROL,
                TAction.EDescriptor.PRESSED_ONCE,
                Microsoft.Xna.Framework.Input.Buttons.DPadLeft,
                OnHeightDown
            );
            reader0.RegisterGamePadAction(
                TAction.EGroup.CHASE_CAMERA_CONTROL,
                TAction.EDescriptor.PRESSED_ONCE,
                Microsoft.Xna.Framework.Input.Buttons.DPadUp,
                OnMoveForward
            );
            reader0.RegisterGamePadAction(
                TAction.EGroup.CHASE_CAMERA_CONTROL,
                TAction.EDescriptor.PRESSED_ONCE,
                Microsoft.Xna.Framework.Input.Buttons.DPadDown,
                OnMoveBackward
            );
        }
    }

    public void Release()
    {
        if (mCamera != null)
        {
            // Guarded so a Release after the camera is gone skips the scene call; the input group
            // is cleared either way.
            CEngine.GetScene((int)ESceneId.MAIN).DestroyCamera(ref mCamera);
        }
        CReader.First().ClearGroup(TAction.EGroup.CHASE_CAMERA_CONTROL);
        mCar = null;
        mBloomShader = null;
    }

    public CCamera GetCamera()
    {
        return mCamera;
    }

    public void Invert(bool invert)
    {
        mInverted = invert;
    }

    public void SetCar(CCar car)
    {
        mCar = car;
        // Snaps to the new car's yaw and repositions at once, so a swinging camera does not ease
        // over from the old car.
        mAngle = mCar.GetRotation().mYaw;
        Update(new TTime());
    }

    public CCar GetCar()
    {
        return mCar;
    }

    public void Shake(TTime duration, float radius, float frequency)
    {
        // Restarting the timer replaces any shake already running instead of adding to it.
        mShakeCurrentTime.Clear();
        mShakeDuration = duration;
        mShakeRadius = radius;
        mShakeFrequency = frequency;
    }

    public override void Update(TTime elapsed)
    {
        base.Update(elapsed);

        UpdateSwing(elapsed);

        UpdateBloom();

        UpdateShake(elapsed);
    }

    private void UpdateSwing(TTime elapsed)
    {
        if (mSwing)
        {
            TAngle diff = TAngle.GetShortestDistance(mAngle, mCar.GetRotation().mYaw);
            // Closes a fraction of the shortest-way gap each frame: a 1/60 s frame covers about
            // 6.7 percent, and any frame of 0.25 s or longer snaps to the yaw.
            float progress = CMathUtils.Clamp(elapsed.ToFloatSeconds() * 4, 0, 1);
            mAngle += diff.GetScaled(progress);
            SetPositionAndTargetFromAngle(mAngle);
        }
        else
        {
            mAngle = mCar.GetRotation().mYaw;
            SetPositionAndTargetFromAngle(mAngle);
        }
    }

    private void SetPositionAndTargetFromAngle(TAngle angle)
    {
        TVector3 dir = angle.GetDirectionXZ();
        TVector3 offset = new TVector3(0, mHeight, 0);
        TVector3 carPos = mCar.GetPosition();
        if (mInverted)
        {
            // Inverting flips the direction so the camera sits ahead looking back; with swing it
            // sits 1.05 times the distance away, e.g. 5.25 for 5.
            dir *= (mSwing) ? -1.05f : -1;
        }
        mCamera.SetPosition(carPos - dir * mDistance + offset);
        // Putting the target at the far-plane distance along the direction keeps the view nearly
        // level, looking past the car.
        mCamera.SetTarget(carPos + dir * mCamera.GetFar());
    }

    private void UpdateBloom()
    {
        // Only the scene's first camera sets the intensity, so a second split-screen camera given
        // the same shader does not overwrite it.
        if (
            mBloomShader != null &&
            mCamera.GetId() == CEngine.GetScene((int)ESceneId.MAIN).GetFirstCameraId()
        )
        {
            TAngle diff = TAngle.GetShortestDistance(mAngle, mSunAngle);
            float degrees = CMathUtils.Abs(diff.ToDegrees(false));

            if (mInverted)
            {
                degrees = 180 - degrees;
            }
            // Intensity peaks when facing the sun and fades out by 45 degrees: 0 gives 3, 22.5
            // gives 2, and 45 or more gives 1; inverted views measure from the opposite direction.
            degrees = CMathUtils.Clamp((4.0f * degrees) / 180.0f, 0, 1);

            mBloomShader.SetBloomIntensity(CMathUtils.Lerp(1, 3, 1 - degrees));
        }
    }

    private void UpdateShake(TTime elapsed)
    {
        if (mShakeCurrentTime < mShakeDuration)
        {
            // Progress is taken before elapsed is added, so the first frame of a shake starts at
            // zero offset.
            float progress = CMathUtils.Clamp(
                mShakeCurrentTime.ToFloatSeconds() / mShakeDuration.ToFloatSeconds(),
                0,
                1
            );
            mShakeCurrentTime += elapsed;
            float radius = mShakeRadius * (1 - progress);
            // The radius decays linearly to zero while the sine completes mShakeFrequency cycles
            // over the duration, e.g. 3 cycles for frequency 3.
            float angle = 360 * progress * mShakeFrequency;
            float dist = CMathUtils.Sin(CMathUtils.Deg2Rad(angle)) * radius;
            // UpdateSwing sets position and target afresh earlier in each Update, so this offset
            // is applied to a newly placed camera every frame.
            mCamera.MoveForward(dist);
        }
    }

    public bool IsShaking()
    {
        return mShakeCurrentTime < mShakeDuration;
    }

    private void OnHeightUp(TAction action)
    {
        // Height and distance change by 0.01 per press and the field of view by 0.1; height and
        // distance are not clamped.
        mHeight += mHeightInc;
    }

    private void OnHeightDown(TAction action)
    {
        mHeight -= mHeightInc;
    }

    private void OnMoveForward(TAction action)
    {
        mDistance -= mDistanceInc;
    }

    private void OnMoveBackward(TAction action)
    {
        mDistance += mDistanceInc;
    }

    private void OnIncFov(TAction action)
    {
        mCamera.IncFOV(mFovInc);
    }

    private void OnDecFov(TAction action)
    {
        mCamera.IncFOV(-mFovInc);
    }
};
