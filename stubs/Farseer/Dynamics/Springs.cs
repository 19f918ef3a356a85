// A plain stand-in for Farseer Physics 2.x (no registry serves it), written from the calls that
// the parts make: see README.md (stubs). Springs push and pull by Hooke's law with damping.
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Dynamics.Springs
{
    public abstract class Spring
    {
        public bool Enabled = true;
        internal float SpringConstant;
        internal float DampingConstant;

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
        }

        internal abstract bool UsesDisposedBody();

        /// <summary>Adds this step's spring forces to the bodies.</summary>
        internal abstract void Update(float dt);

        protected static bool Gone(Body body) { return body != null && body.IsDisposed; }

        /// <summary>
        /// The force on the second point: -k (length - rest) along the gap, less the damping times
        /// the speed along it.
        /// </summary>
        protected Vector2 LinearForce(Vector2 p1, Vector2 v1, Vector2 p2, Vector2 v2, float restLength)
        {
            Vector2 gap = p2 - p1;
            float length = gap.Length();
            if (length < 1e-6f)
                return Vector2.Zero;
            Vector2 d = gap / length;
            float stretch = length - restLength;
            float speed = Vector2.Dot(v2 - v1, d);
            return -(SpringConstant * stretch + DampingConstant * speed) * d;
        }
    }

    /// <summary>A spring between two body points, resting at the length it had when made.</summary>
    public class LinearSpring : Spring
    {
        public Body Body1, Body2;
        public Vector2 AttachPoint1, AttachPoint2;
        public float RestLength;

        public LinearSpring(Body body1, Vector2 attachPoint1, Body body2, Vector2 attachPoint2, float springConstant, float dampingConstant)
        {
            Body1 = body1; AttachPoint1 = attachPoint1; Body2 = body2; AttachPoint2 = attachPoint2;
            SpringConstant = springConstant; DampingConstant = dampingConstant;
            RestLength = Vector2.Distance(body1.GetWorldPosition(attachPoint1), body2.GetWorldPosition(attachPoint2));
        }

        internal override bool UsesDisposedBody() { return Gone(Body1) || Gone(Body2); }

        internal override void Update(float dt)
        {
            Vector2 p1 = Body1.GetWorldPosition(AttachPoint1), p2 = Body2.GetWorldPosition(AttachPoint2);
            Vector2 force = LinearForce(p1, Body1.GetVelocityAtWorldPoint(p1), p2, Body2.GetVelocityAtWorldPoint(p2), RestLength);
            Body2.ApplyForceAtWorldPoint(force, p2);
            Body1.ApplyForceAtWorldPoint(-force, p1);
        }
    }

    /// <summary>A spring from a body point to a world point, resting at the length it had when made.</summary>
    public class FixedLinearSpring : Spring
    {
        public Body Body;
        public Vector2 BodyAttachPoint;
        public Vector2 WorldAttachPoint;
        public float RestLength;

        public FixedLinearSpring(Body body, Vector2 bodyAttachPoint, Vector2 worldAttachPoint, float springConstant, float dampingConstant)
        {
            Body = body; BodyAttachPoint = bodyAttachPoint; WorldAttachPoint = worldAttachPoint;
            SpringConstant = springConstant; DampingConstant = dampingConstant;
            RestLength = Vector2.Distance(body.GetWorldPosition(bodyAttachPoint), worldAttachPoint);
        }

        internal override bool UsesDisposedBody() { return Gone(Body); }

        internal override void Update(float dt)
        {
            Vector2 p = Body.GetWorldPosition(BodyAttachPoint);
            Body.ApplyForceAtWorldPoint(LinearForce(WorldAttachPoint, Vector2.Zero, p, Body.GetVelocityAtWorldPoint(p), RestLength), p);
        }
    }

    /// <summary>Turns Body2 toward TargetAngle relative to Body1 (the angle it had when made).</summary>
    public class AngleSpring : Spring
    {
        public Body Body1, Body2;
        internal float TargetAngle;

        public AngleSpring(Body body1, Body body2, float springConstant, float dampingConstant)
        {
            Body1 = body1; Body2 = body2;
            SpringConstant = springConstant; DampingConstant = dampingConstant;
            TargetAngle = body2.Rotation - body1.Rotation;
        }

        internal override bool UsesDisposedBody() { return Gone(Body1) || Gone(Body2); }

        internal override void Update(float dt)
        {
            float torque = -SpringConstant * (Body2.Rotation - Body1.Rotation - TargetAngle)
                - DampingConstant * (Body2.AngularVelocity - Body1.AngularVelocity);
            Body2.ApplyTorque(torque);
            Body1.ApplyTorque(-torque);
        }
    }

    /// <summary>Turns a body toward TargetAngle in the world (the angle it had when made).</summary>
    public class FixedAngleSpring : Spring
    {
        public Body Body;
        internal float TargetAngle;

        public FixedAngleSpring(Body body, float springConstant, float dampingConstant)
        {
            Body = body;
            SpringConstant = springConstant; DampingConstant = dampingConstant;
            TargetAngle = body.Rotation;
        }

        internal override bool UsesDisposedBody() { return Gone(Body); }

        internal override void Update(float dt)
        {
            Body.ApplyTorque(-SpringConstant * (Body.Rotation - TargetAngle) - DampingConstant * Body.AngularVelocity);
        }
    }
}
