// A plain stand-in for Farseer Physics 2.x (no registry serves it), written from the calls that
// the parts make: see README.md (stubs). The factories make bodies, geoms, joints and springs;
// those given a simulator add what they make to it.
using System;
using System.Collections.Generic;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Dynamics.Joints;
using FarseerGames.FarseerPhysics.Dynamics.Springs;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Factories
{
    /// <summary>Bodies with the mass and moment of inertia of a plate of the shape.</summary>
    public class BodyFactory
    {
        public static readonly BodyFactory Instance = new BodyFactory();

        static Body Made(PhysicsSimulator simulator, float mass, float momentOfInertia)
        {
            Body body = new Body { Mass = mass, MomentOfInertia = momentOfInertia };
            simulator?.Add(body);
            return body;
        }

        public Body CreateRectangleBody(float width, float height, float mass) { return CreateRectangleBody(null, width, height, mass); }

        public Body CreateRectangleBody(PhysicsSimulator simulator, float width, float height, float mass)
        {
            return Made(simulator, mass, mass * (width * width + height * height) / 12);
        }

        public Body CreateCircleBody(float radius, float mass) { return CreateCircleBody(null, radius, mass); }

        public Body CreateCircleBody(PhysicsSimulator simulator, float radius, float mass)
        {
            return Made(simulator, mass, mass * radius * radius / 2);
        }

        public Body CreateEllipseBody(PhysicsSimulator simulator, float xRadius, float yRadius, float mass)
        {
            return Made(simulator, mass, mass * (xRadius * xRadius + yRadius * yRadius) / 4);
        }

        public Body CreatePolygonBody(Vertices vertices, float mass) { return CreatePolygonBody(null, vertices, mass); }

        /// <summary>The body starts at the outline's centroid, where a geom made from it is centred.</summary>
        public Body CreatePolygonBody(PhysicsSimulator simulator, Vertices vertices, float mass)
        {
            Body body = Made(simulator, mass, vertices.GetMomentOfInertia(mass));
            body.Position = vertices.GetCentroid();
            return body;
        }
    }

    public class GeomFactory
    {
        public static readonly GeomFactory Instance = new GeomFactory();

        static Geom Made(PhysicsSimulator simulator, Geom geom)
        {
            simulator?.Add(geom);
            return geom;
        }

        public Geom CreateRectangleGeom(Body body, float width, float height) { return CreateRectangleGeom(null, body, width, height); }

        public Geom CreateRectangleGeom(PhysicsSimulator simulator, Body body, float width, float height, Vector2 offset = default, float rotationOffset = 0, float collisionGridSize = 0)
        {
            return Made(simulator, new Geom(body, Vertices.CreateRectangle(width, height), offset, rotationOffset, collisionGridSize));
        }

        public Geom CreateCircleGeom(Body body, float radius, int numberOfEdges) { return CreateCircleGeom(null, body, radius, numberOfEdges); }

        public Geom CreateCircleGeom(PhysicsSimulator simulator, Body body, float radius, int numberOfEdges, Vector2 offset = default, float rotationOffset = 0, float collisionGridSize = 0)
        {
            Geom geom = new Geom(body, Vertices.CreateEllipse(radius, radius, numberOfEdges), offset, rotationOffset, collisionGridSize);
            geom.CircleRadius = radius;
            return Made(simulator, geom);
        }

        public Geom CreateEllipseGeom(PhysicsSimulator simulator, Body body, float xRadius, float yRadius, int numberOfEdges, float collisionGridSize = 0)
        {
            // The collisionGridSize argument is ignored in this stub: the call passes neither it
            // nor any grid size, so the geom is built with a grid size of 0. Farseer's own factory
            // passes the given size on to the geom it makes.
            return CreateEllipseGeom(simulator, body, xRadius, yRadius, numberOfEdges, Vector2.Zero, 0);
        }

        public Geom CreateEllipseGeom(PhysicsSimulator simulator, Body body, float xRadius, float yRadius, int numberOfEdges, Vector2 offset, float rotationOffset)
        {
            return Made(simulator, new Geom(body, Vertices.CreateEllipse(xRadius, yRadius, numberOfEdges), offset, rotationOffset, 0));
        }

        public Geom CreatePolygonGeom(PhysicsSimulator simulator, Body body, Vertices vertices, float collisionGridSize)
        {
            return Made(simulator, new Geom(body, vertices, collisionGridSize));
        }

        /// <summary>
        /// The outline as one geom: the outline-point test already handles concave outlines, so
        /// no split into convex pieces is needed.
        /// </summary>
        public List<Geom> CreateSATPolygonGeom(Body body, Vertices vertices, int maxPolygons)
        {
            return new List<Geom> { new Geom(body, vertices, 0) };
        }
    }

    public class JointFactory
    {
        public static readonly JointFactory Instance = new JointFactory();

        static T Made<T>(PhysicsSimulator simulator, T joint) where T : Joint
        {
            simulator?.Add(joint);
            return joint;
        }

        /// <summary>Anchors are in each body's own frame; the target distance is the one they have now.</summary>
        public PinJoint CreatePinJoint(PhysicsSimulator simulator, Body body1, Vector2 anchor1, Body body2, Vector2 anchor2)
        {
            return Made(simulator, new PinJoint(body1, anchor1, body2, anchor2));
        }

        /// <summary>The anchor is a world point.</summary>
        public RevoluteJoint CreateRevoluteJoint(PhysicsSimulator simulator, Body body1, Body body2, Vector2 anchor)
        {
            return Made(simulator, new RevoluteJoint(body1, body2, anchor));
        }

        public FixedRevoluteJoint CreateFixedRevoluteJoint(PhysicsSimulator simulator, Body body, Vector2 anchor)
        {
            return Made(simulator, new FixedRevoluteJoint(body, anchor));
        }

        /// <summary>Keeps the bodies' relative angle as it is now.</summary>
        public AngleJoint CreateAngleJoint(PhysicsSimulator simulator, Body body1, Body body2, float softness, float biasFactor)
        {
            AngleJoint joint = new AngleJoint(body1, body2) { TargetAngle = body2.Rotation - body1.Rotation, Softness = softness, BiasFactor = biasFactor };
            return Made(simulator, joint);
        }

        /// <summary>Keeps the body's angle as it is now.</summary>
        public FixedAngleJoint CreateFixedAngleJoint(PhysicsSimulator simulator, Body body)
        {
            return Made(simulator, new FixedAngleJoint(body) { TargetAngle = body.Rotation });
        }

        public AngleLimitJoint CreateAngleLimitJoint(PhysicsSimulator simulator, Body body1, Body body2, float min, float max)
        {
            return Made(simulator, new AngleLimitJoint(body1, body2, min, max));
        }

        public SliderJoint CreateSliderJoint(Body body1, Vector2 anchor1, Body body2, Vector2 anchor2, float min, float max)
        {
            return CreateSliderJoint(null, body1, anchor1, body2, anchor2, min, max);
        }

        /// <summary>Anchors are in each body's own frame.</summary>
        public SliderJoint CreateSliderJoint(PhysicsSimulator simulator, Body body1, Vector2 anchor1, Body body2, Vector2 anchor2, float min, float max)
        {
            return Made(simulator, new SliderJoint(body1, anchor1, body2, anchor2, min, max));
        }
    }

    public class SpringFactory
    {
        public static readonly SpringFactory Instance = new SpringFactory();

        static T Made<T>(PhysicsSimulator simulator, T spring) where T : Spring
        {
            simulator?.Add(spring);
            return spring;
        }

        public LinearSpring CreateLinearSpring(PhysicsSimulator simulator, Body body1, Vector2 attachPoint1, Body body2, Vector2 attachPoint2, float springConstant, float dampingConstant)
        {
            return Made(simulator, new LinearSpring(body1, attachPoint1, body2, attachPoint2, springConstant, dampingConstant));
        }

        public FixedLinearSpring CreateFixedLinearSpring(PhysicsSimulator simulator, Body body, Vector2 bodyAttachPoint, Vector2 worldAttachPoint, float springConstant, float dampingConstant)
        {
            return Made(simulator, new FixedLinearSpring(body, bodyAttachPoint, worldAttachPoint, springConstant, dampingConstant));
        }

        public AngleSpring CreateAngleSpring(PhysicsSimulator simulator, Body body1, Body body2, float springConstant, float dampingConstant)
        {
            return Made(simulator, new AngleSpring(body1, body2, springConstant, dampingConstant));
        }

        public FixedAngleSpring CreateFixedAngleSpring(PhysicsSimulator simulator, Body body, float springConstant, float dampingConstant)
        {
            return Made(simulator, new FixedAngleSpring(body, springConstant, dampingConstant));
        }
    }
}
