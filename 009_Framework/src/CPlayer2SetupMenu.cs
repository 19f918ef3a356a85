/*
 * Setup window for the second player. On open it enables GUI input on the second reader and hooks
 * the car and colour spinners to a car preview. On close it copies the chosen car, colour, gearbox
 * and setup into the split-screen race parameters and disables that input again. SetAvailableCars
 * must run before the window opens, since OnOpen sizes the car spinner from that list.
 */
using Framework;
using Framework.Gfx;
using Framework.Gui;
using Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;

public class CPlayer2SetupMenu : CWindow
{
	private CArray<string> mAvailableCars;

	public CPlayer2SetupMenu(string name, Rectangle rect, int renderOrder)
		: base(name, rect, CEngine.GetScene((int)ESceneId.SCREEN), renderOrder, true)
	{
		mAvailableCars = null;
	}

	/// <summary>
	/// Create method, which can be assigned to delegate used for registering window creation
	/// </summary>
	/// <param name="name">Name of the window</param>
	/// <param name="rect">Rectangle for window</param>
	/// <returns>Created window</returns>
	public static CWindow Create(string name, Rectangle rect, int renderOrder)
	{
		return new CPlayer2SetupMenu(name, rect, renderOrder);
	}

	public void SetAvailableCars(CArray<string> cars)
	{
		// In trial mode only cars the car database marks as available in the demo are kept;
		// otherwise the caller's list is used as is.
		if (Guide.IsTrialMode)
		{
			mAvailableCars = new CArray<string>();
			for (int i = 0; i < cars.Size(); i++)
			{
				if (CDatabaseManager.GetCarDB().GetRecord(cars.Get(i)).mAvailableInDemo)
				{
					mAvailableCars.Add(cars.Get(i));
				}
			}
		}
		else
		{
			mAvailableCars = cars;
		}
	}

	protected override void OnOpen()
	{
		CReader.Second().EnableGroup(TAction.EGroup.GUI, true);
		CWindow guiWindow = GetChild("ChangeCar");
		if (guiWindow != null)
		{
			CSpinner spinner = guiWindow.GetChild("ChangeCarSpinner") as CSpinner;
			if (spinner != null)
			{
				spinner.SetChangeValueCallback(OnCarSelection);
				// Spinner values are list indices, so the top value is the last car.
				spinner.SetMaxValue(mAvailableCars.Size() - 1);
			}
		}
		guiWindow = GetChild("ChangeColor");
		if (guiWindow != null)
		{
			CSpinner spinner = guiWindow.GetChild("ChangeColorSpinner") as CSpinner;
			if (spinner != null)
			{
				spinner.SetChangeValueCallback(OnColorSelection);
			}
		}
	}

	protected override void OnClose()
	{
		UpdateRaceParams();
		CReader.Second().EnableGroup(TAction.EGroup.GUI, false);
	}

	protected override void OnUpdate(TTime elapsed)
	{
	}

	private void OnCarSelection(int value)
	{
		// Ignores values outside the list, and any call before a car list is set.
		if ((mAvailableCars != null) && (value >= 0) && (value < mAvailableCars.Size()))
		{
			CCarPreviewWindow previewWindow = GetChild("CarPreviewWindow") as CCarPreviewWindow;
			if (previewWindow != null)
			{
				previewWindow.SetCar(mAvailableCars.Get(value));
			}
		}
	}

	private void OnColorSelection(int value)
	{
		CCarPreviewWindow previewWindow = GetChild("CarPreviewWindow") as CCarPreviewWindow;
		if (previewWindow != null)
		{
			previewWindow.SetColor(value);
		}
	}

	private bool GetGearboxIsAutomatic()
	{
		bool automatic = true;
		CWindow guiWindow = GetChild("Gearbox");
		if (guiWindow != null)
		{
			CSpinner spinner = guiWindow.GetChild("GearboxSpinner") as CSpinner;
			if (spinner != null)
			{
				// Spinner value 0 means automatic; without the spinner the gearbox defaults to
				// automatic.
				automatic = (spinner.GetValue() == 0);
			}
		}
		return automatic;
	}

	private int GetCarSetupIndex()
	{
		// Defaults to setup 0 when the Setup spinner is missing.
		int index = 0;
		CWindow guiWindow = GetChild("Setup");
		if (guiWindow != null)
		{
			CSpinner spinner = guiWindow.GetChild("SetupSpinner") as CSpinner;
			if (spinner != null)
			{
				index = spinner.GetValue();
			}
		}
		return index;
	}

	private void UpdateRaceParams()
	{
		// The argument true asks for the split-screen parameters, which are written back with
		// SetRaceParams after the second player's fields are filled.
		CRace.TParams raceParams = CRaceWindow.GetRaceParams(true);
		CCarPreviewWindow previewWindow = GetChild("CarPreviewWindow") as CCarPreviewWindow;
		if (previewWindow != null)
		{
			raceParams.mSelectedCar2 = previewWindow.GetCar();
			raceParams.mSelectedColor2 = previewWindow.GetColor();
		}
		raceParams.mAutomaticGearbox2 = GetGearboxIsAutomatic();
		raceParams.mCarSetup2 = GetCarSetupIndex();
		CRaceWindow.SetRaceParams(raceParams);
	}
}
