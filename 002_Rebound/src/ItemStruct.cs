using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;

namespace Rebound
{
    /// <summary>
    /// The things ScenarioManager.ThrowItem can throw in training.
    /// </summary>
    enum ItemType
    {
        BALL,
        TYRE,
        BOX,
        AGENT
    }

    /// <summary>
    /// One thrown item: its body and geom in the simulator (none for the AGENT, whose ragdoll
    /// Items holds).
    /// </summary>
    struct ItemStruct
    {
        public Body body;
        public Geom geom;
        public ItemType type;
    }
}
