/*
 * Fills a ten-row high-score table in the screen scene when the window opens, and shows the
 * signed-in player's current score. OnOpen first blanks every slot, then reads up to 50 entries
 * from the global high-score component. It writes each gamer's first listed entry to the next free
 * slot label. SetLabelText formats one row and chooses its colour by whether the score is local.
 */
using Microsoft.Xna.Framework;
using Framework;
using Framework.Gfx;
using Framework.Gui;
using Framework.Input;
using Highscores;

//-----------------------------------------------------------------------------
// CHiScoresWindow.
//-----------------------------------------------------------------------------
public class CHiScoresWindow : CWindow
{
	//-------------------------------------------------------------------------
	// Members
	//-------------------------------------------------------------------------
	private const int mNumSlots = 10;
	/// <summary>
	/// Row colour used for entries that are not local and for empty rows, while mSpecialColor marks
	/// local entries.
	/// </summary>
	private TColor mDefaultColor;
	private TColor mSpecialColor;

	//-------------------------------------------------------------------------
	public CHiScoresWindow(string name, Rectangle rect, int renderOrder)
		: base(name, rect, CEngine.GetScene((int)ESceneId.SCREEN), renderOrder, true)
	{
		mDefaultColor = new TColor(0.74509805f, 0.74509805f, 0.0f);
		mSpecialColor = new TColor(0, 0.9411765f, 0.0f);
	}

	//-------------------------------------------------------------------------
	public static CWindow Create(string name, Rectangle rect, int renderOrder)
	{
		return new CHiScoresWindow(name, rect, renderOrder);
	}

	//-------------------------------------------------------------------------
	protected override void OnOpen()
	{
        // Blanking first matters because the loop below never writes slots beyond the number of
        // distinct gamers found, and those slots would otherwise keep text from the previous
        // opening.
        ClearAllLabels();

		CDictionary<string, bool> gamers = new CDictionary<string, bool>();
		Highscore[] hi = new Highscore[50];
		int count = HighscoreComponent.Global.GetHighscores(hi);
		if (count > 0)
		{
			// line counts filled slots from 1, and i walks the results. Null entries and repeated
			// gamer names advance i but not line, so the loop ends after ten distinct gamers or
			// when the results run out.
			for (int line = 1, i = 0; i < count && line <= mNumSlots; ++i)
            {
				if (hi[i] != null)
				{
					string name = hi[i].Gamer;
					bool found;
					if (!gamers.Get(name, out found))
                    {
						gamers.Add(name, true);
						SetLabelText(line, hi[i]);
						++line;
                    }
                }
			}
		}

		if (CProfileManager.Global().CanGetProfile())
		{
			CWindow child = GetChild("YourScoreNumber");
			if (child != null)
			{
				CLabel label = child as CLabel;
				if (label != null)
				{
					label.ChangeText(CProfileManager.Global().GetProfile().GetCurrentScore().ToString());
                }
			}
		}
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
	void SetLabelText(int line, Highscore score)
	{
		CWindow column = GetChild("Slot" + line);
		if (column != null)
        {
			CLabel label = column as CLabel;
			if (label != null)
            {
				// Default color.
				TColor color = mDefaultColor;
				string gamer = "Unknown";

				if (score != null)
				{
					// Local entries show the signed-in profile's name instead of the stored gamer
					// name, or "Unknown" when no profile can be read.
					if (score.IsLocal)
					{
						color = mSpecialColor;
						if (CProfileManager.Global().CanGetProfile())
						{
							gamer = CProfileManager.Global().GetProfile().GetPlayerName();
                        }
                    }
					else
					{
						gamer = score.Gamer;
                    }
                }

				// Row layout is the rank right-aligned in 2 characters, the gamer left-aligned in
				// 20, and the score right-aligned in 6. A null score gives an empty row.
				string text = ((score != null) ? (string.Format("{0,2:D}     {1,-20}   {2,6:D}", line, gamer, score.Score) ) : "");
				label.ChangeText(text);
				label.ChangeColor(color);
            }
        }
    }

	//-------------------------------------------------------------------------
	void ClearAllLabels()
    {
		for (int i = 1; i <= mNumSlots; ++i)
		{
			SetLabelText(i, null);
        }
    }
}
