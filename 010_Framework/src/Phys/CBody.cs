/*
 * Wraps a Farseer 2D rigid body and its collision geoms so game code can work in 3D, mapping the X
 * and Z axes onto the physics plane and reporting Y as zero. The constructor picks a shape, which
 * creates the body and geoms, then sets position, rotation, drag, restitution, friction and hooks
 * OnCollision on each geom. Remove unhooks and removes them again. Angular drag is kept out of
 * Farseer and applied as a torque from Update each step. GetState and SetState copy the body's
 * motion fields, including previous-step values, to snapshot and restore it.
 */
using System.Collections.Generic;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;
using Microsoft.Xna.Framework;


namespace Framework.Phys
{
    public class CBody
    {
        public enum EShape
        {
            BOX,
            SPHERE,
            CAR
        }

        /// <summary>
        /// mSize.mX is the width (or radius for a sphere) and mSize.mZ the length; mPivotOffset is
        /// read only by the car shape.
        /// </summary>
        public struct TParams
        {
            public EShape mShape;
            public TVector3 mSize;
            public float mPivotOffset;
            public float mMass;
            public float mLinearDrag;
            public float mAngularDrag;
            public float mRestitution;
            public float mFriction;
        }

        /// <summary>
        /// Filled by OnCollision and passed to the collision callback.
        /// </summary>
        public struct TCollisionInfo
        {
            public bool mStatic;
            public float mVelocityDifference;           
        }

        public struct TStateData
        {
            public Vector2 mLinearVelocity;
            public Vector2 mPreviousLinearVelocity;
            public float mAngularVelocity;
            public float mPreviousAngularVelocity;
            public Vector2 mPosition;
            public Vector2 mPreviousPosition;
            public float mRotation;
            public int mRevolutions;
            public float mTotalRotation;
            public Vector2 mForce;
            public float mTorque;
            public Vector2 mImpulse;
            public Vector2 mLinearDrag;
            public float mRotationalDrag;
        }



        public delegate void CollisionCallback(TCollisionInfo info);

        private Body mBody;
        private Geom[] mGeoms;
        private float mAngularDrag;
        private CollisionCallback mCollisionCB;



        internal CBody(TParams param, TVector3 position, TAngle rotation, PhysicsSimulator simulator)
        {
            // The angle direction is flipped before conversion, and GetRotation flips it back, so
            // angles round-trip in the game's convention.
            rotation.InvertClockwise();

            switch (param.mShape)
            {
                case EShape.BOX:
                    CreateBox(param, simulator);
                    break;
                case EShape.SPHERE:
                    CreateSphere(param, simulator);
                    break;
                case EShape.CAR:
                    CreateCar(param, simulator);
                    break;
            }

            // The game's X and Z become the physics X and Y; the height is dropped.
            mBody.Position = position.ToXnaVector2XZ();
            mBody.Rotation = rotation.ToRadians(true);
            mBody.LinearDragCoefficient = param.mLinearDrag;

            mBody.IsQuadraticDragEnabled = false;
            // Farseer's rotational drag is switched off because UpdateAngularDrag applies its own
            // drag torque each step.
            mBody.RotationalDragCoefficient = 0f;
            // The physics plane stands for the horizontal XZ plane, so gravity has no role in it.
            mBody.IgnoreGravity = true;
            mBody.IsAutoIdle = false;

            for (int i = 0; i < mGeoms.Length; i++)
            {
                mGeoms[i].RestitutionCoefficient = param.mRestitution;
                mGeoms[i].FrictionCoefficient = param.mFriction;
                // Every geom of the body reports to the same handler, so either geom of a car can
                // trigger the callback.
                mGeoms[i].OnCollision += OnCollision;
            }

            mAngularDrag = param.mAngularDrag;

            mCollisionCB = null;
        }


        public void SetCollisionCallback(CollisionCallback cb)
        {
            mCollisionCB = cb;
        }


