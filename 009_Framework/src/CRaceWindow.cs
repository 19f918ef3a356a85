/*
 * Hosts a race inside a GUI window. Race parameters are stored on the window before it opens;
 * OnOpen builds the race from them and hooks the pause, quit and results dialogs, and OnUpdate
 * then drives the race, world, physics and audio each frame. When the race finishes, results are
 * collected once and the results window opens. Closing that window, or confirming quit from the
 * pause menu, closes this window, and OnClose releases the race and clears the world before menu
 * music and sounds return. Static helpers reach the instance by window name, choosing the
 * split-screen window when asked.
 */
using System;
using Microsoft.Xna.Framework;
using Framework;
using Framework.Gui;
using Framework.Gfx;
using Framework.Phys;
using Framework.Audio;
using Framework.Logic;
using Framework.Input;
using TAction = Framework.Input.TAction;
using CGfxEngine = Framework.Gfx.CEngine;
using CPhysEngine = Framework.Phys.CEngine;
using CAudioEngine = Framework.Audio.CEngine;

public class CRaceWindow : CWindow
{
	/// <summary>
	/// Snapshot of a finished race, one array entry per driver in the order the race returns its
	/// results; mRaceCompleted stays false until then.
	/// </summary>
	public struct TResults
	{
		public bool   mRaceCompleted;
		public string[] mDriverNames;
		public int[]    mDriverPoints;
		public TTime[]  mDriverTimes;
	}

	const int kGui_Scene = 3;
	const int kWorld_Scene = 1;
	const int kStatsLayout = 3;
	const string kRaceWindow = "RaceWindow";
	const string kSplitScreenRaceWindow = "SplitScreenRaceWindow";
	const string kPauseDialog = "PauseDialog";
	const string kQuitRaceDialog = "QuitRaceDialog";
	const string kRaceResultsWindow = "RaceResultsWindow";
	const string kOptionsMenu = "OptionsMenu";

	CRace	mRace;
	/// <summary>
	/// While set, OnUpdate does not advance the race; pausing sets it and the pause dialog
	/// callbacks clear it.
	/// </summary>
	bool	mPaused;
	/// <summary>
	/// Guards OnRaceFinished so the finished state, which is seen every frame, builds results and
	/// opens the results window only once.
	/// </summary>
	bool 	mResultsWindowOpen;
	TResults mResults;
	CRace.TParams mRaceParams;

	public CRaceWindow(string name, Rectangle rect, int renderOrder)
	: base(name, rect, CGfxEngine.GetScene(kGui_Scene), renderOrder, true)
	{
		mRace = null;
		mPaused = false;
		mResultsWindowOpen = false;
		mResults.mRaceCompleted = false;
		mResults.mDriverNames = null;
		mResults.mDriverPoints = null;
		mResults.mDriverTimes = null;
		mRaceParams = new CRace.TParams();
	}

	public static CWindow Create(string name, Rectangle rect, int renderOrder)
	{
		return new CRaceWindow(name, rect, renderOrder);
	}

	///////////////
	// Parameters

	public static void SetRaceParams(CRace.TParams param)
	{
		// Parameters go to the split-screen window for SPLITSCREEN races and to the normal race
		// window otherwise; if that window does not exist, the call does nothing.
		string windowName = param.mType == CRace.EType.SPLITSCREEN ? kSplitScreenRaceWindow : kRaceWindow;
		CRaceWindow window = CWindowManager.GetWindow(windowName) as CRaceWindow;
		if(window != null)
		{
			window.mRaceParams = param;
		}
	}
	/// <summary>
	/// Returns a new default TParams when the window is missing, otherwise the stored parameters.
	/// </summary>
	public static CRace.TParams GetRaceParams(bool splitScreen)
	{
		CRace.TParams param;
		param = new CRace.TParams();

		string windowName = splitScreen ? kSplitScreenRaceWindow : kRaceWindow;
		CRaceWindow window = CWindowManager.GetWindow(windowName) as CRaceWindow;
		if(window != null)
		{
			param = window.mRaceParams;
		}
		return param;
	}
	/// <summary>
	/// percent is 0 unless a race exists and is in LOADING.
	/// </summary>
	public static bool IsLoading(string windowName, out float percent)
	{
		bool loading = false;
		percent = 0;

		CRaceWindow window = CWindowManager.GetWindow(windowName) as CRaceWindow;
		if(window != null)
		{
			loading = window.mRace != null && window.mRace.GetState() == CRace.EState.LOADING;
			if(loading)
				percent = window.mRace.GetLoadingPercent();
		}
		return loading;
	}
	public TResults GetRaceResults()
	{
		return mResults;
	}

	///////////////////
	// Inputs

	void EnableInputs(bool enable)
	{
		CReader.First().EnableGroup(TAction.EGroup.CONTROL, enable);
		CReader.First().EnableMouseCentering(enable);
		// The second reader's controls are toggled only in split-screen races; mouse centering
		// follows the first reader.
		if(mRaceParams.mType == CRace.EType.SPLITSCREEN)
		{
			CReader.Second().EnableGroup(TAction.EGroup.CONTROL, enable);
		}
	}

