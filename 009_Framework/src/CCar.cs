using System;
using System.Linq;
using Framework;
using Framework.Audio;
using Framework.Gfx;
using Framework.Input;
using Framework.Phys;
using Framework.Logic;

/// <summary>
/// Player car entity: keeps a box physics body and a rendered model in step each frame, and turns
/// throttle, brake and steering input into forces on the body.
/// </summary>
public class CCar : CEntity
{
	#region [ Enum ]

	/// <summary>
	/// Creation settings for one car; the constructor copies them and may scale the car data copy
	/// by setup.
	/// </summary>
	public struct TParams
	{
		public CCarDatabase.TRecord mData;
		public float mRoadHeightOffset;
		public CBezierSpline mSpline;
		public int mStartSection;
		public float mStartLaneOffs;
		public float mStartDistance;
		public CTerrain mTerrain;
		public string mEnvironmentMap;
		public bool mImpulseSteering;
		public TColor mColor;
		public bool mAutomaticGearbox;
		public bool mShakeCamera;   // Can this car trigger a camera shake
		public bool mVibration;     // Can this car trigger gamepad vibration
		public CReader mInputReader;
		public bool mPrimaryCamera;
		public int mSetup;
	}

	#endregion

	#region [ Fields ]

	private CModel mModel;  // The car 3D model
	private CBody mBody;    // The collision body we use to simulate the car (box)
	private TParams mParams;
	private float mThrottle;
	private float mBrake;
	private float mSteering;
	private TAngle mMaxSteeringAngle;
	private TAngle mMinSteeringAngle;
	private float mSteeringAngleThreshold;
	private bool mReversing;
	private float mLinearVelocity;
	private float mTraction;
	private CGearBox mGearBox;

	// Sounds
	private CSource mSkidSound;
	private CSource mCrashCarSound;
	private CSource mCrashWallSound;

	// Car meshes
	private CMesh mFrontLeftWheelMesh;
	private CMesh mFrontRightWheelMesh;
	private CMesh mRearWheelsMesh;
	private CMesh mBodyMesh;
	private CMesh mInteriorMesh;

	// Collision management
	private bool mColliding;
	private CBody.TCollisionInfo mCollisionInfo;

	// Are we off-road?
	private bool mOffRoad;

	// Particle emitters
	private CParticleEmitter mSmokeEmitter;

	// Slipstream
	private float mSlipStream;

	// Vibration counter
	private int mVibrationCounter;

	#endregion

	#region [ Creation and Destruction ]

