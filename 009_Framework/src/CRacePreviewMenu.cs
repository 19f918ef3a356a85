/*
 * Lets the player pick car, colour, track, laps, gearbox, setup and direction; on StartRace it
 * writes these into the race parameters and opens the loading window. In trial mode it tracks
 * whether the chosen car or track is outside the demo, and starting with either one locked opens a
 * dialog leading to the marketplace or to sign-in instead. Static setters reach the window
 * registered as "RacePreviewMenu" to preset the track, the direction and the split-screen flag. If
 * trial mode changes while the window is open, it closes and opens again.
 */
using Microsoft.Xna.Framework;

using Framework;
using Framework.Gfx;
using Framework.Gui;
using Framework.Input;

using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;
using System.Xml;

/// <summary>
/// Menu window for selecting car and track for a race
/// </summary>
public class CRacePreviewMenu : CWindow
{
	private CArray<string> mAvailableCars;
	private CArray<string> mAvailableTracks;
	private string mSelectedTrack;
	private int mSelectedLaps;
	private bool mCarIsLocked;
	private bool mTrackIsLocked;
	private bool mTrialMode;
	private bool mSplitScreen;
	
	public CRacePreviewMenu(string name, Rectangle rect, int renderOrder)
		: base(name, rect, CEngine.GetScene((int)ESceneId.SCREEN), renderOrder, true)
	{
		mAvailableCars = null;
		mSelectedTrack = null;
		// Used if the laps spinner never reports a change.
		mSelectedLaps = 2;
		// The track list is fetched once, at construction, and reused on every open.
		mAvailableTracks = CDatabaseManager.GetTrackDB().GetTrackNames(true);
		mCarIsLocked = false;
		mTrackIsLocked = false;
		mSplitScreen = false;
	}

	/// <summary>
	/// Create method, which can be assigned to delegate used for registering window creation
	/// </summary>
	/// <param name="name">Name of the window</param>
	/// <param name="rect">Rectangle for window</param>
	/// <returns>Created window</returns>
	public static CWindow Create(string name, Rectangle rect, int renderOrder)
	{
		return new CRacePreviewMenu(name, rect, renderOrder);
	}
	
	public void SetAvailableCars(CArray<string> cars)
	{
		mAvailableCars = cars;
	}

	protected override void OnOpen()
	{
		// The lock flags are recomputed only in the car and track callbacks, so a fresh open
		// starts unlocked.
		mSelectedTrack = null;
		mCarIsLocked = false;
		mTrackIsLocked = false;
		// Remembered so OnUpdate can notice a change in trial state.
		mTrialMode = Guide.IsTrialMode;
		SetAcceptCallback("StartRace", OnStartRace);
		HideChild("FullVersion", !Guide.IsTrialMode);
		HideChild("TrackPreviewFullVersion", !Guide.IsTrialMode);
		CWindowManager.SetDialogCallback("FeatureNotAvailableDialog", OnPurchase);

		CWindow guiWindow = GetChild("ChangeCar");
		if (guiWindow != null)
		{
			CSpinner spinner = guiWindow.GetChild("ChangeCarSpinner") as CSpinner;
			if (spinner != null)
			{
				spinner.SetChangeValueCallback(OnCarSelection);
				// Requires SetAvailableCars before the window opens; spinner values index the car
				// list.
				spinner.SetMaxValue(mAvailableCars.Size() - 1);
			}
		}
		guiWindow = GetChild("ChangeColor");
		if (guiWindow != null)
		{
			CSpinner spinner = guiWindow.GetChild("ChangeColorSpinner") as CSpinner;
			if (spinner != null)
			{
				spinner.SetChangeValueCallback(OnColorSelection);
			}
		}
		guiWindow = GetChild("ChangeTrack");
		if (guiWindow != null)
		{
			CSpinner spinner = guiWindow.GetChild("ChangeTrackSpinner") as CSpinner;
			if (spinner != null)
			{
				spinner.SetChangeValueCallback(OnTrackSelection);
				spinner.SetMaxValue(mAvailableTracks.Size() - 1);
			}
		}
		guiWindow = GetChild("NumLaps");
		if (guiWindow != null)
		{
			CSpinner spinner = guiWindow.GetChild("NumLapsSpinner") as CSpinner;
			if (spinner != null)
			{
				spinner.SetChangeValueCallback(OnNumLapsSelection);
				// mSplitScreen selects which parameter set is read; for championship and rally
				// races the spinner cannot go below 2.
				CRace.TParams raceParams = CRaceWindow.GetRaceParams(mSplitScreen);
				bool championshipRace = (raceParams.mType == CRace.EType.CHAMPIONSHIP) || (raceParams.mType == CRace.EType.RALLY);
				spinner.SetMinValue(championshipRace ? 2 : 0);
			}
		}
	}

