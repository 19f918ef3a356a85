using System.IO;
using System.Xml.Serialization;
using Framework;
using Microsoft.Xna.Framework;

/// <summary>
/// Holds the event list, read from XML, and the driver standings for one championship or rally in
/// one car category. Progress is saved per profile, in a file named after the mode and category.
/// </summary>
public class CChampionship : CXmlFile
{
	[System.Serializable]
	public struct TSaveGameData
	{
		public int mEventsCompleted;
		public TDriverInfo[] mDrivers; 
	};

	public enum EMode
	{
		POINTS = 0,
		RALLY
	}

	public struct TDriverInfo
	{
		public string mName;
		public bool mHuman;
		public int mPoints;
		public int mTotalTimeMSec;
		public TDriverInfo(string name, bool human)
		{
			mName = name;
			mHuman = human;
			mPoints = 0;
			mTotalTimeMSec = 0;
		}
	}

	private struct TEvent
	{
		public string mTrack;
		public bool mReverse;
	}

	private CArray<TDriverInfo> mDrivers;
	private CArray<TEvent> mEvents;
	private int mCurrentEvent;
	private EMode mMode;
	private int mCategory;


	/// <summary>
	/// Creates a new Championship from XML file.
	/// If a previous save file is found and its event progress is valid,
	/// it is loaded and championship will continue from that point.
	/// </summary>
	/// <param name="mode">Championship mode, selects the definition xml file</param>
	/// <param name="category">Car category of the championship</param>
	/// <returns>new CChampionship insance</returns>
	public static CChampionship Create(EMode mode, int category)
	{
		string file = mode == EMode.RALLY ? "Content\\rally.xml" : "Content\\championship.xml";
		CChampionship championship = new CChampionship(mode, category, file);
		// Events must be loaded before Init, because Init checks the saved progress against the
		// event count.
		championship.LoadEvents();
		championship.Init(GetSaveFileName(mode, category));
		return championship;
	}

	private static string GetSaveFileName(EMode mode, int category)
	{
		return mode == CChampionship.EMode.RALLY ? "RallyCat" + category + ".sav" : "CampionshipCat" + category + ".sav";
	}

	/// <summary>
	/// Constructor is private. Creation must not be called directly.
	/// </summary>
	/// <param name="eventsFileName">File to load</param>
	private CChampionship(EMode mode, int category, string eventsFileName)
		: base (eventsFileName)
	{
		mMode = mode;
		mEvents = new CArray<TEvent>();
		mCategory = category;
	}

	private void Init(string saveFileName)
	{
		TSaveGameData savedProgress = new TSaveGameData();
		bool saveGameExists = LoadProgress(saveFileName, ref savedProgress);
		if (saveGameExists)
		{
			// A save whose completed count has reached or passed the event count is treated as a
			// finished championship, and a new one starts.
			if (savedProgress.mEventsCompleted < mEvents.Size())
			{
				mCurrentEvent = savedProgress.mEventsCompleted;
				// Driver standings come from the save, so drivers added to the database since then
				// do not appear until the next Reset.
				mDrivers = new CArray<TDriverInfo>(savedProgress.mDrivers);
			}
			else
			{
				Reset();
			}
		}
		else
		{
			Reset();
		}
	}

	public void	Reset()
	{
		mCurrentEvent = 0;
		mDrivers = new CArray<TDriverInfo>();

		// Used when no profile is available.
		string humanDriver = "(Unknown)";
		if (CProfileManager.Global().CanGetProfile())
		{
			humanDriver = CProfileManager.Global().GetProfile().GetPlayerName();
		}
		// The human driver is added first, then every bot of the category.
		AddDriver(humanDriver, true);
		AddBotDrivers(mCategory);
	}

	/// <summary>
	/// Add a new driver to championship
	/// </summary>
	/// <param name="name">Name of new driver</param>
	/// <param name="human">Is driver human or not</param>
	private void AddDriver(string name, bool human)
	{
		mDrivers.Add(new TDriverInfo(name, human));
	}

	/// <summary>
	/// Add bot drivers.
	/// Special handling because bot names are defined in db, not championship file.
	/// </summary>
	/// <param name="category">Drivers are bots of the specified category.</param>
	private void AddBotDrivers(int category)
	{
		int botDriverCount = CDatabaseManager.GetDriverDB().GetDriverCount(category);
		for (int i = 0; i < botDriverCount; i++)
		{
			CDriverDatabase.TRecord record= CDatabaseManager.GetDriverDB().GetRecord(category, i);
			AddDriver(record.mName, false);
		}
	}

