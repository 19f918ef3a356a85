using Framework;
using Framework.Audio;
using Framework.Gfx;
using Framework.Gui;
using Framework.Input;
using Highscores;
using Microsoft.Xna.Framework.GamerServices;

//-----------------------------------------------------------------------------
// CMenuCallbacks
//-----------------------------------------------------------------------------
public static class CMenuCallbacks
{
	//-------------------------------------------------------------------------
	public static void Init()
	{

    }
}
