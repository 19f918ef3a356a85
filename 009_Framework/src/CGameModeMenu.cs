/*
 * Lets the player pick a race mode and a car category. It fills in race parameters and hands
 * control to the race preview, player-two start or championship windows. OnOpen hides the help
 * panels, wires accept and focus callbacks onto named child windows, and dims the Championship and
 * Rally buttons in trial mode. In trial mode, focusing Championship or Rally shows a full-version
 * panel and sets mMustPurchaseToContinue. While that flag is set, accepting any mode opens the
 * purchase dialog instead of starting. OnUpdate watches for a change in trial state and reopens
 * the menu so OnOpen runs again.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

using Framework;
using Framework.Gfx;
using Framework.Gui;
using Framework.Input;

public class CGameModeMenu : CWindow
{
	/// <summary>
	/// Set only in trial mode, through ShowFullVersionMessage, while Championship or Rally has
	/// focus; it is cleared when they lose focus or the category changes. Every play handler checks
	/// it first.
	/// </summary>
	private bool mMustPurchaseToContinue;
	/// <summary>
	/// Trial state captured in OnOpen; OnUpdate compares it with Guide.IsTrialMode every frame to
	/// detect a change such as a completed purchase.
	/// </summary>
	private bool mTrialMode;
		
	/// <summary>
	/// The menu always attaches to the SCREEN scene; the other arguments go to the base window
	/// unchanged.
	/// </summary>
	public CGameModeMenu(string name, Rectangle rect, int renderOrder) : base(name, rect, CEngine.GetScene((int)ESceneId.SCREEN), renderOrder, true)
	{	
	}
	
	public static CWindow Create(string name, Rectangle rect, int renderOrder)
	{
		return new CGameModeMenu(name, rect, renderOrder);
	}
	
	protected override void OnOpen()
	{	
		//Hide help windows
		HideChild("PracticeHelp", true);
		HideChild("SingleRaceHelp", true);
		HideChild("SplitScreenHelp", true);
		HideChild("ChampionshipHelp", true);
		HideChild("RallyHelp", true);
		HideChild("CategoryHelp", true);
		
		// Outside trial mode the full-version panel is hidden. In trial mode it starts visible and
		// stays so until a focus or category change calls ShowFullVersionMessage.
		HideChild("FullVersion", !Guide.IsTrialMode);
				
		//Register callbacks
		SetAcceptCallback("SingleRace", OnPlaySingleRace);
		SetAcceptCallback("Practice", OnPlayPractice);
		SetAcceptCallback("SplitScreen", OnPlaySplitScreen);
		SetAcceptCallback("Championship", OnPlayChampionship);
		SetAcceptCallback("Rally", OnPlayRally);
		
		SetGainFocusCallback("Practice", OnPracticeGainFocus);
		SetLoseFocusCallback("Practice", OnPracticeLoseFocus);
		SetGainFocusCallback("SingleRace", OnSingleRaceGainFocus);
		SetLoseFocusCallback("SingleRace", OnSingleRaceLoseFocus);
		SetGainFocusCallback("SplitScreen", OnSplitScreenGainFocus);
		SetLoseFocusCallback("SplitScreen", OnSplitScreenLoseFocus);
		SetGainFocusCallback("Championship", OnChampGainFocus);
		SetLoseFocusCallback("Championship", OnChampLoseFocus);	
		SetGainFocusCallback("Rally", OnRallyGainFocus);
		SetLoseFocusCallback("Rally", OnRallyLoseFocus);	
		SetGainFocusCallback("Category", OnCategoryGainFocus);
		SetLoseFocusCallback("Category", OnCategoryLoseFocus);	
		
		// The spinner sits inside the Category child, so both lookups are null-checked; if either
		// is missing, category changes simply get no callback.
		CWindow catGuiWindow = GetChild("Category");
		if(catGuiWindow != null)
		{
			CSpinner catSpinner = catGuiWindow.GetChild("CategorySpinner") as CSpinner;
			if(catSpinner != null)
			{
				catSpinner.SetChangeValueCallback(OnCategorySelection);
			}
		}
				
		//Init vars
		mTrialMode = Guide.IsTrialMode;
		mMustPurchaseToContinue = false;

		// Championship and Rally copy the SingleRace button colour. In trial mode the colour is
		// multiplied by 0.2 and its alpha then restored, darkening the buttons without changing
		// their transparency.
		TColor col = GetButtonColor ("SingleRace");
		if (Guide.IsTrialMode)
		{
			float preserveAlpha = col.GetAlpha ();
			col *= 0.2f;
			col.SetAlpha (preserveAlpha);
		}

		SetButtonColor ("Championship", col);
		SetButtonColor ("Rally", col);

		// Registered on each open so OnPurchase handles the OK or cancel result of the purchase
		// prompt opened by the play handlers.
		CWindowManager.SetDialogCallback("FeatureNotAvailableDialog", OnPurchase);
	}
	
	protected override void OnClose()
	{
		//Leaving blank
	}
	
	protected override void OnUpdate(TTime elapsed)
	{
		// The trial state changed since the menu opened, so it closes and reopens itself to
		// rebuild colours, the panel and the flags.
		if(mTrialMode != Guide.IsTrialMode)
		{
			CloseThis();
			CWindowManager.OpenWindow("GameModeMenu");
		}
	}
	
	/// <summary>
	/// After the base cancel handling, backing out returns to the main menu.
	/// </summary>
	public override void OnCancel()
	{
		base.OnCancel();

		CWindowManager.OpenWindow ("MainMenu");
	}

	/// <summary>
	/// Static, so other windows can read the selection; it finds the spinner by window name through
	/// the window manager rather than through this instance. Returns 0 when the window or the
	/// spinner is not found.
	/// </summary>
	public static int GetCurrentCategory()
	{
		int category = 0;
		CWindow catNameWindow = CWindowManager.GetChildWindow("GameModeMenu", "Category");
		if(catNameWindow != null)
		{
			CSpinner catSpinner = catNameWindow.GetChild("CategorySpinner") as CSpinner;
			if(catSpinner != null)
			{
				category = catSpinner.GetValue();
			}
		}
		return category;
	}
	
	/// <summary>
	/// Practice sets up one car, one human driver and one lap, and hides the preview's lap control
	/// so the lap count cannot be changed.
	/// </summary>
	void OnPlayPractice()
	{
		if(mMustPurchaseToContinue)
		{
			CWindowManager.OpenWindow ("FeatureNotAvailableDialog");
			return;
		}

		CloseThis();
		
		// These callbacks are set before the preview opens, so finishing the race or backing out
		// of the preview brings this menu back.
		CWindowManager.SetCloseCallback("RaceWindow", OnSingleRaceFinished);
		CWindowManager.SetCancelCallback("RacePreviewMenu", OnCancelSingleRacePreview);


		// The category index is turned into a string key for the category database, which limits
		// the cars offered in the preview.
		string category = GetCurrentCategory().ToString();
		//Setup the race parameters
		CRace.TParams race;
		race.mType = CRace.EType.PRACTICE;
		// Track record "11", car "02" and the colour are fixed starting values; the preview keeps
		// ChangeTrack and ReverseTrack focusable so the player can still alter the track.
		race.mTrackData = CDatabaseManager.GetTrackDB().GetRecord("11");
		race.mNumCars = 1;
		race.mNumHumanDrivers = 1;
		race.mSelectedCar = "02";
		race.mSelectedCar2 = "02";
		race.mSelectedColor = new TColor(1,0,1);
		race.mSelectedColor2 = new TColor(1,0,1);
		race.mSecondsToStart = 6;
		race.mSecondsAfterFinish = 4;
		race.mLaps = 1;
		race.mChampionship = null;
		race.mReverseTrack = false;
		race.mAutomaticGearbox = true;
		race.mAutomaticGearbox2 = true;
		race.mCarSetup = 0;
		race.mCarSetup2 = 0;
		CRaceWindow.SetRaceParams(race);	
		
		CWindowManager.HideChildWindow("RacePreviewMenu", "NumLaps", true);			
		CWindowManager.EnableChildWindowFocus("RacePreviewMenu", "ChangeTrack", true);
		CWindowManager.EnableChildWindowFocus("RacePreviewMenu", "ReverseTrack", true);
		
		//Set available cars
		CRacePreviewMenu racePreview = CWindowManager.GetWindow("RacePreviewMenu") as CRacePreviewMenu;
		if (racePreview != null)
		{
			CArray<string> cars = CDatabaseManager.GetCategoryDB().GetAvailableCars(category);
			racePreview.SetAvailableCars(cars);
		}
		CRacePreviewMenu.SetSplitScreen (false);
		CWindowManager.OpenWindow("RacePreviewMenu");
	}
	
	/// <summary>
	/// A single race puts the player against every driver the database lists for the current
	/// category. For example, 7 drivers give mNumCars = 8. The race is 4 laps, and the lap control
	/// stays visible.
	/// </summary>
	void OnPlaySingleRace()
	{
		if (mMustPurchaseToContinue)
		{
			CWindowManager.OpenWindow ("FeatureNotAvailableDialog");
			return;
		}

		CloseThis();
		
		CWindowManager.SetCloseCallback("RaceWindow", OnSingleRaceFinished);
		CWindowManager.SetCancelCallback("RacePreviewMenu", OnCancelSingleRacePreview);

		string category = GetCurrentCategory().ToString();		
		//Setup the race parameters
		CRace.TParams race;
		race.mType = CRace.EType.SINGLE;
		race.mTrackData = CDatabaseManager.GetTrackDB().GetRecord("11");
		race.mNumCars = 1+CDatabaseManager.GetDriverDB().GetDriverCount(GetCurrentCategory());
		race.mNumHumanDrivers = 1;
		race.mSelectedCar = "02";
		race.mSelectedCar2 = "02";
		race.mSelectedColor = new TColor(1,0,1);
		race.mSelectedColor2 = new TColor(1,0,1);
		race.mSecondsToStart = 6;
		race.mSecondsAfterFinish = 4;
		race.mLaps = 4;
		race.mChampionship = null;
		race.mReverseTrack = false;
		race.mAutomaticGearbox = true;
		race.mAutomaticGearbox2 = true;
		race.mCarSetup= 0;
		race.mCarSetup2= 0;	
		CRaceWindow.SetRaceParams(race);	
		
		CWindowManager.HideChildWindow("RacePreviewMenu", "NumLaps", false);
		CWindowManager.EnableChildWindowFocus("RacePreviewMenu", "ChangeTrack", true);
		CWindowManager.EnableChildWindowFocus("RacePreviewMenu", "ReverseTrack", true);
		
		//Set available cars
		CRacePreviewMenu racePreview = CWindowManager.GetWindow("RacePreviewMenu") as CRacePreviewMenu;
		if (racePreview != null)
		{
			CArray<string> cars = CDatabaseManager.GetCategoryDB().GetAvailableCars(category);
			racePreview.SetAvailableCars(cars);
		}
		CRacePreviewMenu.SetSplitScreen(false);
		CWindowManager.OpenWindow("RacePreviewMenu");
	}
	
	/// <summary>
	/// Split-screen leaves this menu open and goes first to Player2StartWindow. It sets up two cars
	/// with two human drivers, and gives the same car list to both the race preview and the
	/// player-two setup menu.
	/// </summary>
	void OnPlaySplitScreen()
	{
		if (mMustPurchaseToContinue)
		{
			CWindowManager.OpenWindow ("FeatureNotAvailableDialog");
			return;
		}

		// Completion is watched on SplitScreenRaceWindow, not RaceWindow.
		CWindowManager.SetCloseCallback("SplitScreenRaceWindow", OnSingleRaceFinished);
		CWindowManager.SetCancelCallback("RacePreviewMenu", OnCancelSingleRacePreview);
		// Backing out of player-two setup leads to OnCancelPlayer2SetupMenu, which opens the
		// preview in split-screen mode.
		CWindowManager.SetCancelCallback("Player2SetupMenu", OnCancelPlayer2SetupMenu);
		
		CWindowManager.HideChildWindow("RacePreviewMenu", "NumLaps", false);
		CWindowManager.EnableChildWindowFocus("RacePreviewMenu", "ChangeTrack", true);
		CWindowManager.EnableChildWindowFocus("RacePreviewMenu", "ReverseTrack", true);
		
		string category = GetCurrentCategory().ToString();		
		//Setup the race parameters
		CRace.TParams race;
		race.mType = CRace.EType.SPLITSCREEN;
		race.mTrackData = CDatabaseManager.GetTrackDB().GetRecord("11");
		race.mNumCars = 2;
		race.mNumHumanDrivers = 2;
		race.mSelectedCar = "02";
		race.mSelectedCar2 = "02";
		race.mSelectedColor = new TColor(1,0,1);
		race.mSelectedColor2 = new TColor(1,0,1);
		race.mSecondsToStart = 6;
		race.mSecondsAfterFinish = 4;
		race.mLaps = 1;
		race.mChampionship = null;
		race.mReverseTrack = false;
		race.mAutomaticGearbox = true;
		race.mAutomaticGearbox2 = true;
		race.mCarSetup= 0;
		race.mCarSetup2= 0;		
		CRaceWindow.SetRaceParams(race);	
			
		//Set available cars
		CArray<string> cars = CDatabaseManager.GetCategoryDB().GetAvailableCars(category);

		CRacePreviewMenu racePreview = CWindowManager.GetWindow("RacePreviewMenu") as CRacePreviewMenu;
		if (racePreview != null)
		{
			racePreview.SetAvailableCars(cars);
		}
		
		CPlayer2SetupMenu p2SetupMenu = CWindowManager.GetWindow("Player2SetupMenu") as CPlayer2SetupMenu;
		if(p2SetupMenu != null)
		{
			p2SetupMenu.SetAvailableCars(cars);
		}

		CWindowManager.OpenWindow("Player2StartWindow");
	}
	
	/// <summary>
	/// Championship and Rally both open ChampionshipWindow; they differ only in the mode set just
	/// before it opens.
	/// </summary>
	void OnPlayChampionship()
	{
		if (mMustPurchaseToContinue)
		{
			CWindowManager.OpenWindow ("FeatureNotAvailableDialog");
			return;
		}

		CloseThis();
		
		CChampionshipWindow.SetMode (CChampionship.EMode.POINTS);
		CWindowManager.OpenWindow("ChampionshipWindow");
	}
	
	void OnPlayRally()
	{
		if (mMustPurchaseToContinue)
		{
			CWindowManager.OpenWindow ("FeatureNotAvailableDialog");
			return;
		}
		
		CloseThis();
		
		CChampionshipWindow.SetMode (CChampionship.EMode.RALLY);
		CWindowManager.OpenWindow("ChampionshipWindow");
	}
	
	/// <summary>
	/// Unregisters the RaceWindow close callback before reopening this menu.
	/// </summary>
	void OnSingleRaceFinished()
	{
		CWindowManager.SetCloseCallback("RaceWindow", null);
		CWindowManager.OpenWindow("GameModeMenu");
	}
	
	/// <summary>
	/// The preview is closed and its cancel callback cleared, so a later flow that opens the
	/// preview does not land here.
	/// </summary>
	void OnCancelSingleRacePreview()
	{
		CWindowManager.CloseWindow("RacePreviewMenu");
		CWindowManager.SetCancelCallback("RacePreviewMenu", null);
		CWindowManager.OpenWindow("GameModeMenu");
	}
	
	/// <summary>
	/// Reopens the race preview with split-screen turned on.
	/// </summary>
	void OnCancelPlayer2SetupMenu()
	{
		CloseThis();
		
		CRacePreviewMenu.SetSplitScreen(true);

		CWindowManager.OpenWindow("RacePreviewMenu");
	}
	
	/// <summary>
	/// Each focus pair opens and closes the matching help panel as a child of GameModeMenu.
	/// </summary>
	void OnPracticeGainFocus()
	{
		CWindowManager.OpenChildWindow("GameModeMenu", "PracticeHelp");
	}
	
	void OnPracticeLoseFocus()
	{
		CWindowManager.CloseChildWindow("GameModeMenu", "PracticeHelp");
	}
	
	void OnSingleRaceGainFocus()
	{
		CWindowManager.OpenChildWindow("GameModeMenu", "SingleRaceHelp");
	}
	
	void OnSingleRaceLoseFocus()
	{
		CWindowManager.CloseChildWindow("GameModeMenu", "SingleRaceHelp");
	}
	
	void OnSplitScreenGainFocus()
	{
		CWindowManager.OpenChildWindow("GameModeMenu", "SplitScreenHelp");
	}
	
	void OnSplitScreenLoseFocus()
	{
		CWindowManager.CloseChildWindow("GameModeMenu", "SplitScreenHelp");
	}
	
	/// <summary>
	/// Championship and Rally also toggle the full-version message, which in trial mode arms or
	/// clears the purchase prompt.
	/// </summary>
	void OnChampGainFocus()
	{
		CWindowManager.OpenChildWindow("GameModeMenu", "ChampionshipHelp");
		ShowFullVersionMessage (true);
	}
	
	void OnChampLoseFocus()
	{
		CWindowManager.CloseChildWindow("GameModeMenu", "ChampionshipHelp");
		ShowFullVersionMessage (false);
	}
	
	void OnRallyGainFocus()
	{
		CWindowManager.OpenChildWindow("GameModeMenu", "RallyHelp");
		ShowFullVersionMessage (true);
	}
	
	void OnRallyLoseFocus()
	{
		CWindowManager.CloseChildWindow("GameModeMenu", "RallyHelp");
		ShowFullVersionMessage (false);
	}
	
	void OnCategoryGainFocus()
	{
		CWindowManager.OpenChildWindow("GameModeMenu", "CategoryHelp");
	}
	
	void OnCategoryLoseFocus()
	{
		CWindowManager.CloseChildWindow("GameModeMenu", "CategoryHelp");
	}
	
	/// <summary>
	/// Changing the category hides the full-version message and clears the purchase flag, whatever
	/// the new value.
	/// </summary>
	void OnCategorySelection(int value)
	{
		ShowFullVersionMessage(false);
	}

	/// <summary>
	/// Returns a default TColor when the child is missing or is not a CButton.
	/// </summary>
	TColor GetButtonColor(string buttonName)
	{
		TColor col = new TColor();
		CWindow buttonWin = GetChild (buttonName);
		if (buttonWin != null)
		{	
			CButton button = buttonWin as CButton;
			if (button != null)
			{
				col = button.GetColor();
			}
		}

		return col;
	}

	void SetButtonColor (string buttonName, TColor col)
	{
		CWindow buttonWin = GetChild (buttonName);
		if (buttonWin != null)
		{	
			CButton button = buttonWin as CButton;
			if (button != null)
			{
				button.ChangeColor (col);
			}
		}
	}

	/// <summary>
	/// Does nothing outside trial mode. In trial mode, show=true reveals the panel and sets
	/// mMustPurchaseToContinue; show=false hides the panel and clears the flag.
	/// </summary>
	void ShowFullVersionMessage(bool show)
	{
		if(Guide.IsTrialMode)
		{
			HideChild("FullVersion", !show);
			mMustPurchaseToContinue = show;
		}
	}

	/// <summary>
	/// Acts only on OK. A profile that exists and may purchase gets the marketplace for the first
	/// reader's player index; otherwise a second dialog offers sign-in.
	/// </summary>
	void OnPurchase(CDialog.EResult res)
	{
		if (res == CDialog.EResult.RESULT_OK)
		{
			//Only signed in profiles can make purchases
			if(CProfileManager.Global().CanGetProfile() && CProfileManager.Global().GetProfile().PurchaseAllowed())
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
	
	void OnConfirmSignIn(CDialog.EResult res)
	{
		if (res == CDialog.EResult.RESULT_OK)
		{
			// Opens the sign-in guide with one pane, limited to online profiles.
			Guide.ShowSignIn(1, true);
		}
	}
}