	/// <summary>
	/// Setup 1 trades grip for engine force and setup 2 does the reverse; any other value keeps the
	/// data unchanged. The scaling applies to this car's copy, while the body creation below reads
	/// drag and size from the unscaled parameter.
	/// </summary>
	public CCar(int id, CCar.TParams param)
		: base(id)
	{
		// Copy parameters
		mParams = param;
		
		// Check setups
		if ( mParams.mSetup == 1 )
		{
			// Setup A
			mParams.mData.mEngineForce *= 1.05f;
			mParams.mData.mGrip *= 0.7f;
		}
		else if ( mParams.mSetup == 2 )
		{
			// Setup B
			mParams.mData.mEngineForce *= 0.95f;
			mParams.mData.mGrip *= 1.3f;
		}
		
		// Calculate the world matrix for this spline section and convert it to a 
		// position and angle in radians (yaw only)
		TVector3 startPosition, startDir, startRightDir;
		// GetPoint takes section and distance by reference, so the stored start section and
		// distance may be adjusted by the spline.
		mParams.mSpline.GetPoint(ref mParams.mStartSection, ref mParams.mStartDistance,
			out startPosition, out startDir, out startRightDir);
		TAngle startYaw = startDir.GetAngleXZ();

		// Calculate start position
		startRightDir *= mParams.mStartLaneOffs;
		// The lane offset is in units along the right vector, so a negative offset moves the car
		// to the left of the spline.
		startPosition = startPosition + startRightDir;

		// Calculate terrain height
		float startHeight = mParams.mTerrain.GetHeightAtPoint(startPosition);
		startHeight += mParams.mRoadHeightOffset;
		
		// Create the model
		SetupModel(Framework.Gfx.CEngine.GetScene((int)ESceneId.MAIN));
		mModel.SetPosition(new TVector3(startPosition.mX, startHeight, startPosition.mZ));
		mModel.SetRotation(new TAngle3(startYaw, TAngle.Zero(), TAngle.Zero()));

		// Create the collision body
		CBody.TParams bodyParams;
		bodyParams.mShape = CBody.EShape.BOX;
		bodyParams.mSize = new TVector3(param.mData.mWidth, param.mData.mHeight, param.mData.mLength);
		bodyParams.mPivotOffset = param.mData.mPivotOffset;
		bodyParams.mMass = 1.0f;
		bodyParams.mLinearDrag = param.mData.mLinearDrag;
		bodyParams.mAngularDrag = param.mData.mAngularDrag;
		bodyParams.mRestitution = 0.1f;
		bodyParams.mFriction = 0.1f;

		// The body starts at the spline height without the terrain height; only the model is
		// lifted, and Update keeps taking the model height from the terrain.
		mBody = Framework.Phys.CEngine.CreateBody(bodyParams, startPosition, startYaw);
		mBody.SetCollisionCallback(this.OnCollision);
		
		// Init other stuff
		mLinearVelocity = 0.0f;
		mColliding = false;
		mOffRoad = false;
		mThrottle = 0.0f;
		mBrake = 0.0f;
		mSteering = 0.0f;
		
		// Steering
		mMaxSteeringAngle = new TAngle(param.mData.mMaxSteeringAngle, true);
		mMinSteeringAngle = new TAngle(param.mData.mMaxSteeringAngle/2, true);
		mSteeringAngleThreshold = CMathUtils.KMHToMetersPerSecond(240);

		// Reversing
		mReversing = false;

		// Traction
		mTraction = 1.0f;

		// Slipstream
		mSlipStream = 1.0f;
		
		// Vibration counter
		mVibrationCounter = 0;

		// Create sounds

		// Use the first listener for the first camera and the second listener
		// for the second (or only) camera
		int listenerId = param.mPrimaryCamera ? 0 : 1;
		mSkidSound = Framework.Audio.CEngine.CreateSoundSource(param.mData.mSkidSound, listenerId);
		mCrashCarSound = Framework.Audio.CEngine.CreateSoundSource(param.mData.mCrashCarSound, listenerId);
		mCrashWallSound = Framework.Audio.CEngine.CreateSoundSource(param.mData.mCrashWallSound, listenerId);

		// The gear box takes the same listener as the other sounds so engine audio belongs to the
		// same camera.
		mGearBox = new CGearBox(param.mAutomaticGearbox,
						mParams.mData, GetPosition(), listenerId);
		
		InitParticleEmitters(id);
	}

	/// <summary>
	/// Call once when the car leaves the world; the smoke emitter is dereferenced without a null
	/// check, so a second call throws.
	/// </summary>
	public void Release()
	{
		// Release reference to input
		mParams.mInputReader = null;

		CWorld.RemoveEntity(mSmokeEmitter.GetId());
		mSmokeEmitter.Release();
		mSmokeEmitter = null;

		// Release gear box
		mGearBox.ReleaseSounds();

		// Release the sounds
		if (mSkidSound != null)
			Framework.Audio.CEngine.DestroySoundSource(ref mSkidSound);
		if (mCrashCarSound != null)
			Framework.Audio.CEngine.DestroySoundSource(ref mCrashCarSound);
		if (mCrashWallSound != null)
			Framework.Audio.CEngine.DestroySoundSource(ref mCrashWallSound);

		// The body is only destroyed together with the model, so both are treated as living and
		// dying as a pair.
		if (mModel != null)
		{
			Framework.Gfx.CEngine.GetScene((int)ESceneId.MAIN).DestroyModel(ref mModel);
			mBody.SetCollisionCallback(null);
			Framework.Phys.CEngine.DestroyBody(ref mBody);
		}
	}