        private void CreateBox(TParams param, PhysicsSimulator simulator)
        {
            mBody = BodyFactory.Instance.CreateRectangleBody(simulator, param.mSize.mX, param.mSize.mZ, param.mMass);
            mGeoms = new Geom[1];
            mGeoms[0] = GeomFactory.Instance.CreateRectangleGeom(simulator, mBody, param.mSize.mX, param.mSize.mZ);
        }

        private void CreateSphere(TParams param, PhysicsSimulator simulator)
        {
            mBody = BodyFactory.Instance.CreateCircleBody(simulator, param.mSize.mX, param.mMass);
            mGeoms = new Geom[1];
            // The circle is approximated by a 20-edge polygon with radius mSize.mX.
            mGeoms[0] = GeomFactory.Instance.CreateCircleGeom(simulator, mBody, param.mSize.mX, 20);
        }

        private void CreateCar(TParams param, PhysicsSimulator simulator)
        {
            mBody = BodyFactory.Instance.CreateRectangleBody(simulator, param.mSize.mX, param.mSize.mZ, param.mMass);
            mGeoms = new Geom[2];

            // The car is a rectangle shortened by h plus an ellipse at its +Z end. For size X=2,
            // Z=4 and pivot 0: radius 1, h 0.5, a 2 by 3.5 rectangle centred at (0,-0.25) spanning
            // -2 to 1.5, and an ellipse with radii 1 and 0.5 centred at (0,1.5) reaching out to 2.
            float radius = param.mSize.mX / 2f;
            float h = radius / 2f;
            int edges = 20;
           
            mGeoms[0] = GeomFactory.Instance.CreateRectangleGeom(simulator, mBody, param.mSize.mX, param.mSize.mZ - h, new Vector2(0f, param.mPivotOffset - h/2f), 0f);
            mGeoms[1] = GeomFactory.Instance.CreateEllipseGeom(simulator, mBody, radius, h, edges, new Vector2(0f, param.mPivotOffset + param.mSize.mZ / 2f - h), 0f);
        }


        /// <summary>
        /// Leaves mBody and mGeoms null, so this must be the last call made on the body.
        /// </summary>
        internal void Remove(PhysicsSimulator simulator)
        { 
            simulator.Remove(mBody);

            for (int i = 0; i < mGeoms.Length; i++)
            {
                mGeoms[i].OnCollision -= OnCollision;
                simulator.Remove(mGeoms[i]);
            }

            mBody = null;
            mGeoms = null;
        }


        /// <summary>
        /// Meant to be called once per simulation step, since each call adds one step's drag
        /// torque.
        /// </summary>
        internal void Update(TTime elapsed)
        {           
            UpdateAngularDrag();
        }


        public TVector3 GetPosition()
        {
            return new TVector3(mBody.Position.X, 0f, mBody.Position.Y);
        }

        public TAngle3 GetRotation()
        {
            TAngle angle = new TAngle(mBody.Rotation, false); // left handed uses radians
            angle.InvertClockwise(); // left handed is counter-clockwise
            return new TAngle3(angle, TAngle.Zero(), TAngle.Zero());
        }


        public void SetLinearDrag(float drag)
        {
            mBody.LinearDragCoefficient = drag;
        }


        public void ApplyForce(TVector3 force)
        {
            mBody.ApplyForce(force.ToXnaVector2XZ());
        }

        public void ApplyForceAtLocalPoint(TVector3 force, TVector3 point)
        {
            mBody.ApplyForceAtLocalPoint(force.ToXnaVector2XZ(), point.ToXnaVector2XZ());
        }

        /// <summary>
        /// Pushes with a fixed magnitude toward the target whatever the distance: from (0,0,0)
        /// toward (3,0,4) with amount 10 the force is (6,0,8). No force is applied when already at
        /// the target, which also avoids normalizing a zero vector.
        /// </summary>
        public void ApplyGotoForce(TVector3 targetPos, float amount)
        {
            TVector3 pos = GetPosition();
            TVector3 vec = targetPos - pos;

            if (!vec.IsZero())
                ApplyForce(vec.GetNormalized() * amount);
        }

