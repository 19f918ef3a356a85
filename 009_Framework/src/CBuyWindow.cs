/*
 * A window on the screen scene that offers the full game while in trial mode. It records the trial
 * flag when it opens and checks it on every update. When the flag changes, or on cancel, it
 * returns to the start window and brings the music back. Pressing X opens the marketplace only if
 * a profile exists and may purchase; otherwise a dialog offers sign-in.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Framework;
using Framework.Gfx;
using Framework.Gui;
using Framework.Audio;
using Framework.Input;
using CEngine = Framework.Gfx.CEngine;

public class CBuyWindow : CWindow
{
    /// <summary>
    /// Value of Guide.IsTrialMode taken in OnOpen; any later difference from the live value makes
    /// OnUpdate call ReturnToGame.
    /// </summary>
    bool mTrialMode;
    
    public CBuyWindow(string name, Rectangle rect, int renderOrder)
        : base(name, rect, CEngine.GetScene((int)ESceneId.SCREEN), renderOrder, true)
    {
    }

    public static CWindow Create(string name, Rectangle rect, int renderOrder)
    {
		return new CBuyWindow(name, rect, renderOrder);
    }
    
    protected override void OnOpen()
    {
        mTrialMode = Guide.IsTrialMode;
    }
    
    protected override void OnClose()
    {
    }
    
    protected override void OnUpdate(TTime elapsed)
    {
        if (mTrialMode != Guide.IsTrialMode)
        {
            // End of trial - player has returned back from marketplace
            
            ReturnToGame();
        }
    }
    
    public override void OnCancel()
    {
        base.OnCancel();
        
        ReturnToGame();
    }
    
    void ReturnToGame()
    {
        // Closes this window first, then opens StartWindow, fades the music in over TTime(4000)
        // and resumes it.
        CloseThis();
        CWindowManager.OpenWindow("StartWindow");
        CMusicPlayer.Global().FadeIn(new TTime(4000));
        CMusicPlayer.Global().Resume();
    }
    
    public override void OnButtonPressed(TAction action)
    {
        if (action.mGamePadButton == GamePadButton.X)
        {
            if (CProfileManager.Global().CanGetProfile() &&
                CProfileManager.Global().GetProfile().PurchaseAllowed())
            {
                Guide.ShowMarketplace(CReader.First().GetCurrentPlayerIndex());
            }
            else
            {
                // The callback is set before the dialog opens so the dialog's result reaches
                // OnConfirmSignIn.
                CWindowManager.SetDialogCallback("ProfileCannotPurchaseDialog", OnConfirmSignIn);
                CWindowManager.OpenWindow("ProfileCannotPurchaseDialog");
            }
        }
    }
    
    void OnConfirmSignIn(CDialog.EResult res)
    {
        // Only OK leads to the sign-in pane; any other result leaves this window open as it is.
        if (res == CDialog.EResult.OK) 
        {
		    Guide.ShowSignIn(1, true);
		}
	}
}