	private void SetupModel(CScene scene)
	{
		mModel = scene.CreateModel(mParams.mData.mModelName);

		// Get the wheels and the body
		mFrontLeftWheelMesh = mModel.GetMesh("front_left1");
		// Mesh names must match the model file exactly; a missing mesh returns null and the code
		// that uses it must check for null.
		mFrontRightWheelMesh = mModel.GetMesh("front_righ1");
		mRearWheelsMesh = mModel.GetMesh("rear_wheel1");
		mBodyMesh = mModel.GetMesh("body1");
		mInteriorMesh = mModel.GetMesh("interior1");
		CMesh shadowMesh = mModel.GetMesh("shadow1");

		// Set a slight bias for the shadow to avoid z-fighting
		if (shadowMesh != null)
		{
			shadowMesh.IncPosition(0.0f, 0.05f, 0.0f);
		}

		// Do we need to add a driver?
		if (!string.IsNullOrEmpty(mParams.mData.mDriverModel))
		{
			// Load the driver model - we want to separate it from the main model so that we
			// can destroy it properly when deleting this car model
			CModel driverModel = scene.CreateModel(mParams.mData.mDriverModel);

			// Get the first mesh in the model
			CMesh driverMesh = driverModel.GetFirstMesh();

			// Destroy the model, releasing all the meshes it contains, but we keep the
			// first one, which is the head mesh
			scene.DestroyModel(ref driverModel);
			
			// Link this mesh to the car model and rename it
			mModel.AddMesh(driverMesh, "driver", scene);
		}

		// Is there a normal map?
		bool normalMap = string.IsNullOrEmpty(mParams.mData.mNormalMap) ? false : true;

		// Setup shaders
		CMesh mesh = mModel.GetFirstMesh();
		// GetFirstMesh and GetNextMesh share an iterator on the model, so nothing inside this loop
		// may start another mesh walk.
		while (mesh != null)
		{
			// Create shader
			if (mesh == mBodyMesh)	// only the body gets a reflection
			{
				if (normalMap)
					mesh.SetShader("shaders\\Car", "Reflection");
				else
					mesh.SetShader("shaders\\Car", "NoReflection");

				// Replace main color
				mesh.ReplaceMainColor(mParams.mColor);
			}
			else if (mesh == shadowMesh)
				mesh.SetShader("shaders\\Car", "Shadow");
			else
				mesh.SetShader("shaders\\Car", "NoReflection");

			// Set parameters
			for (int i = 0; i < mesh.GetShaderCount(); i++)
			{
				CShader shader = mesh.GetShader(i);
				if (mesh == mBodyMesh)	// Only the body
				{
					if (normalMap)
					{
						shader.SetNormalMap(0, mParams.mData.mNormalMap);
						shader.SetEnvironmentMap(mParams.mEnvironmentMap);
						shader.SetFlipNormalMapZSign(mParams.mData.mFlipNormalMapAxis);
					}
				}
				shader.SetAmbientColor(new TColor(0.0f));
				shader.SetLight(0, new TVector3(-1.0f, 1.0f, 1.0f), new TColor(1.0f));
				shader.SetLight(1, new TVector3(1.0f, 0.0f, 0.0f), new TColor(0.4f));
				shader.SetLight(2, new TVector3(0.0f, 0.0f, -1.0f), new TColor(0.4f));
				shader.SetShininess(1.0f);
				shader.SetSpecularPower(15.0f);
				shader.SetReflectivity(0.1f);
			}

			// Advance to next mesh
			mesh = mModel.GetNextMesh();
		}
	}

	private void InitParticleEmitters(int carId)
	{
		CParticleEmitter.TParams param = new CParticleEmitter.TParams();
		CParticleEmitterDatabase db = CDatabaseManager.GetParticleEmitterDB();
		db.GetRecord("Smoke").CopyToEmitterParams(ref param);
		param.mSceneId = (int)ESceneId.MAIN;
		// Emitter id is carId + 200, e.g. car 101 gets 301; cars must have distinct ids or the
		// emitters collide in the world.
		mSmokeEmitter = new CParticleEmitter(
			(int)EEntityId.PARTICLE_EMITTER1 + carId - (int)EEntityId.CAR1, param);
		CWorld.AddEntity(mSmokeEmitter);
	}

	#endregion

	#region [ Getters and Setters ]
	public CCar.TParams GetParams()
	{
		return mParams;
	}

	public CGearBox GetGearBox()
	{
		return mGearBox;
	}

	public TVector3 GetPosition()
	{
		return mModel.GetPosition();
	}