        public void ApplyImpulse(TVector3 force)
        {
            mBody.ApplyImpulse(force.ToXnaVector2XZ());
        }

        public void ApplyTorque(TVector3 torque)
        {
            // Only mX is used, as the torque about the axis normal to the physics plane.
            mBody.ApplyTorque(torque.mX);
        }

        public void ApplyAngularImpulse(float impulse)
        {
            mBody.ApplyAngularImpulse(impulse);
        }

        public TVector3 GetLinearVelocityVector()
        {
            return new TVector3(mBody.LinearVelocity.X, 0f, mBody.LinearVelocity.Y);
        }

        public float GetLinearVelocity()
        {
            return GetLinearVelocityVector().Length();
        }

        public float GetAngularVelocity()
        {
            return mBody.AngularVelocity;
        }



        /// <summary>
        /// The drag torque is -w * max(|w|, 1) * drag, so it grows linearly below 1 rad/s and
        /// quadratically above. With drag 0.5, w=3 gives -4.5 and w=0.5 gives -0.25.
        /// </summary>
        private void UpdateAngularDrag()
        {
            float omega = CMathUtils.Abs(mBody.AngularVelocity);
            omega = CMathUtils.Clamp(omega, 1f, omega);
            float torque = -mBody.AngularVelocity * omega * mAngularDrag;
            mBody.ApplyTorque(torque);            
        }

        public float GetAngularDrag()
        {
            return mAngularDrag;
        }


        private bool OnCollision(Geom geometry1, Geom geometry2, ContactList contactList)
        {
            if (mCollisionCB != null)
            {
                TCollisionInfo info;            
                info.mStatic = geometry1.Body.IsStatic || geometry2.Body.IsStatic;            
                // Speed of the bodies relative to each other: velocities (3,0) and (0,4) give 5.
                info.mVelocityDifference = Vector2.Distance(geometry1.Body.LinearVelocity, geometry2.Body.LinearVelocity);
                mCollisionCB(info);
            }

            // Returning true keeps the contact, so the callback only observes collisions and never
            // cancels them.
            return true;
        }



        // State
        public TStateData GetState()
        {
            // Reads the body's internal previous-step and drag fields directly, not just its
            // public motion, so a restored body continues exactly as the snapshot would have.
            TStateData state;
            state.mLinearVelocity = mBody.LinearVelocity;
            state.mPreviousLinearVelocity = mBody._previousLinearVelocity;
            state.mAngularVelocity = mBody.AngularVelocity;
            state.mPreviousAngularVelocity = mBody._previousAngularVelocity;
            state.mPosition = mBody.Position;
            state.mPreviousPosition = mBody._previousPosition;
            state.mRotation = mBody.Rotation;
            state.mRevolutions = mBody.Revolutions;
            state.mTotalRotation = mBody.TotalRotation;
            state.mForce = mBody.Force;
            state.mTorque = mBody.Torque;
            state.mImpulse = mBody.impulse;
            state.mLinearDrag = mBody._linearDrag;
            state.mRotationalDrag = mBody._rotationalDrag;
            return state;
        }

        /// <summary>
        /// Writes back every field GetState captured, replacing the body's current motion, forces
        /// and accumulated rotation.
        /// </summary>
        public void SetState(TStateData data)
        {
            mBody.LinearVelocity = data.mLinearVelocity;
            mBody._previousLinearVelocity = data.mPreviousLinearVelocity;
            mBody.AngularVelocity = data.mAngularVelocity;
            mBody._previousAngularVelocity = data.mPreviousAngularVelocity;
            mBody.Position = data.mPosition;
            mBody._previousPosition = data.mPreviousPosition;
            mBody.Rotation = data.mRotation;
            mBody.Revolutions = data.mRevolutions;
            mBody.TotalRotation = data.mTotalRotation;
            mBody.Force = data.mForce;
            mBody.Torque = data.mTorque;
            mBody.impulse = data.mImpulse;
            mBody._linearDrag = data.mLinearDrag;
            mBody._rotationalDrag = data.mRotationalDrag;
        }
    }
}
