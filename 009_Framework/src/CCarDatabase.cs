/*
 * Loads car definitions from an XML file into a dictionary of TRecord values, keyed by each car's
 * Name attribute. Callers can then fetch a record by key, or preload car assets a step at a time.
 * The inherited reader calls the OnReadNode override, and each call adds one record. Preloading
 * uses two calls: BeginPreLoad restarts the dictionary enumeration, then PreLoadComplete is
 * polled, loading one car's assets per call through the ContentManager passed to the constructor.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Framework;
using Framework.Gfx;
using Framework.Input;
using Framework.Phys;

public class CCarDatabase : CXmlFile
{
	/// <summary>
	/// Per-car settings copied straight from XML attributes: asset names for the model, normal map,
	/// sounds and driver, plus dimensions and driving tuning values; OnReadNode neither checks nor
	/// scales any of them.
	/// </summary>
	public struct TRecord
	{
		public string mModelName;
		public string mNormalMap;
		public bool mFlipNormalMapAxis;
		public float mWidth;
		public float mHeight;
		public float mLength;
		public float mPivotOffset;
		public float mLinearDrag;
		public float mAngularDrag;
		public int mMaxSteeringAngle;
		public float mSteeringSensitivity;
		public float mEngineForce;
		public float mBrakeForce;
		public float mWheelAxisDist;
		public float mWheelRadius;
		public float mGrip;
		public float mDrift;
		public string mSkidSound;
		public string mCrashWallSound;
		public string mCrashCarSound;
		public string mGear1Sound;
		public string mGear2Sound;
		public string mGear3Sound;
		public string mGear4Sound;
		public string mGear5Sound;
		public string mShiftSound;
		public string mDriverModel;
		public bool mAvailableInDemo;
	}

	public CCarDatabase (string fileName, ContentManager content)
		: base (fileName)
	{
		mDB = new CDictionary<string, TRecord> ();
		mContent = content;
	}

	public void Read ()
	{
		Read ("Car");
	}

	/// <summary>
	/// Fills every field of a fresh record from the current node's attributes; Name becomes the
	/// dictionary key rather than a field.
	/// </summary>
	protected override void OnReadNode ()
	{
		TRecord rec = new TRecord ();

		string key = GetStringAttrib ("Name");

		rec.mModelName = GetStringAttrib ("ModelName");
		rec.mNormalMap = GetStringAttrib ("NormalMap");
		// Only the two bool attributes are read with a second argument: false here and true for
		// AvailableInDemo.
		rec.mFlipNormalMapAxis = GetBoolAttrib ("FlipNormalMapAxis", false);
		rec.mWidth = GetFloatAttrib ("Width");
		rec.mHeight = GetFloatAttrib ("Height");
		rec.mLength = GetFloatAttrib ("Length");
		rec.mPivotOffset = GetFloatAttrib ("PivotOffset");
		rec.mLinearDrag = GetFloatAttrib ("LinearDrag");
		rec.mAngularDrag = GetFloatAttrib ("AngularDrag");
		rec.mMaxSteeringAngle = GetIntAttrib ("MaxSteeringAngle");
		rec.mSteeringSensitivity = GetFloatAttrib ("SteeringSensitivity");
		rec.mEngineForce = GetFloatAttrib ("EngineForce");
		rec.mBrakeForce = GetFloatAttrib ("BrakeForce");
		rec.mWheelAxisDist = GetFloatAttrib ("WheelAxisDist");
		rec.mWheelRadius = GetFloatAttrib ("WheelRadius");
		rec.mGrip = GetFloatAttrib ("Grip");
		rec.mDrift = GetFloatAttrib ("Drift");
		rec.mSkidSound = GetStringAttrib ("SkidSound");
		rec.mCrashCarSound = GetStringAttrib ("CrashCarSound");
		rec.mCrashWallSound = GetStringAttrib ("CrashWallSound");
		rec.mGear1Sound = GetStringAttrib ("Gear1Sound");
		rec.mGear2Sound = GetStringAttrib ("Gear2Sound");
		rec.mGear3Sound = GetStringAttrib ("Gear3Sound");
		rec.mGear4Sound = GetStringAttrib ("Gear4Sound");
		rec.mGear5Sound = GetStringAttrib ("Gear5Sound");
		rec.mShiftSound = GetStringAttrib ("ShiftSound");
		rec.mDriverModel = GetStringAttrib ("DriverModel");
		rec.mAvailableInDemo = GetBoolAttrib ("AvailableInDemo", true);

		mDB.Add (key, rec);
	}

	public TRecord GetRecord (string key)
	{
		// Looks the key up in the dictionary filled by Read; since TRecord is a struct, the caller
		// gets a copy.
		TRecord rec; mDB.Get (key, out rec); return rec;
	}

	public void BeginPreLoad ()
	{
		mDB.BeginEnumeration ();
	}

	/// <summary>
	/// Call BeginPreLoad first. Each call that gets a record loads its model and returns false, and
	/// the call after the last record returns true; with three cars, three calls return false and
	/// the fourth returns true.
	/// </summary>
	public bool PreLoadComplete ()
	{
		bool done = true;
		TRecord record = new TRecord ();
		if (mDB.Enumerate (ref record)) {
			mContent.Load<Model> (record.mModelName);
			// A car with an empty or missing NormalMap skips the texture load; the model is loaded
			// for every record.
			if (!string.IsNullOrEmpty (record.mNormalMap))
				mContent.Load<Texture2D> (record.mNormalMap);
			done = false;
		}

		return done;
	}

	//------------------------------------------------------------------

	CDictionary<string, TRecord> mDB;
	ContentManager mContent;
}
