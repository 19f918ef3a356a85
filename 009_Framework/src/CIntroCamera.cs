/*
 * Moves a look-at camera in the main scene once around a fixed target over a set number of
 * seconds, and ties bloom strength to how directly the camera faces the sun. Update runs the orbit
 * step and then the bloom step. The constructor calls Update once with zero elapsed time so the
 * camera is placed before the first frame. OrbitCompleted and GetPercentCompleted report progress.
 */
using Framework;
using Framework.Gfx;
using Framework.Logic;

//-----------------------------------------------------------------------------
// CIntroCamera
//-----------------------------------------------------------------------------
public class CIntroCamera : CEntity
{
	//-------------------------------------------------------------------------
	// Members
	//-------------------------------------------------------------------------
	private CCamera mCamera;
	private float mDistance;
	private float mHeight;
	private TAngle mStartAngle;
	private TAngle mSunAngle;
	private CShader mBloomShader;
	private TTime mOrbitDuration;
	private TTime mOrbitCurrentTime;

	//-------------------------------------------------------------------------
	public CIntroCamera(int entityId, int cameraId, TVector3 target, float distance, float height, float near, float far, float fov, TAngle startAngle, TAngle sunAngleXZ, CShader bloomShader, int orbitDurationSeconds)
		: base(entityId)
	{
		mCamera = CEngine.GetScene((int)ESceneId.MAIN).CreateCamera(cameraId, CCamera.EMode.LOOKAT, near, far, fov);
		mDistance = distance;
		mHeight = height;
		mStartAngle = startAngle;
		mSunAngle = sunAngleXZ;
		mBloomShader = bloomShader;
		mOrbitDuration = new TTime(orbitDurationSeconds * 1000);

		mCamera.SetTarget(target);
		Update(new TTime(0));
    }

	//-------------------------------------------------------------------------
	public void Release()
	{
		if (mCamera != null)
		{
			CEngine.GetScene((int)ESceneId.MAIN).DestroyCamera(ref mCamera);
		}

		mBloomShader = null;
    }

	//-------------------------------------------------------------------------
	public CCamera GetCamera()
	{
		return mCamera;
    }

	//-------------------------------------------------------------------------
	public override void Update(TTime elapsed)
	{
		base.Update(elapsed);

		UpdatePosition(elapsed);
		UpdateBloom();
    }

	//-------------------------------------------------------------------------
	void UpdatePosition(TTime elapsed)
	{
		if (mOrbitCurrentTime < mOrbitDuration)
		{
			// progress is taken before elapsed is added, so the camera trails the clock by one
			// step. Once the clock reaches the duration, the position is no longer updated.
			float progress = CMathUtils.Clamp(mOrbitCurrentTime.ToFloatSeconds() / mOrbitDuration.ToFloatSeconds(), 0f, 1f);
			mOrbitCurrentTime += elapsed;

			// The orbit angle is held at 40 degrees until progress passes 40/360. With a 9 s
			// orbit, it stays at 40 for the first second and reaches 180 at 4.5 s.
			TAngle angle = new TAngle(CMathUtils.Clamp(360f * progress, 40f, 360f), true);
			angle += mStartAngle;

			TVector3 target = mCamera.GetTarget();
			TVector3 dir = angle.GetDirectionXZ();
			TVector3 height = new TVector3(0, mHeight, 0);

			// The camera sits mDistance back from the target along the orbit direction and mHeight
			// above it.
			mCamera.SetPosition(target - (dir * mDistance) + height);
		}
    }

	//-------------------------------------------------------------------------
	void UpdateBloom()
	{
		CScene scene = CEngine.GetScene((int)ESceneId.MAIN);
		// Bloom only changes while this camera is the scene's first camera and a shader was given.
		if (mBloomShader != null && mCamera.GetId() == scene.GetFirstCameraId())
		{
			TAngle diff = TAngle.GetShortestDistance(mCamera.GetRotation().mYaw, mSunAngle);
			
			float perc = CMathUtils.Abs(diff.ToDegrees(false));
			// Scaling by 4/180 gives the full effect within 45 degrees. Facing the sun gives
			// intensity 3, 22.5 degrees off gives perc 0.5 and intensity 2, and 45 degrees or more
			// gives 1.
			perc = CMathUtils.Clamp(4 * perc / 180, 0, 1);

			mBloomShader.SetBloomIntensity(CMathUtils.Lerp(1.0f, 3.0f, 1 - perc));
        }
    }

	//-------------------------------------------------------------------------
	public bool OrbitCompleted()
	{
		return (mOrbitCurrentTime >= mOrbitDuration);
    }

	//-------------------------------------------------------------------------
	public float GetPercentCompleted()
	{
		// Not clamped, because the last step can push the clock past the duration and give a value
		// above 1.
		return (mOrbitCurrentTime.ToFloatSeconds() / mOrbitDuration.ToFloatSeconds());
    }
}
