/*
 * Options menu window whose spinners hold the live preference values: sound and music volume,
 * speed unit and vibration. On open it takes a snapshot of them so Save and Cancel can tell
 * whether anything changed. A change leads to a save or discard confirmation dialog, whose
 * callbacks store the preferences in the player profile or restore the snapshot. Volume spinners
 * preview their level as they move. Static helpers look this window up by name, so other code can
 * read the speed and vibration settings or push profile or default preferences into the spinners.
 */
using System;
using Microsoft.Xna.Framework;
using Framework;
using Framework.Gui;
using Framework.Gfx;
using Framework.Audio;
using CGfxEngine = Framework.Gfx.CEngine;
using CAudioEngine = Framework.Audio.CEngine;

public class COptionsMenu : CWindow
{
	const int kGui_Scene = 3;
	const string kOptionsMenu = "OptionsMenu";
	const string kControlsWindow = "ControlsWindow";
	const string kSavePreferencesDialog = "SavePreferencesDialog";
	const string kDiscardChangesDialog = "DiscardChangesDialog";
	const string kDeviceDisconnectedDialog = "DeviceDisconnectedDialog";

	// Data
	CPlayerProfile.TPreferences mPreferences;

	// Construction
	public COptionsMenu(string name, Rectangle rect, int renderOrder)
	: base(name, rect, CGfxEngine.GetScene(kGui_Scene), renderOrder, true)
	{	
	}

	public static CWindow Create(string name, Rectangle rect, int renderOrder)
	{
		return new COptionsMenu(name, rect, renderOrder);
	}

	///////////////////////////////////
	// Callbacks

	protected override void OnOpen()
	{
		// Set callbacks
		SetAcceptCallback("SaveChanges", OnSaveChanges);
		SetAcceptCallback("Controls", OnShowControls);

		// Volume spinners get change callbacks so moving them previews the new level at once. The
		// snapshot taken afterwards is what Save and Cancel compare against and what a discard
		// restores.
		CSpinner spinner = GetSpinner("SoundVolume","SoundVolumeSpinner");
		if(spinner != null)
		{
			spinner.SetChangeValueCallback(OnSoundVolumeChanged);
		}
		spinner = GetSpinner("MusicVolume","MusicVolumeSpinner");
		if(spinner != null)
		{
			spinner.SetChangeValueCallback(OnMusicVolumeChanged);
		}

		// Save old preferences
		mPreferences = GetPreferences();
	}
	protected override void OnClose()
	{

	}

	protected override void OnUpdate(TTime elapsed)
	{
	}

	void OnShowControls()
	{
		CWindowManager.OpenWindow(kControlsWindow);
	}

	/// <summary>
	/// With no change the menu just closes. With changes but no profile, or with saving disabled,
	/// it also closes without asking, leaving the new values in the spinners, where the static
	/// getters still read them.
	/// </summary>
	void OnSaveChanges()
	{
		// check if any option has changed
		if(mPreferences.Equals(GetPreferences()))
		{
			// Just close the panel
			CloseThis();
		}
		else
		{
			// request confirmation to save changes
			if(CProfileManager.Global().CanGetProfile() && CProfileManager.Global().GetProfile().IsSavingEnabled())
			{
				CWindowManager.SetDialogCallback(kSavePreferencesDialog, OnSavePreferencesResult);
				CWindowManager.OpenWindow(kSavePreferencesDialog);
			}
			else
			{
				// close panel
				CloseThis();
			}
		}
	}

	/// <summary>
	/// Cancelling with changes asks for confirmation. Only an OK from that dialog restores the
	/// snapshot and closes; any other result leaves the menu open with the edited values.
	/// </summary>
	public override void OnCancel()
	{
		base.OnCancel();

		// check if any option has changed
		if(mPreferences.Equals(GetPreferences()))
		{
			// Just close the panel
			CloseThis();
		}
		else
		{
			// request confirmation to discard changes
			CWindowManager.SetDialogCallback(kDiscardChangesDialog, OnDiscardChangesResult);
			CWindowManager.OpenWindow(kDiscardChangesDialog);
		}
	}