	public TAngle3 GetRotation()
	{
		return mModel.GetRotation();
	}

	public float GetLinearVelocity()
	{
		return mLinearVelocity;
	}

	public bool GetReversing()
	{
		return mReversing;
	}

	public bool IsStopped()
	{
		// Below 0.5 m/s counts as stopped, so a slowly rolling car already reports true.
		return (mLinearVelocity < 0.5f) ? true : false;
	}

	/// <summary>
	/// Full angle at standstill, falling linearly to half at 240 km/h and above; at 120 km/h the
	/// limit is 75% of the maximum.
	/// </summary>
	public TAngle GetMaxSteeringAngle()
	{
		float velocityPercentage = CMathUtils.Clamp(mLinearVelocity / mSteeringAngleThreshold, 0.0f, 1.0f);
		return TAngle.Lerp(mMinSteeringAngle, mMaxSteeringAngle, 1.0f - velocityPercentage);
	}

	#endregion

	#region [ Actions ]

	public void Accelerate(float throttle)
	{
		mThrottle = CMathUtils.Clamp(throttle, 0.0f, 1.0f);
	}

	public void Brake(float brake)
	{
		mBrake = CMathUtils.Clamp(brake, 0.0f, 1.0f);
	}

	public void SetSteering(float steering)
	{
		mSteering = CMathUtils.Clamp(steering, -1.0f, 1.0f);
	}

	public void IncSteering(float inc)
	{
		SetSteering(mSteering + inc);
	}

	public void SetReversing(bool reverse)
	{
		// Store the reversing status
		mReversing = reverse;
		mGearBox.SetReversing(reverse);
	}

	public void SetSlipStream(float factor)
	{
		// 1.0 means no slipstream boost; the factor can raise drive force by at most 50%.
		mSlipStream = CMathUtils.Clamp(factor, 1.0f, 1.5f);
	}

	#endregion

	#region [ Update and Render Methods ]

	public override void Update(TTime elapsed)
	{
		base.Update(elapsed);

		// Store the current velocity
		mLinearVelocity = mBody.GetLinearVelocity();
		
		// Get the car direction from the angle
		TAngle angle = mBody.GetRotation().mYaw;
		TVector3 carDir = angle.GetDirectionXZ();

		// Update the gear box first so that it can calculate the current acceleration
		mGearBox.Update(elapsed, mReversing ? mBrake : mThrottle - mBrake, GetPosition(), mLinearVelocity);

		// Apply all the forces
		ApplyForces(elapsed, carDir);

		// Update model to have the same position and angle as the collision body
		TVector3 position = mBody.GetPosition();
		TAngle3 angles = mBody.GetRotation();

		// Calculate terrain height
		float height = mParams.mTerrain.GetHeightAtPoint(position);
		height += mParams.mRoadHeightOffset;
		// The model uses the terrain height while the body keeps its own height; the pitch and
		// roll below are taken from the body position.
		TVector3 position0 = new TVector3(position.mX, height, position.mZ);

		// Adapt car pitch and roll so that the wheels are aligned with the ground
		AdaptCarRotationsToTerrain(ref position, angles.mYaw, out angles.mPitch, out angles.mRoll);

		mModel.SetPosition(position0);
		mModel.SetRotation(angles);
		
		// Rotation for wheels
		RotateWheels(elapsed);
		RollBody();

		UpdateCollisionEvents();

		UpdateParticleEmitters(elapsed, carDir, mTraction < 0.8f);
	}

	private void AdaptCarRotationsToTerrain(ref TVector3 carPos, TAngle carYaw,
		out TAngle pitch, out TAngle roll)
	{
		// Find points at the front/rear and the left/right sides of the car, then get the terrain height
		// at those points, and finally calculate the slope angle between those points
		TVector3 carDir = carYaw.GetDirectionXZ();

		// Calculate pitch
		TVector3 p0 = carPos + carDir * mParams.mData.mLength * 0.5f;
		TVector3 p1 = carPos - carDir * mParams.mData.mLength * 0.5f;
		p0.mY = mParams.mTerrain.GetHeightAtPoint(p0);
		p1.mY = mParams.mTerrain.GetHeightAtPoint(p1);
		pitch = TAngle.GetSlope(p0, p1);

		// Calculate roll
		TVector3 carDirRight = (carYaw + new TAngle(90.0f, true)).GetDirectionXZ();
		p0 = carPos + carDirRight * mParams.mData.mWidth * 0.5f;
		p1 = carPos - carDirRight * mParams.mData.mWidth * 0.5f;
		p0.mY = mParams.mTerrain.GetHeightAtPoint(p0);
		p1.mY = mParams.mTerrain.GetHeightAtPoint(p1);
		roll = TAngle.GetSlope(p1, p0);
	}

