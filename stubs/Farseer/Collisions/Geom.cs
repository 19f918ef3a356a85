// A plain stand-in for Farseer Physics 2.x (no registry serves it), written from the calls that
// the parts make: see README.md (stubs). A geom is a body's collision outline.
using System;
using System.Collections.Generic;
using FarseerGames.FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Collisions
{
    /// <summary>Called when geometry1 (the handler's own geom) touches geometry2; false cancels the response.</summary>
    public delegate bool CollisionEventHandler(Geom geometry1, Geom geometry2, ContactList contactList);

    /// <summary>Called when geometry1 (the handler's own geom) stops touching geometry2.</summary>
    public delegate void SeparationEventHandler(Geom geometry1, Geom geometry2);

    /// <summary>
    /// A point where two geoms touch. Normal is the way the handler's own geom must move to get
    /// free, Separation the (negative) depth.
    /// </summary>
    public struct Contact
    {
        public Vector2 Position;
        public Vector2 Normal;
        internal float Separation;
    }

    public class ContactList : List<Contact>
    {
        /// <summary>The same contacts seen from the other geom.</summary>
        internal ContactList Flipped()
        {
            ContactList flipped = new ContactList();
            foreach (Contact contact in this)
                flipped.Add(new Contact { Position = contact.Position, Normal = -contact.Normal, Separation = contact.Separation });
            return flipped;
        }
    }

    /// <summary>
    /// A collision outline fixed to a body. Its vertices are centred on their centroid when it is
    /// made (SetVertices takes them as given), then moved by the offset. Two geoms are tested when
    /// their bounding boxes overlap: each outline point inside the other geom is a contact (circles
    /// are tested as circles). The collision grid size of the library is not used.
    /// </summary>
    public class Geom
    {
        public Body Body;
        public object Tag;
        public CollisionCategory CollisionCategories = CollisionCategory.All;
        public CollisionCategory CollidesWith = CollisionCategory.All;
        /// <summary>Geoms of one non-zero group never collide.</summary>
        public int CollisionGroup;
        public bool CollisionEnabled = true;
        /// <summary>False: contacts are reported but nothing is pushed.</summary>
        public bool CollisionResponseEnabled = true;
        public float FrictionCoefficient = 0.2f;
        public float RestitutionCoefficient;
        /// <summary>Free for the game to count with.</summary>
        public int CollisionWarningCnt;
        public CollisionEventHandler OnCollision;
        public SeparationEventHandler OnSeparation;

        Vertices localVertices = new Vertices();
        readonly Vertices worldVertices = new Vertices();
        readonly List<Geom> ignored = new List<Geom>();
        Vector2 offset;
        float rotationOffset;
        internal float CircleRadius; // above zero for a geom made as a circle
        Vector2 boxMin, boxMax;
        Vector2 worldCentre;
        float worldRotation = float.NaN; // where the world outline was last worked out

        public Geom() { }

        public Geom(Body body, Vertices vertices, float collisionGridSize)
            : this(body, vertices, Vector2.Zero, 0, collisionGridSize) { }

        public Geom(Body body, Vertices vertices, Vector2 offset, float rotationOffset, float collisionGridSize)
        {
            Body = body;
            this.offset = offset;
            this.rotationOffset = rotationOffset;
            Vector2 centroid = vertices.GetCentroid();
            Vertices centred = new Vertices();
            foreach (Vector2 vertex in vertices)
                centred.Add(vertex - centroid);
            SetVertices(centred);
        }

        public bool IsDisposed { get; private set; }

        /// <summary>The world point of the geom's centre (the body's position moved by the offset).</summary>
        public Vector2 Position
        {
            get { return Body == null ? offset : Body.GetWorldPosition(offset); }
        }

        public float Rotation
        {
            get { return (Body == null ? 0 : Body.Rotation) + rotationOffset; }
        }

        /// <summary>The outline around the geom's centre.</summary>
        public Vertices LocalVertices
        {
            get { return localVertices; }
        }

        /// <summary>The outline in the world, as of the last step.</summary>
        public Vertices WorldVertices
        {
            get
            {
                UpdateWorld();
                return worldVertices;
            }
        }

        public void SetVertices(Vertices vertices)
        {
            localVertices = new Vertices(vertices);
            worldRotation = float.NaN;
            UpdateWorld();
        }

        /// <summary>Stops collisions between this geom and another.</summary>
        public void IgnoreCollisionWith(Geom geometry)
        {
            if (!ignored.Contains(geometry))
                ignored.Add(geometry);
        }

        internal bool Ignores(Geom geometry)
        {
            return ignored.Contains(geometry);
        }

        /// <summary>True when the two geoms overlap now.</summary>
        public bool Collide(Geom geometry)
        {
            UpdateWorld();
            geometry.UpdateWorld();
            return BoxOverlaps(geometry) && FindContacts(this, geometry, 1).Count > 0;
        }

        /// <summary>True when the world point lies inside the geom.</summary>
        public bool Collide(Vector2 point)
        {
            UpdateWorld();
            if (point.X < boxMin.X || point.Y < boxMin.Y || point.X > boxMax.X || point.Y > boxMax.Y)
                return false;
            return Depth(point, out _) >= 0;
        }

        public void Dispose()
        {
            IsDisposed = true;
        }

        internal void UpdateWorld()
        {
            Vector2 centre = Position;
            float rotation = Rotation;
            if (worldVertices.Count == localVertices.Count && centre == worldCentre && rotation == worldRotation)
                return;
            worldCentre = centre;
            worldRotation = rotation;
            worldVertices.Clear();
            boxMin = boxMax = centre;
            float cos = (float)Math.Cos(rotation), sin = (float)Math.Sin(rotation);
            foreach (Vector2 vertex in localVertices)
            {
                Vector2 world = centre + new Vector2(vertex.X * cos - vertex.Y * sin, vertex.X * sin + vertex.Y * cos);
                worldVertices.Add(world);
                boxMin = Vector2.Min(boxMin, world);
                boxMax = Vector2.Max(boxMax, world);
            }
            if (CircleRadius > 0)
            {
                boxMin = Vector2.Min(boxMin, centre - new Vector2(CircleRadius));
                boxMax = Vector2.Max(boxMax, centre + new Vector2(CircleRadius));
            }
        }

        internal bool BoxOverlaps(Geom other)
        {
            if (localVertices.Count == 0 || other.localVertices.Count == 0)
                return false;
            return boxMin.X <= other.boxMax.X && other.boxMin.X <= boxMax.X
                && boxMin.Y <= other.boxMax.Y && other.boxMin.Y <= boxMax.Y;
        }

        /// <summary>
        /// How deep the world point lies inside (negative outside), and the outward normal of the
        /// nearest edge (from the centre, for a circle).
        /// </summary>
        float Depth(Vector2 point, out Vector2 normal)
        {
            if (CircleRadius > 0)
            {
                Vector2 away = point - Position;
                float distance = away.Length();
                normal = distance > 1e-6f ? away / distance : Vector2.UnitY;
                return CircleRadius - distance;
            }
            normal = Vector2.Zero;
            int count = worldVertices.Count;
            if (count < 3)
                return -1;
            bool inside = false;
            float nearest = float.MaxValue;
            float winding = Math.Sign(worldVertices.GetSignedArea());
            for (int i = 0, j = count - 1; i < count; j = i++)
            {
                Vector2 p = worldVertices[j], q = worldVertices[i];
                if ((q.Y > point.Y) != (p.Y > point.Y) && point.X < (p.X - q.X) * (point.Y - q.Y) / (p.Y - q.Y) + q.X)
                    inside = !inside;
                Vector2 edge = q - p;
                float lengthSquared = edge.LengthSquared();
                if (lengthSquared < 1e-12f)
                    continue;
                float t = MathHelper.Clamp(Vector2.Dot(point - p, edge) / lengthSquared, 0, 1);
                float distance = Vector2.Distance(point, p + edge * t);
                if (distance < nearest)
                {
                    nearest = distance;
                    normal = Vector2.Normalize(new Vector2(edge.Y, -edge.X) * winding);
                }
            }
            return inside ? nearest : -nearest;
        }

        /// <summary>The points where a and b overlap, with normals for a.</summary>
        internal static ContactList FindContacts(Geom a, Geom b, int max)
        {
            ContactList contacts = new ContactList();
            if (a.CircleRadius > 0 && b.CircleRadius > 0)
            {
                Vector2 gap = b.Position - a.Position;
                float distance = gap.Length();
                if (distance < a.CircleRadius + b.CircleRadius)
                {
                    Vector2 n = distance > 1e-6f ? gap / distance : Vector2.UnitY;
                    contacts.Add(new Contact { Position = a.Position + n * a.CircleRadius, Normal = -n, Separation = distance - a.CircleRadius - b.CircleRadius });
                }
                return contacts;
            }
            AddContacts(contacts, a, b, 1, max);
            AddContacts(contacts, b, a, -1, max);
            return contacts;
        }

        static void AddContacts(ContactList contacts, Geom points, Geom shape, float sign, int max)
        {
            foreach (Vector2 point in points.worldVertices)
            {
                if (contacts.Count >= max)
                    return;
                if (point.X < shape.boxMin.X || point.Y < shape.boxMin.Y || point.X > shape.boxMax.X || point.Y > shape.boxMax.Y)
                    continue;
                float depth = shape.Depth(point, out Vector2 normal);
                if (depth >= 0)
                    contacts.Add(new Contact { Position = point, Normal = normal * sign, Separation = -depth });
            }
        }

        /// <summary>Calls every OnCollision handler with this geom first; false when one refuses.</summary>
        internal bool CallOnCollision(Geom other, ContactList contacts)
        {
            if (OnCollision == null)
                return true;
            bool respond = true;
            foreach (CollisionEventHandler handler in OnCollision.GetInvocationList())
                respond &= handler(this, other, contacts);
            return respond;
        }
    }
}
