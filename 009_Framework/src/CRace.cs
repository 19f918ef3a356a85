/*
 * Runs one race through a state machine that Update advances once per frame. While LOADING it
 * builds splines, scenery and the track in the first call, then runs one track construction step
 * per call; when construction ends it spawns cars, drivers and cameras. It then moves through
 * intro, countdown, running and finishing, fading master volume at each change. Cars, drivers and
 * cameras are registered in CWorld under entity ids offset from enum bases, and teardown looks
 * them up by the same ids. mDrivers is re-sorted into race order each frame while running or
 * finishing, and position updates, nearby-car lists and results all read that order.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using Framework;
using Framework.Input;
using Framework.Gfx;
using Framework.Logic;
using CAudioEngine = Framework.Audio.CEngine;

public class CRace
{
    /// <summary>
    /// Race modes. CHAMPIONSHIP and RALLY take human flags and driver names from mChampionship.
    /// SPLITSCREEN adds a second player and skips the intro. PRACTICE never calls CheckFinish, so
    /// it never leaves RUNNING that way.
    /// </summary>
    public enum EType
    {
        PRACTICE,
        SINGLE,
        CHAMPIONSHIP,
        RALLY,
        SPLITSCREEN
    }

    /// <summary>
    /// Update moves through these in declared order. SPLITSCREEN jumps from LOADING straight to
    /// WAITING, and Restart returns to WAITING from any state.
    /// </summary>
    public enum EState
    {
        LOADING,
        INTRO,
        WAITING,
        RUNNING,
        FINISHING,
        FINISHED
    }

    /// <summary>
    /// Settings copied into mParams by the constructor. The fields ending in 2 are used only for
    /// the second human car.
    /// </summary>
    public struct TParams
    {
        public EType mType;

        public CTrackDatabase.TRecord mTrackData;

        /// <summary>
        /// Each grid index i from 0 to mNumCars-1 gets entity ids CAR1+i and DRIVER1+i. Outside
        /// championship modes the first mNumHumanDrivers indices are human.
        /// </summary>
        public int mNumCars;
        public int mNumHumanDrivers;

        public string mSelectedCar;
        public string mSelectedCar2;
        public TColor mSelectedColor;
        public TColor mSelectedColor2;
        
        /// <summary>
        /// Whole seconds, turned into millisecond TTime values by the constructor and Restart.
        /// </summary>
        public int mSecondsToStart;
        public int mSecondsAfterFinish;
        public int mLaps;

        public CChampionship mChampionship;

        public bool mReverseTrack;
        public bool mAutomaticGearbox;
        public bool mAutomaticGearbox2;

        /// <summary>
        /// Setup index for the first human's car; bots always get setup 0.
        /// </summary>
        public int mCarSetup;
        public int mCarSetup2;
    }

    private TParams mParams;

    private CTerrain mTerrain;
    private CTrack mTrack;
    /// <summary>
    /// Stays null until loading finishes, because it is created only just before cars and drivers
    /// are spawned. While racing, Update sorts it with CompareDriver, so index 0 is the leader.
    /// </summary>
    private CArray<CDriver> mDrivers;

    /// <summary>
    /// Counts down during WAITING; the race starts once it goes negative.
    /// </summary>
    private TTime mStartCountdown;
    private TTime mFinishDelay;
    /// <summary>
    /// Builds up elapsed time; human drivers get their position once it passes 1000 ms.
    /// </summary>
    private TTime mNotifyPosDelay;
    private EState mState;
    private int mLoadingStep;
    /// <summary>
    /// Starts at 200 but InitTrack overwrites it with the track's own step count, so the loading
    /// percentage follows track construction.
    /// </summary>
    private int mMaxLoadingSteps;
    private CGridLights mGridLights;

    /// <summary>
    /// The first human car created. Creating cars and drivers checks this reference to tell player
    /// one from player two, so it must be null before cars are spawned.
    /// </summary>
    private CCar mFirstHumanCar;
    private CCar mSecondHumanCar;

    /// <summary>
    /// Entry 0 is the racing line used for the track and cars. Every later entry is a vegetation
    /// path whose label lists plant names.
    /// </summary>
    private CArray<CBezierSpline> mSplineList;

    /// <summary>
    /// Shared by vegetation placement and handed to every driver.
    /// </summary>
    private Random mRandGen;

    public CRace(TParams param)
    {
        mParams = param;

        // For example, 4 seconds becomes 4000 ms.
        mStartCountdown = new TTime(param.mSecondsToStart * 1000);
        mFinishDelay = new TTime(param.mSecondsAfterFinish * 1000);
        mNotifyPosDelay = new TTime();
        mState = EState.LOADING;
        mLoadingStep = 0;
        mMaxLoadingSteps = 200;
        // The grid light timings are derived from the countdown as 25%, 75% and 25% of it, so a
        // 4000 ms countdown gives 1000, 3000 and 1000.
        mGridLights = new CGridLights(mStartCountdown * 0.25f, mStartCountdown * 0.75f, mStartCountdown * 0.25f);

        mFirstHumanCar = null;
        mSecondHumanCar = null;

        mSplineList = null;

        mRandGen = new Random();

        RegisterDebugControls(CReader.First());
    }

    private void RegisterDebugControls(CReader reader)
    {
    }

    public EState GetState()
    {
        return mState;
    }

    /// <summary>
    /// Example: step 50 with 200 max steps gives 0.25.
    /// </summary>
    public float GetLoadingPercent()
    {
        return mLoadingStep / (float)mMaxLoadingSteps;
    }

    /// <summary>
    /// Loads every spline from the SVG file, scales each one to the terrain's X and Z extent, and
    /// reverses only spline 0 when the track is reversed. Vegetation paths keep their direction.
    /// </summary>
    private void InitSplines(TParams param)
    {
        string splineFileName = Path.Combine(StorageContainer.TitleLocation, param.mTrackData.mSplineFileName);
        mSplineList = CBezierSplineLoader.LoadSVG(splineFileName);

        for (int i = 0; i < mSplineList.Size(); i++)
        {
            mSplineList.Get(i).ScaleTo(param.mTrackData.mTerrainLengthX, param.mTrackData.mTerrainLengthZ);
        }

        if (param.mReverseTrack)
        {
            mSplineList.Get(0).Reverse();
        }
    }

    /// <summary>
    /// Must run after InitSplines and before InitTrack, because it creates mTerrain, which the
    /// track, cars and vegetation heights all read.
    /// </summary>
    private void InitScenery(TParams param, CArray<CBezierSpline> splineList)
    {        
        // Setup terrain params

        CTerrain.TParams tparam;
       
        tparam.mHeightMap = param.mTrackData.mTerrainHeightmap;
        tparam.mLightMap = param.mTrackData.mTerrainLightmap;
        tparam.mBlendMap = param.mTrackData.mTerrainBlendmap;
        tparam.mLengthX = param.mTrackData.mTerrainLengthX;
        tparam.mLengthZ = param.mTrackData.mTerrainLengthZ;
        tparam.mMaxHeight = param.mTrackData.mTerrainMaxHeight;
        tparam.mTexture0 = param.mTrackData.mTerrainTexture0;
        tparam.mTexture1 = param.mTrackData.mTerrainTexture1;
        tparam.mTexture2 = param.mTrackData.mTerrainTexture2;
        tparam.mTexture3 = param.mTrackData.mTerrainTexture3;
        tparam.mNormalMapSuffix = "_normal";
        tparam.mTextureRepeat = param.mTrackData.mTerrainTextureRepeat;
        tparam.mDetailRepeat = param.mTrackData.mTerrainDetailRepeat;
        tparam.mShader = param.mTrackData.mTerrainShader;
        
        tparam.mFogColor = param.mTrackData.mFogColor;
        tparam.mFogEnabled = param.mTrackData.mFogEnabled;
        tparam.mFogDistance = param.mTrackData.mFogDistance;
        
        // A single white light pointing straight up the Y axis.
        tparam.mLight0Dir = new TVector3(0.0f, 1.0f, 0.0f);
        tparam.mLight0Color = new TColor(1.0f);
        tparam.mShininess = param.mTrackData.mTerrainShininess;
        tparam.mSpecular = param.mTrackData.mTerrainSpecular;     

        // Create terrain
        mTerrain = CEngine.GetScene((int)ESceneId.MAIN).CreateTerrain(tparam);

        // Create skydome
        float skyHeight = param.mTrackData.mWaterHeight > 0 ? 
            param.mTrackData.mWaterHeight - 10 : mTerrain.GetMinHeight();
        // The sky dome's base height is 10 units below the water when water exists, otherwise the
        // terrain's minimum height. For example, water at 20 puts it at 10.
        CEngine.GetScene((int)ESceneId.MAIN).CreateSkyBox("models\\skydome", param.mTrackData.mSkyTexture, "shaders\\SkyDome", 
            skyHeight, param.mTrackData.mFogColor, param.mTrackData.mSkyColor);

        // Create vegetation
        for (int i = 1; i < splineList.Size(); i++)
        {
            // The loop starts at 1 to skip the racing line at index 0.
            CBezierSpline spline = splineList.Get(i);
            // A label such as "a,b" yields two plant types placed along the same spline. Names
            // with no valid plant record are skipped.
            string[] plantNames = spline.GetLabel().Split(',');
            foreach (string plantName in plantNames)
            {
                CPlantDatabase.TRecord plantRecord = CDatabaseManager.GetPlantDB().GetRecord(plantName);
                if (plantRecord.IsValid())
                {
                    InitVegetation(spline, plantRecord, tparam, mRandGen);
                }
            }
        }
                
        // Create water
        if (param.mTrackData.mWaterHeight > 0)
        {
            // Water is created only for a positive water height; zero or below means no water.
            TWaterParams waterParam;

            waterParam.mSizeX = param.mTrackData.mTerrainLengthX;
            waterParam.mSizeZ = param.mTrackData.mTerrainLengthZ;
            waterParam.mPosY = param.mTrackData.mWaterHeight;
                     
            // Both water tints are scaled to 40% brightness.
            waterParam.mColor1 = new TColor( 0, 1, 1) * 0.4f;
            waterParam.mColor2 = new TColor(0, 0.3f, 0.5f) * 0.4f;
            waterParam.mShaderName = "shaders\\Water";
            waterParam.mMaskTexture = param.mTrackData.mWaterMask;
            waterParam.mNormalMap = "textures\\bump_water";
            waterParam.mTextureRepeatX = 50;
            waterParam.mTextureRepeatZ = 50;
            waterParam.mLightDirection = new TVector3(-1, 1, 1);
            waterParam.mShininess = 0.8f;
            waterParam.mSpecularPower = 15;
            waterParam.mSpecularColor = new TColor(0, 1, 1);
            waterParam.mFogEnabled = param.mTrackData.mFogEnabled;
            waterParam.mFogColor = param.mTrackData.mFogColor;
            waterParam.mFogDistance = param.mTrackData.mFogDistance;
            waterParam.mScrollSpeed = 1.0f / 600.0f;

            CEngine.GetScene((int)ESceneId.MAIN).CreateWater(waterParam);
        }
    }

    /// <summary>
    /// Constructs the track on the racing line and the existing terrain. BeginConstruction only
    /// starts the work and reports how many steps remain through mMaxLoadingSteps;
    /// UpdateLoadingState finishes the construction step by step.
    /// </summary>
    private void InitTrack(TParams param, CBezierSpline spline)
    {
        CTrack.TParams tparam;
        tparam.mSpline = spline; 
        tparam.mTerrain = mTerrain;
        tparam.mTrackData = param.mTrackData;
        tparam.mCategory = CGameModeMenu.GetCurrentCategory();

        mTrack = new CTrack(tparam);

        mTrack.BeginConstruction(tparam, out mMaxLoadingSteps);
    }

    /// <summary>
    /// Lays out a two-wide starting grid. Slot i gets a lateral offset that alternates sides and
    /// sits one row farther back than slot i-1. Each slot is filled with either a human car or a
    /// bot car taken from the databases.
    /// </summary>
    private void InitCarsAndDrivers(TParams param, CTrackGuide trackGuide)
    {
        int lateralLane = 0;
        int row = 0;
        for (int i = 0; i < param.mNumCars; i++)
        {
            // lateralLane alternates 0 and 1, giving the factors -1 and +1. With a road width of
            // 12 the cars alternate between -3 and +3 from the centre.
            float lane = (lateralLane * 2.0f - 1.0f) * param.mTrackData.mRoadWidth * 0.25f;

            bool human = IsDriverHuman(i, param);
            if (human)
            {
                // Find out which player is this driver
                bool firstPlayer = (mFirstHumanCar == null);
                string carName = firstPlayer ? param.mSelectedCar : param.mSelectedCar2;
                TColor carColor = firstPlayer ? param.mSelectedColor : param.mSelectedColor2;

                CCarDatabase.TRecord carRecord = CDatabaseManager.GetCarDB().GetRecord(carName);
                CCar car = CreateCar(param, true, firstPlayer, lane, row, (int)EEntityId.CAR1 + i, carRecord, carColor);
                // startPos counts down from the grid size. With 6 cars, slot 0 starts at 6 and
                // slot 5 at 1.
                CreateDriver(true, (int)EEntityId.DRIVER1 + i, car, 1.0f, param.mLaps, GetHumanName(i, param, firstPlayer),
                    param.mNumCars, param.mNumCars - i, // race position = inverted start position, we don't know yet real race position
                    trackGuide, param.mTrackData.mRoadWidth, param.mTrackData.mMinimap);
            }
            else
            {
                CDriverDatabase.TRecord driverRecord = GetDriverRecord(i, param);
                // If no valid record is found, that slot gets neither car nor driver, but lane and
                // row still advance, leaving a gap in the grid. Its entity ids stay empty.
                if (driverRecord.IsValid())
                {
                    string carName = driverRecord.mCar;
                    TColor carColor = CDatabaseManager.GetColorDB().GetColor(driverRecord.mColor.ToString());

                    CCarDatabase.TRecord carRecord = CDatabaseManager.GetCarDB().GetRecord(carName);
                    CCar car = CreateCar(param, false, true, lane, row, (int)EEntityId.CAR1 + i, carRecord, carColor);
                    CreateDriver(false, (int)EEntityId.DRIVER1 + i, car, driverRecord.mSkill, param.mLaps, driverRecord.mName,
                        param.mNumCars, param.mNumCars - i, trackGuide, param.mTrackData.mRoadWidth, param.mTrackData.mMinimap);
                }
            }

            // Next grid offset
            lateralLane = (lateralLane + 1) % 2;
            row++;
        }
    }

    /// <summary>
    /// Championship modes read the name for this grid index from the championship. The split-screen
    /// second player is always "PLAYER 2". Every other human uses the profile name. If no profile
    /// can be read, the name stays "(Unknown)".
    /// </summary>
    private string GetHumanName(int index, TParams param, bool primary)
    {
        string playerName = "(Unknown)";

        switch (param.mType)
        {
            case EType.CHAMPIONSHIP:
            case EType.RALLY:
                playerName = param.mChampionship.GetDriverName(index);
                break;

            case EType.SPLITSCREEN:
                if (primary)
                {
                    if (CProfileManager.Global().CanGetProfile())
                    {
                        playerName = CProfileManager.Global().GetProfile().GetPlayerName();
                    }
                }
                else
                {
                    playerName = "PLAYER 2";
                }
                break;

            default:
                if (CProfileManager.Global().CanGetProfile())
                {
                    playerName = CProfileManager.Global().GetProfile().GetPlayerName();
                }
                break;
        }

        return playerName;
    }

    /// <summary>
    /// Outside championship modes humans occupy the lowest indices. With 2 humans, indices 0 and 1
    /// are human.
    /// </summary>
    private bool IsDriverHuman(int index, TParams param)
    {
        bool isHuman = false;

        switch (param.mType)
        {
            case EType.CHAMPIONSHIP:
            case EType.RALLY:
                isHuman = param.mChampionship.IsDriverHuman(index);
                break;

            default:
                isHuman = (index < param.mNumHumanDrivers);
                break;
        }

        return isHuman;
    }

    /// <summary>
    /// Championship modes look the driver up by the championship's name for this index. Other modes
    /// take records from the current category, offset by the number of humans: with 1 human, grid
    /// index 3 reads bot record 2.
    /// </summary>
    private CDriverDatabase.TRecord GetDriverRecord(int index, TParams param)
    {
        CDriverDatabase.TRecord driverRecord = new CDriverDatabase.TRecord();

        switch (param.mType)
        {
            case EType.CHAMPIONSHIP:
            case EType.RALLY:
                string driverName = param.mChampionship.GetDriverName(index);            
                driverRecord = CDatabaseManager.GetDriverDB().GetRecord(driverName);
                break;

            default:
                int category = CGameModeMenu.GetCurrentCategory();
                driverRecord = CDatabaseManager.GetDriverDB().GetRecord(category, index - param.mNumHumanDrivers);
                break;
        }

        return driverRecord;
    }

    /// <summary>
    /// Builds a car on the track spline at the given grid offset and registers it in CWorld under
    /// entityId. Human-only options come from the primary or secondary parameters, and both readers
    /// are chosen the same way. Bots get no input reader, a manual gearbox and setup 0. Needs
    /// mTrack and mTerrain to already exist.
    /// </summary>
    private CCar CreateCar(TParams param, bool human, bool primaryHuman, float startLaneOffs, int startRow,
        int entityId, CCarDatabase.TRecord record, TColor carColor)
    {
        CCar car;
        
        CCar.TParams tparam;
        tparam.mData = record;
        tparam.mRoadHeightOffset = param.mTrackData.mRoadHeightOffset;

        tparam.mSpline = mTrack.GetSpline();
        tparam.mStartSection = 0;
        tparam.mStartLaneOffs = startLaneOffs;
        // Row 0 starts at 3.5, row 1 at 15.5 and row 2 at 27.5.
        tparam.mStartDistance = 3.5f + (startRow*12); // Car length plus distance to previous
        tparam.mTerrain = mTerrain;
        tparam.mEnvironmentMap = param.mTrackData.mSkyTexture;
        tparam.mImpulseSteering = true;
        tparam.mColor = carColor;
        tparam.mAutomaticGearbox = human ? (primaryHuman ? param.mAutomaticGearbox : param.mAutomaticGearbox2) : false;

        tparam.mShakeCamera = human;
        tparam.mVibration = human && COptionsMenu.GetVibrationEnabled();
        tparam.mPrimaryCamera = primaryHuman;

        tparam.mInputReader = human ? (primaryHuman ? CReader.First() : CReader.Second()) : null;
        tparam.mSetup = human ? (primaryHuman ? param.mCarSetup : param.mCarSetup2) : 0;

        // Create car in the world
        car = new CCar(entityId, tparam);
        CWorld.AddEntity(car);

        if (human)
        {
            // Only the first two human cars are remembered; InitCameras builds cameras only for
            // these.
            if (mFirstHumanCar == null) mFirstHumanCar = car;
            else if (mSecondHumanCar == null) mSecondHumanCar = car;
        }

        return car;
    }

    /// <summary>
    /// Wraps a car in a human or bot driver, registers it in CWorld and appends it to mDrivers. It
    /// has to run after CreateCar for the same car, because a human driver is marked first player
    /// by comparing its car with mFirstHumanCar.
    /// </summary>
    private void CreateDriver(bool human, int entityId, CCar car, float skill, int maxLaps, 
        string name, int numDrivers, int startPos, CTrackGuide trackGuide, float roadWidth, string trackMinimapName)
    {
        CDriver.TParams tparam;

        tparam.mCar = car;
        // Skill is clamped to the range 0 to 1, so 1.3 becomes 1.0.
        tparam.mSkill = CMathUtils.Clamp(skill, 0.0f, 1.0f);
        tparam.mCheckPointList = mTrack.GetCheckPointList();
        // Each driver starts at the checkpoint nearest ahead of its grid position, so cars in
        // later rows may start aiming at different checkpoints.
        tparam.mFirstCheckPoint = mTrack.GetCheckPointList().FindNearestCheckPointAhead(car.GetPosition());
        tparam.mRoadWidth = roadWidth;
        tparam.mMaxLaps = maxLaps;
        tparam.mNumDrivers = numDrivers;
        tparam.mStartPos = startPos;
        tparam.mName = name;
        tparam.mTrackGuide = trackGuide;
        tparam.mTrackMinimapName = trackMinimapName;
        tparam.mRandGen = mRandGen;

        CDriver driver = null;
        
        if (human)
        {
            bool firstPlayer = (mFirstHumanCar == car);
            driver = new CHumanDriver(entityId, tparam, firstPlayer ? 
                CReader.First() : CReader.Second(),
                firstPlayer, mParams.mType == EType.SPLITSCREEN);
        }
        else
        {
            driver = new CBotDriver(entityId, tparam);
        }

        // Create driver in the world
        CWorld.AddEntity(driver);
        mDrivers.Add(driver);
    }

    /// <summary>
    /// Visits every grid index, including empty bot slots, whose lookups come back null and are
    /// skipped. Each entity is fetched before it is removed so it can still be released. Clearing
    /// the human car references lets InitCarsAndDrivers assign players again after a restart.
    /// </summary>
    private void EndCarsAndDrivers()
    {
        mFirstHumanCar = null;
        mSecondHumanCar = null;

        for (int i = 0; i < mParams.mNumCars; i++)
        {
            int entityId = (int)EEntityId.CAR1 + i;
            CCar car = CWorld.GetEntity(entityId) as CCar;
            CWorld.RemoveEntity(entityId);
            if (car != null) {
                // Release resources
                car.Release();
            }

            entityId = (int)EEntityId.DRIVER1 + i;
            CDriver driver = CWorld.GetEntity(entityId) as CDriver;
            CWorld.RemoveEntity(entityId);
            if (driver != null) {
                // Release resources
                driver.Release();
            }
        }

        if (mDrivers != null)
            mDrivers.Clear();
    }

    /// <summary>
    /// Always adds a free camera. For each human car it adds near chase, far chase and first-person
    /// cameras at base id plus player index, and an intro camera only outside split screen. It must
    /// run after the cars exist, since it reads mFirstHumanCar and mSecondHumanCar. Finally it
    /// selects camera id current, and current+1 for the second view.
    /// </summary>
    private void InitCameras(CCameraDatabase db, int current, bool splitScreen)
    {
        CFreeCamera freeCamera = new CFreeCamera((int)EEntityId.FREE_CAMERA, (int)ECameraId.FREE, new TVector3(1500, 60, 1000), CReader.First());
        CWorld.AddEntity(freeCamera);


        // Split screen builds cameras for two players; other modes build them only for player one.
        int numPlayers = splitScreen ? 2 : 1;
        for (int p = 0; p < numPlayers; p++)
        {
            CCar pcar = p == 0 ? mFirstHumanCar : mSecondHumanCar;
            if (pcar != null)
            {
                // Animated camera (persecution)
                TAngle sceneAngle = new TVector3(-1, 1, 1).GetAngleXZ();

                // Post processor
                CShader postProcessor = CEngine.GetScene((int)ESceneId.BLOOM).GetPostProcessor();

                CChaseCamera.EViewport viewportMode = CChaseCamera.EViewport.FULLSCREEN;
                if (splitScreen)
                {
                    // In split screen player one's cameras draw in the top half and player two's
                    // in the bottom half.
                    viewportMode = (p == 0 ? CChaseCamera.EViewport.TOPHALF : CChaseCamera.EViewport.BOTTOMHALF);
                }

                // Regular chase camera
                CCameraDatabase.TRecord rec = db.GetRecord("ChaseNear");
                // The record's chase distance is measured beyond the car's length, so longer cars
                // push the camera farther back.
                float distance = rec.mDistance + pcar.GetParams().mData.mLength;
                CChaseCamera chaseCam1 = new CChaseCamera(pcar, (int)EEntityId.CHASE_CAMERA_NEAR + p, (int)ECameraId.CHASE_NEAR + p, rec.mSwing, distance, rec.mHeight, rec.mNearPlane, rec.mFarPlane, rec.mFov,
                    sceneAngle, postProcessor, viewportMode);
                CWorld.AddEntity(chaseCam1);

                // Regular chase camera 2 (more far away, mainly for splitscreen)
                rec = db.GetRecord("ChaseFar");
                distance = rec.mDistance + pcar.GetParams().mData.mLength;
                CChaseCamera chaseCam2 = new CChaseCamera(pcar, (int)EEntityId.CHASE_CAMERA_FAR + p, (int)ECameraId.CHASE_FAR + p, rec.mSwing, distance, rec.mHeight, rec.mNearPlane, rec.mFarPlane, rec.mFov,
                    sceneAngle, postProcessor, viewportMode);
                CWorld.AddEntity(chaseCam2);

                // Car's inboard camera
                rec = db.GetRecord("Front");
                // A negative distance places the camera inside the car. For length 4, near plane
                // 0.5 and pivot offset 0.2, distance is -(2 - 0.5 + 0.1 - 0.2) = -1.4.
                distance = -((pcar.GetParams().mData.mLength * 0.5f) - rec.mNearPlane + 0.1f - CMathUtils.Abs(pcar.GetParams().mData.mPivotOffset));
                CChaseCamera chaseCam3 = new CChaseCamera(pcar, (int)EEntityId.FIRST_PERSON_CAMERA + p, (int)ECameraId.FIRST_PERSON + p, rec.mSwing, distance, rec.mHeight, rec.mNearPlane, rec.mFarPlane, rec.mFov,
                    sceneAngle, postProcessor, viewportMode);
                CWorld.AddEntity(chaseCam3);

                if (!splitScreen)
                {
                    // Intro camera
                    rec = db.GetRecord("Intro");
                    distance = rec.mDistance + pcar.GetParams().mData.mLength;
                    // The intro camera is aimed 1.4 units above the first human car's starting
                    // position.
                    TVector3 introTarget = pcar.GetPosition() + new TVector3(0, 1.4f, 0);
                    CIntroCamera introCam1 = new CIntroCamera((int)EEntityId.INTRO_CAMERA, (int)ECameraId.INTRO, introTarget, distance, rec.mHeight, rec.mNearPlane, rec.mFarPlane, rec.mFov,
                        pcar.GetRotation().mYaw, sceneAngle, postProcessor, 9);
                    CWorld.AddEntity(introCam1);
                }
            }
        }

        // Setup current camera
        CScene mainScene = CEngine.GetScene((int)ESceneId.MAIN);
        // UpdateLoadingState passes 0 for split screen and 7 otherwise; Restart passes whichever
        // camera was active before.
        mainScene.SetFirstCameraId(current);
        if (splitScreen)
        {
            mainScene.SetSecondCameraId(current + 1);
        }
    }

    /// <summary>
    /// Removes each camera by entity id and releases any that exist; an id with no camera is
    /// skipped. The free camera's release needs the first reader it was created with.
    /// </summary>
    private void EndCameras()
    {
        // Intro camera
        CIntroCamera introCam1 = CWorld.GetEntity((int)EEntityId.INTRO_CAMERA) as CIntroCamera;
        CWorld.RemoveEntity((int)EEntityId.INTRO_CAMERA);
        if(introCam1 != null) introCam1.Release();

        // Free camera
        CFreeCamera freeCamera = CWorld.GetEntity((int)EEntityId.FREE_CAMERA) as CFreeCamera;
        CWorld.RemoveEntity((int)EEntityId.FREE_CAMERA);
        if(freeCamera != null) freeCamera.Release(CReader.First());
        
        // Chase cameras
        CChaseCamera chaseCam1 = CWorld.GetEntity((int)EEntityId.CHASE_CAMERA_NEAR) as CChaseCamera;
        CWorld.RemoveEntity((int)EEntityId.CHASE_CAMERA_NEAR);
        if(chaseCam1 != null) chaseCam1.Release();

        CChaseCamera chaseCam2 = CWorld.GetEntity((int)EEntityId.CHASE_CAMERA_FAR) as CChaseCamera;
        CWorld.RemoveEntity((int)EEntityId.CHASE_CAMERA_FAR);
        if (chaseCam2 != null) chaseCam2.Release();

        CChaseCamera chaseCam3 = CWorld.GetEntity((int)EEntityId.FIRST_PERSON_CAMERA) as CChaseCamera;
        CWorld.RemoveEntity((int)EEntityId.FIRST_PERSON_CAMERA);
        if (chaseCam3 != null) chaseCam3.Release();

        // Visits every second id from CHASE_CAMERA_NEAR2 to FIRST_PERSON_CAMERA2 inclusive and
        // releases any chase camera found there.
        for (int id = (int)EEntityId.CHASE_CAMERA_NEAR2; id <= (int)EEntityId.FIRST_PERSON_CAMERA2; id += 2)
        {
            CChaseCamera secondCam = CWorld.GetEntity(id) as CChaseCamera;
            CWorld.RemoveEntity(id);
            if (secondCam != null) secondCam.Release();
        }
    }

    /// <summary>
    /// Collects placement points along a vegetation spline, then creates mesh batches and/or a
    /// billboard batch from them using the plant record. Every point gets a terrain-following
    /// height, a yaw that rotates by a fixed step, and a random scale.
    /// </summary>
    private void InitVegetation(CBezierSpline spline, CPlantDatabase.TRecord record, CTerrain.TParams param, Random randGen)
    {
        int numSectionsToUse = spline.GetSectionCount();
        bool createPlantsInPairs = false;

        if (numSectionsToUse >= 4)
        {
            // With 4 or more sections, the first (count-2)/2 sections are used and each is paired
            // with a mirrored section, and the gaps between pairs are filled. With 10 sections,
            // sections 0 to 3 are used and section 0 pairs with section 8. Fewer than 4 sections
            // are all used unpaired.
            numSectionsToUse = (spline.GetSectionCount() - 2) / 2;
            createPlantsInPairs = true;
        }

        CArray<TVector3> posList = new CArray<TVector3>();
        CArray<TAngle3> angleList = new CArray<TAngle3>();
        CArray<float> scaleList = new CArray<float>();

        TAngle3 vegAngle = new TAngle3();
        // Each new plant's yaw is increased by this amount, so neighbouring plants face different
        // ways.
        TAngle increment = new TAngle(60, true);

        for (int i = 0; i < numSectionsToUse; i++)
        {
            TVector3[] points;
            TVector3[] tangents;
            TVector3[] binormals;

            // Multi-instance plants are sampled along the section at the record's spacing.
            // Single-instance plants get one point at the section start, facing along the spline
            // tangent.
            if (record.mMultipleInstances)
            {
                spline.GetSectionPoints(i, record.mSpacing, out points, out tangents, out binormals);
            }
            else
            {
                points = new TVector3[1];
                tangents = new TVector3[1];
                binormals = new TVector3[1];
                                
                int sectionIndex = i;
                float param1 = 0;

                spline.GetPoint(ref sectionIndex, ref param1, out points[0], out tangents[0], out binormals[0]);

                vegAngle.mYaw = tangents[0].GetAngleXZ();
            }

            // Point 0 is used only in section 0; every later section starts from its second point.
            int initial = i == 0 ? 0 : 1;

            for(int k  = initial; k < points.Length; k++) 
            {
                TVector3 pos = points[k];

                if (record.mMultipleInstances)
                {
                    // Only multi-instance plants are jittered here; single-instance plants stay
                    // exactly on the spline.
                    RandomlyDisplacePoint(randGen, ref pos, record.mDisplacementRadius);
                }

                // The height is read after displacement so the plant sits on the ground at its
                // final X and Z.
                pos.mY = mTerrain.GetHeightAtPoint(pos) + record.mHeightOffset;
                
                posList.Add(pos);
                angleList.Add(vegAngle);
                // The scale falls in [0.75, 1.25); a random value of 0.9 gives 1.2.
                scaleList.Add(1.0f + (float)(randGen.NextDouble() - 0.5) * 0.5f);

                vegAngle.mYaw += increment;

                if (createPlantsInPairs)
                {
                    TVector3[] pairPoints;
                    TVector3[] pairTangents;
                    TVector3[] pairBinormals;

                    // The mirrored section count-2-i is walked from its end backwards, so point k
                    // here is matched with point k from the far end of its partner. When the
                    // partner has fewer points, the extra points get no pair.
                    spline.GetSectionPoints(spline.GetSectionCount() - 2 - i, record.mSpacing, 
                        out pairPoints, out pairTangents, out pairBinormals);
                    if (k < pairPoints.Length)
                    {
                        TVector3 pos2 = pairPoints[pairPoints.Length - 1 - k];

                        // Paired and in-between points are always jittered, even for
                        // single-instance records.
                        RandomlyDisplacePoint(randGen, ref pos2, record.mDisplacementRadius);

                        pos2.mY = mTerrain.GetHeightAtPoint(pos2) + record.mHeightOffset;
                        
                        posList.Add(pos2);
                        angleList.Add(vegAngle);
                        scaleList.Add(1.0f + (float)(randGen.NextDouble() - 0.5) * 0.5f);

                        vegAngle.mYaw += increment;

                        // Create some more bushes in different positions between these two
                        TVector3 fromTo = pos2 - pos;
                        float distance = fromTo.Length();

                        // The line between a pair is split into parts, with plants at each inner
                        // split. A distance of 25 and spacing of 10 give 3 parts and plants at 1/3
                        // and 2/3.
                        int parts = CMathUtils.Ceiling(distance / record.mSpacing);
                        for (int j = 1; j < parts; j++)
                        {
                            float amount = (float)j / (float)parts;

                            TVector3 pos3 = pos.Lerp(pos2, amount);

                            RandomlyDisplacePoint(randGen, ref pos3, record.mDisplacementRadius);

                            pos3.mY = mTerrain.GetHeightAtPoint(pos3) + record.mHeightOffset;

                            posList.Add(pos3);
                            angleList.Add(vegAngle);
                            scaleList.Add(1.0f + (float)(randGen.NextDouble() - 0.5) * 0.5f);

                            vegAngle.mYaw += increment;
                        }
                    }
                }
            }
        }

        // Create trees
        if (!string.IsNullOrEmpty(record.mModel))
        {
            // When the height offset is not negative, a second batch of the same model is drawn
            // first with the Shadow technique. It is alpha-blended, stencilled, does not write
            // depth and is placed in the background render order.
            if (record.mHeightOffset >= 0)
            {
                // Hull
                CEditMesh mesh = CEngine.GetScene((int)ESceneId.MAIN).
                    CreateMeshBatch(record.mModel, posList, angleList, record.mMultipleInstances ? scaleList : null,
                        true, mTerrain, 0.1f);
                mesh.SetShader("shaders\\Trees", "Shadow");
                mesh.GetShader(0).EnableAlphaTest(true);
                mesh.GetShader(0).EnableAlphaBlend(true);
                mesh.GetShader(0).EnableDepthWrite(false);
                mesh.GetShader(0).EnableStencil(true);
                mesh.GetShader(0).SetFogColor(param.mFogColor);
                mesh.GetShader(0).SetFogEnabled(param.mFogEnabled);
                mesh.GetShader(0).SetFogDistance(param.mFogDistance);
                mesh.SetRenderOrder(CSceneNode.ERenderOrder.BACKGROUND);
            }

            //Body
            CEditMesh treeMesh = CEngine.GetScene((int)ESceneId.MAIN).
                CreateMeshBatch(record.mModel, posList, angleList, record.mMultipleInstances ? scaleList : null,
                    false, null, 0);
            // The lit batch is always created for a model. As in the pass above, per-plant scales
            // apply only to multi-instance records, and other plants keep their unit scale.
            treeMesh.SetShader("shaders\\Trees", "Lit");
            treeMesh.GetShader(0).EnableAlphaTest(true);
            treeMesh.GetShader(0).SetAmbientColor(new TColor(record.mAmbient));
            treeMesh.GetShader(0).SetLight(0, new TVector3(-1, 1, 1), new TColor(1.0f));
            treeMesh.GetShader(0).SetFogColor(param.mFogColor);
            treeMesh.GetShader(0).SetFogEnabled(param.mFogEnabled);
            treeMesh.GetShader(0).SetFogDistance(param.mFogDistance);
        }

        // Create billboard trees
        if (!string.IsNullOrEmpty(record.mBillboardName))
        {
            // One billboard is created per collected point, and all of them are made active.
            CBillboardBatch batch = CEngine.GetScene((int)ESceneId.MAIN).CreateBillboardBatch("shaders\\Billboard", 
                false, posList.Size(), record.mBillboardName);
            batch.GetShader().EnableAlphaTest(true);
            batch.GetShader().SetFogColor(param.mFogColor);
            batch.GetShader().SetFogEnabled(param.mFogEnabled);
            batch.GetShader().SetFogDistance(param.mFogDistance);
            batch.SetActiveBillboards(batch.GetMaxBillboards());
            
            TVector2 center = new TVector2(0.0f, 0.0f);
            TVector2 dimension = new TVector2(1.0f, 1.0f);

            for (int i = 0; i < posList.Size(); i++)
            {
                // The terrain colour's red channel at each point sets the billboard's brightness
                // value.
                Color color = mTerrain.GetColorAtPoint(posList.Get(i), 1.0f, 1.0f);
                float lum = new TColor(color.ToVector3()).GetRed();
                // The flag after the brightness is set on every odd index, so it alternates along
                // the list.
                batch.SetBillboardData(i, posList.Get(i), new TVector2(record.mBillboardSizeX, record.mBillboardSizeY), 
                    center, dimension, lum, 0.0f, (i & 1) != 0, false);
            }

            // The bounding box and vertex buffer are rebuilt after all billboard data has been
            // written.
            batch.UpdateBoundingBox(record.mBillboardSizeX);
            batch.UpdateVertexBuffer();
        }
    }

    /// <summary>
    /// Moves a point by independent offsets in [-maxDist, maxDist) on X and Z, covering a square
    /// rather than a circle. Y is left for the caller to set. A random value of 0.75 with maxDist 2
    /// moves the point by +1.
    /// </summary>
    private void RandomlyDisplacePoint(Random randGen, ref TVector3 point, float maxDist)
    {
        double x = (randGen.NextDouble() - 0.5) * 2.0 * maxDist;
        double z = (randGen.NextDouble() - 0.5) * 2.0 * maxDist;
        point.mX += (float)x;
        point.mZ += (float)z;
    }

    /// <summary>
    /// Key D1 selects the first human car. Keys from D2 up select the nth bot in mDrivers order,
    /// which follows race position while racing: D4 gives numToFind 2, so the third bot. Only
    /// player one's three cameras are retargeted, and nothing changes if no matching car exists.
    /// </summary>
    private void OnFollowPlayer(TAction action)
    {
        CCar followCar = null;

        if (action.mKey == Keys.D1)
        {
            followCar = mFirstHumanCar;
        }
        else
        {
            int numToFind = (int)action.mKey - (int)Keys.D2;
            for (int i = 0; i < mDrivers.Size() && followCar == null; i++)
            {
                if (mDrivers.Get(i).IsHuman() == false)
                {
                    if (numToFind <= 0)
                        followCar = mDrivers.Get(i).GetCar();
                    else
                        numToFind--;
                }
            }
        }        

        if (followCar != null)
        {
            CChaseCamera chaseCam1 = CWorld.GetEntity((int)EEntityId.CHASE_CAMERA_NEAR) as CChaseCamera;
            if (chaseCam1 != null) chaseCam1.SetCar(followCar);
            chaseCam1 = CWorld.GetEntity((int)EEntityId.CHASE_CAMERA_FAR) as CChaseCamera;
            if (chaseCam1 != null) chaseCam1.SetCar(followCar);
            chaseCam1 = CWorld.GetEntity((int)EEntityId.FIRST_PERSON_CAMERA) as CChaseCamera;
            if (chaseCam1 != null) chaseCam1.SetCar(followCar);
        }
    }

    /// <summary>
    /// Finds the driver whose car player one's near chase camera follows and moves to the next
    /// driver in mDrivers, wrapping from the last back to the first. Every chase camera with an id
    /// from CHASE_CAMERA_NEAR to FIRST_PERSON_CAMERA is then retargeted.
    /// </summary>
    private void OnFollowNextPlayer(TAction action)
    {
        CCar followCar = null;

        CChaseCamera chaseCam1 = CWorld.GetEntity((int)EEntityId.CHASE_CAMERA_NEAR) as CChaseCamera;
        if (chaseCam1 != null)
        {
            for (int i = 0; i < mDrivers.Size(); i++)
            {
                if (mDrivers.Get(i).GetCar() == chaseCam1.GetCar())
                {
                    int chaseDriverIndex = (i + 1) % mDrivers.Size();
                    followCar = mDrivers.Get(chaseDriverIndex).GetCar();
                    break;
                }
            }
        }

        if (followCar != null)
        {
            for (int i = (int)EEntityId.CHASE_CAMERA_NEAR; i <= (int)EEntityId.FIRST_PERSON_CAMERA; i++)
            {
                chaseCam1 = CWorld.GetEntity(i) as CChaseCamera;
                if (chaseCam1 != null) chaseCam1.SetCar(followCar);
            }
        }
    }

    /// <summary>
    /// Called every frame with the elapsed time. Each state's handler decides when to move to the
    /// next state, so one call changes state at most once.
    /// </summary>
    public void Update(TTime elapsed)
    {
        switch (mState)
        {
            case EState.LOADING:
                {
                    UpdateLoadingState();
                }
                break;

            case EState.INTRO:
                {
                    UpdateIntroState(elapsed);
                }
                break;

            case EState.WAITING:
                {
                    UpdateWaitingState(elapsed);
                }
                break;

            case EState.RUNNING:
                {
                    mGridLights.Update(elapsed);

                    // Sorting comes first because UpdateDriversInFront, CheckFinish and
                    // NotifyPositionToHumanDrivers all treat the list index as race position.
                    mDrivers.Sort(CompareDriver);
                    UpdateDriversInFront();

                    if (mParams.mType != EType.PRACTICE)
                    {
                        CheckFinish();
                    }

                    NotifyPositionToHumanDrivers(elapsed);
                }
                break;

            case EState.FINISHING:
                {
                    // Drivers still racing keep moving while the finish delay runs, so the order
                    // and the nearby-car lists keep updating.
                    mDrivers.Sort(CompareDriver);
                    UpdateDriversInFront();

                    UpdateFinishingState(elapsed);
                }
                break;

            case EState.FINISHED:
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Step 0 does all the scenery and track setup in one call. Each later call runs one track
    /// construction step. The call in which construction reports no more work spawns drivers and
    /// cameras, starts the grid lights and leaves LOADING, so loading always spans at least two
    /// Update calls.
    /// </summary>
    private void UpdateLoadingState()
    {
        int loadStep = mLoadingStep;

        switch (loadStep)
        {
            case 0:

                InitSplines(mParams);
                InitScenery(mParams, mSplineList);

                InitTrack(mParams, mSplineList.Get(0));

                mLoadingStep++;
                break;

            default:

                if (mTrack.ContinueConstruction())
                {
                    mLoadingStep++;
                    break;
                }

                // The list must exist before InitCarsAndDrivers, because CreateDriver appends to
                // it.
                mDrivers = new CArray<CDriver>();

                InitCarsAndDrivers(mParams, mTrack.GetGuide());

                if (mParams.mType == EType.SPLITSCREEN)
                {
                    InitCameras(CDatabaseManager.GetCameraDB(), 0, true);
                    mState = EState.WAITING;
                }
                else
                {
                    InitCameras(CDatabaseManager.GetCameraDB(), 7, false);
                    mState = EState.INTRO;
                }

                mGridLights.Start();
                break;
        }
    }

    private void UpdateIntroState(TTime elapsed)
    {
        CIntroCamera intro = CWorld.GetEntity((int)EEntityId.INTRO_CAMERA) as CIntroCamera;
        // A missing intro camera ends the intro at once, just as a finished orbit does. Camera 0
        // is the first player's near chase camera.
        if (intro == null || intro.OrbitCompleted())
        {
            mState = EState.WAITING;
            CEngine.GetScene((int)ESceneId.MAIN).SetFirstCameraId((int)ECameraId.CHASE_NEAR);
            CAudioEngine.SetMasterVolume(1.0f);
        }

        if (intro != null)
        {
            // When the intro camera exists this runs after the block above, so volume follows
            // orbit progress, clamped to 0 to 1, for this frame.
            float volPercent = CMathUtils.Clamp(intro.GetPercentCompleted(), 0.0f, 1.0f);
            CAudioEngine.SetMasterVolume(volPercent);
        }
    }

    /// <summary>
    /// Skips the intro at once by applying the same volume, state and camera change that a finished
    /// orbit does. It has no effect in any other state.
    /// </summary>
    public void SupressIntro()
    {
        if (mState == EState.INTRO)
        {
            CAudioEngine.SetMasterVolume(1.0f);
            mState = EState.WAITING;
            CEngine.GetScene((int)ESceneId.MAIN).SetFirstCameraId((int)ECameraId.CHASE_NEAR);
        }
    }

    /// <summary>
    /// Runs the countdown. In split screen volume fades in as 1 - clamp(remaining seconds / 6): 3
    /// seconds left gives 0.5, and 6 or more gives silence. Once the countdown goes negative, every
    /// driver is started, the list is sorted and the "go" sound plays.
    /// </summary>
    private void UpdateWaitingState(TTime elapsed)
    {
        if (mParams.mType == EType.SPLITSCREEN)
        {
            float volPercent = CMathUtils.Clamp(mStartCountdown.ToFloatSeconds() / 6.0f, 0.0f, 1.0f);
            CAudioEngine.SetMasterVolume(1.0f - volPercent);
        }

        mGridLights.Update(elapsed);

        mStartCountdown -= elapsed;
        if (mStartCountdown.IsNegative())
        {
            CAudioEngine.SetMasterVolume(1.0f);
            for (int i = 0; i < mDrivers.Size(); i++)
                mDrivers.Get(i).OnStartRace();

            mState = EState.RUNNING;

            mDrivers.Sort(CompareDriver);
            UpdateDriversInFront();

            CAudioEngine.PlaySound("go");
        }
    }

    /// <summary>
    /// Walks drivers in race order, where finished drivers come first. The race ends when every
    /// human has finished, or when the only unfinished driver is a human behind all the others.
    /// With 6 drivers, 5 finished and the human last, finishedDrivers is 5, which is not below 5,
    /// so the race ends. The loop stops at the first human who blocks it.
    /// </summary>
    private void CheckFinish()
    {
        bool isFinished = true;

        int numDrivers = mDrivers.Size();
        int finishedDrivers = 0;

        for (int i = 0; i < numDrivers && isFinished != false; i++)
        {
            CDriver driver = mDrivers.Get(i);
            if (driver.GetState() == CDriver.EState.FINISHED)
            {
                finishedDrivers++;
            }
            else
            {
                if (driver.IsHuman())
                {
                    if (finishedDrivers < (numDrivers - 1))
                        isFinished = false; // At least one player hasn't finished
                }
            }
        }

        if (isFinished)
        {
            // Passing 2000 ms is always above the 1000 ms threshold, so positions are pushed
            // straight away.
            NotifyPositionToHumanDrivers(new TTime(2000));
            mState = EState.FINISHING;
        }
    }

    /// <summary>
    /// Fades volume over the last two seconds of the finish delay, so 1 second left gives 0.5. When
    /// the delay runs out it silences audio, tells every driver the race is over and sorts the
    /// final results.
    /// </summary>
    private void UpdateFinishingState(TTime elapsed)
    {
        float volPercent = CMathUtils.Clamp(mFinishDelay.ToFloatSeconds() / 2.0f, 0.0f, 1.0f);
        CAudioEngine.SetMasterVolume(volPercent);

        mFinishDelay -= elapsed;

        if (mFinishDelay.IsNegative())
        {
            // Ok, all players have finished,
            // race is completed and results are known

            CAudioEngine.SetMasterVolume(0.0f);

            mState = EState.FINISHED;

            for (int i = 0; i < mDrivers.Size(); i++)
                mDrivers.Get(i).OnFinishRace();

            // Sort drivers by result
            mDrivers.Sort(CompareDriver);
        }
    }

    /// <summary>
    /// Returns a negative value when driver1 should be placed ahead. Finished drivers come before
    /// unfinished ones. Finished drivers are ordered by total time, with a human placed ahead of a
    /// bot on a tie. Unfinished drivers are ordered by more laps, then by a higher next checkpoint.
    /// </summary>
    private static int CompareDriver(CDriver driver1, CDriver driver2)
    {
        if (driver1 == driver2) return 0;

        int result = 0;

        bool d1IsFinished = driver1.GetState() == CDriver.EState.FINISHED;
        bool d2IsFinished = driver2.GetState() == CDriver.EState.FINISHED;

        if (d1IsFinished)
        {
            // If first is finished and second isn't, first one has won
            // if both are finished, they are sorted by total race time
            if (d2IsFinished)
            {
                // The time difference is truncated to whole milliseconds, so gaps under a
                // millisecond count as ties.
                result = (int)(driver1.GetTotalRaceTime() - driver2.GetTotalRaceTime()).ToMilliseconds();
                if (result == 0)
                {
                    result = driver1.IsHuman() ? -1 : (driver2.IsHuman() ? 1 : 0);
                }
            }
            else
            {
                result = -1;
            }
        }
        else
        {
            // If second is finished and first isn't, second one has won
            if (d2IsFinished)
            {
                result = 1;
            }
            else
            {
                // Sort by inverse number of completed lap
                result = driver2.GetLapCount() - driver1.GetLapCount();
                if (result == 0)
                {
                    result = driver2.GetNextCheckPointIndex() - driver1.GetNextCheckPointIndex();
                }
            }
        }

        return result;
    }

    /// <summary>
    /// For every driver, rebuilds the list of other cars whose next checkpoint is within three of
    /// its own, using CheckPointIsCloseAhead. Each pair of drivers is tested in both directions.
    /// </summary>
    private void UpdateDriversInFront()
    {
        int numDrivers = mDrivers.Size();
        int numCheckPoints = mTrack.GetCheckPointList().GetListSize();

        for (int i = 0; i < numDrivers; i++)
        {
            CDriver driver = mDrivers.Get(i);
            driver.ClearNearbyCars();

            int driverCheckp = driver.GetNextCheckPointIndex();

            int checkPointsAhead = 3;

            for (int j = 0; j < numDrivers; j++)
            {
                if (j != i) // don't check myself
                {
                    CDriver driver2 = mDrivers.Get(j);
                    int driver2Checkp = driver2.GetNextCheckPointIndex();

                    if (CheckPointIsCloseAhead(driverCheckp, driver2Checkp, checkPointsAhead, numCheckPoints))
                    {
                        driver.AddNearbyCar(driver2.GetCar());
                    }
                }
            }
        }
    }

    /// <summary>
    /// True when checkp2 is 0 to ahead checkpoints past checkp1, counting around the lap, or
    /// exactly one behind it. With 20 checkpoints, checkp1 18 and checkp2 1 give 1 + 20 - 18 = 3,
    /// which counts as close.
    /// </summary>
    private bool CheckPointIsCloseAhead(int checkp1, int checkp2, int ahead, int checkPointCount)
    {
        bool closeAhead = false;

        if (checkp2 >= checkp1)
        {
            closeAhead = (checkp2 - checkp1) <= ahead;
        }
        else
        {
            closeAhead = checkp2 == checkp1 - 1 || (checkp2 + checkPointCount - checkp1) <= ahead;
        }

        return closeAhead;
    }

    /// <summary>
    /// At most about once per second, gives each human driver its list index plus one as its
    /// position. This relies on mDrivers already being sorted.
    /// </summary>
    private void NotifyPositionToHumanDrivers(TTime elapsed)
    {
        mNotifyPosDelay += elapsed;

        if (mNotifyPosDelay.ToMilliseconds() > 1000)
        {
            // Resetting here drops whatever time went past 1000 ms, so the next update needs
            // another full second.
            mNotifyPosDelay.Clear();

            int numDrivers = mDrivers.Size();
            for (int i = 0; i < numDrivers; i++)
            {
                CDriver driver = mDrivers.Get(i);
                if (driver.IsHuman())
                {
                    driver.SetCurrentPosition(i + 1);
                }
            }
        }
    }

    /// <summary>
    /// Re-applies user preferences to every human driver that is a CHumanDriver; other drivers are
    /// left unchanged.
    /// </summary>
    public void OnUnpause() 
    {
        CHumanDriver humanDriver = null;

        for (int i = 0; i < mDrivers.Size(); i++)
        {
            CDriver driver = mDrivers.Get(i);
            if (driver.IsHuman())
            {
                humanDriver = driver as CHumanDriver;
                if (humanDriver != null)
                {
                    humanDriver.ApplyUserPreferences();
                }
            }
        }
    }

    /// <summary>
    /// Keeps the terrain, track and scenery and rebuilds only cameras, cars and drivers. Cameras
    /// are removed before the cars they follow and rebuilt after them, since InitCameras reads the
    /// human car fields. The active camera id is read before teardown so the same view comes back.
    /// The timers reset and the race goes straight to WAITING without an intro.
    /// </summary>
    public void Restart()
    {
        int mainCamera = CEngine.GetScene((int)ESceneId.MAIN).GetFirstCameraId();

        mGridLights.Stop();

        EndCameras();
        EndCarsAndDrivers();
        InitCarsAndDrivers(mParams, mTrack.GetGuide());
        InitCameras(CDatabaseManager.GetCameraDB(), mainCamera, mParams.mType == EType.SPLITSCREEN);
        RegisterDebugControls(CReader.First());

        mStartCountdown = new TTime(mParams.mSecondsToStart * 1000);
        mFinishDelay = new TTime(mParams.mSecondsAfterFinish * 1000);
        mState = EState.WAITING;

        mGridLights.Start();
    }

    /// <summary>
    /// Tears down in the same order as Restart and then releases the track. mTrack must already
    /// exist, so this requires loading to have passed step 0.
    /// </summary>
    public void Release()
    {
        mGridLights.Stop();

        EndCameras();
        EndCarsAndDrivers();

        mTrack.Release();
    }

    /// <summary>
    /// Returns the live driver list, which is null before loading finishes. After FINISHED it holds
    /// the final sorted order.
    /// </summary>
    public CArray<CDriver> GetResults()
    {
        return mDrivers;
    }
}