	private void RollBody()
	{
		if (mBodyMesh != null && mInteriorMesh != null)
		{

			// Roll
			float roll = -1.5f * mBody.GetAngularVelocity();
			roll = CMathUtils.Clamp(roll, -3.0f, 3.0f);
			TAngle3 bodyAngle = new TAngle3(0, 0, roll, true);
			mBodyMesh.SetRotation(bodyAngle);
			mInteriorMesh.SetRotation(bodyAngle);
		}
	}

	private void ApplyForces(TTime elapsed, TVector3 carDir)
	{
		// Grip must run first: it resets and lowers mTraction, which acceleration and impulse
		// steering then use in this frame.
		ApplyGripForces(carDir);
		ApplyAccelerationForces(carDir);
		ApplyBrakingForces(elapsed, carDir);
		ApplySteeringForces(elapsed);
	}

	private void ApplyAccelerationForces(TVector3 carDir)
	{
		// Apply the acceleration forces so that they always point in the facing direction of the car
		if (!mReversing)
		{
			// The gear box takes care of how much acceleration we get in each gear (force
			// applied over time) and is in charge of sounds driven by this
			float acceleration = mGearBox.GetCurrentAcceleration();

			mBody.ApplyForce( carDir
				* acceleration
				* mTraction
				* mSlipStream);
		}
	}

	private void ApplyBrakingForces(TTime elapsed, TVector3 carDir)
	{
		if (mReversing)
		{
			// When reversing, the gear box acceleration pushes the car backwards
			float acceleration = mGearBox.GetCurrentAcceleration();
			mBody.ApplyForce(-carDir * acceleration);
		}
		else if (mBrake > 0.0f && mLinearVelocity > 1.0f)
		{
			// Find the current velocity direction
			TVector3 carVelDir = mBody.GetLinearVelocityVector().GetNormalized();

			// Force that will be applied by the mBrakes
			float brakeForce = mParams.mData.mBrakeForce * mBrake;

			// We apply the braking force in the inverse direction of the velocity, so we
			// get the shortest breaking trajectory
			mBody.ApplyForce(-carVelDir * brakeForce);

			// Since we are braking, we might want to downshift engine revs in the gearracy
			mGearBox.ReduceGearsToMatchSpeed(mLinearVelocity);
		}
	}

	private void ApplySteeringForces(TTime elapsed)
	{
		if (!CMathUtils.FloatEquals(mSteering, 0))
		{
			// Steering angle
			float steering = mReversing ? -mSteering : mSteering;
			float steeringAngle = steering * GetMaxSteeringAngle().ToRadians(true);

			// Get the resulting radius from the axis distance and the steering angle
			float radius = mParams.mData.mWheelAxisDist / CMathUtils.Sin(steeringAngle);

			// Calculate the angular velocity needed to effect this turning
			// radius at our current linear velocity
			float angularVelocity = mLinearVelocity / radius;

			// Calculate the difference between the new angular velocity and
			// the current one - this is the impulse that needs to be applied
			float angVelDiff = angularVelocity - mBody.GetAngularVelocity();
			
			if (mParams.mImpulseSteering)
				mBody.ApplyAngularImpulse(angVelDiff * mTraction);
			else
				mBody.ApplyTorque(new TVector3(angVelDiff * 10.0f, 0.0f, 0.0f));
		}
		
		// Ease out steering over time
		float deltaSteering = CMathUtils.Abs(mSteering);
		// Steering decays toward zero by 4 units per second and is clamped so it never overshoots
		// past zero in one frame.
		float dec = CMathUtils.Clamp(4.0f * elapsed.ToFloatSeconds(), 0.0f, deltaSteering);
		mSteering -= dec * CMathUtils.Sign(mSteering);
	}