	////////////////
	// CWindow

	protected override void OnOpen()
	{
		// Set callback for dialog
		CWindowManager.SetCancelCallback(kPauseDialog, OnCancelPauseDialog);
		CWindowManager.SetAcceptCallback(kPauseDialog, "Continue", OnCancelPauseDialog);
		CWindowManager.SetAcceptCallback(kPauseDialog,"Options", OnOptions);
		CWindowManager.SetAcceptCallback(kPauseDialog, "Restart", OnRestartRace);
		CWindowManager.SetAcceptCallback(kPauseDialog, "Quit", OnQuitRace);
		CWindowManager.SetDialogCallback(kQuitRaceDialog, OnConfirmQuitRace);
		CWindowManager.SetCloseCallback(kRaceResultsWindow, OnResultsWindowClosed);

		// Disable menu sounds
		CWindowManager.EnableSounds(false);
		// OnOpen leaves master volume at 0; OnClose sets it back to 1 when the race window closes.
		CAudioEngine.SetMasterVolume(0);
		CMusicPlayer.Global().AllowResume(false);

		// Create the race
		mRace = new CRace(mRaceParams);

		// Reset results
		mResults.mRaceCompleted = false;
		mResults.mDriverNames = null;
		mResults.mDriverPoints = null;
		mResults.mDriverTimes = null;

		// Enable inputs
		EnableInputs(true);

		// Force garbage collection, to optimize space
		GC.GetTotalMemory(false);
		// GetTotalMemory(true) waits for the collection to finish, so it is complete before the
		// first race update.
		GC.Collect();
		GC.GetTotalMemory(true);
	}

	protected override void OnClose()
	{
		CReader.First().StopVibration();
		mPaused = false;
		EnableInputs(false);
		// Disable frame rate counter
		CGfxEngine.DisableFrameRateCounter(kStatsLayout);

		// The race is released before entities, physics and the world scene are cleared. Course
		// music then fades out over 1500 ms as menu music starts.
		if(mRace != null)
		{
			mRace.Release();
			mRace = null;
		}
		// Clear all entities
		CWorld.RemoveAllEntities();
		CPhysEngine.Reset();
		CGfxEngine.GetScene(kWorld_Scene).Clear();
		
		// Stop course music, and play menu music
		CMusicPlayer.Global().FadeOut(new TTime(1500));
		CMusicPlayer.Global().Play(0, true);

		// Enable sounds
		CAudioEngine.SetMasterVolume(1);
		CWindowManager.EnableSounds(true);
	}

	protected override void OnUpdate(TTime elapsed)
	{
		if(mRace != null && !mPaused)
		{
			mRace.Update(elapsed);

			// LOADING only keeps audio sources updated. FINISHED keeps the world and physics
			// running behind the results window and stops vibration each frame. Every other state
			// also moves the sound listeners to the cameras.
			switch(mRace.GetState())
			{
				case CRace.EState.LOADING:
				{
					CAudioEngine.UpdateSources(elapsed);
					break;
				}
				case CRace.EState.FINISHED:
				{
					if(!mResultsWindowOpen)
					{
						OnRaceFinished();
					}

					// Physics is ended, the world updated, then physics begun with this frame's
					// time, the same order used in every running state and kept around Restart in
					// OnRestartRace.
					CPhysEngine.EndUpdate();
					CWorld.Update(elapsed);
					CPhysEngine.BeginUpdate(elapsed);

					// stop vibration
					CReader.First().StopVibration();
						
					break;
				}
				default:
				{
					CPhysEngine.EndUpdate();
					CWorld.Update(elapsed);
					CPhysEngine.BeginUpdate(elapsed);

					// Update sounds
					UpdateSounds(elapsed);
					break;
				}
			}
		}
	}

	void UpdateSounds(TTime elapsed)
	{
		// Update sound listeners from cameras

		CCamera camera = CGfxEngine.GetScene(kWorld_Scene).GetFirstCamera();
		// Listener 0 follows the first camera and listener 1 the second; a missing camera, or one
		// in SHADOW mode, leaves its listener unchanged.
		if(camera != null && camera.GetMode() != CCamera.EMode.SHADOW)
		{
			CAudioEngine.UpdateListener(0, camera.GetPosition(), camera.GetDirection());
		}
		camera = CGfxEngine.GetScene(kWorld_Scene).GetSecondCamera();
		if(camera != null && camera.GetMode() != CCamera.EMode.SHADOW)
		{
			CAudioEngine.UpdateListener(1, camera.GetPosition(), camera.GetDirection());
		}
		CAudioEngine.UpdateSources(elapsed);
	}
	

	////////////////////
	// Input interface

