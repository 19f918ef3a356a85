/*
 * Keeps track of one player profile as an XNA game component reachable through Global.
 * SelectProfile creates the profile for a controller index using the title name set earlier, and
 * CanGetProfile reports whether that player is signed in. Once Initialize has hooked the sign-in
 * and sign-out events, either event for that controller index closes all windows and reopens the
 * start window.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using Framework;
using Framework.Gui;

//-----------------------------------------------------------------------------
// CProfileManager
//-----------------------------------------------------------------------------
public class CProfileManager : GameComponent
{
	private static CProfileManager mInstance = null;
	
	private CPlayerProfile mPlayer;
	private string mTitleName;

	//-------------------------------------------------------------------------
	public CProfileManager(Game game)
		: base(game)
	{
		// Global returns whichever instance was constructed last, and null before any is created.
		mInstance = this;
        mPlayer = null;
		mTitleName = "";
    }
	
	//-------------------------------------------------------------------------
	public override void Initialize()
	{
		base.Initialize();

		SignedInGamer.SignedIn += SignInHandler;
		SignedInGamer.SignedOut += SignOutHandler;
	}
	
	//-------------------------------------------------------------------------
	public override void Update(GameTime gameTime)
	{
		base.Update(gameTime);
	}
	
	//-------------------------------------------------------------------------
	public static CProfileManager Global()
	{
		return mInstance;
	}

	//-------------------------------------------------------------------------
	public void SelectProfile(PlayerIndex index)
	{
		// The title name is passed in at creation, so SetTitleName must be called before
		// SelectProfile to affect the profile.
		mPlayer = new CPlayerProfile(index, mTitleName);
    }

	//-------------------------------------------------------------------------
	public bool CanGetProfile()
	{
		// GetProfile can still return a profile whose player has signed out, so callers check this
		// first.
		return (mPlayer != null && mPlayer.IsSignedIn());
    }

	//-------------------------------------------------------------------------
	public CPlayerProfile GetProfile()
	{
		return mPlayer;
    }

	//-------------------------------------------------------------------------
	public void SetTitleName(string name)
	{
		mTitleName = name;
    }

	//-------------------------------------------------------------------------
	void SignInHandler(object sender, SignedInEventArgs arg)
	{
		if (mPlayer != null && mPlayer.GetIndex() == arg.Gamer.PlayerIndex)
		{
			CWindowManager.CloseAllWindows(); 
			CWindowManager.OpenWindow("StartWindow");
		}
    }

	//-------------------------------------------------------------------------
	void SignOutHandler(object sender, SignedOutEventArgs arg)
	{
		if (mPlayer != null && mPlayer.GetIndex() == arg.Gamer.PlayerIndex)
		{
			CWindowManager.CloseAllWindows();
			CWindowManager.OpenWindow("StartWindow");
		}
    }
}