	private void ApplyGripForces(TVector3 carDir)
	{
		mTraction = 1.0f;
		
		// At low velocities, ignore this code as the calculations of the angles are very imprecise
		if (mLinearVelocity > 6.0f && mParams.mData.mGrip > 0)
		{
			if (mReversing)
				carDir = carDir * -1.0f; // inverse angle when going reverse

			//Slip angle = direction car is facing - direction we are actually travelling in
			TAngle facingAngle = carDir.GetAngleXZ();

			//Get our actual velocity
			TVector3 vel = mBody.GetLinearVelocityVector();

			//Slip angle is the shortest angle difference between the direction we are facing
			//and the direction we are actually travelling in
			TAngle slipAngle = TAngle.GetShortestDistance(facingAngle, vel.GetAngleXZ());

			// Slip angles in degrees
			float slipAngleDeg = slipAngle.ToDegrees(false);

			//Work out by how far the slip angle exceeds the maximum grip angle
			float slipAngleExceeded = CMathUtils.Abs(slipAngleDeg) - mParams.mData.mGrip;
			if (slipAngleExceeded > 0.0f)
			{
				//Reduce the traction according to how far the angle is exceeded
				mTraction = 1.0f - CMathUtils.Clamp(slipAngleExceeded / 60.0f, 0.0f, 0.8f);

				//Apply a sideways force to make the car drift in the direction it was moving
				//Get sideways velocity
				TVector3 velNormalized = vel.GetNormalized();

				//More drift when the travelling speed is bigger
				float driftForce = mParams.mData.mDrift * (1.0f - mTraction) * mLinearVelocity;
				float driftTorque = driftForce * 0.3f * CMathUtils.Sign(slipAngleDeg);

				mBody.ApplyForce(velNormalized * driftForce);
				mBody.ApplyTorque(new TVector3(driftTorque, 0.0f, 0.0f));

				// We are sliding hard, so we want to downshift the engine to prevents the engine
				// from revving unidle
				mGearBox.ReduceGearsToMatchSpeed(mLinearVelocity);
			}
			// Play skid sound
			PlaySkidSound(mTraction < 0.8f);
		}
	}

	private void RotateWheels(TTime elapsed)
	{
		// Spinning of wheels, depends on linear velocity, elapsed time and wheel radius
		float dist = mLinearVelocity * elapsed.ToFloatSeconds();

		//Check if moving reverse
		dist *= (mReversing ? -1 : 1);

		//Wheel circumfence
		float circum = CMathUtils.TwoPi() * mParams.mData.mWheelRadius;

		//distance / diameter * fullrotation (360 degrees)
		TAngle wheelRotation = new TAngle(dist * 360.0f / circum, true);

		//Steering rotation
		TAngle steeringRotation = GetMaxSteeringAngle().GetScaled(-mSteering);

		//Rotate the wheels
		if (mFrontLeftWheelMesh != null)
		{
			TAngle3 rotation = mFrontLeftWheelMesh.GetRotation();
			rotation.mYaw = steeringRotation;
			rotation.mPitch += wheelRotation;
			mFrontLeftWheelMesh.SetRotation(rotation);
		}

		if (mFrontRightWheelMesh != null)
		{
			TAngle3 rotation = mFrontRightWheelMesh.GetRotation();
			rotation.mYaw = steeringRotation;
			rotation.mPitch += wheelRotation;
			mFrontRightWheelMesh.SetRotation(rotation);
		}

		if (mRearWheelsMesh != null)
		{
			mRearWheelsMesh.IncRotation(new TAngle3(TAngle.Zero(), wheelRotation, TAngle.Zero()));
		}
	}

	private void PlaySkidSound(bool play)
	{
		if (play)
		{
			if (mSkidSound.IsPlaying())
				mSkidSound.SetPosition(GetPosition());
			else
				mSkidSound.Play3D(GetPosition());
		}
		else
		{
			if (mSkidSound.IsPlaying())
				mSkidSound.Stop();
		}
	}

