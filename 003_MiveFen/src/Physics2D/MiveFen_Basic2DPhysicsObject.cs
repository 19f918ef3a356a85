using Microsoft.Xna.Framework;

using MiveFen.GameObjects;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;

namespace MiveFen_Physics2D
{
    /// <summary>
    /// The shape a physics object is built as. The game's level files and scenes also name bodies
    /// by how they move: Static objects get no body at all (as None), Dynamic ones are circles,
    /// Kinematic and Gear ones are rectangles.
    /// </summary>
    public enum BodyType
    {
        None, Rectangle, Circle, Ellipse, Custom,
        Static = None, Kinematic = Rectangle, Dynamic = Circle, Gear = Rectangle
    }

    /// <summary>
    /// Collision groups: geoms of one group do not collide with each other.
    /// </summary>
    public static class CollisionType
    {
        public const int Beacon = 101;
    }

    /// <summary>
    /// A 2D node carried by a Farseer body: each frame the node takes the body's position and
    /// rotation. The body and its geom leave the simulator when the node is removed.
    /// </summary>
    public class MiveFen_Basic2DPhysicsObject : MiveFen_2D_Object
    {
        private PhysicsSimulator m_physics;
        private Body m_body;
        private Geom m_geomatry;

        public PhysicsSimulator Physics
        {
            get { return m_physics; }
            set { m_physics = value; }
        }

        public Body Body
        {
            get { return m_body; }
            set { m_body = value; }
        }

        public Geom Geomatry
        {
            get { return m_geomatry; }
            set { m_geomatry = value; }
        }

        /// <summary>
        /// Overridden by objects that build their own shape.
        /// </summary>
        public virtual void InitAsCustomShape(PhysicsSimulator physics)
        {
            m_physics = physics;
        }

        public virtual void InitAsRectangle(PhysicsSimulator physics, float width, float height, float mass)
        {
            m_physics = physics;
            m_body = BodyFactory.Instance.CreateRectangleBody(physics, width, height, mass);
            m_geomatry = GeomFactory.Instance.CreateRectangleGeom(physics, m_body, width, height);
            PlaceBody();
        }

        public virtual void InitAsCircle(PhysicsSimulator physics, float radius, float mass, int edgeCount)
        {
            m_physics = physics;
            m_body = BodyFactory.Instance.CreateCircleBody(physics, radius, mass);
            m_geomatry = GeomFactory.Instance.CreateCircleGeom(physics, m_body, radius, edgeCount);
            PlaceBody();
        }

        public virtual void InitAsEllipse(PhysicsSimulator physics, float xRadius, float yRadius, float mass, int edgeCount)
        {
            m_physics = physics;
            m_body = BodyFactory.Instance.CreateEllipseBody(physics, xRadius, yRadius, mass);
            m_geomatry = GeomFactory.Instance.CreateEllipseGeom(physics, m_body, xRadius, yRadius, edgeCount);
            PlaceBody();
        }

        public virtual void InitAsPolygon(PhysicsSimulator physics, Vertices vertices, float mass, float collisionGridSize)
        {
            m_physics = physics;
            m_body = BodyFactory.Instance.CreatePolygonBody(physics, vertices, mass);
            m_geomatry = GeomFactory.Instance.CreatePolygonGeom(physics, m_body, vertices, collisionGridSize);
            PlaceBody();
        }

        /// <summary>
        /// A new body starts where the node stands.
        /// </summary>
        private void PlaceBody()
        {
            m_body.Position = new Vector2(Position.X, Position.Y);
            m_body.Rotation = MathHelper.ToRadians(Rotation.Z);
        }

        public override void Update(GameTime gameTime)
        {
            // The node follows its body; node rotations are in degrees, the body's in radians.
            if (m_body != null)
            {
                Position = new Vector3(m_body.Position.X, m_body.Position.Y, Position.Z);
                Rotation = new Vector3(Rotation.X, Rotation.Y, MathHelper.ToDegrees(m_body.Rotation));
            }

            base.Update(gameTime);
        }

        public override void AfterRemove()
        {
            if (m_physics != null)
            {
                if (m_geomatry != null)
                    m_physics.Remove(m_geomatry);
                if (m_body != null)
                    m_physics.Remove(m_body);
            }

            base.AfterRemove();
        }
    }
}