	protected override void OnClose()
	{
	}

	protected override void OnUpdate(TTime elapsed)
	{
		if (mTrialMode != Guide.IsTrialMode)
		{
			// Closing and opening again sets the window up anew under the new trial state.
			CloseThis();
			CWindowManager.OpenWindow("RacePreviewMenu");
		}
	}
	
	private void OnStartRace()
	{
		// A locked car or track never starts a race; the dialog callback set in OnOpen handles the
		// purchase offer.
		if (mCarIsLocked || mTrackIsLocked)
		{
			CWindowManager.OpenWindow("FeatureNotAvailableDialog");
		} 
		else
		{
			CRace.TParams raceParams = CRaceWindow.GetRaceParams(mSplitScreen);
			CCarPreviewWindow previewWindow = GetChild("CarPreviewWindow") as CCarPreviewWindow;
			if (previewWindow != null)
			{
				raceParams.mSelectedCar = previewWindow.GetCar();
				raceParams.mSelectedColor = previewWindow.GetColor();
			}
			// With no track picked since opening, the parameters keep whatever track they already
			// held.
			if (mSelectedTrack != null)
			{
				raceParams.mTrackData = CDatabaseManager.GetTrackDB().GetRecord(mSelectedTrack);
			}
			raceParams.mAutomaticGearbox = GetGearboxIsAutomatic();
			raceParams.mCarSetup = GetCarSetupIndex();
			// Practice always gets 99 laps; other types use the spinner's lap count.
			raceParams.mLaps = raceParams.mType == CRace.EType.PRACTICE ? 99 : mSelectedLaps;
			CWindow guiWindow = GetChild("ReverseTrack");
			// Direction is read only when its control can take focus; otherwise the previous
			// reverse setting stays.
			if ((guiWindow != null) && guiWindow.CanGetFocus())
			{
				CSpinner spinner = guiWindow.GetChild("ReverseTrackSpinner") as CSpinner;
				if (spinner != null)
				{
					raceParams.mReverseTrack = spinner.GetValue() == 1;
				}
			}
			// Parameters are stored before this window closes and before the loading window, told
			// whether the race is split-screen, is opened.
			CRaceWindow.SetRaceParams(raceParams);
			CloseThis();
			CLoadingWindow.SetSplitScreen(raceParams.mType == CRace.EType.SPLITSCREEN);
			CWindowManager.OpenWindow("LoadingWindow");
		}
	}
	
	private void OnCarSelection(int value)
	{
		if ((mAvailableCars != null) && (value >= 0) && (value < mAvailableCars.Size()))
		{
			CCarPreviewWindow previewWindow = GetChild("CarPreviewWindow") as CCarPreviewWindow;
			if (previewWindow != null)
			{
				previewWindow.SetCar(mAvailableCars.Get(value));
				if (Guide.IsTrialMode)
				{
					// The lock follows the preview's own demo check for the chosen car.
					mCarIsLocked = !previewWindow.CarAvailableInDemo();
					ShowFullVersionMessage(mCarIsLocked || mTrackIsLocked);
				}
			}
		}
	}
	
	private void OnColorSelection(int value)
	{
		CCarPreviewWindow previewWindow = GetChild("CarPreviewWindow") as CCarPreviewWindow;
		if (previewWindow != null)
		{
			previewWindow.SetColor(value);
		}
	}
	
	private void OnTrackSelection(int value)
	{
		CWindow guiWindow = GetChild("ChangeTrack");
		if (guiWindow != null)
		{
			CSpinner spinner = guiWindow.GetChild("ChangeTrackSpinner") as CSpinner;
			if (spinner != null && mAvailableTracks != null && value >= 0 && value < mAvailableTracks.Size())
			{
				mSelectedTrack = mAvailableTracks.Get(value);
				CTrackDatabase.TRecord track = CDatabaseManager.GetTrackDB().GetRecord(mSelectedTrack);
				string path = track.mPreviewImage;
				CWindow previewWindow = GetChild("TrackPreviewWindow");
				if (previewWindow != null)
				{
					previewWindow.SetBackground(path);
				}
				if (Guide.IsTrialMode)
				{
					mTrackIsLocked = !track.mAvailableInDemo;
					// The hint shows while either choice is locked, e.g. a demo car on a
					// full-version track.
					ShowFullVersionMessage(mCarIsLocked || mTrackIsLocked);
	
					// The track preview's own hint is hidden exactly when the track is in the
					// demo.
					HideChild("TrackPreviewFullVersion", track.mAvailableInDemo);
				}
			}
		}
	}

