/*
 * Loads vehicle categories from an XML file, each with a display name and a list of car names,
 * keyed by the node's Key attribute. Read asks the base reader for "Category" nodes, and
 * OnReadNode stores one TRecord per node. GetRecord and GetAvailableCars look entries up by that
 * key, so Read must come first.
 */
using Framework;

//-----------------------------------------------------------------------------
// CCategoryDatabase
//-----------------------------------------------------------------------------
public class CCategoryDatabase : CXmlFile
{
	//-------------------------------------------------------------------------
	// Record struct.
	//-------------------------------------------------------------------------
	public struct TRecord
	{
		public string mName;
		public string[] mCars;
    }

	//-------------------------------------------------------------------------
	// Members
	//-------------------------------------------------------------------------
	private CDictionary<string, TRecord> mDB;
	
	//-------------------------------------------------------------------------
	public CCategoryDatabase(string fileName)
		: base(fileName)
	{
		mDB = new CDictionary<string, TRecord>();
	}

	//-------------------------------------------------------------------------
	public void Read()
	{
		Read("Category");
    }

	//-------------------------------------------------------------------------
	protected override void OnReadNode()
	{
		TRecord record = new TRecord();

		// The lookup key comes from Key, which is separate from the Name shown for the category.
		string key = GetStringAttrib("Key");
		record.mName = GetStringAttrib("Name");
		record.mCars = GetStringListAttrib("Cars");

		mDB.Add(key, record);
    }

	//-------------------------------------------------------------------------
	public TRecord GetRecord(string key)
	{
		TRecord record;
		mDB.Get(key, out record);
		return record;
    }

	//-------------------------------------------------------------------------
	public CArray<string> GetAvailableCars(string categoryKey)
	{
		// A new CArray is built on every call, so callers can add to it or remove from it without
		// altering the stored mCars array.
		CArray<string> vehicles = new CArray<string>();

		TRecord record = GetRecord(categoryKey);
		vehicles.AddMultiple(record.mCars);

		return vehicles;
	}
}
