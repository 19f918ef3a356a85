/*
 * Loads colour records from an XML file into a dictionary keyed by each node's Key attribute,
 * storing its RGB attribute as a colour. Read names the element to load, and GetColor returns the
 * stored colour for a key.
 */
using Framework;

//-----------------------------------------------------------------------------
// CColorDatabase
//-----------------------------------------------------------------------------
public class CColorDatabase : CXmlFile
{
    // Structures
    public struct TRecord
    {
        public TColor mColor;
    }

    CDictionary<string, TRecord> mDB;

    public CColorDatabase(string fileName)
        : base(fileName)
    {
        mDB = new CDictionary<string, TRecord>();
    }

    public void Read()
    {
        base.Read("Color");
    }

    protected override void OnReadNode()
    {
        TRecord rec = new TRecord();

        string key = GetStringAttrib("Key");
        rec.mColor = GetColorAttrib("RGB");

        mDB.Add(key, rec);
    }

    public TColor GetColor(string key)
    {
        TRecord rec;
        mDB.Get(key, out rec);
        return rec.mColor;
    }
}
