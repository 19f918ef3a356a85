/*
 * Builds and refreshes one player's race heads-up display. Its labels are looked up by a base name
 * plus a suffix under a named window. Text is kept in preallocated StringBuilders edited character
 * by character. Lap, position, gear and speed cache their last value so unchanged values skip the
 * label update. The HUD also owns a curve indicator and a wrong-way sprite, which Release must
 * free.
 */
using System.Text;
using Microsoft.Xna.Framework;

using Framework;
using Framework.Audio;
using Framework.Gfx;
using Framework.Gui;
using CEngine = Framework.Gfx.CEngine;

public class CHUD
{
	/// <summary>
	/// Total lap count; SetCurrentLap ignores laps above it and prints it after the slash.
	/// </summary>
	private int mNumLaps;
	private int mNumDrivers;
	
	private CLabel mLapLabel;
	private CLabel mPosLabel;
	private CLabel mTimeLabel;
	private CLabel mBestTimeLabel;
	private CLabel mGearLabel;
	private CLabel mSpeedLabel;
	private CLabel mSpeedFormatLabel;
	
	private StringBuilder mLapString;
	private StringBuilder mPosString;
	private StringBuilder mTimeString;
	private StringBuilder mBestTimeString;
	private StringBuilder mGearString;
	private StringBuilder mSpeedString;
	
	//local cache of previous values (prevent unnecessary screen updates)
	private int mCurrentLap;
	private int mCurrentPos;
	private int mGear;
	private int mSpeed;
	
	/// <summary>
	/// Accumulates elapsed time for the time label. SetCurrentLap clears it when a lap above 1
	/// starts. After that the label refreshes only once it passes 4000 ms, so the previous text
	/// stays on screen for about four seconds after each lap change.
	/// </summary>
	private TTime mTimeUpdateDelay;
	
	private CProgressBar mRevoMeter;

	private CCurveIndicator mCurveIndicator;

	private CSprite mWrongWaySprite;
	
	//********************************************
	//Public methods
	//********************************************
	public CHUD(int 	numLaps, 
				int 	numDrivers, 
				int 	initialPos, 
				string 	windowName, 
				string 	minimapName, 
				string 	suffix,
				float   curveSignOffsY)
	{
		//Lap
		mNumLaps = numLaps;
		// Child names are the base name plus the suffix, so several HUDs can use one window layout
		// with differently named labels.
		mLapLabel = CWindowManager.GetChildWindow(windowName, "Lap"+suffix)as CLabel;
		mLapString = new StringBuilder(" LAP  00/00");
		// -1 can never equal a real lap, so the call that follows always draws the label.
		mCurrentLap = -1;
		SetCurrentLap(1);	
		
		//Position
		mNumDrivers = numDrivers;
		mPosLabel = CWindowManager.GetChildWindow(windowName, "Position"+suffix)as CLabel;
		// Characters 6 and 8 of this template are overwritten with the position and driver count.
		mPosString = new StringBuilder(" POS  1/1");
		mCurrentPos = -1;
		SetCurrentPos(initialPos);		
		
		//Time and BestTime
		mTimeString = new StringBuilder(" TIME  __:__.___");		
		// Starts well above the 4000 ms threshold, so the first SetCurrentTime call draws the time
		// straight away.
		mTimeUpdateDelay = new TTime(10000);		
		mTimeLabel = CWindowManager.GetChildWindow(windowName, "Time"+suffix)as CLabel;
		if (mTimeLabel != null)
		{
			mTimeLabel.ChangeText(mTimeString.ToString());
		}
		mBestTimeString = new StringBuilder(" BEST  __:__.___");		
		mBestTimeLabel = CWindowManager.GetChildWindow(windowName, "BestTime"+suffix)as CLabel;		
		if (mBestTimeLabel != null)
		{
			mBestTimeLabel.ChangeText(mBestTimeString.ToString());
		}
		
		//Gear
		mGearString = new StringBuilder("1");		
		mGearLabel = CWindowManager.GetChildWindow(windowName, "Gear"+suffix)as CLabel;		
		if (mGearLabel != null)
		{
			mGearLabel.ChangeText(mGearString.ToString());
		}
		mGear = 1;
		
		//Speed
		mSpeedFormatLabel = CWindowManager.GetChildWindow(windowName, "SpeedFormat"+suffix)as CLabel;
		if (mSpeedFormatLabel != null)
		{
			mSpeedFormatLabel.ChangeText(COptionsMenu.GetSpeedFormat());
		}		
		
		mSpeedString = new StringBuilder("000");		
		mSpeedLabel = CWindowManager.GetChildWindow(windowName, "Speed"+suffix)as CLabel;
		if (mSpeedLabel != null)
		{
			mSpeedLabel.ChangeText(mSpeedString.ToString());
		}
		mSpeed = 0;
		
		mRevoMeter = CWindowManager.GetChildWindow(windowName, "RevoMeter" + suffix) as CProgressBar;
		if (mRevoMeter != null)
		{
			mRevoMeter.SetPercentComplete(0.0f);
		}

		mCurveIndicator = new CCurveIndicator(curveSignOffsY);
		
		CScene scene = CEngine.GetScene((int)ESceneId.SCREEN);
		mWrongWaySprite = scene.CreateSprite ("gui\\textures\\WrongWay", null);
		if (mWrongWaySprite != null)
		{
			// Centred horizontally and placed a third of the way down, shifted by the same offset
			// as the curve indicator. The sprite is drawn at 60% opacity and stays hidden until
			// EnableWrongWaySign.
			float posX = (CEngine.GetScreenWidth() - mWrongWaySprite.GetTextureWidth()) / 2;
			float posY = (CEngine.GetScreenHeight()- mWrongWaySprite.GetTextureHeight()) / 3;
			mWrongWaySprite.SetPosition (posX, posY + curveSignOffsY, 0);
			mWrongWaySprite.SetColor (new TColor(1,1,1,0.6f));
			mWrongWaySprite.Enable (false);
		}
		
		CWindow window = CWindowManager.GetChildWindow(windowName, "Minimap");
		if(window != null)
		{
			window.SetBackground(minimapName);
		}
	}
	
