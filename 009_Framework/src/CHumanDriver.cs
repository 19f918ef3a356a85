/*
 * Turns one player's input into car control and keeps that player's race HUD current. The
 * constructor builds a HUD in the normal or split-screen race window and picks a minimap sprite
 * for the first or second player. It then registers CONTROL-group callbacks on the given reader:
 * triggers, stick and buttons on Xbox, and arrow and letter keys elsewhere. Each Update recomputes
 * the per-frame steering step from the car's speed and pushes lap, time, gear, speed, RPM and
 * track-section data to the HUD, so the steering callbacks use the step from the latest Update.
 * Checkpoint callbacks from the base driver drive the wrong-way sign, and Release unregisters the
 * callbacks and frees the HUD.
 */
using Framework;
using Framework.Input;
using Framework.Gfx;
using Framework.Gui;
using Framework.Logic;
using Microsoft.Xna.Framework.Input;

//------------------------------------------------------------------------------
// CHumanDriver ¬¬
public class CHumanDriver : CDriver
{
  // constants ¬¬
  const float mMinSteeringSpeed = 4.08f;

  // members ¬¬
  float mMaxSteeringSpeed;
  /// <summary>
  /// Steering amount applied per steering callback, recomputed every Update from speed and frame
  /// time; zero until the first Update.
  /// </summary>
  float mSteeringInc;
  CHUD  mHud;
  bool  mSpeedInMPH;
  CBezierSpline mSpline;
  CTrackGuide mTrackGuide;
  /// <summary>
  /// Counts checkpoints crossed backwards since the last one crossed ahead; the wrong-way sign is
  /// only considered from the second one on.
  /// </summary>
  int mWrongWayCounter;
  CReader mInputReader;
  /// <summary>
  /// Selects the first-player variant of the HUD id, HUD offset, minimap sprite and camera ids;
  /// false selects the second player's.
  /// </summary>
  bool mPrimaryController;
  string mHUDWindowName;
  //............................................................................
  public CHumanDriver(int entityId, TParams param, CReader reader, bool primaryController,
    bool splitScreen)
    : base(entityId, param)
  {
    mSteeringInc = 0;

    // read user preferences
    mSpeedInMPH = COptionsMenu.GetSpeedIsMPH();

    mPrimaryController = primaryController;
    // Steering speed at standstill, taken from the car data; Update blends it down towards
    // mMinSteeringSpeed as speed rises.
    mMaxSteeringSpeed = GetCar().GetParams().mData.mSteeringSensitivity;
    string hudId = "";
    mHUDWindowName = splitScreen ? "SplitScreenRaceWindow" : "RaceWindow";
    float yOffset = 0;
    if (splitScreen)
    {
      // The second split-screen player gets the "2" variant of the HUD id, and the first player
      // uses the unsuffixed one.
      hudId = primaryController ? "" : "2";
      // Shifts the HUD vertically into each player's half; with a 720-pixel screen, the first
      // player gets -150 and the second +200.
      yOffset = primaryController ? -CEngine.GetScreenHeight() / 4.8f : CEngine.GetScreenHeight() / 3.6f;
    }
    mHud = new CHUD(param.mMaxLaps, param.mNumDrivers, param.mStartPos, mHUDWindowName,
      param.mTrackMinimapName, hudId, yOffset);

    CCar.TParams carParams = GetCar().GetParams();
    mSpline = carParams.mSpline;

    mTrackGuide = param.mTrackGuide;

    mWrongWayCounter = 0;

    CScene gui = CEngine.GetScene((int)ESceneId.SCREEN);
    if (mPrimaryController)
    {
      mMinimapIcon = gui.CreateSprite("gui\\textures\\MinimapPlayer", null);
      // The player's icon gets the higher render order of the two (120 against 115).
      mMinimapIcon.SetRenderOrder(120);
    }
    else
    {
      mMinimapIcon = gui.CreateSprite("gui\\textures\\MinimapBot", null);
      mMinimapIcon.SetRenderOrder(115);
    }

    mInputReader = reader;

    // Xbox
    if (CPlatform.IsXbox())
    {
      // Triggers are registered both as ANALOG, for proportional throttle or brake, and as
      // DIGITAL, which the handlers treat as zero input.
      reader.RegisterGamePadAction(TAction.EGroup.CONTROL, TAction.EDescriptor.ANALOG, Buttons.RightTrigger, OnAccelerateAnalog);
      reader.RegisterGamePadAction(TAction.EGroup.CONTROL, TAction.EDescriptor.DIGITAL, Buttons.RightTrigger, OnAccelerateDigital);
      reader.RegisterGamePadAction(TAction.EGroup.CONTROL, TAction.EDescriptor.ANALOG, Buttons.LeftTrigger, OnBrakeAnalog);
      reader.RegisterGamePadAction(TAction.EGroup.CONTROL, TAction.EDescriptor.DIGITAL, Buttons.LeftTrigger, OnBrakeDigital);
      reader.RegisterGamePadAction(TAction.EGroup.CONTROL, TAction.EDescriptor.PRESSING, Buttons.DPadLeft, OnSteerLeftDigital);
      reader.RegisterGamePadAction(TAction.EGroup.CONTROL, TAction.EDescriptor.ANALOG, Buttons.LeftThumbstickLeft, OnSteerAnalog);
      reader.RegisterGamePadAction(TAction.EGroup.CONTROL, TAction.EDescriptor.PRESSING, Buttons.DPadRight, OnSteerRightDigital);
      reader.RegisterGamePadAction(TAction.EGroup.CONTROL, TAction.EDescriptor.ANALOG, Buttons.LeftThumbstickRight, OnSteerAnalog);
      reader.RegisterGamePadAction(TAction.EGroup.CONTROL, TAction.EDescriptor.RELEASE, Buttons.A, OnGearDown);
      reader.RegisterGamePadAction(TAction.EGroup.CONTROL, TAction.EDescriptor.RELEASE, Buttons.B, OnGearUp);
      reader.RegisterGamePadAction(TAction.EGroup.CONTROL, TAction.EDescriptor.RELEASE, Buttons.X, OnChangeCamera);
      reader.RegisterGamePadAction(TAction.EGroup.CONTROL, TAction.EDescriptor.PRESSING, Buttons.Y, OnInvertCamera);
      reader.RegisterGamePadAction(TAction.EGroup.CONTROL, TAction.EDescriptor.DIGITAL, Buttons.Y, OnInvertCamera);
    }
    else
    // PC
    {
      // Up is bound for PRESSING and DIGITAL; OnAccelerateDigital gives full throttle on PRESSING
      // and zero throttle on any other descriptor.
      reader.RegisterKeyboardAction(TAction.EGroup.CONTROL, TAction.EDescriptor.PRESSING, Keys.Up, OnAccelerateDigital);
      reader.RegisterKeyboardAction(TAction.EGroup.CONTROL, TAction.EDescriptor.DIGITAL, Keys.Up, OnAccelerateDigital);
      reader.RegisterKeyboardAction(TAction.EGroup.CONTROL, TAction.EDescriptor.RELEASE, Keys.Down, OnBrakeDigital);
      reader.RegisterKeyboardAction(TAction.EGroup.CONTROL, TAction.EDescriptor.PRESSING, Keys.Down, OnBrakeDigital);
      reader.RegisterKeyboardAction(TAction.EGroup.CONTROL, TAction.EDescriptor.DIGITAL, Keys.Down, OnBrakeDigital);
      reader.RegisterKeyboardAction(TAction.EGroup.CONTROL, TAction.EDescriptor.PRESSING, Keys.Left, OnSteerLeftDigital);
      reader.RegisterKeyboardAction(TAction.EGroup.CONTROL, TAction.EDescriptor.PRESSING, Keys.Right,  OnSteerRightDigital);
      reader.RegisterKeyboardAction(TAction.EGroup.CONTROL, TAction.EDescriptor.RELEASE, Keys.Z, OnGearDown);
      reader.RegisterKeyboardAction(TAction.EGroup.CONTROL, TAction.EDescriptor.RELEASE, Keys.X, OnGearUp);
      reader.RegisterKeyboardAction(TAction.EGroup.CONTROL, TAction.EDescriptor.RELEASE, Keys.Tab, OnChangeCamera);
      reader.RegisterKeyboardAction(TAction.EGroup.CONTROL, TAction.EDescriptor.PRESSING, Keys.Space, OnInvertCamera);
      reader.RegisterKeyboardAction(TAction.EGroup.CONTROL, TAction.EDescriptor.DIGITAL, Keys.Space, OnInvertCamera);
    }
  }

