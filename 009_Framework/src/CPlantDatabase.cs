/*
 * Loads plant definitions from the "Plant" nodes of an XML file into a dictionary keyed by each
 * node's Name, with model, billboard, LOD, spacing and placement values per entry. Read must be
 * called after construction to fill it, and GetRecord then returns the entry for a name.
 */
using Framework;

public class CPlantDatabase : CXmlFile
{
  public struct TRecord
  {
    public string mModel;
    public string mBillboardName;
    public float mBillboardSizeX;
    public float mBillboardSizeY;
    public float mLODDistance;
    public float mSpacing;
    public float mDisplacementRadius;
    public float mHeightOffset;
    public bool mMultipleInstances;
    public float mAmbient;

    public bool IsValid()
    {
      // A record counts as valid if it has a model or a billboard, so a default record with both
      // null is invalid.
      return mModel != null || mBillboardName != null;
    }
  }

  private CDictionary<string, TRecord> mDB;

  public CPlantDatabase(string fileName) : base(fileName)
  {
    mDB = new CDictionary<string, TRecord>();
  }

  public void Read() { base.Read("Plant"); }

  protected override void OnReadNode()
  {
    TRecord rec = new TRecord();

    string name = GetStringAttrib("Name");
    rec.mModel = GetStringAttrib("Model");
    rec.mBillboardName = GetStringAttrib("BillboardName");
    rec.mBillboardSizeX = GetFloatAttrib("BillboardSizeX");
    rec.mBillboardSizeY = GetFloatAttrib("BillboardSizeY");
    rec.mLODDistance = GetFloatAttrib("LODDistance");
    rec.mSpacing = GetFloatAttrib("Spacing");
    rec.mDisplacementRadius = GetFloatAttrib("DisplacementRadius");
    rec.mHeightOffset = GetFloatAttrib("HeightOffset");
    // Unlike the other attributes, this one is read with true as an extra argument.
    rec.mMultipleInstances = GetBoolAttrib("MultipleInstances", true);
    rec.mAmbient = GetFloatAttrib("Ambient");

    mDB.Add(name, rec);
  }
  
  public TRecord GetRecord(string key)
  {
    TRecord result;
    // Whatever Get writes to result is returned; callers can test the record with IsValid.
    mDB.Get(key, out result);
    return result;
  }
}
