/*
 * Builds the player's physics presence and drives it from the mouse each frame. It consists of a
 * body with an ellipse's mass properties, a diamond polygon geom and two arms. Update compares the
 * current mouse state with the previous one: a left or right press calls Throw on that side's arm
 * with the cursor's world position, and a release calls BeginRetract. It then updates both arms
 * and holds the body upright. SetupPhysics must run before Update, and Update cannot follow
 * ClearPhysics, which nulls the body, geom and arms.
 */
using System.Collections.Generic;
using FarseerGames.FarseerPhysics;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using Obbenix.Geometry;
using Microsoft.Xna.Framework.Input;

namespace StretchyGame
{
    class Hero
    {
        public const float width = 32, height = 64;

        /// <summary>
        /// Diamond with tips at top (0,32), right (16,0), bottom (0,-32) and left (-16,0), matching
        /// the 32x64 size.
        /// </summary>
        public static readonly Vector2[] shape = new Vector2[]
        {
            new Vector2(0, height / 2),
            new Vector2(width / 2, 0),
            new Vector2(0, -height / 2),
            new Vector2(-width / 2, 0)
        };

        public const float mass = 1;
        public Body body;
        public Geom geom;

        Arm leftArm, rightArm;

        public void SetupPhysics(PhysicsSimulator physics)
        {
            body = BodyFactory.Instance.CreateEllipseBody(physics, width, height, mass);
            // Infinite inertia stops collisions from spinning the body; Update also zeroes the
            // rotation each frame.
            body.MomentOfInertia = float.PositiveInfinity;

            geom = GeomFactory.Instance.CreatePolygonGeom(physics, body, new Vertices(shape), -1);
            geom.RestitutionCoefficient = 0.1f;
            geom.FrictionCoefficient = 0.5f;
            geom.CollisionGroup = 12345;

            // Both arms are anchored at the same offset, (0,16) for a height of 64.
            leftArm = new Arm(new Vector2(0, height / 4));
            leftArm.SetupPhysics(physics, this);

            rightArm = new Arm(new Vector2(0, height / 4));
            rightArm.SetupPhysics(physics, this);
        }

        public void ClearPhysics(PhysicsSimulator physics)
        {
            physics.Remove(body);
            body = null;

            physics.Remove(geom);
            geom = null;

            leftArm.ClearPhysics(physics);
            leftArm = null;

            rightArm.ClearPhysics(physics);
            rightArm = null;
        }

        MouseState mouseState, lastMouseState;

        public void Update(Camera camera, PhysicsSimulator physics, double seconds)
        {
            // The default MouseState has every button released, so a button already held on the
            // first frame counts as a press.
            lastMouseState = mouseState;
            mouseState = Mouse.GetState();
            var mousePosition = camera.ClientToWorld(new Vector2(mouseState.X, mouseState.Y));

            if (lastMouseState.LeftButton == ButtonState.Released && mouseState.LeftButton == ButtonState.Pressed)
            {
                leftArm.Throw(mousePosition);
            }
            else if (lastMouseState.LeftButton == ButtonState.Pressed && mouseState.LeftButton == ButtonState.Released)
            {
                leftArm.BeginRetract();
            }

            if (lastMouseState.RightButton == ButtonState.Released && mouseState.RightButton == ButtonState.Pressed)
            {
                rightArm.Throw(mousePosition);
            }
            else if (lastMouseState.RightButton == ButtonState.Pressed && mouseState.RightButton == ButtonState.Released)
            {
                rightArm.BeginRetract();
            }

            leftArm.Update(camera, physics, seconds);
            rightArm.Update(camera, physics, seconds);

            body.Rotation = 0;
        }
    }
}
