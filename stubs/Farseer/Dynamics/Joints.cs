// A plain stand-in for Farseer Physics 2.x (no registry serves it), written from the calls that
// the parts make: see README.md (stubs). Joints hold bodies together by velocity impulses that
// remove a share (BiasFactor) of their error each step; Softness (0..1) lets them give. Limits
// (slider, angle limits) only stop the bodies and move them back inside by that share.
using System;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Dynamics.Joints
{
    public abstract class Joint
    {
        public bool Enabled = true;
        public float Softness;
        /// <summary>Below zero: the simulator's BiasFactor.</summary>
        public float BiasFactor = -1;
        /// <summary>The error past which the joint breaks (see PreStep).</summary>
        public float Breakpoint = float.MaxValue;
        public event EventHandler<EventArgs> Broke;

        protected float bias, share;

        public float JointError { get; protected set; }
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
        }

        internal abstract Body[] Bodies { get; }

        internal bool UsesDisposedBody()
        {
            return Array.Exists(Bodies, body => body.IsDisposed);
        }

        /// <summary>
        /// Gets the step ready. The joint breaks when the error the bodies would make this step,
        /// were it not there, passes Breakpoint: then it is disabled and Broke is raised.
        /// </summary>
        internal void PreStep(float dt, float simulatorBias)
        {
            share = BiasFactor < 0 ? simulatorBias : BiasFactor;
            bias = share / dt;
            if (Breakpoint < float.MaxValue)
            {
                Body[] bodies = Bodies;
                foreach (Body body in bodies)
                    body.Drift(dt);
                Measure();
                foreach (Body body in bodies)
                    body.Drift(-dt);
                if (Math.Abs(JointError) > Breakpoint)
                {
                    Enabled = false;
                    Broke?.Invoke(this, EventArgs.Empty);
                    return;
                }
            }
            Measure();
        }

        /// <summary>Works out the error (JointError) from where the bodies are.</summary>
        protected abstract void Measure();

        internal abstract void Solve(float dt);

        /// <summary>Moves the bodies of a limit back inside it, by the share, after they moved.</summary>
        internal virtual void Project() { }


        /// <summary>
        /// One pass of a point-to-point constraint: the velocity of b's point relative to a's point
        /// is driven to -bias times the gap (b may be null: a point fixed in the world). Along a
        /// direction when one is given, else in the plane.
        /// </summary>
        protected void SolvePoint(Body a, Vector2 pa, Body b, Vector2 pb, Vector2 error, Vector2? direction, float clamp)
        {
            Vector2 va = a.GetVelocityAtWorldPoint(pa);
            Vector2 vb = b != null ? b.GetVelocityAtWorldPoint(pb) : Vector2.Zero;
            Vector2 dv = -bias * error - (vb - va);
            float scale = 1 - MathHelper.Clamp(Softness, 0, 1);
            Vector2 ra = pa - a.Position, rb = b != null ? pb - b.Position : Vector2.Zero;
            float ma = a.InverseMass, ia = a.InverseMomentOfInertia;
            float mb = b != null ? b.InverseMass : 0, ib = b != null ? b.InverseMomentOfInertia : 0;
            Vector2 impulse;
            if (direction.HasValue)
            {
                Vector2 d = direction.Value;
                float ca = Body.Cross(ra, d), cb = Body.Cross(rb, d);
                float k = ma + mb + ia * ca * ca + ib * cb * cb;
                if (k <= 0)
                    return;
                float lambda = Vector2.Dot(dv, d) / k * scale;
                if (clamp > 0 && lambda > 0 || clamp < 0 && lambda < 0)
                    return;
                impulse = d * lambda;
            }
            else
            {
                float k11 = ma + mb + ia * ra.Y * ra.Y + ib * rb.Y * rb.Y;
                float k12 = -ia * ra.X * ra.Y - ib * rb.X * rb.Y;
                float k22 = ma + mb + ia * ra.X * ra.X + ib * rb.X * rb.X;
                float det = k11 * k22 - k12 * k12;
                if (Math.Abs(det) < 1e-12f)
                    return;
                impulse = new Vector2(k22 * dv.X - k12 * dv.Y, k11 * dv.Y - k12 * dv.X) / det * scale;
            }
            a.ApplyImpulseAtWorldPoint(-impulse, pa);
            b?.ApplyImpulseAtWorldPoint(impulse, pb);
        }

        /// <summary>One pass of an angle constraint on b's rotation less a's (a may be null).</summary>
        protected void SolveAngle(Body a, Body b, float error, float clamp)
        {
            float ia = a != null ? a.InverseMomentOfInertia : 0, ib = b.InverseMomentOfInertia;
            if (ia + ib <= 0)
                return;
            float relative = b.AngularVelocity - (a != null ? a.AngularVelocity : 0);
            float lambda = (-bias * error - relative) / (ia + ib) * (1 - MathHelper.Clamp(Softness, 0, 1));
            if (clamp > 0 && lambda > 0 || clamp < 0 && lambda < 0)
                return;
            if (a != null)
                a.AngularVelocity -= lambda * ia;
            b.AngularVelocity += lambda * ib;
        }

        /// <summary>How far value lies outside [min, max], signed; zero inside.</summary>
        protected static float Outside(float value, float min, float max)
        {
            return value > max ? value - max : value < min ? value - min : 0;
        }
    }

    /// <summary>Keeps two body points TargetDistance apart (the distance they had when made).</summary>
    public class PinJoint : Joint
    {
        public Body Body1, Body2;
        public Vector2 Anchor1, Anchor2;
        public float TargetDistance;
        Vector2 direction;

        public PinJoint(Body body1, Vector2 anchor1, Body body2, Vector2 anchor2)
        {
            Body1 = body1; Anchor1 = anchor1; Body2 = body2; Anchor2 = anchor2;
            TargetDistance = Vector2.Distance(WorldAnchor1, WorldAnchor2);
        }

        public Vector2 WorldAnchor1 { get { return Body1.GetWorldPosition(Anchor1); } }
        public Vector2 WorldAnchor2 { get { return Body2.GetWorldPosition(Anchor2); } }

        internal override Body[] Bodies { get { return new[] { Body1, Body2 }; } }

        protected override void Measure()
        {
            Vector2 gap = WorldAnchor2 - WorldAnchor1;
            float length = gap.Length();
            direction = length > 1e-6f ? gap / length : Vector2.UnitX;
            JointError = length - TargetDistance;
        }

        internal override void Solve(float dt)
        {
            SolvePoint(Body1, WorldAnchor1, Body2, WorldAnchor2, direction * JointError, direction, 0);
        }
    }

    /// <summary>Keeps two body points between Min and Max apart.</summary>
    public class SliderJoint : Joint
    {
        public Body Body1, Body2;
        public Vector2 Anchor1, Anchor2;
        public float Min, Max;
        Vector2 direction;

        public SliderJoint(Body body1, Vector2 anchor1, Body body2, Vector2 anchor2, float min, float max)
        {
            Body1 = body1; Anchor1 = anchor1; Body2 = body2; Anchor2 = anchor2; Min = min; Max = max;
        }

        public Vector2 WorldAnchor1 { get { return Body1.GetWorldPosition(Anchor1); } }
        public Vector2 WorldAnchor2 { get { return Body2.GetWorldPosition(Anchor2); } }

        internal override Body[] Bodies { get { return new[] { Body1, Body2 }; } }

        protected override void Measure()
        {
            Vector2 gap = WorldAnchor2 - WorldAnchor1;
            float length = gap.Length();
            direction = length > 1e-6f ? gap / length : Vector2.UnitX;
            JointError = Outside(length, Min, Max);
        }

        internal override void Solve(float dt)
        {
            if (JointError != 0)
                SolvePoint(Body1, WorldAnchor1, Body2, WorldAnchor2, Vector2.Zero, direction, JointError);
        }

        internal override void Project()
        {
            Measure();
            float m1 = Body1.InverseMass, m2 = Body2.InverseMass;
            if (JointError == 0 || m1 + m2 <= 0)
                return;
            Vector2 move = direction * (JointError * share / (m1 + m2));
            Body1.Position += move * m1;
            Body2.Position -= move * m2;
        }
    }

    /// <summary>Pins two bodies together at one world point, free to turn about it.</summary>
    public class RevoluteJoint : Joint
    {
        public Body Body1, Body2;
        protected Vector2 localAnchor1, localAnchor2;
        Vector2 error;

        public RevoluteJoint(Body body1, Body body2, Vector2 anchor)
        {
            Body1 = body1; Body2 = body2;
            localAnchor1 = body1.GetLocalPosition(anchor);
            localAnchor2 = body2.GetLocalPosition(anchor);
        }

        /// <summary>Where the anchor is now (on the first body).</summary>
        public Vector2 CurrentAnchor { get { return Body1.GetWorldPosition(localAnchor1); } }

        internal override Body[] Bodies { get { return new[] { Body1, Body2 }; } }

        protected override void Measure()
        {
            error = Body2.GetWorldPosition(localAnchor2) - CurrentAnchor;
            JointError = error.Length();
        }

        internal override void Solve(float dt)
        {
            SolvePoint(Body1, CurrentAnchor, Body2, Body2.GetWorldPosition(localAnchor2), error, null, 0);
        }
    }

    /// <summary>A revolute joint that also keeps the bodies' relative angle.</summary>
    public class WeldJoint : RevoluteJoint
    {
        readonly float targetAngle;
        float angleError;

        public WeldJoint(Body body1, Body body2, Vector2 anchor) : base(body1, body2, anchor)
        {
            targetAngle = body2.Rotation - body1.Rotation;
        }

        protected override void Measure()
        {
            base.Measure();
            angleError = Body2.Rotation - Body1.Rotation - targetAngle;
        }

        internal override void Solve(float dt)
        {
            base.Solve(dt);
            SolveAngle(Body1, Body2, angleError, 0);
        }
    }

    /// <summary>Pins a body to a fixed world point, free to turn about it.</summary>
    public class FixedRevoluteJoint : Joint
    {
        public Body Body;
        public Vector2 Anchor;
        readonly Vector2 localAnchor;
        Vector2 error;

        public FixedRevoluteJoint(Body body, Vector2 anchor)
        {
            Body = body; Anchor = anchor;
            localAnchor = body.GetLocalPosition(anchor);
        }

        internal override Body[] Bodies { get { return new[] { Body }; } }

        protected override void Measure()
        {
            error = Anchor - Body.GetWorldPosition(localAnchor);
            JointError = error.Length();
        }

        internal override void Solve(float dt)
        {
            SolvePoint(Body, Body.GetWorldPosition(localAnchor), null, Anchor, error, null, 0);
        }
    }

    /// <summary>Turns Body2 toward TargetAngle relative to Body1.</summary>
    public class AngleJoint : Joint
    {
        public Body Body1, Body2;
        internal float TargetAngle;

        public AngleJoint(Body body1, Body body2)
        {
            Body1 = body1; Body2 = body2;
        }

        internal override Body[] Bodies { get { return new[] { Body1, Body2 }; } }

        protected override void Measure()
        {
            JointError = Body2.Rotation - Body1.Rotation - TargetAngle;
        }

        internal override void Solve(float dt)
        {
            SolveAngle(Body1, Body2, JointError, 0);
        }
    }

    /// <summary>Turns a body toward TargetAngle in the world.</summary>
    public class FixedAngleJoint : Joint
    {
        public Body Body;
        internal float TargetAngle;

        public FixedAngleJoint(Body body)
        {
            Body = body;
        }

        internal override Body[] Bodies { get { return new[] { Body }; } }

        protected override void Measure()
        {
            JointError = Body.Rotation - TargetAngle;
        }

        internal override void Solve(float dt)
        {
            SolveAngle(null, Body, JointError, 0);
        }
    }

    /// <summary>Keeps Body2's angle relative to Body1 between LowerLimit and UpperLimit.</summary>
    public class AngleLimitJoint : Joint
    {
        public Body Body1, Body2;
        internal float LowerLimit, UpperLimit;

        public AngleLimitJoint(Body body1, Body body2, float lowerLimit, float upperLimit)
        {
            Body1 = body1; Body2 = body2; LowerLimit = lowerLimit; UpperLimit = upperLimit;
        }

        internal override Body[] Bodies { get { return new[] { Body1, Body2 }; } }

        protected override void Measure()
        {
            JointError = Outside(Body2.Rotation - Body1.Rotation, LowerLimit, UpperLimit);
        }

        internal override void Solve(float dt)
        {
            if (JointError != 0)
                SolveAngle(Body1, Body2, 0, JointError);
        }

        internal override void Project()
        {
            Measure();
            float i1 = Body1.InverseMomentOfInertia, i2 = Body2.InverseMomentOfInertia;
            if (JointError == 0 || i1 + i2 <= 0)
                return;
            float turn = JointError * share / (i1 + i2);
            Body1.Rotation += turn * i1;
            Body2.Rotation -= turn * i2;
        }
    }

    /// <summary>Keeps a body's world angle between LowerLimit and UpperLimit.</summary>
    public class FixedAngleLimitJoint : Joint
    {
        public Body Body;
        internal float LowerLimit, UpperLimit;

        public FixedAngleLimitJoint(Body body, float lowerLimit, float upperLimit)
        {
            Body = body; LowerLimit = lowerLimit; UpperLimit = upperLimit;
        }

        internal override Body[] Bodies { get { return new[] { Body }; } }

        protected override void Measure()
        {
            JointError = Outside(Body.Rotation, LowerLimit, UpperLimit);
        }

        internal override void Solve(float dt)
        {
            if (JointError != 0)
                SolveAngle(null, Body, 0, JointError);
        }

        internal override void Project()
        {
            Measure();
            if (Body.InverseMomentOfInertia > 0)
                Body.Rotation -= JointError * share;
        }
    }
}