	public override void OnAccept()
	{
		base.OnAccept();

		if(mRace != null)
		{
			// Accept only acts during the intro, where it skips it.
			if(mRace.GetState() == CRace.EState.INTRO)
			{
				// Skip intro
				mRace.SupressIntro();
			}
		}
	}
	public override void OnCancel()
	{
		base.OnCancel();
		// On PC, Cancel pauses the race: inputs are disabled, sounds are paused and resuming is
		// held off until a pause dialog callback enables them again.
		if(CPlatform.IsPC())
		{
			mPaused = true;

			// Disable inputs until pause dialog is open
			EnableInputs(false);
			CAudioEngine.AllowResume(false);

			// Pause sounds
			CAudioEngine.PauseAllSounds();

			// Display Pause menu
			CWindowManager.OpenWindow(kPauseDialog);
		}
	}
	public override void OnPause()
	{
		// On Xbox, the pause button, and a gamepad disconnect routed here, pause the race unless
		// it is still loading.
		if(CPlatform.IsXbox() && mRace != null && mRace.GetState() != CRace.EState.LOADING)
		{
			mPaused = true;

			// Disable inputs until pause dialog is open
			EnableInputs(false);
			CAudioEngine.AllowResume(false);

			// Pause sounds
			CAudioEngine.PauseAllSounds();


			// Display Pause menu
			CWindowManager.OpenWindow(kPauseDialog);

			// stop vibration
			CReader.First().StopVibration();
		}
	}
	public override void OnGamepadDisconnected()
	{
		OnPause();
	}

	//////////////////
	// PauseDialog callbacks

	void OnCancelPauseDialog()
	{
		// Used for both Cancel and Continue in the pause dialog; it reverses each step of pausing
		// and tells the race it is unpaused.
		CWindowManager.CloseWindow(kPauseDialog);

		mPaused = false;
		EnableInputs(true);
		CAudioEngine.AllowResume(true);
		CAudioEngine.ResumeAllSounds();

		// resume race
		if(mRace != null )
		{
			mRace.OnUnpause();
		}
	}
	void OnRestartRace()
	{
		CWindowManager.CloseWindow(kPauseDialog);

		if(mRace != null)
		{
			// Restart race
			CPhysEngine.EndUpdate();
			// Master volume is silenced during Restart, and a collection runs before physics
			// begins again with a fixed 10 ms step.
			CAudioEngine.SetMasterVolume(0);
			CAudioEngine.AllowResume(true);
			mRace.Restart();

			GC.Collect();

			CPhysEngine.BeginUpdate(new TTime(10));
			CAudioEngine.SetMasterVolume(1);
		}

		mPaused = false;
		EnableInputs(true);
	}
	void OnQuitRace()
	{
		CWindowManager.OpenWindow(kQuitRaceDialog);
	}
	void OnConfirmQuitRace(CDialog.EResult res)
	{
		// Only OK quits. The pause dialog closes first and audio resume is allowed again; closing
		// this window then runs OnClose, which releases the race.
		if(res == CDialog.EResult.OK)
		{
			CWindowManager.CloseWindow(kPauseDialog);
			CAudioEngine.AllowResume(true);
			// Exit race
			CloseThis();
		}
	}

	///////////////////////////
	// Race finished

	void OnRaceFinished()
	{	
		// Calculate points
		int[] points = new int[12] { 10, 8, 7, 5, 4, 3, 2, 1, 0, 0, 0, 0 };

		// Fill results and get points
		CArray<CDriver> drivers = mRace.GetResults();
		// Points by finishing index: 1st 10, 2nd 8, 3rd 7, down to 8th 1, and 9th to 12th 0. The
		// results window receives them only for championship races, while mDriverPoints takes them
		// for every race type.
		CRaceResultsWindow window = CWindowManager.GetWindow(kRaceResultsWindow) as CRaceResultsWindow;
		if(window != null)
		{
			if(mRaceParams.mType == CRace.EType.CHAMPIONSHIP)
			{
				// calculate race points
				window.FillResults(drivers, points);	
			}
			else
			{
				window.FillResults(drivers, null);
			}
		}

		// Prepare results
		mResults.mRaceCompleted = true;
		mResults.mDriverNames = new string[drivers.Size()];
		mResults.mDriverPoints = new int[drivers.Size()];
		mResults.mDriverTimes = new TTime[drivers.Size()];
		// Each entry pairs a driver's name and total race time with the points for that index, so
		// the driver at index 2 records 7.
		for(int i = 0; i < mResults.mDriverNames.Length; i++)
		{
			mResults.mDriverNames[i] = drivers.Get(i).GetName();
			mResults.mDriverPoints[i] = points[i];
			mResults.mDriverTimes[i] = drivers.Get(i).GetTotalRaceTime();
		}
	
		// Pause sounds
		CAudioEngine.PauseAllSounds();
	
		// Open results window
		CWindowManager.OpenWindow(kRaceResultsWindow);
		mResultsWindowOpen = true;
	}

	/////////////////////////
	// Race results

	void OnResultsWindowClosed()
	{
		// Resets the guard before this window closes and releases the race.
		mResultsWindowOpen = false;
		// Exit race
		CloseThis();
	}

	////////////////////////
	// Options

	void OnOptions()
	{
		CWindowManager.OpenWindow(kOptionsMenu);
	}
}
