/*
 * Keeps a static registry of named GUI windows and a list of the open ones, and routes menu input
 * to the window on top. Init must run first: it builds the collections, works out the screen scale
 * against a design resolution and binds controller or keyboard actions to the input handlers.
 * Windows are added directly or loaded from XML, opened and closed by name, and each open one is
 * updated every frame. Every input handler acts only on the most recently opened window, some
 * after playing a select or accept sound. The scale and vertical offset are also read by sprites
 * and window layout to map design coordinates to the screen.
 */
using System.Collections.Generic;
using Framework.Gfx;
using Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace Framework.Gui
{
	public static class CWindowManager
	{
		/// <summary>
		/// Every known window by name, whether open or closed.
		/// </summary>
		private static CDictionary<string, CWindow> mWindows;
		/// <summary>
		/// Open top-level windows in opening order; the last entry receives all input.
		/// </summary>
		private static CArray<CWindow> mOpenWindows;
		private static CWindowCreator mCreator;

		private static float mScaleX;
		private static float mScaleY;
		/// <summary>
		/// Vertical letterbox offset in pixels that ScaleWindow adds to every Y.
		/// </summary>
		private static int mOffsetY;

		private static string mSelectSound;
		private static string mAcceptSound;
		private static bool mSoundsEnabled;

		public static void Init(int resolutionX, int resolutionY, string selectSound, string acceptSound)
		{
			mWindows = new CDictionary<string, CWindow>();
			mOpenWindows = new CArray<CWindow>();
			mCreator = new CWindowCreator();

			// Screen size over design size, e.g. a 1280-pixel-wide screen over a 640-wide design
			// gives 2.0.
			mScaleX = (float) CEngine.GetScreenWidth() / resolutionX;
			mScaleY = (float) CEngine.GetScreenHeight() / resolutionY;

			mSelectSound = selectSound;
			mAcceptSound = acceptSound;
			mSoundsEnabled = true;

			// The Y scale is then replaced by the X scale so the aspect ratio is kept, and the
			// leftover height is split above and below. Example: a 1280x720 screen with a 640x480
			// design gives scale 2, scaled height 960 and offset (720 - 960) / 2 = -120.
			mScaleY = mScaleX;
			int height = CMathUtils.Round(resolutionY * mScaleY);
			mOffsetY = (CEngine.GetScreenHeight() - height) / 2;

			// Register different input descriptors depending on platform
			// On Xbox both the first and second gamepad readers drive the menus; on PC only the
			// first reader gets keyboard bindings.
			if( CPlatform.IsXbox() )
			{
				RegisterXboxControls(CReader.First());
				RegisterXboxControls(CReader.Second());
			}
			else
			{
				RegisterPCControls(CReader.First());
			}
		}

		/// <summary>
		/// A and B accept and cancel, X, Y and the shoulders go to ButtonHandler, Start pauses, the
		/// D-pad and left stick move the selection, right-stick pushes report analog movement, and
		/// a disconnect goes to the top window.
		/// </summary>
		private static void RegisterXboxControls(CReader reader)
		{
			reader.RegisterGamePadAction(TAction.EGroup.GUI, TAction.EDescriptor.PRESS, Buttons.A, AcceptHandler);
			reader.RegisterGamePadAction(TAction.EGroup.GUI, TAction.EDescriptor.PRESS, Buttons.B, CancelHandler);
			reader.RegisterGamePadAction(TAction.EGroup.GUI, TAction.EDescriptor.PRESS, Buttons.X, ButtonHandler);
			reader.RegisterGamePadAction(TAction.EGroup.GUI, TAction.EDescriptor.PRESS, Buttons.Y, ButtonHandler);
			reader.RegisterGamePadAction(TAction.EGroup.GUI, TAction.EDescriptor.PRESS, Buttons.LeftShoulder, ButtonHandler);
			reader.RegisterGamePadAction(TAction.EGroup.GUI, TAction.EDescriptor.PRESS, Buttons.RightShoulder, ButtonHandler);
			reader.RegisterGamePadAction(TAction.EGroup.GUI, TAction.EDescriptor.PRESS, Buttons.Start, PauseHandler);
			reader.RegisterGamePadAction(TAction.EGroup.GUI, TAction.EDescriptor.PRESS, Buttons.DPadUp, SelectUpHandler);
			reader.RegisterGamePadAction(TAction.EGroup.GUI, TAction.EDescriptor.PRESS, Buttons.LeftThumbstickUp, SelectUpHandler);
			reader.RegisterGamePadAction(TAction.EGroup.GUI, TAction.EDescriptor.PRESS, Buttons.DPadDown, SelectDownHandler);
			reader.RegisterGamePadAction(TAction.EGroup.GUI, TAction.EDescriptor.PRESS, Buttons.LeftThumbstickDown, SelectDownHandler);
			reader.RegisterGamePadAction(TAction.EGroup.GUI, TAction.EDescriptor.PRESS, Buttons.DPadRight, SelectRightHandler);
			reader.RegisterGamePadAction(TAction.EGroup.GUI, TAction.EDescriptor.PRESS, Buttons.LeftThumbstickRight, SelectRightHandler);
			reader.RegisterGamePadAction(TAction.EGroup.GUI, TAction.EDescriptor.PRESS, Buttons.DPadLeft, SelectLeftHandler);
			reader.RegisterGamePadAction(TAction.EGroup.GUI, TAction.EDescriptor.PRESS, Buttons.LeftThumbstickLeft, SelectLeftHandler);
			reader.RegisterGamePadAction(TAction.EGroup.GUI, TAction.EDescriptor.PUSH, Buttons.RightThumbstickRight, RightStickMoveRightHandler);
			reader.RegisterGamePadAction(TAction.EGroup.GUI, TAction.EDescriptor.PUSH, Buttons.RightThumbstickLeft, RightStickMoveLeftHandler);
			reader.RegisterGamePadAction(TAction.EGroup.GUI, TAction.EDescriptor.DISCONNECT, Buttons.A, DisconnectHandler);
		}
		/// <summary>
		/// Keyboard bindings mirror the gamepad ones, with NumPad 6 and 4 as HOLD actions in place
		/// of the right stick; there is no pause or disconnect binding.
		/// </summary>
		private static void RegisterPCControls(CReader reader)
		{
			reader.RegisterKeyboardAction(TAction.EGroup.GUI, TAction.EDescriptor.PRESS, Keys.Enter, AcceptHandler);
			reader.RegisterKeyboardAction(TAction.EGroup.GUI, TAction.EDescriptor.PRESS, Keys.Escape, CancelHandler);
			reader.RegisterKeyboardAction(TAction.EGroup.GUI, TAction.EDescriptor.PRESS, Keys.Up, SelectUpHandler);
			reader.RegisterKeyboardAction(TAction.EGroup.GUI, TAction.EDescriptor.PRESS, Keys.Down, SelectDownHandler);
			reader.RegisterKeyboardAction(TAction.EGroup.GUI, TAction.EDescriptor.PRESS, Keys.Right, SelectRightHandler);
			reader.RegisterKeyboardAction(TAction.EGroup.GUI, TAction.EDescriptor.PRESS, Keys.Left, SelectLeftHandler);
			reader.RegisterKeyboardAction(TAction.EGroup.GUI, TAction.EDescriptor.PRESS, Keys.X, ButtonHandler);
			reader.RegisterKeyboardAction(TAction.EGroup.GUI, TAction.EDescriptor.PRESS, Keys.Y, ButtonHandler);
			reader.RegisterKeyboardAction(TAction.EGroup.GUI, TAction.EDescriptor.PRESS, Keys.Back, ButtonHandler);
			reader.RegisterKeyboardAction(TAction.EGroup.GUI, TAction.EDescriptor.PRESS, Keys.Tab, ButtonHandler);
			reader.RegisterKeyboardAction(TAction.EGroup.GUI, TAction.EDescriptor.HOLD, Keys.NumPad6, RightStickMoveRightHandler);
			reader.RegisterKeyboardAction(TAction.EGroup.GUI, TAction.EDescriptor.HOLD, Keys.NumPad4, RightStickMoveLeftHandler);
		}

		public static void EnableSounds(bool enable)
		{
			mSoundsEnabled = enable;
		}

		public static void AddWindow(CWindow window)
		{
			mWindows.Add(window.GetName(), window);
		}

		/// <summary>
		/// Drops the window from both the open list and the registry without calling Close on it.
		/// </summary>
		public static void RemoveWindow(string name)
		{
			CWindow window = GetWindow(name);
			
			mOpenWindows.Remove(window);
			mWindows.Remove(name);
		}

		/// <summary>
		/// Returns null when no window has that name.
		/// </summary>
		public static CWindow GetWindow(string name)
		{
			CWindow window = null;
			mWindows.Get(name, out window);
			return window;
		}

		public static CWindow GetChildWindow(string parentName, string childName)
		{
			CWindow window = null;
			mWindows.Get(parentName, out window);
			if( window != null )
			{
				window = window.GetChild(childName);
			}
			return window;
		}

		/// <summary>
		/// Only a closed window is opened, so a second call does not add it to the open list twice.
		/// </summary>
		public static void OpenWindow(string name)
		{
			CWindow window = GetWindow(name);
			if( window != null && window.GetState() == CWindow.EState.CLOSED )
			{
				mOpenWindows.Add(window);
				window.Open();
			}
		}

		/// <summary>
		/// Only an open window is closed and taken off the open list.
		/// </summary>
		public static void CloseWindow(string name)
		{
			CWindow window = GetWindow(name);
			if( window != null && window.GetState() == CWindow.EState.OPEN )
			{
				mOpenWindows.Remove(window);
				window.Close();
			}
		}

		/// <summary>
		/// Closes each still-open window, then empties the list in one step instead of removing
		/// entries while the loop walks it.
		/// </summary>
		public static void CloseAllWindows()
		{
			for( int i = 0; i < mOpenWindows.Size(); i++ )
			{
				CWindow window = mOpenWindows.Get(i);
				if( window != null && window.GetState() == CWindow.EState.OPEN )
				{
					window.Close();
				}
			}
			mOpenWindows.Clear();
		}

		/// <summary>
		/// Child windows are opened and closed through their parent only; these calls never add
		/// them to the open list, so the input handlers do not reach them directly.
		/// </summary>
		public static void OpenChildWindow(string parentName, string childName)
		{
			CWindow window = GetChildWindow(parentName, childName);
			if( window != null && window.GetState() == CWindow.EState.CLOSED )
			{
				window.Open();
			}
		}

		public static void CloseChildWindow(string parentName, string childName)
		{
			CWindow window = GetChildWindow(parentName, childName);
			if( window != null && window.GetState() == CWindow.EState.OPEN )
			{
				window.Close();
			}
		}

		/// <summary>
		/// Returns true while any window is open, telling the caller whether the GUI is showing.
		/// </summary>
		public static bool Update(TTime elapsed)
		{
			for( int i = 0; i < mOpenWindows.Size(); i++ )
			{
				CWindow window = mOpenWindows.Get(i);
				window.Update(elapsed);
			}
			return mOpenWindows.Size() > 0;
		}

		/// <summary>
		/// Builds the window from XML with the registered creator and the given scene, then
		/// registers it; the window is not opened here.
		/// </summary>
		public static CWindow LoadWindow(string xmlFileName, int sceneId)
		{
			CWindowLoader loader = new CWindowLoader(xmlFileName, mCreator, CEngine.GetScene(sceneId));
			loader.Read();

			CWindow window = loader.GetLoadedWindow();
			AddWindow(window);


			return window;
		}

		/// <summary>
		/// The creator holding these callbacks is handed to every loader built in LoadWindow.
		/// </summary>
		public static void RegisterWindowCreatorCallback(string windowType, CWindowCreator.CreationCallback callback)
		{
			mCreator.AddCallback(windowType, callback);
		}

		/// <summary>
		/// Maps a design-space rectangle to screen pixels: each field is scaled and rounded, then Y
		/// is shifted by the letterbox offset. Example: with scale 2 and offset -120, a Y of 100
		/// becomes 80.
		/// </summary>
		internal static void ScaleWindow(ref Rectangle rect)
		{
			rect.X = CMathUtils.Round(rect.X * mScaleX);
			rect.Y = CMathUtils.Round(rect.Y * mScaleY);
			rect.Width = CMathUtils.Round(rect.Width * mScaleX);
			rect.Height = CMathUtils.Round(rect.Height * mScaleY);
			rect.Y = rect.Y + mOffsetY;
		}

		/// <summary>
		/// Scales only width and height, leaving the position untouched.
		/// </summary>
		internal static void ScaleWindowSize(ref Rectangle rect)
		{
			rect.Width = CMathUtils.Round(rect.Width * mScaleX);
			rect.Height = CMathUtils.Round(rect.Height * mScaleY);
		}

		public static float GetScaleX()
		{
			return mScaleX;
		}

		public static float GetScaleY()
		{
			return mScaleY;
		}

		public static Vector2 GetScaleVector()
		{
			return new Vector2(mScaleX, mScaleY);
		}

#region INPUT_HANDLERS
		/// <summary>
		/// Each handler does nothing while no window is open and otherwise forwards to the last
		/// opened window.
		/// </summary>
		private static void AcceptHandler(TAction action)
		{
			if( mOpenWindows.Size() > 0 )
			{
				if( mSoundsEnabled && mAcceptSound != null )
				{
					Framework.Audio.CEngine.PlaySound(mAcceptSound);
				}
				mOpenWindows.GetLast().OnAccept();
			}
		}

		/// <summary>
		/// Cancel and button presses play the accept sound as well.
		/// </summary>
		private static void CancelHandler(TAction action)
		{
			if( mOpenWindows.Size() > 0 )
			{
				if( mSoundsEnabled && mAcceptSound != null )
				{
					Framework.Audio.CEngine.PlaySound(mAcceptSound);
				}
				mOpenWindows.GetLast().OnCancel();
			}
		}

		private static void ButtonHandler(TAction action)
		{
			if( mOpenWindows.Size() > 0 )
			{
				if( mSoundsEnabled && mAcceptSound != null )
				{
					Framework.Audio.CEngine.PlaySound(mAcceptSound);
				}
				mOpenWindows.GetLast().OnButtonPressed(action);
			}
		}

		/// <summary>
		/// Pause plays no sound.
		/// </summary>
		private static void PauseHandler(TAction action)
		{
			if( mOpenWindows.Size() > 0 )
			{
				mOpenWindows.GetLast().OnPause();
			}
		}

		private static void SelectUpHandler(TAction action)
		{
			if( mOpenWindows.Size() > 0 )
			{
				if( mSoundsEnabled && mSelectSound != null )
				{
					Framework.Audio.CEngine.PlaySound(mSelectSound);
				}
				mOpenWindows.GetLast().OnSelectUp();
			}
		}

		private static void SelectDownHandler(TAction action)
		{
			if( mOpenWindows.Size() > 0 )
			{
				if( mSoundsEnabled && mSelectSound != null )
				{
					Framework.Audio.CEngine.PlaySound(mSelectSound);
				}
				mOpenWindows.GetLast().OnSelectDown();
			}
		}

		private static void SelectLeftHandler(TAction action)
		{
			if( mOpenWindows.Size() > 0 )
			{
				if( mSoundsEnabled && mSelectSound != null )
				{
					Framework.Audio.CEngine.PlaySound(mSelectSound);
				}
				mOpenWindows.GetLast().OnSelectLeft();
			}
		}

		private static void SelectRightHandler(TAction action)
		{
			if( mOpenWindows.Size() > 0 )
			{
				if( mSoundsEnabled && mSelectSound != null )
				{
					Framework.Audio.CEngine.PlaySound(mSelectSound);
				}
				mOpenWindows.GetLast().OnSelectRight();
			}
		}

		private static void RightStickMoveLeftHandler(TAction action)
		{
			if( mOpenWindows.Size() > 0 )
			{
				// For a PUSH from the stick the analog X value is passed on; any other descriptor,
				// such as the keyboard HOLD, sends a full -1.
				float analog = (action.mDesc == TAction.EDescriptor.PUSH) ? action.mAnalogX : -1.0f;
				mOpenWindows.GetLast().OnRightStickMoveLeft(analog);
			}
		}

		private static void RightStickMoveRightHandler(TAction action)
		{
			if( mOpenWindows.Size() > 0 )
			{
				// Same as the left handler, with +1 when the action is not an analog push.
				float analog = (action.mDesc == TAction.EDescriptor.PUSH) ? action.mAnalogX : 1.0f;
				mOpenWindows.GetLast().OnRightStickMoveRight(analog);
			}
		}
		/// <summary>
		/// Passes a gamepad disconnect to the top window without a sound.
		/// </summary>
		private static void DisconnectHandler(TAction action)
		{
			if( mOpenWindows.Size() > 0 )
			{
				mOpenWindows.GetLast().OnGamepadDisconnected();
			}
		}
#endregion

		/// <summary>
		/// The callback setters do nothing when the named window is missing; the two-name forms let
		/// the parent find the child.
		/// </summary>
		public static void SetAcceptCallback(string windowName, CWindow.Callback cb)
		{
			CWindow window = GetWindow(windowName);
			if( window != null )
			{
				window.SetAcceptCallback(cb);
			}
		}

		public static void SetAcceptCallback(string parentName, string childName, CWindow.Callback cb)
		{
			CWindow window = GetWindow(parentName);
			if( window != null )
			{
				window.SetAcceptCallback(childName, cb);
			}
		}

		public static void SetCancelCallback(string windowName, CWindow.Callback cb)
		{
			CWindow window = GetWindow(windowName);
			if( window != null )
			{
				window.SetCancelCallback(cb);
			}
		}

		public static void SetCancelCallback(string parentName, string childName, CWindow.Callback cb)
		{
			CWindow window = GetWindow(parentName);
			if( window != null )
			{
				window.SetCancelCallback(childName, cb);
			}
		}

		public static void SetCloseCallback(string windowName, CWindow.Callback cb)
		{
			CWindow window = GetWindow(windowName);
			if( window != null )
			{
				window.SetCloseCallback(cb);
			}
		}

		public static void SetCloseCallback(string parentName, string childName, CWindow.Callback cb)
		{
			CWindow window = GetWindow(parentName);
			if( window != null )
			{
				window.SetCloseCallback(childName, cb);
			}
		}

		/// <summary>
		/// Only a window that is a CDialog gets the result callback; any other type is ignored.
		/// </summary>
		public static void SetDialogCallback(string dialogName, CDialog.ResultCallback cb)
		{
			CWindow window = GetWindow(dialogName);
			if( window != null )
			{
				CDialog dialog = window as CDialog;
				if( dialog != null )
				{
					dialog.SetResultCallback(cb);
				}
			}
		}

		/// <summary>
		/// Hiding and focus changes are skipped when either the parent or the child is missing.
		/// </summary>
		public static void HideChildWindow(string parentName, string childName, bool hide)
		{
			CWindow window = GetWindow(parentName);
			if( window != null )
			{
				window = window.GetChild(childName);
				if( window != null )
				{
					window.Hide(hide);
				}
			}
		}

		public static void EnableChildWindowFocus(string parentName, string childName, bool enable)
		{
			CWindow window = GetWindow(parentName);
			if( window != null )
			{
				window = window.GetChild(childName);
				if( window != null )
				{
					window.SetCanGetFocus(enable);
				}
			}
		}

	} // Framework.Gui.CWindowManager
} // Framework.Gui