	/// <summary>
	/// Get the number of drivers in championship
	/// </summary>
	/// <returns>Number of drivers</returns>
	public int GetNumDrivers()
	{
		return mDrivers.Size();
	}

	public EMode GetMode()
	{
		return mMode;
	}

	/// <summary>
	/// Get current event index
	/// </summary>
	/// <returns>Current event index in championship events list</returns>
	public int GetCurrentEvent()
	{
		return mCurrentEvent;
	}

	/// <summary>
	/// Get total number of events in championship
	/// </summary>
	/// <returns>Number of events in championship</returns>
	public int GetTotalEvents()
	{
		return mEvents.Size();
	}

	/// <summary>
	/// Sort championship driver based on the number of points earned
	/// </summary>
	public void SortByPoints()
	{
		// After sorting, driver indexes are positions, which GetHumanDriverPos relies on.
		mDrivers.Sort(CompareDriverPoints);
	}

	/// <summary>
	/// Comparison function used when sorting championship drivers by points
	/// </summary>
	/// <param name="driver1">Driver1 info</param>
	/// <param name="driver2">Driver2 info</param>
	/// <returns>Negative value if driver1 has more points than driver 2, positive if driver2 has more points</returns>
	private static int CompareDriverPoints(TDriverInfo driver1, TDriverInfo driver2)
	{
		//by points descending
		return (driver2.mPoints - driver1.mPoints);
	}

	/// <summary>
	/// Sort championship driver based on the total race time
	/// </summary>
	public void SortByTime()
	{
		mDrivers.Sort(CompareDriverTime);
	}

	/// <summary>
	/// Comparison function used when sorting championship drivers by total race time
	/// </summary>
	/// <param name="driver1">Driver1 info</param>
	/// <param name="driver2">Driver2 info</param>
	/// <returns>Negative value if driver1 race time is less than driver 2, positive if driver2 race time is less than driver1</returns>
	private static int CompareDriverTime(TDriverInfo driver1, TDriverInfo driver2)
	{
		//by time ascending
		return (driver1.mTotalTimeMSec - driver2.mTotalTimeMSec);
	}

	/// <summary>
	/// Get driver name for a given index
	/// </summary>
	/// <param name="index">Position index</param>
	/// <returns>Driver name at the specified position.</returns>
	public string GetDriverName(int index)
	{
		return mDrivers.Get(index).mName;
	}

	/// <summary>
	/// Get driver points for a given index
	/// </summary>
	/// <param name="index">Driver list index</param>
	/// <returns>Driver points</returns>
	public int GetDriverPoints(int index)
	{
		return mDrivers.Get(index).mPoints;
	}

	/// <summary>
	/// Get driver total time for a given index
	/// </summary>
	/// <param name="index">Driver list index</param>
	/// <returns>Driver time</returns>
	public TTime GetDriverTime(int index)
	{
		return new TTime(mDrivers.Get(index).mTotalTimeMSec);
	}

	/// <summary>
	/// Return true if driver at the specified index is human
	/// </summary>
	/// <param name="index">Driver index</param>
	/// <returns>true or false</returns>
	public bool IsDriverHuman(int index)
	{
		return mDrivers.Get(index).mHuman;
	}

	/// <summary>
	/// Get driver name from position index in the driver list
	/// </summary>
	/// <param name="index">Driver list index</param>
	/// <param name="human">Get human or bot for the specified positioin index</param>
	/// <returns>Name of a human or bot driver at the specified index. null if not found.</returns>
	public string GetDriverName(int index, bool human)
	{
		string retVal = null;
		// Counts only drivers whose mHuman flag matches. For example, index 1 with human false
		// returns the second bot in list order.
		for (int i = 0; (i < mDrivers.Size()) && (retVal == null); i++)
		{
			TDriverInfo info = mDrivers.Get(i);
			if (info.mHuman == human)
			{
				if (index == 0)
				{
					retVal = info.mName;
				}
				else
				{
					index--;
				}
			}
		}
		return retVal;
	}

