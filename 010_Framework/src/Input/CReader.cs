using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Framework.Input
{
	//-------------------------------------------------------------
	//!
	//!  Input reader of one player. The first reader starts on the
	//!  first pad and the second one on the second pad; either moves
	//!  to the pad where Start was pressed. Actions are registered
	//!  in groups, and only the actions of enabled groups run.
	//!  Poll reads the devices, Dispatch runs the actions.
	//!
	public class CReader
	{
		//-------------------------------------------------------------
		//!  Creates the two readers.
		//!
		public static void Init()
		{
			mFirst = new CReader( PlayerIndex.One );
			mSecond = new CReader( PlayerIndex.Two );
		}

		public static CReader First()
		{
			return mFirst;
		}

		public static CReader Second()
		{
			return mSecond;
		}

		//-------------------------------------------------------------
		//!  Constructor.
		//!  \param index The pad this reader starts on
		//!
		private CReader( PlayerIndex index )
		{
			mPlayerIndex = index;
			int numGroups = Enum.GetValues( typeof(TAction.EGroup) ).Length;
			mGroups = new CActionGroup[numGroups];
			for (int i = 0; i < numGroups; i++)
			{
				mGroups[i] = new CActionGroup();
			}
			mPads = new GamePadState[kNumPads];
			mPrevPads = new GamePadState[kNumPads];
			for (int i = 0; i < kNumPads; i++)
			{
				mPads[i] = GamePad.GetState( (PlayerIndex)i );
			}
			mPrevPads = (GamePadState[])mPads.Clone();
			mKeyboard = Keyboard.GetState();
			mPrevKeyboard = mKeyboard;
			mMouse = Mouse.GetState();
			mPrevMouse = mMouse;
			mMouseCentering = false;
		}

		//=============================================
		// Registration
		//=============================================

		public void RegisterGamePadAction( TAction.EGroup group, TAction.EDescriptor desc, Buttons button, TAction.Callback callback )
		{
			TAction action = new TAction();
			action.mDevice = EDevice.GAMEPAD1 + (int)mPlayerIndex;
			action.mGamePadButton = (GamePadButton)button;
			Register( group, desc, action, callback );
		}

		public void RegisterKeyboardAction( TAction.EGroup group, TAction.EDescriptor desc, Keys key, TAction.Callback callback )
		{
			TAction action = new TAction();
			action.mDevice = EDevice.KEYBOARD;
			action.mKey = key;
			Register( group, desc, action, callback );
		}

		public void RegisterMouseAction( TAction.EGroup group, TAction.EDescriptor desc, EMouseButton button, TAction.Callback callback )
		{
			TAction action = new TAction();
			action.mDevice = EDevice.MOUSE;
			action.mMouseButton = button;
			Register( group, desc, action, callback );
		}

		private void Register( TAction.EGroup group, TAction.EDescriptor desc, TAction action, TAction.Callback callback )
		{
			action.mGroup = group;
			action.mDesc = desc;
			action.mCallback = callback;
			mGroups[(int)group].AddAction( action );
		}

		//-------------------------------------------------------------
		//!  Enables/disables a group; the actions stay registered.
		//!
		public void EnableGroup( TAction.EGroup group, bool enable )
		{
			mGroups[(int)group].Enable( enable );
		}

		//-------------------------------------------------------------
		//!  Removes all the actions of a group.
		//!
		public void ClearGroup( TAction.EGroup group )
		{
			mGroups[(int)group].Clear();
		}

		//=============================================
		// Reading
		//=============================================

		//-------------------------------------------------------------
		//!  Reads the state of the pads, keyboard and mouse.
		//!
		public void Poll()
		{
			for (int i = 0; i < kNumPads; i++)
			{
				mPrevPads[i] = mPads[i];
				mPads[i] = GamePad.GetState( (PlayerIndex)i );
			}
			mPrevKeyboard = mKeyboard;
			mKeyboard = Keyboard.GetState();
			mPrevMouse = mMouse;
			mMouse = Mouse.GetState();

			mMouseMoveX = mMouse.X - mPrevMouse.X;
			mMouseMoveY = mMouse.Y - mPrevMouse.Y;
			if (mMouseCentering)
			{
				// The pointer goes back to the centre of the screen, so the next move is measured
				// from there.
				Point center = GetScreenCenter();
				mMouseMoveX = mMouse.X - center.X;
				mMouseMoveY = mMouse.Y - center.Y;
				Mouse.SetPosition( center.X, center.Y );
			}
		}

		//-------------------------------------------------------------
		//!  Runs the actions of the enabled groups that apply. A callback
		//!  may clear or fill groups; the loop follows the current size.
		//!
		public void Dispatch()
		{
			for (int g = 0; g < mGroups.Length; g++)
			{
				CActionGroup group = mGroups[g];
				for (int i = 0; group.IsEnabled() && i < group.Size(); i++)
				{
					TAction action = group.Get( i );
					if (Evaluate( ref action ) && action.mCallback != null)
					{
						action.mCallback( action );
					}
				}
			}
		}

		//-------------------------------------------------------------
		//!  Tells if an action applies now, and fills in its values.
		//!
		private bool Evaluate( ref TAction action )
		{
			bool down = false;
			bool wasDown = false;
			action.mAnalogX = 1.0f;
			action.mAnalogY = 1.0f;

			switch (action.mDevice)
			{
				case EDevice.KEYBOARD:
					down = mKeyboard.IsKeyDown( action.mKey );
					wasDown = mPrevKeyboard.IsKeyDown( action.mKey );
					break;

				case EDevice.MOUSE:
					down = IsMouseDown( mMouse, action.mMouseButton );
					wasDown = IsMouseDown( mPrevMouse, action.mMouseButton );
					action.mMouseMoveX = mMouseMoveX;
					action.mMouseMoveY = mMouseMoveY;
					break;

				default:
					GamePadState pad = mPads[(int)mPlayerIndex];
					GamePadState prevPad = mPrevPads[(int)mPlayerIndex];
					if (action.mDesc == TAction.EDescriptor.DISCONNECT)
					{
						return prevPad.IsConnected && !pad.IsConnected;
					}
					Buttons button = (Buttons)action.mGamePadButton;
					action.mDevice = EDevice.GAMEPAD1 + (int)mPlayerIndex;
					down = pad.IsButtonDown( button );
					wasDown = prevPad.IsButtonDown( button );
					SetAnalogValues( ref action, pad, button );
					break;
			}

			switch (action.mDesc)
			{
				case TAction.EDescriptor.PRESS:
				case TAction.EDescriptor.PRESSED_ONCE:
					return down && !wasDown;

				case TAction.EDescriptor.RELEASE:
					return !down && wasDown;

				case TAction.EDescriptor.DIGITAL:
					return !down;

				case TAction.EDescriptor.DISCONNECT:
					return false;

				default:
					return down;
			}
		}

		private static void SetAnalogValues( ref TAction action, GamePadState pad, Buttons button )
		{
			switch (button)
			{
				case Buttons.LeftTrigger:
					action.mAnalogX = pad.Triggers.Left;
					break;
				case Buttons.RightTrigger:
					action.mAnalogX = pad.Triggers.Right;
					break;
				case Buttons.LeftThumbstickUp:
				case Buttons.LeftThumbstickDown:
				case Buttons.LeftThumbstickLeft:
				case Buttons.LeftThumbstickRight:
					action.mAnalogX = pad.ThumbSticks.Left.X;
					action.mAnalogY = pad.ThumbSticks.Left.Y;
					break;
				case Buttons.RightThumbstickUp:
				case Buttons.RightThumbstickDown:
				case Buttons.RightThumbstickLeft:
				case Buttons.RightThumbstickRight:
					action.mAnalogX = pad.ThumbSticks.Right.X;
					action.mAnalogY = pad.ThumbSticks.Right.Y;
					break;
			}
		}

		private static bool IsMouseDown( MouseState state, EMouseButton button )
		{
			switch (button)
			{
				case EMouseButton.LEFT:
					return state.LeftButton == ButtonState.Pressed;
				case EMouseButton.RIGHT:
					return state.RightButton == ButtonState.Pressed;
				default:
					return state.MiddleButton == ButtonState.Pressed;
			}
		}

		//-------------------------------------------------------------
		//!  Checks all the pads for a Start press. The reader moves to
		//!  the pad where it was pressed.
		//!  \returns True if Start was pressed since the last poll
		//!
		public bool CheckStartPressedOnAnyGamePad()
		{
			for (int i = 0; i < kNumPads; i++)
			{
				if (mPads[i].IsButtonDown( Buttons.Start ) && !mPrevPads[i].IsButtonDown( Buttons.Start ))
				{
					mPlayerIndex = (PlayerIndex)i;
					return true;
				}
			}
			return false;
		}

		public PlayerIndex GetCurrentPlayerIndex()
		{
			return mPlayerIndex;
		}

		//=============================================
		// Vibration
		//=============================================

		public void SetLeftVibration( float amount )
		{
			mLeftVibration = CMathUtils.Clamp( amount, 0.0f, 1.0f );
			GamePad.SetVibration( mPlayerIndex, mLeftVibration, mRightVibration );
		}

		public void SetRightVibration( float amount )
		{
			mRightVibration = CMathUtils.Clamp( amount, 0.0f, 1.0f );
			GamePad.SetVibration( mPlayerIndex, mLeftVibration, mRightVibration );
		}

		public void StopVibration()
		{
			mLeftVibration = 0.0f;
			mRightVibration = 0.0f;
			GamePad.SetVibration( mPlayerIndex, 0.0f, 0.0f );
		}

		//=============================================
		// Mouse
		//=============================================

		//-------------------------------------------------------------
		//!  While enabled, the pointer is kept at the centre of the screen
		//!  and the mouse moves are measured from there.
		//!
		public void EnableMouseCentering( bool enable )
		{
			mMouseCentering = enable;
			if (enable)
			{
				Point center = GetScreenCenter();
				Mouse.SetPosition( center.X, center.Y );
				mMouse = Mouse.GetState();
			}
		}

		private static Point GetScreenCenter()
		{
			return new Point( Framework.Gfx.CEngine.GetScreenWidth() / 2, Framework.Gfx.CEngine.GetScreenHeight() / 2 );
		}

		const int kNumPads = 4;

		static CReader mFirst;
		static CReader mSecond;

		PlayerIndex mPlayerIndex;
		CActionGroup[] mGroups;

		GamePadState[] mPads;
		GamePadState[] mPrevPads;
		KeyboardState mKeyboard;
		KeyboardState mPrevKeyboard;
		MouseState mMouse;
		MouseState mPrevMouse;
		int mMouseMoveX;
		int mMouseMoveY;
		bool mMouseCentering;

		float mLeftVibration;
		float mRightVibration;
	};
}