	private void UpdateCollisionEvents()
	{
		// Collisions from the physics callback are only recorded there and handled here, once per
		// frame, with only the last collision kept.
		if (mColliding)
		{
			mColliding = false;
			mGearBox.ReduceGearsToMatchSpeed(mLinearVelocity);
			if (mCollisionInfo.mStatic)
			{
				if (mCollisionInfo.mVelocityDifference > 10.0f && mCrashWallSound != null)
				{
					if (!mCrashWallSound.IsPlaying())
						mCrashWallSound.Play3D(GetPosition());
				}
			}
			else
			{
				if (mCollisionInfo.mVelocityDifference > 10.0f && mCrashCarSound != null)
				{
					if (!mCrashCarSound.IsPlaying())
						mCrashCarSound.Play3D(GetPosition());
				}
			}

			if (mParams.mShakeCamera && mCollisionInfo.mVelocityDifference > 0.0f)
			{
				// Find camera entities and trigger a shake
				int firstCamera = mParams.mPrimaryCamera ? 0 : 1;
				int cameraId = firstCamera + (int)EEntityId.CHASE_CAMERA_NEAR;
				int cameraEnd = firstCamera + (int)EEntityId.FIRST_PERSON_CAMERA;
				for (; cameraId <= cameraEnd; cameraId += 2)
				{
					CChaseCamera chaseCam = CWorld.GetEntity(cameraId) as CChaseCamera;
					if (chaseCam != null && !chaseCam.IsShaking())
					{
						float shakeMagnitude = CMathUtils.Clamp(
							0.05f * mCollisionInfo.mVelocityDifference, 0.0f, 0.2f);
						chaseCam.Shake(new TTime(800), shakeMagnitude, 1.0f);
					}
				}
			}

			if (mParams.mVibration)
			{
				// Left motor strength is the impact speed over 20, so 20 m/s or more asks for full
				// strength.
				mParams.mInputReader.SetLeftVibration(mCollisionInfo.mVelocityDifference / 20.0f);
				mVibrationCounter++;
			}
		}
		else
		{
			if (mParams.mVibration && mVibrationCounter > 0)
			{
				// After the last collision the left motor keeps running for about ten more frames
				// before it is switched off.
				if (mVibrationCounter > 10)
				{
					mParams.mInputReader.SetLeftVibration(0.0f);
					mVibrationCounter = 0;
				}
				else
					mVibrationCounter++;
			}
		}
	}

	private void OnCollision(CBody.TCollisionInfo info)
	{
		mCollisionInfo = info;
		mColliding = true;
	}

	public void SetOffRoad(bool isOffRoad)
	{
		if (isOffRoad)
		{
			// Off-road adds 20% drag on top of the car data value, and the right motor scales with
			// speed, full at 120 m/s.
			mBody.SetLinearDrag(mParams.mData.mLinearDrag * 1.2f);
			mGearBox.ReduceGearsToMatchSpeed(mLinearVelocity);
			if (mParams.mVibration)
				mParams.mInputReader.SetRightVibration(mLinearVelocity / 120.0f);
		}
		else
		{
			mBody.SetLinearDrag(mParams.mData.mLinearDrag);
			if (mParams.mVibration)
				mParams.mInputReader.SetRightVibration(0.0f);
		}
		mOffRoad = isOffRoad;
	}

	private void UpdateParticleEmitters(TTime elapsed, TVector3 carDir, bool skidding)
	{
		// Smoke comes from driving off-road above 4 m/s or from skidding with traction below 0.8.
		bool isEmitting = (mOffRoad && mLinearVelocity > 4.0f) ? true : skidding;

		mSmokeEmitter.Enable(isEmitting);
		if (isEmitting)
		{
			TVector3 wheelPos;

			// Both smoke points are moved back by the axle distance and down 0.5 from the front
			// wheel meshes; these meshes are used without null checks.
			wheelPos = mFrontLeftWheelMesh.GetPosition() - carDir * mParams.mData.mWheelAxisDist;
			wheelPos.mY -= 0.5f;
			mSmokeEmitter.SetPosition1(wheelPos);

			wheelPos = mFrontRightWheelMesh.GetPosition() - carDir * mParams.mData.mWheelAxisDist;
			wheelPos.mY -= 0.5f;
			mSmokeEmitter.SetPosition2(wheelPos);
		}
	}

	public void EnableVibration(bool enable)
	{
		mParams.mVibration = enable;
		mVibrationCounter = 0;
	}
	
	#endregion
}
