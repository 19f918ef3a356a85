/*
 * Shows the end-of-championship screen for a championship passed to SetChampionship before the
 * window opens. On open it picks the title, records the human driver's trophy in the current
 * profile and shows the matching cup. Accepting either closes the window at once or, when the
 * profile allows saving, opens a save dialog whose callback writes trophies and scores before
 * closing.
 */
using Microsoft.Xna.Framework;

using Framework;
using Framework.Gui;
using Framework.Gfx;

public class CChampionshipOverWindow : CWindow
{
	const int kGui_Scene = 3;
	const string kSaveTrophiesDialog = "SaveTrophiesDialog";
	const string kDeviceDisconnectedDialog = "DeviceDisconnectedDialog";

	CChampionship mChamp;

	// Construction
	public CChampionshipOverWindow(string name, Rectangle rect, int renderOrder)
	: base(name, rect, CEngine.GetScene(kGui_Scene), renderOrder, true)
	{
		mChamp = null;
	}

	public static CWindow Create(string name, Rectangle rect, int renderOrder)
	{
		return new CChampionshipOverWindow(name, rect, renderOrder);
	}

	///////////////////////////////////
	// Results

	public void SetChampionship(CChampionship champ)
	{
		mChamp = champ;
	}

	protected override void OnOpen()
	{
		// With no championship set, opening leaves every child as it is and records nothing.
		if(mChamp != null)
		{
			// Get title for this championship mode
			bool rally = mChamp.GetMode() == CChampionship.EMode.RALLY;
			HideChild("ChampionshipOverTitle", rally);
			HideChild("RallyOverTitle", !rally);

			// Determine trophy
			int pos = mChamp.GetHumanDriverPos();
			// Trophies are recorded only when a profile is available. POINTS mode updates
			// championship trophies and every other mode updates rally trophies, both for the
			// category currently chosen in the game mode menu.
			if(CProfileManager.Global().CanGetProfile())
			{
				if(mChamp.GetMode() == CChampionship.EMode.POINTS)
				{
					CProfileManager.Global().GetProfile().UpdateChampionshipTrophies(CGameModeMenu.GetCurrentCategory(), pos);
				}
				else
				{
					CProfileManager.Global().GetProfile().UpdateRallyTrophies(CGameModeMenu.GetCurrentCategory(), pos);
				}
			}
			// Places 1 to 3 earn a cup. For pos 2, GotTrophy and SilverCup stay visible while
			// NoTrophy, GoldCup and BronzeCup are hidden; for pos 0 or 5 only NoTrophy shows.
			HideChild("GotTrophy", (pos < 1 || pos > 3));
			HideChild("NoTrophy", (pos >= 1 && pos <= 3));
			HideChild("GoldCup", (pos != 1));
			HideChild("SilverCup", (pos != 2));
			HideChild("BronzeCup", (pos != 3));
		}
	}
	protected override void OnClose()
	{

	}

	protected override void OnUpdate(TTime elapsed)
	{

	}

	public override void OnAccept()
	{
		// Save results (if profile allows it)
		if(CProfileManager.Global().CanGetProfile() && CProfileManager.Global().GetProfile().IsSavingEnabled())
		{
			CWindowManager.SetDialogCallback(kSaveTrophiesDialog, OnSaveTrophiesResult);
			CWindowManager.OpenWindow(kSaveTrophiesDialog);			
		}		
		else
		{
			CloseThis();
		}
	}

	void OnSaveTrophiesResult(CDialog.EResult res)
	{
		if(CProfileManager.Global().CanGetProfile())
		{
			// With no storage device, saving is turned off for the profile, so OnAccept skips the
			// save dialog next time; the window closes in every case.
			if(CProfileManager.Global().GetProfile().StorageDeviceConnected())
			{
				CProfileManager.Global().GetProfile().SaveTrophies();
				CProfileManager.Global().GetProfile().SaveScores();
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
