/*
 * Loads named camera setups from an XML file into a dictionary and returns them by name. The
 * constructor prepares an empty table, and Read asks the base reader for "Camera" nodes.
 * OnReadNode turns the current node's attributes into a TRecord and stores it under its Name
 * attribute. Read must run before GetRecord can find anything.
 */
using Framework;

//-----------------------------------------------------------------------------
// CCameraDatabase
//-----------------------------------------------------------------------------
public class CCameraDatabase : CXmlFile
{
	//-------------------------------------------------------------------------
	// Record structure.
	//-------------------------------------------------------------------------
	public struct TRecord
	{
		public bool mSwing;
		public float mDistance;
		public float mHeight;
		public float mNearPlane;
		public float mFarPlane;
		public float mFov;
    }

	//-------------------------------------------------------------------------
	// Members
	//-------------------------------------------------------------------------
	private CDictionary<string, TRecord> mDB;
	
	//-------------------------------------------------------------------------
	public CCameraDatabase(string fileName)
		: base(fileName)
	{
		mDB = new CDictionary<string, TRecord>();
    }

	//-------------------------------------------------------------------------
	public void Read()
	{
		Read("Camera");
    }

	//-------------------------------------------------------------------------
	protected override void OnReadNode()
	{
		TRecord record = new TRecord();

		string name = GetStringAttrib("Name");
		// Swing falls back to false when the attribute is absent, while the float attributes are
		// read without an explicit fallback.
		record.mSwing = GetBoolAttrib("Swing", false);
		record.mDistance = GetFloatAttrib("Distance");
		record.mHeight = GetFloatAttrib("Height");
		record.mNearPlane = GetFloatAttrib("NearPlane");
		record.mFarPlane = GetFloatAttrib("FarPlane");
		record.mFov = GetFloatAttrib("FOV");

		mDB.Add(name, record);
    }

	//-------------------------------------------------------------------------
	public TRecord GetRecord(string key)
	{
		TRecord record;
		mDB.Get(key, out record);
		// TRecord is a struct, so the caller gets a copy, and changing it does not alter the
		// stored entry.
		return record;
    }
}