	public void Release()
	{
		if (mCurveIndicator != null)
		{
			mCurveIndicator.Release();
		}

		if (mWrongWaySprite != null)
		{
			CScene scene = CEngine.GetScene((int)ESceneId.SCREEN);
			// The sprite is passed by ref to DestroySprite.
			scene.DestroySprite(ref mWrongWaySprite);
		}
	}
	
	public void SetCurrentLap(int lap)
	{
		// Repeats and laps above the total are ignored. For lap 3 of 12: index 6 becomes '3',
		// index 7 becomes '/', numberStart becomes 8, "12" fills indices 8 and 9, and the length
		// becomes 10, giving " LAP  3/12".
		if(lap != mCurrentLap && lap <= mNumLaps)
		{
			int digitPos = 6;
			int numberStart = 7;
			
			// A previous call may have shortened the builder, so it is restored to 11 characters
			// before indexing.
			mLapString.Length = 11;
			
			if(lap < 10)
			{
				mLapString[digitPos] = (char)('0'+lap);
				mLapString[digitPos+1] = '/';
				numberStart++;
			}
			else
			{
				mLapString[digitPos] = (char)('0'+ (lap/10));
				mLapString[digitPos+1] = (char)('0'+ (lap%10));
				mLapString[digitPos+2] = '/';
				numberStart+=2;
			}
			
			if(mNumLaps < 10)
			{
				mLapString[numberStart] = (char)('0'+ mNumLaps);
				numberStart++;
			}
			else
			{
				mLapString[numberStart] = (char)('0'+ (mNumLaps/10));
				mLapString[numberStart+1] = (char)('0'+ (mNumLaps%10));
				numberStart+=2;
			}
			
			mLapString.Length = numberStart;
			if (mLapLabel != null)
			{
				mLapLabel.ChangeText(mLapString.ToString());
			}
			
			mCurrentLap = lap;
			// The delay is cleared from lap 2 on, which holds the last lap's time on screen before
			// the running time resumes.
			if(lap > 1)
			{
				mTimeUpdateDelay.Clear();
			}
		}
	}
	
	public void SetCurrentPos(int pos)
	{
		if(pos != mCurrentPos)
		{		
			// Only single-digit values map to digit characters here.
			mPosString[6] = (char)('0'+ pos);
			mPosString[8] = (char)('0'+ mNumDrivers);
			if (mPosLabel != null)
			{
				mPosLabel.ChangeText(mPosString.ToString());
			}
			
			mCurrentPos = pos;
		}
	}
	
	public void SetCurrentTime(TTime time, TTime elapsed)
	{
		// The formatted time overwrites the builder from index 7, just after " TIME  ".
		time.GetAsStopWatch(mTimeString, 7);
		mTimeUpdateDelay += elapsed;
		if (mTimeLabel != null && mTimeUpdateDelay.ToMilliseconds() > 4000)
		{
			mTimeLabel.ChangeText(mTimeString.ToString());
		}
	}
	
	public void SetBestTime(TTime time)
	{
		time.GetAsStopWatch(mBestTimeString, 7);
		if (mBestTimeLabel != null)
		{
			mBestTimeLabel.ChangeText(mBestTimeString.ToString());
		}
	}
	
	public void SetGear(int gear)
	{
		if(gear != mGear)
		{
			mGear = gear;
			// Zero or a negative gear shows 'R'.
			if(gear > 0)
			{
				mGearString[0] = (char)('0'+ gear);
			}
			else
			{
				mGearString[0] = 'R';
			}
			
			if (mGearLabel != null)
			{
				mGearLabel.ChangeText(mGearString.ToString());
			}
		}
	}
	
	public void SetSpeed(int speed)
	{
		if(speed != mSpeed)
		{
			mSpeed = CMathUtils.Clamp(speed, 0, 900);
			
			// Hundreds, tens and units digits; for example, 245 gives '2', '4', '5'.
			mSpeedString[0] = (char)('0'+ (speed / 100));
			mSpeedString[1] = (char)('0'+ ((speed / 10) % 10));
			mSpeedString[2] = (char)('0'+ (speed % 10));
			
			if(mSpeedLabel != null)
			{
				mSpeedLabel.ChangeText(mSpeedString.ToString());
			}
		}
	}
	
	public void SetRpm(float rpm)
	{
		if(mRevoMeter != null)
		{
			// The rpm value is passed unchanged as the bar's fill.
			mRevoMeter.SetPercentComplete(rpm);
		}
	}

	public void Update(TTime elapsed, float sectorDistance, float sectorLength, int nextsectionIndex, CTrackGuide.ESectionType nextSectionType)
	{
		if(mCurveIndicator != null)
		{
			// Forwards track progress to the curve indicator each frame.
			mCurveIndicator.Update (elapsed, sectorDistance, sectorLength, nextsectionIndex, nextSectionType);
		}
	}

	public void EnableWrongWaySign(bool enable)
	{
		if (mWrongWaySprite != null)
		{
			mWrongWaySprite.Enable(enable);
		}
	}

	public void RefreshSpeedFormat()
	{
		if(mSpeedFormatLabel != null)
		{
			// Re-reads the unit text from COptionsMenu, for use when the speed format setting
			// changes.
			mSpeedFormatLabel.ChangeText(COptionsMenu.GetSpeedFormat());
		}
	}
}
