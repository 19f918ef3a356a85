/*
 * Waits on a blinking title for a second player to press Start on a gamepad whose player index
 * differs from the first player's, then closes and opens the second player's setup menu.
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

public class CPlayer2StartWindow : CWindow
{
	public CPlayer2StartWindow (string name, Rectangle rect, int renderOrder)
		: base (name, rect, CEngine.GetScene ((int)ESceneId.SCREEN), renderOrder, true)
	{
	}

	public static CWindow Create (string name, Rectangle rect, int renderOrder)
	{
		return new CPlayer2StartWindow (name, rect, renderOrder);
	}

	protected override void OnOpen ()
	{
		mTime.Clear ();
	}

	protected override void OnClose ()
	{
	}

	protected override void OnUpdate (TTime elapsed)
	{
		BlinkText ("Title", elapsed);

		// The index comparison keeps a Start press by the first player's own pad from counting as
		// player two joining.
		if (CReader.Second ().CheckStartPressedOnAnyGamePad () && CReader.Second ().GetCurrentPlayerIndex () != CReader.First ().GetCurrentPlayerIndex ()) {
			CloseThis ();
			CWindowManager.OpenWindow ("Player2SetupMenu");
		}
	}

	//----------------------------------------------------------------------
	
	private void BlinkText (string labelName, TTime elapsed)
	{
		CLabel label = GetChild (labelName) as CLabel;
		if (label != null) {
			mTime += elapsed;
			TColor col = label.GetColor ();
			// Alpha = 0.5 * (sin(6t) + 1) stays within 0..1 and repeats about every 1.05 seconds;
			// at t = 0 it is 0.5. Time advances only while the label exists.
			col.SetAlpha (0.5f * (CMathUtils.Sin (mTime.ToFloatSeconds () * 6f) + 1));
			label.ChangeColor (col);
		}
	}
	
	//----------------------------------------------------------------------
	
	private TTime mTime;
}
