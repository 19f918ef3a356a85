/*
 * Runs the startup sequence as a state machine stepped once per update. On Xbox it waits for
 * Start, elsewhere for an automatic sign-in. It then waits on the profile's storage device, loads
 * saved or default preferences, and after a short delay opens the main menu with menu music.
 * Dialog callbacks registered during profile setup move the stage on when the player answers.
 * mTime serves both the blinking labels and that final delay: it is cleared when a profile is
 * selected and advances only inside BlinkText.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Framework;
using Framework.Audio;
using Framework.Gfx;
using Framework.Gui;
using Framework.Input;
using Framework.Phys;
using CEngine = Framework.Gfx.CEngine;

public class CStartWindow : CWindow
{
	/// <summary>
	/// NO_DEVICE_DIALOG holds the machine until a dialog callback sets the next stage.
	/// </summary>
	private enum EInitializationStage
	{
		WAITING_START_BUTTON,
		WAITING_AUTO_SIGNIN,
		WAITING_PROFILE_INITIALIZATION,
		NO_DEVICE_DIALOG,
		DONE
	};

	public CStartWindow (string name, Rectangle rect, int renderOrder)
		: base (name, rect, CEngine.GetScene ((int)ESceneId.SCREEN), renderOrder, true)
	{
		// Also set in OnOpen, so each reopening restarts the sequence.
		mStage = CPlatform.IsXbox () ? EInitializationStage.WAITING_START_BUTTON : EInitializationStage.WAITING_AUTO_SIGNIN;
	}

	public static CWindow Create (string name, Rectangle rect, int renderOrder)
	{
		return new CStartWindow (name, rect, renderOrder);
	}

	protected override void OnOpen ()
	{
		mStage = CPlatform.IsXbox () ? EInitializationStage.WAITING_START_BUTTON : EInitializationStage.WAITING_AUTO_SIGNIN;
		mTime.Clear ();
		// The Start prompt is hidden on PC, and ResetText makes both labels fully transparent
		// until their stage starts blinking them.
		HideChild ("PressStart", CPlatform.IsPC ());
		ResetText ("PressStart");
		ResetText ("Loading");
	}

	protected override void OnClose ()
	{
	}

	protected override void OnUpdate (TTime elapsed)
	{
		switch (mStage) {
			case EInitializationStage.WAITING_START_BUTTON:
				BlinkText ("PressStart", elapsed);

				// wait for profile selection
				if (CReader.First ().CheckStartPressedOnAnyGamePad ()) {
					// select profile
					CProfileManager.Global ().SelectProfile (CReader.First ().GetCurrentPlayerIndex ());

					// reset time
					mTime.Clear ();

					// hide press start button
					HideChild ("PressStart", true);

					mStage = EInitializationStage.WAITING_PROFILE_INITIALIZATION;
				}
				break;

			case EInitializationStage.WAITING_AUTO_SIGNIN:
				// With any signed-in gamer, the profile for PlayerIndex.One is selected.
				if (Gamer.SignedInGamers.Count > 0) {
					// select profile
					CProfileManager.Global ().SelectProfile (PlayerIndex.One);

					// reset time
					mTime.Clear ();

					// proceed
					mStage = EInitializationStage.WAITING_PROFILE_INITIALIZATION;
				}
				break;

			case EInitializationStage.WAITING_PROFILE_INITIALIZATION:
				// Without a profile, the not-signed-in dialog is shown and defaults are applied,
				// skipping the storage checks. While storage device selection is incomplete, this
				// stage repeats every update.
				if (CProfileManager.Global ().CanGetProfile ()) {
					// blink at loading text
					BlinkText ("Loading", elapsed);

					// wait for storage device selection completed
					if (CProfileManager.Global ().GetProfile ().StorageDeviceSelectionCompleted ()) {
						// saving enabled
						if (CProfileManager.Global ().GetProfile ().StorageDeviceSelected ()) {
							// storage device connected?
							if (CProfileManager.Global ().GetProfile ().StorageDeviceConnected ()) {
								// load preferences
								CProfileManager.Global ().GetProfile ().LoadPreferences ();
								CProfileManager.Global ().GetProfile ().LoadTrophies ();
								CProfileManager.Global ().GetProfile ().LoadScores ();
								COptionsMenu.ApplyProfilePreferences ();
								mStage = EInitializationStage.DONE;
							} else {
								// show device disconnected dialog
								CWindowManager.SetDialogCallback ("DeviceDisconnectedDialog", new CDialog.ResultCallback (OnDeviceDisconnectedResult));
								CWindowManager.OpenWindow ("DeviceDisconnectedDialog");

								// disable saving
								CProfileManager.Global ().GetProfile ().EnableSaving (false);

								// proceed
								COptionsMenu.ApplyDefaultPreferences ();
								// OnDeviceDisconnectedResult moves to DONE whatever the answer;
								// saving is already off and defaults are applied.
								mStage = EInitializationStage.NO_DEVICE_DIALOG;
							}
						}
						// saving disabled
						else {
							// show proceed without saving dialog
							CWindowManager.SetDialogCallback ("ProceedWithoutSavingDialog", new CDialog.ResultCallback (OnProceedWithoutSavingResult));
							// Declining returns to WAITING_PROFILE_INITIALIZATION, which checks
							// the storage selection again and reopens this dialog if still no
							// device is selected.
							CWindowManager.OpenWindow ("ProceedWithoutSavingDialog");

							// use default preferences
							COptionsMenu.ApplyDefaultPreferences ();

							// wait until dialog is closed
							mStage = EInitializationStage.NO_DEVICE_DIALOG;
						}
					}
				} else {
					CWindowManager.OpenWindow ("ProfileNotSignedInDialog");

					// use default preferences
					COptionsMenu.ApplyDefaultPreferences ();
					mStage = EInitializationStage.DONE;
				}
				break;

			case EInitializationStage.NO_DEVICE_DIALOG:
				BlinkText ("Loading", elapsed);
				break;

			case EInitializationStage.DONE:
				BlinkText ("Loading", elapsed);

				// still playing intro?
				if (mTime.ToMilliseconds () > 1000) {
					// mTime keeps counting from profile selection through the loading stages, so
					// the window can close on its first DONE update; for example, 400 ms of
					// profile setup plus 700 ms in DONE gives 1100 ms, which closes it.
					CloseThis ();
					CWindowManager.OpenWindow ("MainMenu");
					CMusicPlayer.Global ().Play ((int) EMusic.MENU, true);
				}
				break;
		}
	}

	//----------------------------------------------------------------------

	private void BlinkText (string labelName, TTime elapsed)
	{
		CLabel label = GetChild (labelName) as CLabel;
		if (label != null) {
			mTime += elapsed;
			TColor col = label.GetColor ();
			col.SetAlpha (0.5f * (CMathUtils.Sin (mTime.ToFloatSeconds () * 6) + 1));
			label.ChangeColor (col);
		}
	}

	private void ResetText (string labelName)
	{
		CLabel label = GetChild (labelName) as CLabel;
		if (label != null) {
			TColor col = label.GetColor ();
			col.SetAlpha (0);
			label.ChangeColor (col);
		}
	}

	private void OnProceedWithoutSavingResult (CDialog.EResult res)
	{
		if (res == CDialog.EResult.OK) {
			// disable saving
			if (CProfileManager.Global ().CanGetProfile ()) {
				CProfileManager.Global ().GetProfile ().EnableSaving (false);
			}

			mStage = EInitializationStage.DONE;
		} else {
			mStage = EInitializationStage.WAITING_PROFILE_INITIALIZATION;
		}
	}

	private void OnDeviceDisconnectedResult (CDialog.EResult res)
	{
		// Any answer ends setup with the preferences applied before the dialog opened.
		mStage = EInitializationStage.DONE;
	}

	//----------------------------------------------------------------------

	private TTime mTime;
	EInitializationStage mStage;
}
