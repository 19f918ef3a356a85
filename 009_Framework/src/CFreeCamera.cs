/*
 * Drives a free-flying camera in the main scene from player input. On Xbox it binds gamepad analog
 * sticks and triggers; elsewhere it binds W, A, S, D, Q and E plus a left-mouse drag. All bindings
 * share one action group, so Release can drop them together with the camera. Update recomputes the
 * per-callback move distance and rotation scale from frame time, and the handlers apply those
 * values. Most handlers act only while this camera is the scene's first camera.
 */
using Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Framework.Gfx;
using Framework.Input;
using Framework.Logic;

public class CFreeCamera : CEntity
{
    CCamera mCamera;
    /// <summary>
    /// Distance per move callback, replaced in each Update from frame time; it stays 0.1 until the
    /// first Update.
    /// </summary>
    float mMoveDist;
    float mRotSpeed;

    public CFreeCamera(int entityId, int cameraId, TVector3 pos, CReader reader)
    : base(entityId)
    {
        mCamera = CEngine.GetScene((int)ESceneId.MAIN).CreateCamera(cameraId, CCamera.EMode.FREE, 0.5f, 1000.0f, 45.0f);
        mCamera.SetPosition(pos);

        // The gamepad uses analog holds whose axis value scales the motion, while the keyboard
        // uses fixed steps whose sign is set by the handler.
        if (CPlatform.IsXbox())
        {
            reader.RegisterGamePadAction(TAction.EGroup.CUSTOM_B, TAction.EDescriptor.ANALOG_HOLD, Buttons.LeftThumbstickUp, OnForwardAction);
            reader.RegisterGamePadAction(TAction.EGroup.CUSTOM_B, TAction.EDescriptor.ANALOG_HOLD, Buttons.LeftThumbstickDown, OnBackwardAction);
            reader.RegisterGamePadAction(TAction.EGroup.CUSTOM_B, TAction.EDescriptor.ANALOG_HOLD, Buttons.LeftThumbstickLeft, OnStrafeLeftAction);
            reader.RegisterGamePadAction(TAction.EGroup.CUSTOM_B, TAction.EDescriptor.ANALOG_HOLD, Buttons.LeftThumbstickRight, OnStrafeRightAction);
            reader.RegisterGamePadAction(TAction.EGroup.CUSTOM_B, TAction.EDescriptor.ANALOG_HOLD, Buttons.RightTrigger, OnMoveUpAction);
            reader.RegisterGamePadAction(TAction.EGroup.CUSTOM_B, TAction.EDescriptor.ANALOG_HOLD, Buttons.LeftTrigger, OnMoveDownAction);            
            // All four right-stick directions share one handler, which reads both axes at once.
            reader.RegisterGamePadAction(TAction.EGroup.CUSTOM_B, TAction.EDescriptor.ANALOG_HOLD, Buttons.RightThumbstickUp, OnRotateAction);
            reader.RegisterGamePadAction(TAction.EGroup.CUSTOM_B, TAction.EDescriptor.ANALOG_HOLD, Buttons.RightThumbstickDown, OnRotateAction);
            reader.RegisterGamePadAction(TAction.EGroup.CUSTOM_B, TAction.EDescriptor.ANALOG_HOLD, Buttons.RightThumbstickLeft, OnRotateAction);
            reader.RegisterGamePadAction(TAction.EGroup.CUSTOM_B, TAction.EDescriptor.ANALOG_HOLD, Buttons.RightThumbstickRight, OnRotateAction);
        }
        else
        {
            reader.RegisterKeyboardAction(TAction.EGroup.CUSTOM_B, TAction.EDescriptor.HOLD_FIRST, Keys.W, OnForwardAction);
            reader.RegisterKeyboardAction(TAction.EGroup.CUSTOM_B, TAction.EDescriptor.HOLD_FIRST, Keys.S, OnBackwardAction);
            reader.RegisterKeyboardAction(TAction.EGroup.CUSTOM_B, TAction.EDescriptor.HOLD_FIRST, Keys.A, OnStrafeLeftAction);
            reader.RegisterKeyboardAction(TAction.EGroup.CUSTOM_B, TAction.EDescriptor.HOLD_FIRST, Keys.D, OnStrafeRightAction);
            reader.RegisterKeyboardAction(TAction.EGroup.CUSTOM_B, TAction.EDescriptor.HOLD_FIRST, Keys.E, OnMoveUpAction);
            reader.RegisterKeyboardAction(TAction.EGroup.CUSTOM_B, TAction.EDescriptor.HOLD_FIRST, Keys.Q, OnMoveDownAction);    
            reader.RegisterMouseAction(TAction.EGroup.CUSTOM_B, TAction.EDescriptor.MOUSE_DRAG, EMouseButton.LEFT, OnRotateAction);
        }

        mMoveDist = 0.1f;
        mRotSpeed = 1.0f;
    }

