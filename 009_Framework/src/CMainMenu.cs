/*
 * Runs the main menu in the screen scene. OnOpen binds each button to a handler and shows the
 * Unlock button only while the game runs as a trial. OnUpdate reopens the menu whenever the trial
 * state changes, so that button is rebuilt. Handlers either open another window on top of the menu
 * or replace it with the game mode menu. Some go through a confirmation dialog whose result
 * callback is registered just before the dialog opens.
 */
using Framework;
using Framework.Gui;
using Framework.Gfx;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Framework.Audio;
using Framework.Input;
using CEngine = Framework.Gfx.CEngine;

//-----------------------------------------------------------------------------
// CMainMenu
//-----------------------------------------------------------------------------
public class CMainMenu : CWindow
{
	//-------------------------------------------------------------------------
	// Members
	//-------------------------------------------------------------------------
	private bool mTrialMode;

	//-------------------------------------------------------------------------
	public CMainMenu(string name, Rectangle rect, int renderOrder)
		: base(name, rect, CEngine.GetScene((int)ESceneId.SCREEN), renderOrder, true)
	{
		
	}
	
	//-------------------------------------------------------------------------
	public static CWindow Create(string name, Rectangle rect, int renderOrder)
	{
		return new CMainMenu(name, rect, renderOrder);
	}
	
	//-------------------------------------------------------------------------
	protected override void OnOpen()
	{
		SetAcceptCallback("Play", OnPlayGame);
		SetAcceptCallback("HiScores", OnHiScoresWindow);
		SetAcceptCallback("Trophies", OnTrophiesWindow);
		SetAcceptCallback("Options", OnOptionsMenu);
		SetAcceptCallback("Unlock", OnUnlockGame);
		SetAcceptCallback("Credits", OnCreditsWindow);
		SetAcceptCallback("Exit", OnExitGame);

		// The trial state is stored so OnUpdate can notice when it changes while the menu is open.
		mTrialMode = Guide.IsTrialMode;
		HideChild("Unlock", !Guide.IsTrialMode);
	}
	
	//-------------------------------------------------------------------------
	protected override void OnClose()
	{
		
	}
	
	//-------------------------------------------------------------------------
	protected override void OnUpdate(TTime elapsed)
	{
		// Detect trial mode change.
		if (mTrialMode != Guide.IsTrialMode)
		{
			// Closing and reopening by name runs OnOpen again, which re-reads the trial state and
			// resets the Unlock button.
			CloseThis();
			CWindowManager.OpenWindow("MainMenu");
        }
    }
	
	//-------------------------------------------------------------------------
	void OnPlayGame()
	{
		// Play replaces this menu, while the other buttons open their windows without closing it.
		CloseThis();
		CWindowManager.OpenWindow("GameModeMenu");
	}
	
	//-------------------------------------------------------------------------
	void OnHiScoresWindow()
	{
		CWindowManager.OpenWindow("HiScoresWindow");
	}

	//-------------------------------------------------------------------------
	void OnTrophiesWindow()
	{
		CWindowManager.OpenWindow("TrophiesWindow");
	}

	//-------------------------------------------------------------------------
	void OnOptionsMenu()
	{
		CWindowManager.OpenWindow("OptionsMenu");
	}

	//-------------------------------------------------------------------------
	void OnUnlockGame()
	{
		if (Guide.IsTrialMode)
		{
			// Buy.
			if (CProfileManager.Global().CanGetProfile() && CProfileManager.Global().GetProfile().PurchaseAllowed())
			{
				// The marketplace opens only for a signed-in profile that is allowed to purchase,
				// using the player index reported by the first reader.
				Guide.ShowMarketplace(CReader.First().GetCurrentPlayerIndex());        
            }
			else
			{
				// The callback is set before the dialog opens so its result reaches
				// OnConfirmSignIn, which shows a single-pane, online-only sign-in when the player
				// confirms.
				CWindowManager.SetDialogCallback("ProfileCannotPurchaseDialog", OnConfirmSignIn);
				CWindowManager.OpenWindow("ProfileCannotPurchaseDialog");
            }
        }
    }

	//-------------------------------------------------------------------------
	void OnConfirmSignIn(CDialog.EResult res)
	{
		if (res == CDialog.EResult.OK)
		{
			Guide.ShowSignIn(1, true);
        }
    }

	//-------------------------------------------------------------------------
	void OnCreditsWindow()
	{
		CWindowManager.OpenWindow("CreditsWindow");
    }

	//-------------------------------------------------------------------------
	void OnExitGame()
	{
		// Only the full game on Xbox asks for confirmation. Every other case quits at once by
		// calling the confirm handler with OK.
		if (CPlatform.IsXbox() && !Guide.IsTrialMode)
		{
			CWindowManager.SetDialogCallback("QuitGameDialog", OnConfirmQuitGame);
			CWindowManager.OpenWindow("QuitGameDialog");
		}
		else
		{
			OnConfirmQuitGame(CDialog.EResult.OK);
        }
	}

	//-------------------------------------------------------------------------
	void OnConfirmQuitGame(CDialog.EResult res)
	{
		if (res == CDialog.EResult.OK)
		{
			CloseThis();
			// Music fades over 1000 ms, and in trial mode the buy window opens after this menu
			// closes.
			CMusicPlayer.Global().FadeOut(new TTime(1000));
			
			if (Guide.IsTrialMode)
			{
				CWindowManager.OpenWindow("BuyWindow");
			}
		}
	}
}
