using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;

namespace The7Strains
{
    /// <summary>
    /// A Farseer object that contains both a geom and a body
    /// </summary>
    public class PhysicalObject
    {
        public Geom Geometry;
        public Body Body;
        
        public bool IsInitialized;

        public PhysicalObject()
        {
            // The two objects are created empty and are not added to any physics simulator here.
            Geometry = new Geom();
            Body = new Body();
        }
    }
}