    public void Release(CReader reader)
    {
        // Bindings are cleared only when a camera exists.
        if (mCamera != null)
        {
            CEngine.GetScene((int)ESceneId.MAIN).DestroyCamera(ref mCamera);
            reader.ClearGroup(TAction.EGroup.CUSTOM_B);
        }
    }

    public override void Update(TTime elapsed)
    {
        base.Update(elapsed);

        // At 1/60 s per frame, this gives about 1.17 units per move callback and a rotation scale
        // of about 1.33.
        mMoveDist = elapsed.ToFloatSeconds() * 70.0f;
        mRotSpeed = elapsed.ToFloatSeconds() * 80.0f;
    }

    // private callback functions
    void OnForwardAction(TAction action)
    {
        // Motion applies only while this camera is the scene's first camera, so the bindings stay
        // registered but idle when another camera leads.
        if (CEngine.GetScene((int)ESceneId.MAIN).GetFirstCameraId() == mCamera.GetId())
        {
            if (action.mDevice == EDevice.KEYBOARD)
            {
                mCamera.MoveForward(mMoveDist);
            }
            else
            {
                // The analog path scales by the stick's Y axis, so the direction comes from the
                // axis sign. OnBackwardAction uses the same formula.
                mCamera.MoveForward(mMoveDist * action.mAnalogY);
            }
        }
    }

    void OnBackwardAction(TAction action)
    {
        if (CEngine.GetScene((int)ESceneId.MAIN).GetFirstCameraId() == mCamera.GetId())
        {
            if (action.mDevice == EDevice.KEYBOARD)
            {
                mCamera.MoveForward(-mMoveDist);
            }
            else
            {
                mCamera.MoveForward(mMoveDist * action.mAnalogY);
            }
        }
    }

    void OnStrafeLeftAction(TAction action)
    {
        if (CEngine.GetScene((int)ESceneId.MAIN).GetFirstCameraId() == mCamera.GetId())
        {
            if (action.mDevice == EDevice.KEYBOARD)
            {
                mCamera.Strafe(-mMoveDist);
            }
            else
            {
                mCamera.Strafe(mMoveDist * action.mAnalogX);
            }
        }
    }

    void OnStrafeRightAction(TAction action)
    {
        if (CEngine.GetScene((int)ESceneId.MAIN).GetFirstCameraId() == mCamera.GetId())
        {
            if (action.mDevice == EDevice.KEYBOARD)
            {
                mCamera.Strafe(mMoveDist);
            }
            else
            {
                mCamera.Strafe(mMoveDist * action.mAnalogX);
            }
        }
    }

    void OnMoveUpAction(TAction action)
    {
        if (CEngine.GetScene((int)ESceneId.MAIN).GetFirstCameraId() == mCamera.GetId())
        {
            if (action.mDevice == EDevice.KEYBOARD)
            {
                mCamera.MoveUp(mMoveDist);
            }
            else
            {
                // Trigger handlers scale by the action's X analog value; OnMoveDownAction negates
                // it.
                mCamera.MoveUp(mMoveDist * action.mAnalogX);
            }
        }
    }

    void OnMoveDownAction(TAction action)
    {
        if (CEngine.GetScene((int)ESceneId.MAIN).GetFirstCameraId() == mCamera.GetId())
        {
            if (action.mDevice == EDevice.KEYBOARD)
            {
                mCamera.MoveUp(-mMoveDist);
            }
            else
            {
                mCamera.MoveUp(-mMoveDist * action.mAnalogX);
            }
        }
    }

    void OnRotateAction(TAction action)
    {
        if (action.mDevice == EDevice.MOUSE)
        {
            // Mouse rotation skips the first-camera check. X movement turns by -0.15 and Y by 0.1
            // per unit, both times mRotSpeed; a 10-unit X drag at scale 1.33 gives -2.0.
            mCamera.IncRotation(new TAngle3(action.mMouseMoveX * -0.15f * mRotSpeed,
                action.mMouseMoveY * 0.1f * mRotSpeed, 0.0f, true));
        }
        else
        {
            if (CEngine.GetScene((int)ESceneId.MAIN).GetFirstCameraId() == mCamera.GetId())
            {
                // Both stick axes are negated and scaled by mRotSpeed.
                mCamera.IncRotation(new TAngle3(action.mAnalogX * -mRotSpeed,
                    action.mAnalogY * -mRotSpeed, 0.0f, true));
            }
        }
    }
}
