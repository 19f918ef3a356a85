/*
 * Fills a results window's labels from a championship. Rally mode lists each driver's time; other
 * modes list points, in driver index order. The static FillResults picks the window by a fixed
 * name for the mode and does nothing if that window is not found as this type. Each row goes into
 * a child label named Slot0 plus its 1-based row number, and a RaceNumber label shows the event
 * count.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Framework;
using Framework.Gfx;
using Framework.Gui;
using Framework.Input;

public class CChampionshipResultsWindow : CWindow
{
    public CChampionshipResultsWindow(string name, Rectangle rect, int renderOrder)
        : base(name, rect, CEngine.GetScene((int)ESceneId.SCREEN), renderOrder, true)
    {
    }

    public static CWindow Create(string name, Rectangle rect, int renderOrder)
    {
        return new CChampionshipResultsWindow(name, rect, renderOrder);
    }    

    //
    // Protected callbacks
    //
    protected override void OnOpen()
    {
    }

    protected override void OnClose()
    {
    }

    protected override void OnUpdate(TTime elapsed)
    {
    }

    //
    // Private Functionality
    //
    private void SetTextLine(int line, string text)
    {
        // Row 1 maps to child Slot01; a row of 10 would look for Slot010. Missing or non-label
        // children are skipped silently.
        CWindow window = GetChild("Slot0" + line);
        CLabel label = window as CLabel;
        if (label != null)
        {
            label.ChangeText(text);
        }
    }

    private void FillResultsPoints(CChampionship champ)
    {
        SetRaceNumberLabel(champ.GetCurrentEvent(), champ.GetTotalEvents());

        for (int i = 0; i < champ.GetNumDrivers(); ++i)
        {
            // Position is right-aligned in 1 column, the name left-aligned in 20, and points
            // right-aligned in 3. For example, 7 points show as two spaces then 7.
            string text = string.Format("{0,1:D}   {1,-20}     {2,3:D}", (i + 1), champ.GetDriverName(i), champ.GetDriverPoints(i));                    

            SetTextLine(i + 1, text);
        }
    }

    private void FillResultsTime(CChampionship champ)
    {
        SetRaceNumberLabel(champ.GetCurrentEvent(), champ.GetTotalEvents());

        for (int i = 0; i < champ.GetNumDrivers(); ++i)
        {
            // Driver 0's time is the reference: row 1 shows that full time, and every other row
            // shows its difference from it.
            string text = BuildResultString(i + 1, champ.GetDriverName(i), i == 0, champ.GetDriverTime(i), champ.GetDriverTime(0));

            SetTextLine(i + 1, text);
        }
    }

    public static void FillResults(CChampionship champ)
    {
        if (champ.GetMode() == CChampionship.EMode.RALLY)
        {
            CChampionshipResultsWindow rallyResults = CWindowManager.GetWindow("RallyResultsWindow") as CChampionshipResultsWindow;
            if (rallyResults != null)
            {
                rallyResults.FillResultsTime(champ);
            }
        }
        else
        {
            CChampionshipResultsWindow champResults = CWindowManager.GetWindow("ChampionshipResultsWindow") as CChampionshipResultsWindow;
            if (champResults != null)
            {
                champResults.FillResultsPoints(champ);
            }
        }
    }

    private string BuildResultString(int position, string name, bool winner, TTime driverTime, TTime winnerTime)
    {
        int mins, secs, millis;

        string prefix = "+";
        if (winner)
        {
            winnerTime.GetAsStopWatch(out mins, out secs, out millis);
            prefix = " ";
        }
        else
        {
            TTime resultTime = driverTime - winnerTime;
            resultTime.GetAsStopWatch(out mins, out secs, out millis);
        }

        // Minutes pad to 3 digits, seconds to 2 and millis to 3, so parts 1, 2 and 500 give
        // 001:02.500 after the + or space prefix.
        return string.Format("{0,1:D}   {1,-20}     {2}{3:D3}:{4:D2}.{5:D3}", position, name, prefix, mins, secs, millis);
    }

    private void SetRaceNumberLabel(int current, int total)
    {
        CWindow window = GetChild("RaceNumber");
        CLabel label = window as CLabel;
        if (label != null)
        {
            // current is 0-based, so current 2 of total 5 reads RACE 3/5.
            string text = string.Format("RACE {0,1:D}/{1,1:D}", current + 1, total);
            label.ChangeText(text);
        }
    }
}