  public override void Release()
  {
    // Clearing the CONTROL group removes every callback registered in the constructor; the reader
    // reference is dropped afterwards.
    base.Release();
    mHud.Release();
    mInputReader.ClearGroup(TAction.EGroup.CONTROL);
    mInputReader = null;
  }

  //............................................................................
  public override bool IsHuman() { return true; }

  //............................................................................
  public override void Update(TTime elapsed)
  {
    base.Update(elapsed);

    // Maps speed onto 0..1, reaching 1 at a linear velocity of 70 and above.
    float linearVelocity = (GetCar().GetLinearVelocity() / 70);
    linearVelocity = CMathUtils.Clamp(linearVelocity, 0, 1);
    float displacement = mMaxSteeringSpeed - mMinSteeringSpeed;
    // Example: sensitivity 6 at velocity 35 gives 6 - 1.92 * 0.5 = 5.04; at 1/60 s per frame the
    // step is 0.084, and at 70 or faster the speed is 4.08.
    float steeringSpeed = mMaxSteeringSpeed - displacement * linearVelocity;
    mSteeringInc = steeringSpeed * elapsed.ToFloatSeconds();
    
    // Lap count starts at zero, so the HUD shows laps as 1-based.
    mHud.SetCurrentLap(GetLapCount() + 1);
    if (GetState() == EState.RUNNING)
      mHud.SetCurrentTime(GetCurrentLapTime(), elapsed);
      
    mHud.SetGear(GetCar().GetGearBox().GetCurrentGear());

    int speed = mSpeedInMPH ?
      CMathUtils.MetersPerSecondToMPH(GetCar().GetLinearVelocity()) :
      CMathUtils.MetersPerSecondToKMH(GetCar().GetLinearVelocity());
    mHud.SetSpeed(speed);
    
    // set the RPM
    mHud.SetRpm(GetCar().GetGearBox().GetRpm());
    
    // Passes progress along the current spline section and the type of the next section, looked up
    // through the track guide.
    mHud.Update(elapsed,
      GetSplineDistance(),
      mSpline.GetSectionLength(GetCurrentSection()),
      GetNextSection(),
      mTrackGuide.GetSectionInfo(GetNextSection()).mType);
  }
  //............................................................................
  void OnAccelerateDigital(TAction action)
  {
    // Any descriptor other than PRESSING cuts the throttle, as does any state other than RUNNING.
    if (GetState() == EState.RUNNING && action.mDesc == TAction.EDescriptor.PRESSING)
    {
      GetCar().Accelerate(1);
      // With an automatic gearbox, pressing accelerate leaves reverse.
      if (GetCar().GetReversing() && GetCar().GetGearBox().IsAutomatic())
      {
        GetCar().SetReversing(false);
      }
    }
    else
    {
      GetCar().Accelerate(0);
    }
  }
  //............................................................................
  void OnAccelerateAnalog(TAction action)
  {
    if (GetState() == EState.RUNNING)
    {
      // The analog value is passed straight through as the throttle amount.
      GetCar().Accelerate(action.mAnalogX);
      if (GetCar().GetReversing() && GetCar().GetGearBox().IsAutomatic())
      {
        GetCar().SetReversing(false);
      }
    }
    else
    {
      GetCar().Accelerate(0);
    }
  }
  //............................................................................
  void OnBrakeDigital(TAction action)
  {
    // Outside the RUNNING state, any brake input clears the brake.
    if (GetState() != EState.RUNNING)
    {
      GetCar().Brake(0);
      return;
    }
    
    if (TAction.EDescriptor.RELEASE == action.mDesc)
    {
      // On release, an automatic car that has stopped switches to reverse before the brake is
      // applied.
      if (GetCar().IsStopped() && GetCar().GetGearBox().IsAutomatic())
      {
        GetCar().SetReversing(true);
      }
      GetCar().Brake(1);
    }
    else if (TAction.EDescriptor.PRESSING == action.mDesc)
    {
      GetCar().Brake(1);
      // While going forward, braking also cuts the throttle; once an automatic car stops, holding
      // brake switches to reverse.
      if (!GetCar().GetReversing())
      {
        GetCar().Accelerate(0);
        if (GetCar().IsStopped() && GetCar().GetGearBox().IsAutomatic())
        {
          GetCar().SetReversing(true);
        }
      }
    }
    else if (TAction.EDescriptor.DIGITAL == action.mDesc)
    {
      // DIGITAL input clears the brake.
      GetCar().Brake(0);
    }
  }
  //............................................................................
  void OnBrakeAnalog(TAction action)
  {
    if (GetState() == EState.RUNNING)
    {
      // Reverse is entered before the brake is applied, and the throttle is cut only while not
      // reversing.
      if (!GetCar().GetReversing() && GetCar().IsStopped() && GetCar().GetGearBox().IsAutomatic())
      {
        GetCar().SetReversing(true);
      }
      
      GetCar().Brake(action.mAnalogX);
      if (!GetCar().GetReversing())
      {
        GetCar().Accelerate(0);
      }
    }
    else
    {
      GetCar().Brake(0);
    }
  }

