/*
 * Player character with a physics body and two throwable arms driven by the mouse. SetupPhysics
 * must run before Update or Rebase, since they use the body and arms it creates. Each Update
 * detects a fresh left click and throws the next arm in turn. It also retracts arms on timeouts,
 * records the last grabbed tile and updates both arms with a sway weight.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Obbenix;
using Obbenix.Geometry;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics;

namespace StretchyGame
{
	class Hero
	{
		public const float width = 32f;
		public const float height = 64f;
		public const float mass = 1.00f;

        /// <summary>
        /// A diamond as wide and tall as the hero, centred on the body; it is the collision
        /// polygon, while the body mass comes from an ellipse of the same size.
        /// </summary>
        public static readonly Vector2[] shape = new[]
        {
            new Vector2(0, height / 2),
            new Vector2(width / 2, 0),
            new Vector2(0, -height / 2),
            new Vector2(-width / 2, 0),
        };

        // public fields for drawing
		public Body body;
		public Geom geom;
		public Arm leftArm;
		public Arm rightArm;

		MouseState lastMouseState;
		MouseState mouseState;
		bool queueThrow;
		bool nextArmIsLeft = false;

		double throwTimeout = 2.0;
        double throwTimer = 0;
		double grabTimeout = 2.0;
        double grabTimer = 0;

		public void SetupPhysics(PhysicsSimulator physics, Vector2 playerStart)
		{
            body = BodyFactory.Instance.CreateEllipseBody(physics, width, height, mass);
			body.Position = playerStart;
			// Infinite moment of inertia stops torques turning the body; Update also zeroes
			// Rotation each frame.
			body.MomentOfInertia = float.PositiveInfinity;

			geom = GeomFactory.Instance.CreatePolygonGeom(physics, body, new Vertices(shape), -1);
			geom.RestitutionCoefficient = 0.1f;
			geom.FrictionCoefficient = 0.500f;
			geom.CollisionCategories = CollisionCategoryOf.Hero;
			geom.CollidesWith = CollidableWith.Hero;

			leftArm = new Arm(new Vector2(0, 16));
			leftArm.SetupPhysics(physics, this);
			rightArm = new Arm(new Vector2(0, 16));
			rightArm.SetupPhysics(physics, this);
		}

        public void ClearPhysics(PhysicsSimulator physics)
        {
            physics.Remove(body);

            physics.Remove(geom);
            geom = null;

            this.leftArm.ClearPhysics(physics);
            this.leftArm = null;

            this.rightArm.ClearPhysics(physics);
            this.rightArm = null;
        }

		public Vector2 Position { get { return this.body.Position; } }

		public Point LastGrab { get; private set; }

		public void Update(Camera camera, PhysicsSimulator physics, double seconds)
		{
			lastMouseState = mouseState;
			mouseState = Mouse.GetState();

            var mouseWorldPosition = camera.ClientToWorld(new Vector2(mouseState.X, mouseState.Y));

			// A click counts only on the released-to-pressed edge; the throw stays queued across
			// frames until the arm whose turn it is has retracted.
			if (lastMouseState.LeftButton == ButtonState.Released &&
				mouseState.LeftButton == ButtonState.Pressed)
			{
				queueThrow = true;
			}

			throwTimer += seconds;

			if (queueThrow)
			{
				if (nextArmIsLeft)
				{
					if (leftArm.Retracted)
					{
						// Throwing one arm starts retracting the other, and both timers restart.
						rightArm.BeginRetract();

						leftArm.Throw(mouseWorldPosition);
						queueThrow = false;
						nextArmIsLeft = false;
						throwTimer = 0;
                        grabTimer = 0;
					}
				}
				else
				{
					if (rightArm.Retracted)
					{
						leftArm.BeginRetract();

						rightArm.Throw(mouseWorldPosition);
						queueThrow = false;
						nextArmIsLeft = true;
						throwTimer = 0;
                        grabTimer = 0;
					}
				}
			}
			else
			{
				bool armIsGrabbing = leftArm.IsGrabbing || rightArm.IsGrabbing;
                // With no grab, both arms are pulled back once throwTimeout (2 s) has passed since
                // the last throw; a grab held longer than grabTimeout also pulls both back.
                if (throwTimer > throwTimeout && !armIsGrabbing)
				{
					leftArm.BeginRetract();
					rightArm.BeginRetract();
				}

                if (armIsGrabbing)
                {
                    this.grabTimer += seconds;
                    if (grabTimer > grabTimeout)
                    {
                        leftArm.BeginRetract();
                        rightArm.BeginRetract();
                    }
                }
			}

			if (leftArm.IsGrabbing)
			{
                this.LastGrab = new Point(leftArm.GrabbedTile.X, leftArm.GrabbedTile.Y);
			}

			// If both arms grab, the right arm's tile wins because it is written last.
			if (rightArm.IsGrabbing)
			{
                this.LastGrab = new Point(rightArm.GrabbedTile.X, rightArm.GrabbedTile.Y);
			}

            // The sway weight is 0 for the first second of grabbing and rises to 1 at two seconds,
            // so grabTimer 1.5 gives 0.5; arms that are not grabbing get 0.
            float swayFadeIn = MathHelper.Clamp((float)(this.grabTimer - 1.0), 0, 1);

            this.leftArm.Update(camera, physics, seconds, this.leftArm.IsGrabbing ? swayFadeIn : 0);
            this.rightArm.Update(camera, physics, seconds, this.rightArm.IsGrabbing ? swayFadeIn : 0);

            this.body.Rotation = 0;
		}

		public void Rebase(Vector2 worldDelta, int rebaseByTiles)
		{
			this.body.Position += worldDelta;

			this.leftArm.Rebase(worldDelta);
			this.rightArm.Rebase(worldDelta);

            // LastGrab moves in tile counts, so only its X shifts, by rebaseByTiles rather than by
            // worldDelta.
            this.LastGrab = new Point(LastGrab.X + rebaseByTiles, LastGrab.Y);
		}
	}
}
