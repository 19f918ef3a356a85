/*
 * Shows six cup images, one championship cup and one rally cup for each of three categories, using
 * the signed-in profile's finishing positions. OnOpen reads the trophies, or uses a freshly
 * constructed TTrophies when no profile is available. SetChampionshipTrophy finds each cup's child
 * window by name and sets its background texture from the position.
 */
using Framework;
using Framework.Gfx;
using Framework.Gui;
using Framework.Input;
using Highscores;
using Microsoft.Xna.Framework;

//-----------------------------------------------------------------------------
// CTrophiesWindow
//-----------------------------------------------------------------------------
public class CTrophiesWindow : CWindow
{
	//-------------------------------------------------------------------------
	public CTrophiesWindow(string name, Rectangle rect, int renderOrder)
		: base(name, rect, CEngine.GetScene((int)ESceneId.SCREEN), renderOrder, true)
	{
		
	}
	
	//-------------------------------------------------------------------------
	public static CWindow Create(string name, Rectangle rect, int renderOrder)
	{
		return new CTrophiesWindow(name, rect, renderOrder);
	}
	
	//-------------------------------------------------------------------------
	protected override void OnOpen()
	{
		CPlayerProfile.TTrophies trophies = new CPlayerProfile.TTrophies();
		if (CProfileManager.Global().CanGetProfile())
		{
			trophies = CProfileManager.Global().GetProfile().GetTrophies();
		}

		SetChampionshipTrophy(false, 0, trophies.mBeginnerChampPos);
		SetChampionshipTrophy(false, 1, trophies.mAdvancedChampPos);
		SetChampionshipTrophy(false, 2, trophies.mProChampPos);
		SetChampionshipTrophy(true, 0, trophies.mBeginnerRallyPos);
		SetChampionshipTrophy(true, 1, trophies.mAdvancedRallyPos);
		SetChampionshipTrophy(true, 2, trophies.mProRallyPos);
    }

	//-------------------------------------------------------------------------
	protected override void OnClose()
	{

    }

	//-------------------------------------------------------------------------
	protected override void OnUpdate(TTime elapsed)
	{
		
	}

	//-------------------------------------------------------------------------
	void SetChampionshipTrophy(bool rally, int category, int pos)
	{
		string type = (rally ? "Rally" : "Champ");
		// Category 0 is Beginner, 1 is Advanced and any other value is Pro, so rally with category
		// 1 looks up "AdvancedRallyCup".
		string cat = ((category == 1) ? "Advanced" : ((category == 0) ? "Beginner" : "Pro"));
		string name = cat + type + "Cup";

		CWindow child = GetChild(name);
		if (child != null)
		{
			string[] trophy = { "BlackTrophy", "GoldTrophy", "SilverTrophy", "BronzeTrophy" };
			// Positions above 3 or below 0 map to 0, the black trophy, and 1 to 3 pick gold,
			// silver and bronze. Position 2, for example, sets gui\\textures\\SilverTrophy.
			pos = CMathUtils.Clamp((pos > 3) ? 0 : pos, 0, 3);
			child.SetBackground("gui\\textures\\" + trophy[pos]);
        }
    }
}