  //............................................................................
  void OnSteerLeftDigital(TAction action)
  {
    if (action.mDesc == TAction.EDescriptor.PRESSING)
      GetCar().IncSteering(-mSteeringInc);
  }
  //............................................................................
  void OnSteerRightDigital(TAction action)
  {
    if (action.mDesc == TAction.EDescriptor.PRESSING)
      GetCar().IncSteering(mSteeringInc);
  }
  //............................................................................
  void OnSteerAnalog(TAction action)
  {
    // Analog input scales the step, so a half-deflected stick steers at half the rate of a fully
    // pressed key.
    GetCar().IncSteering(mSteeringInc * action.mAnalogX);
  }
  //............................................................................
  void OnGearUp(TAction action)
  {
    // Manual gearboxes only. At gear 0 the press leaves reverse instead of shifting.
    if (GetState() == EState.RUNNING && !GetCar().GetGearBox().IsAutomatic())
    {
      if (GetCar().GetGearBox().GetCurrentGear() == 0)
      {
        GetCar().SetReversing(false);
        return;
      }
      
      GetCar().GetGearBox().ShiftGear(true);
    }
  }
  //............................................................................
  void OnGearDown(TAction action)
  {
    if (GetState() == EState.RUNNING && !GetCar().GetGearBox().IsAutomatic())
    {
      // Reverse is entered only from gear 1 with the car stopped; otherwise the press shifts down.
      if (GetCar().GetGearBox().GetCurrentGear() == 1 && GetCar().IsStopped())
      {
        GetCar().SetReversing(true);
        return;
      }
      
      GetCar().GetGearBox().ShiftGear(false);
    }
  }
  //............................................................................
  void OnChangeCamera(TAction action)
  {
    CScene scene = CEngine.GetScene((int)ESceneId.MAIN);
    
    if (mPrimaryController)
    {
      int id = scene.GetFirstCameraId();
      // The first player's camera cycles 0, 2, 4, 0; any other current id resets to 0.
      switch (id)
      {
      case 0: id = 2; break;
      case 2: id = 4; break;
      default: id = 0; break;
      }
      scene.SetFirstCameraId(id);
    }
    else
    {
      int id = scene.GetSecondCameraId();
      // The second player's camera cycles 1, 3, 5, 1; any other current id resets to 1.
      switch (id)
      {
      case 1: id = 3; break;
      case 3: id = 5; break;
      default: id = 1; break;
      }
      scene.SetSecondCameraId(id);
    }    
  }
  //............................................................................
  void OnInvertCamera(TAction action)
  {
    // Inversion lasts only while the key or button is PRESSING; any other descriptor turns it off.
    bool inverted = action.mDesc == TAction.EDescriptor.PRESSING;
    int min = mPrimaryController ? 0 : 1;
    // Walks camera entity ids two apart, starting at the first player's (offset 0) or second
    // player's (offset 1) chase camera; entities that are not chase cameras are skipped.
    for (int id = min + (int)EEntityId.CHASE_CAMERA_NEAR, lastId = min + (int)EEntityId.FIRST_PERSON_CAMERA; id <= lastId; id += 2)
    {
      CChaseCamera chase = CWorld.GetEntity(id) as CChaseCamera;
      if (chase != null)
        chase.Invert(inverted);
    }
  }
  
