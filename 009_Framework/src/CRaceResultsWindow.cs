/*
 * Shows the finishing order after a race in the SCREEN scene. FillResults walks the driver array
 * in order, turns each driver into one fixed-width text line and writes it into the label child
 * named "Slot0" followed by the one-based position. Entry 0 is taken as the winner: its own total
 * time is printed, and every other driver gets the gap to it with a leading plus.
 */
using System;
using Framework;
using Framework.Gui;
using Framework.Gfx;
using Microsoft.Xna.Framework;

public class CRaceResultsWindow : CWindow
{
    public CRaceResultsWindow(string name, Rectangle rect, int renderOrder)
        : base(name, rect, CEngine.GetScene((int)ESceneId.SCREEN), renderOrder, true)
    { }

    static public CWindow Create(string name, Rectangle rect, int renderOrder)
    {
        return new CRaceResultsWindow(name, rect, renderOrder);
    }

    protected override void OnOpen()
    { }

    protected override void OnClose()
    { }

    protected override void OnUpdate(TTime elapsed)
    { }

    private void SetTextLine(int line, string text)
    {
        // Position 3 looks up "Slot03", but position 10 gives "Slot010"; a missing child, or one
        // that is not a CLabel, is skipped without any change.
        CWindow child = GetChild("Slot0" + line.ToString());

        if (child != null)
        {
            CLabel label = child as CLabel;

            if (label != null)
                label.ChangeText(text);
        }
    }

    public void FillResults(CArray<CDriver> results, int[] points)
    {
        for (int i = 0; i < results.Size(); ++i)
        {
            CDriver result = results.Get(i);
            // points is indexed by the same position as results; a null array passes -1, which
            // drops the points column.
            SetTextLine(i + 1, BuildResultString(i + 1, result, results.Get(0), points == null ? -1 : points[i]));
        }
    }

    private string BuildResultString(int driverIndex, CDriver driver, CDriver winner, int points)
    {
        int min, sec, hun;
        string plus = "+";

        // first driver
        if (driver == winner)
        {
            driver.GetTotalRaceTime().GetAsStopWatch(out min, out sec, out hun);
            plus = " ";
        }
        else
        {
            TTime raceTime = driver.GetTotalRaceTime() - winner.GetTotalRaceTime();
            raceTime.GetAsStopWatch(out min, out sec, out hun);
        }

        min = CMathUtils.Clamp(min, 0, 99);

        if (points >= 0)
            return String.Format("{0,1:D}   {1,-20}    {2}{3:D2}:{4:D2}.{5:D3}  {6,5:D}", driverIndex, driver.GetName(), plus, min, sec, hun, points);
        else
            return String.Format("{0,1:D}   {1,-20}    {2}{3:D2}:{4:D2}.{5:D3}", driverIndex, driver.GetName(), plus, min, sec, hun);
    }
}
