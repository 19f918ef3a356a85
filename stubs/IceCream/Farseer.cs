// Stand-in for IceCream's Farseer layer: physics entities made from polygons, and the manager that
// steps the shared Farseer simulator (stubs/Farseer) at UpdateRate. Only the members 011_Zenvozo calls.
using System;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using IceCream.Drawing;
using IceCream.SceneItems;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace IceCream.Farseer
{
    /// <summary>
    /// A body and its geometry in the current simulator. Offset is where the body sits from the
    /// entity's position (its top-left corner), e.g. half a box's size puts the body at its middle.
    /// </summary>
    public class FarseerEntity
    {
        public Vector2 Offset { get; set; }
        public Body Body { get; private set; }
        public Geom Geom { get; private set; }

        public FarseerEntity()
            : this(Vector2.Zero)
        {
        }

        public FarseerEntity(Vector2 offset)
        {
            Offset = offset;
        }

        public Vector2 Position
        {
            get { return Body.Position - Offset; }
            set { Body.Position = value + Offset; }
        }

        /// <summary>Makes the body and geometry from the polygon, centred on its centroid.</summary>
        public void InitFromPolygon(Polygon polygon)
        {
            Vector2 centroid = Centroid(polygon.Vertices);
            Vertices vertices = new Vertices();
            foreach (Vector2 vertex in polygon.Vertices)
                vertices.Add(vertex - centroid);
            PhysicsSimulator simulator = FarseerManager.Instance.PhysicsSimulator;
            Body = BodyFactory.Instance.CreatePolygonBody(simulator, vertices, 1);
            Geom = GeomFactory.Instance.CreatePolygonGeom(simulator, Body, vertices, 0);
        }

        public void SetStatic()
        {
            Body.IsStatic = true;
        }

        private static Vector2 Centroid(Vertices vertices)
        {
            float area = 0;
            Vector2 sum = Vector2.Zero;
            for (int i = 0; i < vertices.Count; i++)
            {
                Vector2 a = vertices[i];
                Vector2 b = vertices[(i + 1) % vertices.Count];
                float cross = a.X * b.Y - b.X * a.Y;
                area += cross;
                sum += (a + b) * cross;
            }
            return Math.Abs(area) > 0.0001f ? sum / (3 * area) : Vector2.Zero;
        }
    }

    public class FarseerManager
    {
        private float _pending;

        /// <summary>The simulator's time step in seconds.</summary>
        public static float UpdateRate { get; set; }
        public static FarseerManager Instance { get; private set; }

        public PhysicsSimulator PhysicsSimulator { get; private set; }
        public bool IsPaused { get; set; }

        static FarseerManager()
        {
            Initialize();
        }

        internal static void Initialize()
        {
            UpdateRate = 1f / 60f;
            Instance = new FarseerManager();
        }

        private FarseerManager()
        {
            PhysicsSimulator = new PhysicsSimulator(Vector2.Zero);
        }

        /// <summary>Starts a new, empty simulator.</summary>
        public void Reset()
        {
            PhysicsSimulator = new PhysicsSimulator(Vector2.Zero);
            _pending = 0;
        }

        /// <summary>Steps the simulator at UpdateRate for the time elapsed, unless paused.</summary>
        internal void Update(float elapsedTime)
        {
            if (IsPaused)
                return;
            _pending += elapsedTime;
            while (_pending >= UpdateRate)
            {
                PhysicsSimulator.Update(UpdateRate);
                _pending -= UpdateRate;
            }
        }

        /// <summary>Outlines every geometry of the simulator.</summary>
        public void DrawDebug(SpriteBatch spriteBatch)
        {
            foreach (Geom geom in PhysicsSimulator.GeomList)
            {
                Vertices vertices = geom.WorldVertices;
                for (int i = 0; i < vertices.Count; i++)
                {
                    Vector2 a = vertices[i];
                    Vector2 edge = vertices[(i + 1) % vertices.Count] - a;
                    spriteBatch.Draw(DrawingManager.Blank, a, null, Color.Lime, (float)Math.Atan2(edge.Y, edge.X),
                        Vector2.Zero, new Vector2(edge.Length(), 1), SpriteEffects.None, 0);
                }
            }
        }
    }
}