  //............................................................................
  public override void SetCurrentPosition(int pos)
  {
    mHud.SetCurrentPos(pos);
  }
  //............................................................................
  protected override void OnBestLapTime(TTime best)
  {
    mHud.SetBestTime(best);
  }
  //............................................................................
  protected override void OnCheckPointAheadCrossed(CCheckPoint check)
  {
    base.OnCheckPointAheadCrossed(check);
    
    // Crossing a checkpoint ahead resets the backwards count and hides the sign.
    mWrongWayCounter = 0;
    mHud.EnableWrongWaySign(false);
  }
  //............................................................................
  protected override void OnCheckPointBehindCrossed(CCheckPoint check)
  {
    base.OnCheckPointBehindCrossed(check);
    
    mWrongWayCounter++;
    if (mWrongWayCounter > 1)
    {
      // Compares the car's yaw with the checkpoint's angle along the shortest arc; more than 90
      // degrees either way means the car faces the wrong way.
      float diff = TAngle.GetShortestDistance(
        GetCar().GetRotation().mYaw,
        check.GetAngle()).ToDegrees(false);
      mHud.EnableWrongWaySign(CMathUtils.Abs(diff) > 90);
    }
  }
  //............................................................................
  public void ApplyUserPreferences()
  {
    // Re-reads the options so changes take effect during a race; the HUD is refreshed to the new
    // speed unit.
    mSpeedInMPH = COptionsMenu.GetSpeedIsMPH();
    mHud.RefreshSpeedFormat();
    GetCar().EnableVibration(COptionsMenu.GetVibrationEnabled());
  }

  //............................................................................
  protected override CWindow GetMinimapWindow()
  {
    // Looks up the minimap inside whichever race window this driver's HUD was created in.
    return CWindowManager.GetChildWindow(mHUDWindowName, "Minimap");
  }
}
