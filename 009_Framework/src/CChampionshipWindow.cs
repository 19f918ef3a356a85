/*
 * Runs a championship or rally session by moving between other windows, around a CChampionship
 * created on each open from the current category and the mode set through SetMode. OnOpen
 * registers close, cancel and dialog callbacks on the race, preview, results, over and dialog
 * windows. Each handler opens the next window: race preview, race, results, an optional save
 * prompt, then the preview for the next event, and finally the over window. Race settings reach
 * the race window only through the static CRaceWindow.SetRaceParams, so SetupRaceParams must run
 * again whenever the current event changes. mFinished and mJustLoaded decide what closing a
 * results window leads to.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Framework;
using Framework.Gfx;
using Framework.Gui;
using Framework.Input;
using Framework.Phys;
using CEngine = Framework.Gfx.CEngine;

public class CChampionshipWindow : CWindow
{
	public CChampionshipWindow (string name, int renderOrder)
		: base (name, default (Rectangle), CEngine.GetScene ((int)ESceneId.SCREEN), renderOrder, true)
	{
		mChamp = null;
		mFinished = false;
		mMode = CChampionship.EMode.POINTS;
		mJustLoaded = false;
	}

	//------------------------------------------------------------------

	private void SetupRaceParams ()
	{
		// setup race params
		string track = mChamp.GetCurrentTrackName ();
		// Builds parameters for the championship's current event. The driver count comes from the
		// championship; each race has one lap, 6 seconds before the start and 4 after the finish.
		// The race type is RALLY only in rally mode and CHAMPIONSHIP otherwise.
		CRace.TParams raceParams;
		raceParams.mType = mMode == CChampionship.EMode.RALLY ? CRace.EType.RALLY : CRace.EType.CHAMPIONSHIP;
		raceParams.mTrackData = CDatabaseManager.GetTrackDB ().GetRecord (track);
		raceParams.mNumCars = mChamp.GetNumDrivers ();
		raceParams.mNumHumanDrivers = 1; // not used
		raceParams.mSelectedCar = "02"; // not used
		raceParams.mSelectedCar2 = "02"; // not used
		raceParams.mSelectedColor = new TColor (1, 0, 1);
		raceParams.mSelectedColor2 = new TColor (1, 0, 1);
		raceParams.mSecondsToStart = 6;
		raceParams.mSecondsAfterFinish = 4;
		raceParams.mLaps = 1;
		raceParams.mChampionship = mChamp;
		raceParams.mReverseTrack = mChamp.GetCurrentTrackReverse ();
		raceParams.mAutomaticGearbox = true;
		raceParams.mAutomaticGearbox2 = true;
		raceParams.mCarSetup = 0; // custom car setup can be used, provide CCarSetup structure handle
		raceParams.mCarSetup2 = 0; // custom car setup can be used, provide CCarSetup structure handle
		CRaceWindow.SetRaceParams (raceParams);
	}

	/// <summary>
	/// mMode is not reset here; it keeps the POINTS default from the constructor unless SetMode
	/// changed it before opening.
	/// </summary>
	protected override void OnOpen ()
	{
		// get params
		int category = CGameModeMenu.GetCurrentCategory ();

		// create championship simulator
		mChamp = CChampionship.Create (mMode, category);
		mFinished = false;

		// setup event handlers
		CWindowManager.SetCloseCallback ("RaceWindow", new CWindow.Callback (OnRaceWindowClosed));
		CWindowManager.SetCloseCallback ("ChampionshipResultsWindow", new CWindow.Callback (OnResultsWindowClosed));
		CWindowManager.SetCloseCallback ("RallyResultsWindow", new CWindow.Callback (OnResultsWindowClosed));
		CWindowManager.SetCancelCallback ("RacePreviewMenu", new CWindow.Callback (OnCancelRacePreviewMenu));
		CWindowManager.SetDialogCallback ("QuitChampionshipDialog", new CDialog.ResultCallback (OnConfirmQuitChampionship));
		CWindowManager.SetDialogCallback ("QuitRallyDialog", new CDialog.ResultCallback (OnConfirmQuitChampionship));
		CWindowManager.SetDialogCallback ("SaveProgressDialog", new CDialog.ResultCallback (OnConfirmSaveProgress));
		CWindowManager.SetDialogCallback ("ContinueSavedGameDialog", new CDialog.ResultCallback (OnContinueSavedGameResult));
		CWindowManager.SetCloseCallback ("ChampionshipOverWindow", new CWindow.Callback (OnOverWindowClosed));

		// setup only one lap and no track selection
		CWindowManager.HideChildWindow ("RacePreviewMenu", "NumLaps", false);
		CWindowManager.EnableChildWindowFocus ("RacePreviewMenu", "ChangeTrack", false);
		CWindowManager.EnableChildWindowFocus ("RacePreviewMenu", "ReverseTrack", false);

		// setup current track
		CRacePreviewMenu.SetCurrentTrack (mChamp.GetCurrentTrackName ());
		CRacePreviewMenu.SetReverseTrack (mChamp.GetCurrentTrackReverse ());

		// set race params
		SetupRaceParams ();

		// setup available cars
		CRacePreviewMenu racePreviewMenu = CWindowManager.GetWindow ("RacePreviewMenu") as CRacePreviewMenu;
		if (racePreviewMenu != null) {
			CArray<string> availableCarModels = CDatabaseManager.GetCategoryDB ().GetAvailableCars (category.ToString ());
			racePreviewMenu.SetAvailableCars (availableCarModels);
		}

		// open race preview menu
		CRacePreviewMenu.SetSplitScreen (false);
		CWindowManager.OpenWindow ("RacePreviewMenu");

		// check for continuing saved game
		if (mChamp.GetCurrentEvent () > 0) {
			// A current event above zero means the new championship does not start at its first
			// event, so the player chooses in OnContinueSavedGameResult whether to resume, restart
			// or quit.
			CWindowManager.OpenWindow ("ContinueSavedGameDialog");
		}
	}

	/// <summary>
	/// Detaches the callbacks so later closes of those windows do not call back into this window
	/// after the championship is dropped.
	/// </summary>
	protected override void OnClose ()
	{
		mChamp = null;
		CWindowManager.SetCloseCallback ("RaceWindow", null);
		CWindowManager.SetCloseCallback ("ChampionshipResultsWindow", null);
		CWindowManager.SetCloseCallback ("RallyResultsWindow", null);
		CWindowManager.SetCancelCallback ("RacePreviewMenu", null);
		CWindowManager.SetDialogCallback ("QuitChampionshipDialog", null);
		CWindowManager.SetDialogCallback ("QuitRallyDialog", null);
		CWindowManager.SetCloseCallback ("ChampionshipOverWindow", null);
	}

	protected override void OnUpdate (TTime elapsed)
	{
	}

	//------------------------------------------------------------------
	// Event handlers

	private void CloseClassificationWindowWithoutCallback ()
	{
		// Both results callbacks are removed before the close and restored after it, so closing
		// the results window here does not run OnResultsWindowClosed, which would open the save
		// prompt or the next preview a second time.
		CWindowManager.SetCloseCallback ("ChampionshipResultsWindow", null);
		CWindowManager.SetCloseCallback ("RallyResultsWindow", null);
		CWindowManager.CloseWindow (mChamp.GetMode () == CChampionship.EMode.RALLY ? "RallyResultsWindow" : "ChampionshipResultsWindow");
		CWindowManager.SetCloseCallback ("ChampionshipResultsWindow", new CWindow.Callback (OnResultsWindowClosed));
		CWindowManager.SetCloseCallback ("RallyResultsWindow", new CWindow.Callback (OnResultsWindowClosed));
	}

	private void OnRaceWindowClosed ()
	{
		// set race results
		CRaceWindow raceWindow = (CWindowManager.GetWindow ("RaceWindow") as CRaceWindow);
		if (raceWindow != null) {

			// get race results
			CRaceWindow.TResults raceRes = raceWindow.GetRaceResults ();
			// A completed race feeds names, points and times into the championship. Rally
			// standings are sorted by time, others by points. MoveToNextEvent runs only after the
			// table is filled, so the table shows the event just raced; a false return marks the
			// last event done.
			if (raceRes.mRaceCompleted) {

				// just saved game controller
				mJustLoaded = false;

				// update race results
				mChamp.UpdateDriverResults (raceRes.mDriverNames, raceRes.mDriverPoints, raceRes.mDriverTimes);

				// show results window				
				if (mChamp.GetMode () == CChampionship.EMode.RALLY) {
					mChamp.SortByTime ();
					CChampionshipResultsWindow.FillResults (mChamp);
					CWindowManager.OpenWindow ("RallyResultsWindow");
				} else {
					mChamp.SortByPoints ();
					CChampionshipResultsWindow.FillResults (mChamp);
					CWindowManager.OpenWindow ("ChampionshipResultsWindow");
				}

				// move to next race
				mFinished = !mChamp.MoveToNextEvent ();
			}
			// race not completed (back button pressed)
			else {
				// An unfinished race leaves the standings untouched and reopens the preview for
				// the same event.
				ContinueToNextRace ();
			}
		}
	}

	/// <summary>
	/// Once mFinished is set, this opens the over window. Otherwise it offers a save or starts the
	/// next race, unless mJustLoaded is set: that means the table was the leaderboard shown after
	/// resuming, nothing opens here, and play continues from the preview opened in OnOpen.
	/// </summary>
	private void OnResultsWindowClosed ()
	{
		// all races completed
		if (mFinished) {

			// pass championship for final table
			CChampionshipOverWindow overWindow = CWindowManager.GetWindow ("ChampionshipOverWindow") as CChampionshipOverWindow;
			if (overWindow != null) {
				overWindow.SetChampionship (mChamp);
			}

			// show over window
			CWindowManager.OpenWindow ("ChampionshipOverWindow");
		} else if (!mJustLoaded) {
			// saving allowed?
			if (CProfileManager.Global ().CanGetProfile () && CProfileManager.Global ().GetProfile ().IsSavingEnabled ()) {
				// The results window that just closed is opened again under the save prompt;
				// OnConfirmSaveProgress later closes it without a callback.
				CWindowManager.OpenWindow (mChamp.GetMode () == CChampionship.EMode.RALLY ? "RallyResultsWindow" : "ChampionshipResultsWindow");
				CWindowManager.OpenWindow ("SaveProgressDialog");
			}
			// just continue
			else {
				// With no profile or with saving disabled, the next preview opens straight away,
				// followed by HiScoresWindow.
				ContinueToNextRace ();
				CWindowManager.OpenWindow ("HiScoresWindow");
			}
		}
	}

	/// <summary>
	/// Rebuilds race params and preview settings from the championship's current event. This covers
	/// both retrying the same event and starting the one reached by MoveToNextEvent or Reset.
	/// </summary>
	private void ContinueToNextRace ()
	{
		SetupRaceParams ();
		CRacePreviewMenu.SetCurrentTrack (mChamp.GetCurrentTrackName ());
		CRacePreviewMenu.SetReverseTrack (mChamp.GetCurrentTrackReverse ());
		CRacePreviewMenu.SetSplitScreen (false);
		CWindowManager.OpenWindow ("RacePreviewMenu");
	}

	private void OnOverWindowClosed ()
	{
		// close this window
		CloseThis ();

		// open game mode menu
		CWindowManager.OpenWindow ("GameModeMenu");

		// also open high scores and trophies
		CWindowManager.OpenWindow ("HiScoresWindow");
		CWindowManager.OpenWindow ("TrophiesWindow");
	}

	private void OnCancelRacePreviewMenu ()
	{
		// Leaving the preview only asks for confirmation; the session ends only on an OK in
		// OnConfirmQuitChampionship.
		CWindowManager.OpenWindow (mMode == CChampionship.EMode.RALLY ? "QuitRallyDialog" : "QuitChampionshipDialog");
	}

	private void OnConfirmQuitChampionship (CDialog.EResult res)
	{
		if (res == CDialog.EResult.OK) {
			CWindowManager.CloseWindow ("RacePreviewMenu");
			CloseThis ();
			CWindowManager.OpenWindow ("GameModeMenu");
		}
	}

	/// <summary>
	/// Finds the window by the name "ChampionshipWindow", so the call has no effect unless a window
	/// of this type is registered under that name; the mode takes effect at the next OnOpen.
	/// </summary>
	public static void SetMode (CChampionship.EMode mode)
	{
		CChampionshipWindow window = CWindowManager.GetWindow ("ChampionshipWindow") as CChampionshipWindow;
		if (window != null) {
			window.mMode = mode;
		}
	}

	/// <summary>
	/// Any result other than OK, or no profile, skips saving but still moves on. With no storage
	/// device, saving is switched off for the profile, so OnResultsWindowClosed later takes its
	/// no-save path.
	/// </summary>
	private void OnConfirmSaveProgress (CDialog.EResult res)
	{
		// save progress
		if (res == CDialog.EResult.OK && CProfileManager.Global ().CanGetProfile ()) {
			// check for storage device connected
			if (CProfileManager.Global ().GetProfile ().StorageDeviceConnected ()) {
				mChamp.SaveProgress ();
				CProfileManager.Global ().GetProfile ().SaveScores ();
			}
			// storage device disconnected
			else {
				CWindowManager.OpenWindow ("DeviceDisconnectedDialog");
				CProfileManager.Global ().GetProfile ().EnableSaving (false);
			}
		}

		// close classification window, raises no callback
		CloseClassificationWindowWithoutCallback ();

		// continue to next race
		ContinueToNextRace ();

		// show scores first
		CWindowManager.OpenWindow ("HiScoresWindow");
	}

	/// <summary>
	/// OK sets mJustLoaded so that closing the leaderboard opened here offers no save. CANCEL
	/// resets the championship and reopens the preview for its first event. Any other result quits
	/// to the game mode menu.
	/// </summary>
	private void OnContinueSavedGameResult (CDialog.EResult res)
	{
		// continue saved game
		if (res == CDialog.EResult.OK) {
			// reset callback handling, no save dialog now
			mJustLoaded = true;

			// display leaderboard
			CChampionshipResultsWindow.FillResults (mChamp);
			CWindowManager.OpenWindow (mChamp.GetMode () == CChampionship.EMode.RALLY ? "RallyResultsWindow" : "ChampionshipResultsWindow");
		}
		// restart from the beginning
		else if (res == CDialog.EResult.CANCEL) {
			// reset championship
			mChamp.Reset ();

			// close race preview
			CWindowManager.CloseWindow ("RacePreviewMenu");

			// continue to first race
			ContinueToNextRace ();
		}
		// quit
		else {
			CWindowManager.CloseWindow ("RacePreviewMenu");
			CloseThis ();
			CWindowManager.OpenWindow ("GameModeMenu");
		}
	}
	
	//------------------------------------------------------------------

	CChampionship mChamp;
	/// <summary>
	/// Set when MoveToNextEvent reports no further event; read when a results window closes.
	/// </summary>
	bool mFinished;
	CChampionship.EMode mMode;
	/// <summary>
	/// True from resuming a saved game until the next completed race.
	/// </summary>
	bool mJustLoaded;
}
