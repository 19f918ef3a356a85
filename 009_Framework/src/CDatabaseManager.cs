/*
 * Holds the program's content databases as static singletons: Init constructs each one from its
 * XML path under Content and reads it immediately, and the getters hand out those same instances.
 */
using Framework.Gfx;
using Microsoft.Xna.Framework.Content;

public static class CDatabaseManager
{
    private static CTrackDatabase mTracks;
    private static CCarDatabase mCars;
    private static CCameraDatabase mCameras;
    private static CDriverDatabase mDrivers;
    private static CPlantDatabase mPlants;
    private static CCategoryDatabase mCategories;
    private static CColorDatabase mColors;
    private static CParticleEmitterDatabase mParticles;

    /// <summary>
    /// Must run before any getter, which otherwise returns null; calling it again rebuilds and
    /// rereads every database. Only the car database receives the ContentManager.
    /// </summary>
    public static void Init(ContentManager content)
    {
        // Databases are read one after another in this order; if a Read throws, the databases
        // after it stay unbuilt.
        mTracks = new CTrackDatabase(@"Content\tracks\tracks.xml");
        mTracks.Read();
        mCars = new CCarDatabase(@"Content\cars\cars.xml", content);
        mCars.Read();
        mCameras = new CCameraDatabase(@"Content\cameras.xml");
        mCameras.Read();
        mDrivers = new CDriverDatabase(@"Content\drivers.xml");
        mDrivers.Read();
        mPlants = new CPlantDatabase(@"Content\plants\plants.xml");
        mPlants.Read();
        mCategories = new CCategoryDatabase(@"Content\categories.xml");
        mCategories.Read();
        mColors = new CColorDatabase(@"Content\colors.xml");
        mColors.Read();
        mParticles = new CParticleEmitterDatabase(@"Content\particles.xml");
        mParticles.Read();
    }

    public static CTrackDatabase GetTrackDB()
    {
        return mTracks;
    }

    public static CCarDatabase GetCarDB()
    {
        return mCars;
    }

    public static CCameraDatabase GetCameraDB()
    {
        return mCameras;
    }

    public static CDriverDatabase GetDriverDB()
    {
        return mDrivers;
    }

    public static CPlantDatabase GetPlantDB()
    {
        return mPlants;
    }

    public static CCategoryDatabase GetCategoryDB()
    {
        return mCategories;
    }

    public static CColorDatabase GetColorDB()
    {
        return mColors;
    }

    public static CParticleEmitterDatabase GetParticleEmitterDB()
    {
        return mParticles;
    }
};
