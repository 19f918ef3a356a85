using Microsoft.Xna.Framework.Input;

namespace Framework.Input
{
	//-------------------------------------------------------------
	//!
	//!  An input action: a pad button, key or mouse button, the way
	//!  it is used (its descriptor) and the callback to run. The
	//!  same struct is handed to the callback, filled with the
	//!  device and the analog values of the moment.
	//!
	public struct TAction
	{
		//-------------------------------------------------------------
		//!  Groups of actions, enabled and cleared together per reader.
		//!
		public enum EGroup
		{
			GUI,
			CONTROL,
			CHASE_CAMERA_CONTROL,
			CUSTOM_B,
		}

		//-------------------------------------------------------------
		//!  When an action runs.
		//!
		public enum EDescriptor
		{
			PRESS,			//!< once, when the button goes down
			PRESSED_ONCE,	//!< once, when the button goes down
			RELEASE,		//!< once, when the button goes up
			PRESSING,		//!< every update while the button is down
			HOLD,			//!< every update while the button is down
			HOLD_FIRST,		//!< every update while the button is down
			DIGITAL,		//!< every update while the button is up
			ANALOG,			//!< every update while the stick or trigger is pushed, with its values
			ANALOG_HOLD,	//!< every update while the stick or trigger is pushed, with its values
			PUSH,			//!< every update while the stick or trigger is pushed, with its values
			DISCONNECT,		//!< once, when the pad is disconnected
			MOUSE_DRAG,		//!< every update while the mouse button is down, with the mouse move
		}

		public delegate void Callback( TAction action );

		public EGroup mGroup;
		public EDescriptor mDesc;
		public EDevice mDevice;
		public GamePadButton mGamePadButton;
		public Keys mKey;
		public EMouseButton mMouseButton;
		public Callback mCallback;

		//!  Stick position, or trigger value in mAnalogX; 1 for buttons and keys
		public float mAnalogX;
		public float mAnalogY;

		//!  Mouse move since the last update, in pixels
		public int mMouseMoveX;
		public int mMouseMoveY;
	};
}
