// A plain stand-in for Farseer Physics 2.x (no registry serves it), written from the calls that
// the parts make: see README.md (stubs). The simulator steps bodies, springs, joints, controllers
// and box/outline collisions in simple, real work; it is not the library.
using System;
using System.Collections.Generic;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Controllers;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Dynamics.Joints;
using FarseerGames.FarseerPhysics.Dynamics.Springs;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics
{
    /// <summary>Collision categories: a geom is in some, and collides with others.</summary>
    [Flags]
    public enum CollisionCategory
    {
        None = 0,
        All = int.MaxValue,
        Cat1 = 1, Cat2 = 1 << 1, Cat3 = 1 << 2, Cat4 = 1 << 3, Cat5 = 1 << 4, Cat6 = 1 << 5,
        Cat7 = 1 << 6, Cat8 = 1 << 7, Cat9 = 1 << 8, Cat10 = 1 << 9, Cat11 = 1 << 10,
        Cat12 = 1 << 11, Cat13 = 1 << 12, Cat14 = 1 << 13, Cat15 = 1 << 14, Cat16 = 1 << 15,
        Cat17 = 1 << 16, Cat18 = 1 << 17, Cat19 = 1 << 18, Cat20 = 1 << 19, Cat21 = 1 << 20,
        Cat22 = 1 << 21, Cat23 = 1 << 22, Cat24 = 1 << 23, Cat25 = 1 << 24, Cat26 = 1 << 25,
        Cat27 = 1 << 26, Cat28 = 1 << 27, Cat29 = 1 << 28, Cat30 = 1 << 29, Cat31 = 1 << 30
    }

    /// <summary>The narrow phase the parts ask for. This stand-in has one (outline points).</summary>
    public enum NarrowPhaseCollider
    {
        DistanceGrid,
        SAT
    }

    /// <summary>
    /// Holds the world and steps it. Units are the caller's (pixels or metres alike), time in
    /// seconds, angles in radians; y grows the way gravity points.
    /// </summary>
    public class PhysicsSimulator
    {
        public static NarrowPhaseCollider NarrowPhaseCollider = NarrowPhaseCollider.DistanceGrid;
        /// <summary>The most contacts reported for one pair of geoms.</summary>
        public static int MaxContactsToDetect = 10;

        public Vector2 Gravity;
        /// <summary>The share of a joint's error corrected each step, for joints that set none.</summary>
        public float BiasFactor = 0.2f;
        /// <summary>Velocity passes over the joints each step.</summary>
        internal const int Iterations = 5;
        public bool Enabled = true;

        internal readonly List<Body> BodyList = new List<Body>();
        public readonly List<Geom> GeomList = new List<Geom>();
        public readonly List<Joint> JointList = new List<Joint>();
        public readonly List<Spring> SpringList = new List<Spring>();
        readonly List<Controller> ControllerList = new List<Controller>();

        readonly List<object> added = new List<object>();
        readonly List<object> removed = new List<object>();
        bool updating;
        HashSet<(Geom, Geom)> touching = new HashSet<(Geom, Geom)>();

        public PhysicsSimulator() : this(Vector2.Zero) { }

        public PhysicsSimulator(Vector2 gravity)
        {
            Gravity = gravity;
        }

        public void Add(Body body) { Queue(added, body); }
        public void Add(Geom geom) { Queue(added, geom); }
        public void Add(Joint joint) { Queue(added, joint); }
        public void Add(Spring spring) { Queue(added, spring); }
        public void Add(Controller controller) { Queue(added, controller); }

        public void Remove(Body body) { Queue(removed, body); }
        public void Remove(Geom geom) { Queue(removed, geom); }
        public void Remove(Joint joint) { Queue(removed, joint); }
        public void Remove(Spring spring) { Queue(removed, spring); }

        void Queue(List<object> list, object item)
        {
            if (item == null)
                return;
            list.Add(item);
            // Changes made from a collision handler wait for the end of the step.
            if (!updating)
                ProcessAddedAndRemoved();
        }

        /// <summary>Applies pending adds and removes, and drops what was disposed.</summary>
        public void ProcessAddedAndRemoved()
        {
            foreach (object item in added)
            {
                if (item is Body b) { if (!BodyList.Contains(b)) BodyList.Add(b); }
                else if (item is Geom g) { if (!GeomList.Contains(g)) { GeomList.Add(g); if (g.Body != null && !BodyList.Contains(g.Body)) BodyList.Add(g.Body); } }
                else if (item is Joint j) { if (!JointList.Contains(j)) JointList.Add(j); }
                else if (item is Spring s) { if (!SpringList.Contains(s)) SpringList.Add(s); }
                else if (item is Controller c) { if (!ControllerList.Contains(c)) ControllerList.Add(c); }
            }
            added.Clear();
            foreach (object item in removed)
            {
                if (item is Body b) BodyList.Remove(b);
                else if (item is Geom g) GeomList.Remove(g);
                else if (item is Joint j) JointList.Remove(j);
                else if (item is Spring s) SpringList.Remove(s);
                else if (item is Controller c) ControllerList.Remove(c);
            }
            removed.Clear();
            BodyList.RemoveAll(b => b.IsDisposed);
            GeomList.RemoveAll(g => g.IsDisposed || (g.Body != null && g.Body.IsDisposed));
            JointList.RemoveAll(j => j.IsDisposed || j.UsesDisposedBody());
            SpringList.RemoveAll(s => s.IsDisposed || s.UsesDisposedBody());
        }

        /// <summary>Removes everything from the world.</summary>
        public void Clear()
        {
            added.Clear();
            removed.Clear();
            BodyList.Clear();
            GeomList.Clear();
            JointList.Clear();
            SpringList.Clear();
            ControllerList.Clear();
            touching.Clear();
        }

        /// <summary>The first geom that holds the world point, or null.</summary>
        public Geom Collide(Vector2 point)
        {
            foreach (Geom geom in GeomList)
                if (geom.CollisionEnabled && geom.Collide(point))
                    return geom;
            return null;
        }

        public void Update(float dt, float dtReal)
        {
            Update(dt);
        }

        /// <summary>Steps the world by dt seconds.</summary>
        public void Update(float dt)
        {
            if (!Enabled || dt <= 0)
                return;
            ProcessAddedAndRemoved();
            updating = true;
            try
            {
                foreach (Controller controller in ControllerList)
                    if (controller.Enabled)
                        controller.Update(dt);
                foreach (Spring spring in SpringList)
                    if (spring.Enabled)
                        spring.Update(dt);
                foreach (Body body in BodyList)
                    body.IntegrateVelocity(Gravity, dt);
                foreach (Joint joint in JointList)
                    if (joint.Enabled)
                        joint.PreStep(dt, BiasFactor);
                for (int i = 0; i < Iterations; i++)
                    foreach (Joint joint in JointList)
                        if (joint.Enabled)
                            joint.Solve(dt);
                foreach (Body body in BodyList)
                    body.IntegratePosition(dt);
                foreach (Joint joint in JointList)
                    if (joint.Enabled)
                        joint.Project();
                Collide();
            }
            finally
            {
                updating = false;
            }
            ProcessAddedAndRemoved();
        }

        void Collide()
        {
            // Only pairs with a moving geom are tested: two still ones never collide.
            List<int> moving = new List<int>();
            for (int i = 0; i < GeomList.Count; i++)
            {
                GeomList[i].UpdateWorld();
                if (GeomList[i].Body != null && !GeomList[i].Body.IsStaticLike)
                    moving.Add(i);
            }
            HashSet<(Geom, Geom)> now = new HashSet<(Geom, Geom)>();
            foreach (int i in moving)
            {
                for (int j = 0; j < GeomList.Count; j++)
                {
                    if (j == i || (j < i && moving.BinarySearch(j) >= 0))
                        continue;
                    Geom a = GeomList[Math.Min(i, j)], b = GeomList[Math.Max(i, j)];
                    if (!a.BoxOverlaps(b) || !CanCollide(a, b))
                        continue;
                    ContactList contacts = Geom.FindContacts(a, b, MaxContactsToDetect);
                    if (contacts.Count == 0)
                        continue;
                    now.Add((a, b));
                    bool respond = a.CallOnCollision(b, contacts);
                    respond &= b.CallOnCollision(a, contacts.Flipped());
                    if (respond && a.CollisionResponseEnabled && b.CollisionResponseEnabled)
                        Respond(a, b, contacts);
                }
            }
            foreach ((Geom a, Geom b) in touching)
                if (!now.Contains((a, b)))
                {
                    a.OnSeparation?.Invoke(a, b);
                    b.OnSeparation?.Invoke(b, a);
                }
            touching = now;
        }

        static bool CanCollide(Geom a, Geom b)
        {
            Body ba = a.Body, bb = b.Body;
            if (ba == null || bb == null || ba == bb || a.IsDisposed || b.IsDisposed)
                return false;
            if (!a.CollisionEnabled || !b.CollisionEnabled)
                return false;
            if (!ba.Enabled && !bb.Enabled)
                return false;
            if ((!ba.Enabled && !ba.IsAutoIdle) || (!bb.Enabled && !bb.IsAutoIdle))
                return false;
            if (ba.IsStaticLike && bb.IsStaticLike)
                return false;
            if (a.CollisionGroup != 0 && a.CollisionGroup == b.CollisionGroup)
                return false;
            if ((a.CollisionCategories & b.CollidesWith) == 0 && (b.CollisionCategories & a.CollidesWith) == 0)
                return false;
            return !a.Ignores(b) && !b.Ignores(a);
        }

        /// <summary>
        /// Pushes the bodies apart along the deepest contact's normal (the moving one only when
        /// the other is static), cancels the velocity into the contact, applies restitution and
        /// a Coulomb friction on the sliding speed. A sleeping body that is hit wakes up.
        /// </summary>
        static void Respond(Geom a, Geom b, ContactList contacts)
        {
            Body ba = a.Body, bb = b.Body;
            if (!ba.Enabled && ba.IsAutoIdle && bb.Enabled && !bb.IsStatic) ba.WakeUp();
            if (!bb.Enabled && bb.IsAutoIdle && ba.Enabled && !ba.IsStatic) bb.WakeUp();
            float wa = ba.InverseMass, wb = bb.InverseMass;
            if (wa + wb <= 0)
                return;
            Contact deepest = contacts[0];
            foreach (Contact contact in contacts)
                if (contact.Separation < deepest.Separation)
                    deepest = contact;
            Vector2 n = deepest.Normal; // the way a must move
            float depth = -deepest.Separation;
            ba.Position += n * (depth * wa / (wa + wb));
            bb.Position -= n * (depth * wb / (wa + wb));

            Vector2 relative = ba.LinearVelocity - bb.LinearVelocity;
            float approach = Vector2.Dot(relative, n);
            if (approach >= 0)
                return;
            float e = Math.Max(a.RestitutionCoefficient, b.RestitutionCoefficient);
            float jn = -(1 + e) * approach / (wa + wb);
            Vector2 tangent = relative - approach * n;
            float slide = tangent.Length();
            Vector2 impulse = n * jn;
            if (slide > 1e-6f)
            {
                float mu = (float)Math.Sqrt(Math.Max(0, a.FrictionCoefficient * b.FrictionCoefficient));
                float jt = Math.Min(slide / (wa + wb), mu * jn);
                impulse -= tangent / slide * jt;
            }
            ba.LinearVelocity += impulse * wa;
            bb.LinearVelocity -= impulse * wb;
        }
    }
}