	private int FindDriver(string name)
	{
		int retVal = -1;
		// Returns the first match, so two drivers with the same name would both be credited to the
		// earlier entry.
		for (int i = 0; (i < mDrivers.Size()) && (retVal < 0); i++)
		{
			if (mDrivers.Get(i).mName == name)
			{
				retVal = i;
			}
		}
		return retVal;
	}

	/// <summary>
	/// Get current human driver position (n in n/m)
	/// </summary>
	/// <returns>Human driver position</returns>
	public int GetHumanDriverPos()
	{
		// Returns 0 when there is no human driver. Otherwise it returns the human's 1-based
		// position in the current list order.
		int retVal = 0;
		for (int i = 0; (i < mDrivers.Size()) && (retVal == 0); i++)
		{
			if (mDrivers.Get(i).mHuman)
			{
				retVal = i+1;
			}
		}
		return retVal;
	}

	/// <summary>
	/// Update driver results
	/// Called by race after each event
	/// </summary>
	/// <param name="names">Driver names</param>
	/// <param name="points">Points the driver scored this event</param>
	/// <param name="times">Racing time for this event</param>
	public void UpdateDriverResults(string[] names, int[] points, TTime[] times)
	{
		int humanPoints = 0;
		// The names, points and times arrays are read with the same index and must be at least as
		// long as names. Names with no matching driver are skipped.
		for (int i = 0; i < names.Length; i++)
		{
			int index = FindDriver(names[i]);
			if (index >= 0)
			{
				// TDriverInfo is a struct, so the modified copy must be written back with Set.
				TDriverInfo info = mDrivers.Get(index);
				info.mPoints += points[i];
				info.mTotalTimeMSec += times[i].ToMilliseconds();
				mDrivers.Set(index, info);
				if (info.mHuman)
				{
					// The score sent to the profile is the human's running championship total, not
					// this event's points.
					humanPoints = info.mPoints;
				}
			}
		}
		if (CProfileManager.Global().CanGetProfile())
		{
			if (mMode == EMode.POINTS)
			{
				CProfileManager.Global().GetProfile().UpdateChampionshipScores(mCategory, humanPoints);
			}
			else
			{
				CProfileManager.Global().GetProfile().UpdateRallyScores(mCategory, humanPoints);
			}
		}
	}

	/// <summary>
	/// Load championship events
	/// </summary>
	private void LoadEvents()
	{
		Read("Event");
	}

	protected override void OnReadNode()
	{
		TEvent evnt = new TEvent();
		evnt.mTrack = GetStringAttrib("Track");
		evnt.mReverse = GetBoolAttrib("Reverse", false);
		mEvents.Add(evnt);
	}

	/// <summary>
	/// Get current track name
	/// </summary>
	/// <returns>Current track name</returns>
	public string GetCurrentTrackName()
	{
		return mEvents.Get(mCurrentEvent).mTrack;
	}

	/// <summary>
	/// Get reverse status of current track
	/// </summary>
	/// <returns>Is current track reverse</returns>
	public bool GetCurrentTrackReverse()
	{
		return mEvents.Get(mCurrentEvent).mReverse;
	}

	/// <summary>
	/// Move to next event in championship
	/// </summary>
	/// <returns>Success status</returns>
	public bool MoveToNextEvent()
	{
		// Stays on the last event and returns false there, so mCurrentEvent never goes past the
		// end of the list.
		if (mCurrentEvent < (mEvents.Size() - 1))
		{
			mCurrentEvent++;
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Load progress from file
	/// </summary>
	private bool LoadProgress(string fileName, ref TSaveGameData data)
	{
		bool loaded = false;
		if (CProfileManager.Global().CanGetProfile())
		{
			loaded = CProfileManager.Global().GetProfile().LoadData<TSaveGameData>(fileName, ref data);
		}
		return loaded;
	}

	/// <summary>
	/// Save progress to file
	/// </summary>
	public bool SaveProgress()
	{
		bool saved = false;
		TSaveGameData data = new TSaveGameData();
		// Saves the current event index as the completed count. Init resumes from the same index.
		data.mEventsCompleted = mCurrentEvent;
		data.mDrivers = mDrivers.ToArray();
		if (CProfileManager.Global().CanGetProfile())
		{
			saved = CProfileManager.Global().GetProfile().SaveData<TSaveGameData>(GetSaveFileName(mMode, mCategory), data);
		}
		return saved;
	}
}
