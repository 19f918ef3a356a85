/*
 * Loads per-track settings from an XML file into a dictionary keyed by each track's Name
 * attribute. Read passes the element name "Track" to the inherited reader, and OnReadNode turns
 * one node's attributes into one TRecord. Callers then fetch records by name or list the names,
 * optionally with demo-available tracks first.
 */
using System;
using Framework;

public class CTrackDatabase : CXmlFile
{
    /// <summary>
    /// One track's road, wall, terrain, fog, water, sky and menu image settings, copied straight
    /// from the attributes of a single node; being a struct, every record handed out is a copy.
    /// </summary>
    public struct TRecord
    {
        public string mSplineFileName;
        public float mRoadWidth;
        public float mRoadHeightOffset;
        public float mRoadSegmentLength;
        public string mRoadDiffuseTexture;
        public string mRoadNormalTexture;
        public string mRoadShader;
        public float mRoadShininess;
        public float mRoadSpecular;

        public float mCheckPointDistance;

        public float mRoadWallDistance;
        public float mRoadWallWidth;
        public float mRoadWallLength;

        public string mTerrainHeightmap;
        public string mTerrainLightmap;
        public string mTerrainBlendmap;
        public float mTerrainLengthX;
        public float mTerrainLengthZ;
        public float mTerrainMaxHeight;
        public string mTerrainTexture0;
        public string mTerrainTexture1;
        public string mTerrainTexture2;
        public string mTerrainTexture3;
        public float mTerrainTextureRepeat;
        public float mTerrainDetailRepeat;
        public int mTerrainQuality;
        public string mTerrainShader;
        public float mTerrainShininess;
        public float mTerrainSpecular;

        public TColor mFogColor;
        public bool mFogEnabled;
        public float mFogDistance;

        public float mWaterHeight;
        public string mWaterMask;

        public string mSkyTexture;
        public TColor mSkyColor;

        public string mPreviewImage;
        public string mMinimap;

        // flags if track is available in the demo or not
        public bool mAvailableInDemo;
    }

    public CTrackDatabase(string fileName)
        : base(fileName)
    {
        // Starts empty; records only appear once Read has run.
        mDB = new CDictionary<string, TRecord>();
    }

    public void Read()
    {
        Read("Track");
    }

    protected override void OnReadNode()
    {
        TRecord record = new TRecord();
        // The Name attribute becomes the dictionary key used by GetRecord and returned by
        // GetTrackNames; it is not stored inside the record itself.
        string name = GetStringAttrib("Name");

        record.mSplineFileName = GetStringAttrib("SplineFile");
        record.mRoadWidth = GetFloatAttrib("RoadWidth");
        record.mRoadHeightOffset = GetFloatAttrib("RoadHeightOffset");
        record.mRoadSegmentLength = GetFloatAttrib("RoadSegmentLength");
        record.mRoadDiffuseTexture = GetStringAttrib("RoadDiffuseTexture");
        record.mRoadNormalTexture = GetStringAttrib("RoadNormalTexture");
        record.mRoadShader = GetStringAttrib("RoadShader");
        record.mRoadShininess = GetFloatAttrib("RoadShininess");
        record.mRoadSpecular = GetFloatAttrib("RoadSpecular");

        record.mCheckPointDistance = GetFloatAttrib("CheckPointDistance");

        record.mRoadWallDistance = GetFloatAttrib("RoadWallDistance");
        record.mRoadWallWidth = GetFloatAttrib("RoadWallWidth");
        record.mRoadWallLength = GetFloatAttrib("RoadWallLength");

        record.mTerrainHeightmap = GetStringAttrib("TerrainHeightmap");
        record.mTerrainLightmap = GetStringAttrib("TerrainLightmap");
        record.mTerrainBlendmap = GetStringAttrib("TerrainBlendmap");
        record.mTerrainLengthX = GetFloatAttrib("TerrainLengthX");
        record.mTerrainLengthZ = GetFloatAttrib("TerrainLengthZ");
        record.mTerrainMaxHeight = GetFloatAttrib("TerrainMaxHeight");
        record.mTerrainTexture0 = GetStringAttrib("TerrainTexture0");
        record.mTerrainTexture1 = GetStringAttrib("TerrainTexture1");
        record.mTerrainTexture2 = GetStringAttrib("TerrainTexture2");
        record.mTerrainTexture3 = GetStringAttrib("TerrainTexture3");
        record.mTerrainTextureRepeat = GetFloatAttrib("TerrainTextureRepeat");
        record.mTerrainDetailRepeat = GetFloatAttrib("TerrainDetailRepeat");
        record.mTerrainQuality = GetIntAttrib("TerrainQuality");
        record.mTerrainShader = GetStringAttrib("TerrainShader");
        record.mTerrainShininess = GetFloatAttrib("TerrainShininess");
        record.mTerrainSpecular = GetFloatAttrib("TerrainSpecular");

        record.mFogColor = GetColorAttrib("FogColor");
        // The second argument is false here but true for AvailableInDemo at the end, so the two
        // flags are read with opposite fallbacks when their attribute is left out of a node.
        record.mFogEnabled = GetBoolAttrib("FogEnabled", false);
        record.mFogDistance = GetFloatAttrib("FogDistance");

        record.mWaterHeight = GetFloatAttrib("WaterHeight");
        record.mWaterMask = GetStringAttrib("WaterMask");
        record.mSkyTexture = GetStringAttrib("SkyTexture");
        record.mSkyColor = GetColorAttrib("SkyColor");

        record.mPreviewImage = GetStringAttrib("PreviewImage");
        record.mMinimap = GetStringAttrib("Minimap");

        record.mAvailableInDemo = GetBoolAttrib("AvailableInDemo", true);

        mDB.Add(name, record);
    }

    public TRecord GetRecord(string key)
    {
        TRecord rec = new TRecord();
        // The out parameter overwrites rec, so what comes back for an unknown key is whatever
        // CDictionary.Get assigns; the struct is returned by value, so edits by the caller never
        // reach the stored record.
        mDB.Get(key, out rec);
        return rec;
    }

    public CArray<string> GetTrackNames(bool sortByAvailability)
    {
        // Without sorting, names come back in whatever order GetKeys yields.
        CArray<string> trackNames = mDB.GetKeys();

        // Example: Alps (not in demo), Coast and Bay (both in demo) sort to Bay, Coast, Alps,
        // because availability outranks the alphabet and names only order tracks within each
        // group.
        if (sortByAvailability)
            trackNames.Sort(CompareTracks);

        return trackNames;
    }

    /// <summary>
    /// Comparison delegate for Sort, where a negative result puts track1 first; each call does two
    /// dictionary lookups, so a sort pays two lookups per comparison.
    /// </summary>
    private int CompareTracks(string track1, string track2)
    {
        CTrackDatabase.TRecord rec1 = this.GetRecord(track1);
        CTrackDatabase.TRecord rec2 = this.GetRecord(track2);

        if (rec1.mAvailableInDemo && !rec2.mAvailableInDemo)
            return -1;
        if (rec2.mAvailableInDemo && !rec1.mAvailableInDemo)
            return 1;

        // Ties on availability fall back to string.Compare, which orders by the current culture.
        return string.Compare(track1, track2);
    }

    /// <summary>
    /// Holds every record read, keyed by track name.
    /// </summary>
    CDictionary<string, TRecord> mDB;
}
