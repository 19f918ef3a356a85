// A plain stand-in for Farseer Physics 2.x (no registry serves it), written from the calls that
// the parts make: see README.md (stubs). A rigid body: mass, position, rotation and their rates.
using System;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Dynamics
{
    /// <summary>
    /// A rigid body. Forces and torque gather until the next step, impulses change the velocity at
    /// that step; drag is LinearDragCoefficient times the velocity (and RotationalDragCoefficient
    /// times the spin), quadratic too when IsQuadraticDragEnabled. A static or disabled body stays
    /// put; an infinite (or float.MaxValue) moment of inertia never turns.
    /// </summary>
    public class Body
    {
        const float TwoPi = MathHelper.TwoPi;

        public Vector2 LinearVelocity;
        public Vector2 Force;
        public float Torque;
        public Vector2 impulse;
        internal float angularImpulse;
        public Vector2 _previousLinearVelocity;
        public float _previousAngularVelocity;
        public Vector2 _previousPosition;
        public Vector2 _linearDrag;
        public float _rotationalDrag;
        /// <summary>Whole turns in the rotation, and the rotation itself (never wrapped).</summary>
        public int Revolutions;
        public float TotalRotation;

        bool isStatic;
        Vector2 position;
        float rotation;

        public float AngularVelocity;
        public bool Enabled = true;
        public bool IgnoreGravity;
        public float LinearDragCoefficient = 0.001f;
        public float RotationalDragCoefficient = 0.001f;
        public bool IsQuadraticDragEnabled;
        /// <summary>Lets an InactivityController put the body to sleep when it is idle.</summary>
        public bool IsAutoIdle;
        /// <summary>Seconds the body has moved slower than MinimumVelocity.</summary>
        public float IdleTime;
        public float MinimumVelocity = 0.5f;
        public object Tag;
        public bool IsDisposed { get; private set; }
        public float Mass = 1;
        public float MomentOfInertia = 1;

        public bool IsStatic
        {
            get { return isStatic; }
            set
            {
                isStatic = value;
                if (value)
                    ResetDynamics();
            }
        }

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public float Rotation
        {
            get { return rotation; }
            set
            {
                rotation = value;
                TotalRotation = value;
            }
        }

        /// <summary>True when the body moved or turned in the last step.</summary>
        public bool Moves { get; private set; }

        internal bool IsStaticLike { get { return isStatic || !Enabled; } }

        internal float InverseMass
        {
            get { return IsStaticLike || Mass <= 0 || float.IsInfinity(Mass) ? 0 : 1 / Mass; }
        }

        internal float InverseMomentOfInertia
        {
            get
            {
                if (IsStaticLike || MomentOfInertia <= 0 || MomentOfInertia >= float.MaxValue)
                    return 0;
                return 1 / MomentOfInertia;
            }
        }

        public void ApplyForce(Vector2 force) { Force += force; }
        public void ApplyForce(ref Vector2 force) { Force += force; }

        public void ApplyForceAtWorldPoint(Vector2 force, Vector2 point)
        {
            Force += force;
            Torque += Cross(point - position, force);
        }

        public void ApplyForceAtLocalPoint(Vector2 force, Vector2 point)
        {
            ApplyForceAtWorldPoint(force, GetWorldPosition(point));
        }

        public void ApplyTorque(float torque) { Torque += torque; }
        public void ApplyImpulse(Vector2 impulse) { this.impulse += impulse; }
        public void ApplyImpulse(ref Vector2 impulse) { this.impulse += impulse; }
        public void ApplyAngularImpulse(float impulse) { angularImpulse += impulse; }
        public void ApplyAngularImpulse(ref float impulse) { angularImpulse += impulse; }
        public void ClearForce() { Force = Vector2.Zero; }
        public void ClearTorque() { Torque = 0; }
        public void ClearImpulse() { impulse = Vector2.Zero; angularImpulse = 0; }

        /// <summary>Stops the body: velocities, forces, torque and impulses go to zero.</summary>
        public void ResetDynamics()
        {
            LinearVelocity = Vector2.Zero;
            _previousLinearVelocity = Vector2.Zero;
            AngularVelocity = 0;
            _previousAngularVelocity = 0;
            Force = Vector2.Zero;
            Torque = 0;
            ClearImpulse();
            IdleTime = 0;
        }

        /// <summary>The world point of a point given in the body's own frame.</summary>
        public Vector2 GetWorldPosition(Vector2 localPosition)
        {
            return position + Rotate(localPosition, rotation);
        }

        /// <summary>The body's own-frame point of a world point.</summary>
        public Vector2 GetLocalPosition(Vector2 worldPosition)
        {
            return Rotate(worldPosition - position, -rotation);
        }

        /// <summary>The velocity of a world point moving with the body.</summary>
        internal Vector2 GetVelocityAtWorldPoint(Vector2 point)
        {
            Vector2 r = point - position;
            return LinearVelocity + new Vector2(-AngularVelocity * r.Y, AngularVelocity * r.X);
        }

        /// <summary>Moves the body by an impulse at a world point (through mass and inertia).</summary>
        internal void ApplyImpulseAtWorldPoint(Vector2 impulse, Vector2 point)
        {
            LinearVelocity += impulse * InverseMass;
            AngularVelocity += Cross(point - position, impulse) * InverseMomentOfInertia;
        }

        /// <summary>Moves the body as its velocities would over dt (back, for a negative dt).</summary>
        internal void Drift(float dt)
        {
            if (IsStaticLike)
                return;
            position += LinearVelocity * dt;
            rotation += AngularVelocity * dt;
        }

        internal void WakeUp()
        {
            Enabled = true;
            IdleTime = 0;
        }

        public void Dispose()
        {
            if (IsDisposed)
                return;
            IsDisposed = true;
        }

        internal void IntegrateVelocity(Vector2 gravity, float dt)
        {
            _previousLinearVelocity = LinearVelocity;
            _previousAngularVelocity = AngularVelocity;
            if (IsStaticLike)
            {
                ClearForce();
                ClearTorque();
                ClearImpulse();
                return;
            }
            _linearDrag = -LinearDragCoefficient * LinearVelocity;
            _rotationalDrag = -RotationalDragCoefficient * AngularVelocity;
            if (IsQuadraticDragEnabled)
            {
                _linearDrag -= LinearDragCoefficient * LinearVelocity.Length() * LinearVelocity;
                _rotationalDrag -= RotationalDragCoefficient * Math.Abs(AngularVelocity) * AngularVelocity;
            }
            Vector2 acceleration = (Force + _linearDrag) * InverseMass;
            if (!IgnoreGravity)
                acceleration += gravity;
            LinearVelocity += acceleration * dt + impulse * InverseMass;
            AngularVelocity += ((Torque + _rotationalDrag) * dt + angularImpulse) * InverseMomentOfInertia;
            ClearForce();
            ClearTorque();
            ClearImpulse();
        }

        internal void IntegratePosition(float dt)
        {
            _previousPosition = position;
            Moves = false;
            if (IsStaticLike)
                return;
            if (InverseMomentOfInertia == 0)
                AngularVelocity = 0;
            position += LinearVelocity * dt;
            Rotation = rotation + AngularVelocity * dt;
            Revolutions = (int)Math.Floor(TotalRotation / TwoPi);
            Moves = LinearVelocity != Vector2.Zero || AngularVelocity != 0;
        }

        internal static Vector2 Rotate(Vector2 v, float angle)
        {
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
            return new Vector2(v.X * c - v.Y * s, v.X * s + v.Y * c);
        }

        internal static float Cross(Vector2 a, Vector2 b)
        {
            return a.X * b.Y - a.Y * b.X;
        }
    }
}
