using Framework;

/**
 * Database for drivers
 */
public class CDriverDatabase : CXmlFile
{
	/** A driver record */
	public struct TRecord
	{
		/** Return true if the record is valid */
		public bool IsValid()
		{
			// Name and car must both have been read for the record to count as valid.
			return mName != null &&
				mCar != null;
		}

		/** Driver name */
		public string mName;
		/** Category */
		public int mCategory;
		/** The name of the car */
		public string mCar;
		/** The color of the car */
		public int mColor;
		/** The skill level (0 to 1) */
		public float mSkill;
	}

	CDictionary<string, TRecord> mDB;

	/**
	 * Constructor
	 */
	public CDriverDatabase(string fileName)
		: base(fileName)
	{
		mDB = new CDictionary<string, TRecord>();
	}

	/**
	 * Read data
	 */
	public void Read()
	{
		Read("Driver");
	}

	/**
	 * Read callback
	 */
	override protected void OnReadNode()
	{
		TRecord record = new TRecord();

		string name = GetStringAttrib("Name");
		record.mName = name;
		record.mCategory = GetIntAttrib("Category");
		record.mCar = GetStringAttrib("Car");
		record.mColor = GetIntAttrib("Color");
		record.mSkill = GetFloatAttrib("Skill");

		// Records are keyed by name, so each driver name must be unique.
		mDB.Add(name, record);
	}

	/**
	 * Get a record
	 */
	public TRecord GetRecord(string key)
	{
		TRecord record;
		mDB.Get(key, out record);
		return record;
	}

	/**
	 * Get a record by category and index
	 */
	public TRecord GetRecord(int category, int index)
	{
		TRecord record = new TRecord();
		mDB.BeginEnumeration();
		bool found = false;
		int catIndex = 0;

		while (!found && mDB.Enumerate(ref record))
		{
			if (record.mCategory == category)
			{
				if (catIndex == index)
				{
					found = true;
				}
				else
				{
					catIndex++;
				}
			}
		}

		if (!found)
		{
			record = new TRecord();
		}

		return record;
	}

	/**
	 * Get the number of drivers in a category
	 */
	public int GetDriverCount(int category)
	{
		TRecord record = new TRecord();
		mDB.BeginEnumeration();
		int ret = 0;
		int scanIndex = 0;

		while (mDB.Enumerate(ref record))
		{
			if (record.mCategory == category)
			{
				ret++;
			}

			scanIndex++;
		}

		return ret;
	}
}