	/// <summary>
	/// The spinner value maps to FX group volume in tenths: 7 gives 0.7.
	/// </summary>
	void OnSoundVolumeChanged(int value)
	{
		// Update FX volume preview
		CAudioEngine.SetGroupVolume("FX", value/10.0f);
	}
	/// <summary>
	/// Music volume is halved below the top step: 8 gives 0.4 and 9 gives 0.45, while 10 or more
	/// gives full volume 1.0.
	/// </summary>
	void OnMusicVolumeChanged(int value)
	{
		// Update Music volume preview
		float val = (value >= 10) ? 1.0f : (value/20.0f);
		CMusicPlayer.Global().SetVolume(val);
	}
	/// <summary>
	/// Value 0 means MPH. The result is also true when the window or spinner cannot be found, since
	/// the value then stays 0.
	/// </summary>
	public static bool GetSpeedIsMPH()
	{
		int value = 0;

		COptionsMenu window = CWindowManager.GetWindow(kOptionsMenu) as COptionsMenu;
		if(window != null)
		{
			CSpinner spinner = window.GetSpinner("Speed","SpeedSpinner");
			if(spinner != null)
			{
				value = spinner.GetValue();
			}
		}
		return value == 0;
	}
	/// <summary>
	/// Returns the label text of the selected speed entry, or null when the window or spinner is
	/// missing.
	/// </summary>
	public static string GetSpeedFormat()
	{
		string format = null;

		COptionsMenu window = CWindowManager.GetWindow(kOptionsMenu) as COptionsMenu;
		if(window != null)
		{
			CSpinner spinner = window.GetSpinner("Speed","SpeedSpinner");
			if(spinner != null)
			{
				format = spinner.GetValueLabel();
			}
		}
		return format;
	}
	/// <summary>
	/// Spinner value 0 means vibration is on; a missing window or spinner reads as off.
	/// </summary>
	public static bool GetVibrationEnabled()
	{
		bool enabled = false;

		COptionsMenu window = CWindowManager.GetWindow(kOptionsMenu) as COptionsMenu;
		if(window != null)
		{
			CSpinner spinner = window.GetSpinner("Vibration", "VibrationSpinner");
			if(spinner != null)
			{
				enabled = (spinner.GetValue() == 0);
			}
		}
		return enabled;
	}

	public static void ApplyProfilePreferences()
	{
		COptionsMenu window = CWindowManager.GetWindow(kOptionsMenu) as COptionsMenu;
		if(window != null)
		{
			if(CProfileManager.Global().CanGetProfile())
			{
				window.ApplyChanges(CProfileManager.Global().GetProfile().GetPreferences());
			}
		}
	}

	public static void ApplyDefaultPreferences()
	{
		COptionsMenu window = CWindowManager.GetWindow(kOptionsMenu) as COptionsMenu;
		if(window != null)
		{
			CPlayerProfile.TPreferences prefs;
			prefs = new CPlayerProfile.TPreferences();
			prefs.SetDefaults();
			window.ApplyChanges(prefs);
		}
	}

	/// <summary>
	/// Applies both volume levels to audio directly after setting the spinners, so sound changes
	/// even when a volume spinner is missing. Vibration is stored inverted in its spinner: true
	/// becomes 0.
	/// </summary>
	void ApplyChanges(CPlayerProfile.TPreferences data)
	{
		CSpinner spinner = GetSpinner("SoundVolume","SoundVolumeSpinner");
		if(spinner != null)
		{
			spinner.SetValue(data.mSoundVolume);
		}
		OnSoundVolumeChanged(data.mSoundVolume);

		spinner = GetSpinner("MusicVolume","MusicVolumeSpinner");
		if(spinner != null)
		{
			spinner.SetValue(data.mMusicVolume);
		}
		OnMusicVolumeChanged(data.mMusicVolume);

		spinner = GetSpinner("Speed","SpeedSpinner");
		if(spinner != null)
		{
			spinner.SetValue(data.mSpeedFormat);
		}
		spinner = GetSpinner("Vibration", "VibrationSpinner");
		if(spinner != null)
		{
			spinner.SetValue(data.mVibration ? 0 : 1);
		}
	}

	/// <summary>
	/// Builds preferences from the current spinner values; a field whose spinner is missing keeps
	/// whatever a new TPreferences holds.
	/// </summary>
	CPlayerProfile.TPreferences GetPreferences()
	{
		CPlayerProfile.TPreferences data;
		data = new CPlayerProfile.TPreferences();
		
		CSpinner spinner = GetSpinner("SoundVolume","SoundVolumeSpinner");
		if(spinner != null)
		{
			data.mSoundVolume = spinner.GetValue();
		}
		spinner = GetSpinner("MusicVolume","MusicVolumeSpinner");
		if(spinner != null)
		{
			data.mMusicVolume = spinner.GetValue();
		}
		spinner = GetSpinner("Speed","SpeedSpinner");
		if(spinner != null)
		{
			data.mSpeedFormat = spinner.GetValue();
		}
		spinner = GetSpinner("Vibration", "VibrationSpinner");
		if(spinner != null)
		{
			data.mVibration = (spinner.GetValue() == 0);
		}
		return data;
	}

	void OnDiscardChangesResult(CDialog.EResult res)
	{
		if(res == CDialog.EResult.OK)
		{
			// Restore previous preferences
			ApplyChanges(mPreferences);

			CloseThis();
		}
	}

	/// <summary>
	/// On OK the spinner values are written to the profile and saved if the storage device is
	/// connected; otherwise saving is disabled for the profile. Any non-OK result keeps the menu
	/// open.
	/// </summary>
	void OnSavePreferencesResult(CDialog.EResult res)
	{
		if(res == CDialog.EResult.OK)
		{
			// Save changes
			if(CProfileManager.Global().CanGetProfile())
			{
				if(CProfileManager.Global().GetProfile().StorageDeviceConnected())
				{
					CProfileManager.Global().GetProfile().SetPreferences(GetPreferences());
					CProfileManager.Global().GetProfile().SavePreferences();
				}
				else
				{
					CWindowManager.OpenWindow(kDeviceDisconnectedDialog);
					CProfileManager.Global().GetProfile().EnableSaving(false);
				}
			}
			CloseThis();
		}
	}
}