	private void OnNumLapsSelection(int value)
	{
		CWindow guiWindow = GetChild("NumLaps");
		if (guiWindow != null)
		{
			CSpinner spinner = guiWindow.GetChild("NumLapsSpinner") as CSpinner;
			if (spinner != null)
			{
				// Laps come from the label text, not the spinner value; XmlConvert throws if the
				// label is not an integer.
				mSelectedLaps = XmlConvert.ToInt32(spinner.GetValueLabel());
			}
		}
	}

	public static void SetCurrentTrack(string trackName)
	{
		CRacePreviewMenu menu = CWindowManager.GetWindow("RacePreviewMenu") as CRacePreviewMenu;
		if (menu != null)
		{
			CWindow guiWindow = menu.GetChild("ChangeTrack");
			if (guiWindow != null)
			{
				CSpinner spinner = guiWindow.GetChild("ChangeTrackSpinner") as CSpinner;
				if (spinner != null && menu.mAvailableTracks != null)
				{
					// Negative results are ignored, leaving the spinner as it was.
					int value = menu.mAvailableTracks.GetIndex(trackName);
					if (value >= 0)
					{
						spinner.SetValue(value);
					}
				}
			}
		}
	}

	public static void SetReverseTrack(bool reverse)
	{
		CRacePreviewMenu menu = CWindowManager.GetWindow("RacePreviewMenu") as CRacePreviewMenu;
		if (menu != null)
		{
			CWindow guiWindow = menu.GetChild("ReverseTrack");
			if (guiWindow != null)
			{
				CSpinner spinner = guiWindow.GetChild("ReverseTrackSpinner") as CSpinner;
				if (spinner != null)
				{
					// Spinner value 1 means reverse, matching how OnStartRace reads it.
					spinner.SetValue(reverse ? 1 : 0);
				}
			}
		}
	}

	public static void SetSplitScreen(bool split)
	{
		CRacePreviewMenu menu = CWindowManager.GetWindow("RacePreviewMenu") as CRacePreviewMenu;
		if (menu != null)
		{
			// Affects which race parameters are read on the next open and start.
			menu.mSplitScreen = split;
		}
	}

	private bool GetGearboxIsAutomatic()
	{
		bool automatic = true;
		CWindow guiWindow = GetChild("Gearbox");
		if (guiWindow != null)
		{
			CSpinner spinner = guiWindow.GetChild("GearboxSpinner") as CSpinner;
			if (spinner != null)
			{
				automatic = (spinner.GetValue() == 0);
			}
		}
		return automatic;
	}
	
	private int GetCarSetupIndex()
	{
		int index = 0;
		CWindow guiWindow = GetChild("Setup");
		if (guiWindow != null)
		{
			CSpinner spinner = guiWindow.GetChild("SetupSpinner") as CSpinner;
			if (spinner != null)
			{
				index = spinner.GetValue();
			}
		}
		return index;
	}

	private void ShowFullVersionMessage(bool show)
	{
		// Outside trial mode the FullVersion hint is left as OnOpen set it, hidden.
		if (Guide.IsTrialMode)
		{
			HideChild("FullVersion", !show);
		}
	}

	private void OnPurchase(CDialog.EResult res)
	{
		if (res == CDialog.EResult.RESULT1)
		{
			// The marketplace opens only with a profile allowed to purchase; otherwise a second
			// dialog offers sign-in.
			if (CProfileManager.Global().CanGetProfile() && CProfileManager.Global().GetProfile().PurchaseAllowed())
			{
				Guide.ShowMarketplace(CReader.First().GetCurrentPlayerIndex());
			}
			else
			{
				CWindowManager.SetDialogCallback("ProfileCannotPurchaseDialog", OnConfirmSignIn);
				CWindowManager.OpenWindow("ProfileCannotPurchaseDialog");
			}
		}
	}

	private void OnConfirmSignIn(CDialog.EResult res)
	{
		if (res == CDialog.EResult.RESULT1)
		{
			// One sign-in pane, limited to online profiles.
			Guide.ShowSignIn(1, true);
		}
	}
}
