/*
 * Shows a loading screen that opens the race window and tracks its load progress on a progress
 * bar. When loading ends, it closes itself and starts the race music. Its steps are paced by an
 * update counter reset on each open. The race window name is set through SetSplitScreen and kept
 * across openings.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Framework;
using Framework.Audio;
using Framework.Gfx;
using Framework.Gui;
using Framework.Input;
using Framework.Phys;
using CEngine = Framework.Gfx.CEngine;

public class CLoadingWindow : CWindow
{
	public CLoadingWindow (string name, Rectangle rect, int renderOrder)
		: base (name, rect, CEngine.GetScene ((int)ESceneId.SCREEN), renderOrder, true)
	{
		mUpdateCount = 0;
		mRaceWindowName = "RaceWindow";
	}

	public static CWindow Create (string name, Rectangle rect, int renderOrder)
	{
		return new CLoadingWindow (name, rect, renderOrder);
	}

	protected override void OnOpen ()
	{
		mUpdateCount = 0;
		CMusicPlayer.Global ().FadeOut (new TTime (1000 * 3));
	}

	protected override void OnClose ()
	{
		CEngine.ResetFrameRateCounter ();
	}

	/// <summary>
	/// Updates 0 and 1 do nothing. Update 2 opens the race window, and from update 3 on, IsLoading
	/// is polled every update until it reports false.
	/// </summary>
	protected override void OnUpdate (TTime elapsed)
	{
		// open the race window in the second update
		if (mUpdateCount == 2) {
			CWindowManager.OpenWindow (mRaceWindowName);
		}
		// check for race window loading status
		else if (mUpdateCount > 2) {
			float progress = 0;
			if (CRaceWindow.IsLoading (mRaceWindowName, out progress)) {
				CProgressBar progressBar = GetChild ("ProgressBar") as CProgressBar;
				if (progressBar != null) {
					progressBar.SetPercentComplete (progress);
				}
			} else {
				CloseThis ();
				CMusicPlayer.Global ().Play ((int) EMusic.RACE, true);
			}
		}

		mUpdateCount++;
	}

	//----------------------------------------------------------------------

	public static void SetSplitScreen (bool split)
	{
		// Affects which race window opens only if called before the loading window's third update.
		CLoadingWindow loadingWindow = CWindowManager.GetWindow ("LoadingWindow") as CLoadingWindow;
		if (loadingWindow != null) {
			loadingWindow.mRaceWindowName = split ? "SplitScreenRaceWindow" : "RaceWindow";
		}
	}
	
	//----------------------------------------------------------------------
	
	private int mUpdateCount;
	private string mRaceWindowName;
}
