/*
 * Puts a static boundary around the play area in a Farseer simulator and draws a debug view of the
 * simulation. WorldPhysicsBorder stores the world's half size and the wall half thickness, and
 * touches the simulator only in AddToSimulator, which builds one static body carrying four
 * rectangle geoms. PhysicsOverlay walks the simulator's geom, spring and joint lists and queues
 * outlines, lines and points into the Overlay it was given, picking a style from each object's
 * type and state.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics.Joints;
using FarseerGames.FarseerPhysics.Dynamics.Springs;
using FarseerGames.FarseerPhysics.Factories;
using Microsoft.Xna.Framework.Input;
using OverlayDrawing;
using Obbenix.Graphics;

namespace StretchyGame
{
	class WorldPhysicsBorder
	{
		Vector2 halfWorldSize;
		float halfBorderWidth;
		Body body;
		List<Geom> geoms = new List<Geom>();

		public WorldPhysicsBorder(Vector2 halfWorldSize, float halfBorderWidth)
		{
			this.halfWorldSize = halfWorldSize;
			this.halfBorderWidth = halfBorderWidth;
		}

		public void AddToSimulator(PhysicsSimulator physics)
		{
			// Full extents include wall thickness on both sides: half size (100,50) with half
			// border 5 gives 210 by 110, so each wall reaches 5 units inside and 5 outside the
			// edge, and the walls overlap at the corners.
			float worldWidth = 2 * (halfWorldSize.X + halfBorderWidth);
			float worldHeight = 2 * (halfWorldSize.Y + halfBorderWidth);
			// One body carries all four walls and is made static right after creation, so
			// collisions do not move it.
			body = BodyFactory.Instance.CreateRectangleBody(physics,worldWidth,worldHeight,10000);
			body.IsStatic = true;
			// Top and bottom walls span the full width at y = ±halfWorldSize.Y; the next two span
			// the full height at x = ±halfWorldSize.X.
			geoms.Add(GeomFactory.Instance.CreateRectangleGeom(physics,body,worldWidth,2 * halfBorderWidth,new Vector2(0,halfWorldSize.Y),0f,-1f));
			geoms.Add(GeomFactory.Instance.CreateRectangleGeom(physics,body,worldWidth,2 * halfBorderWidth,new Vector2(0,-halfWorldSize.Y),0f,-1f));
			geoms.Add(GeomFactory.Instance.CreateRectangleGeom(physics,body,2 * halfBorderWidth,worldHeight,new Vector2(-halfWorldSize.X,0),0f,-1f));
			geoms.Add(GeomFactory.Instance.CreateRectangleGeom(physics,body,2 * halfBorderWidth,worldHeight,new Vector2(halfWorldSize.X,0),0f,-1f));
		}
	}

	class PhysicsOverlay
	{
        /// <summary>
        /// Geom colours by state: magenta sensors, blue static, red moving, yellow enabled but not
        /// moving, green disabled.
        /// </summary>
        static readonly LineStyle geomSensorStyle = new LineStyle(Color.Magenta.Alpha(0.5f), 1);
        static readonly LineStyle geomStaticStyle = new LineStyle(Color.Blue, Color.Black, 1);
        static readonly LineStyle geomAwakeStyle = new LineStyle(Color.Red, Color.Black, 1);
        static readonly LineStyle geomRestStyle = new LineStyle(Color.Yellow, Color.Black, 1);
        static readonly LineStyle geomSleepStyle = new LineStyle(Color.Green, Color.Black, 1);

        static readonly LineStyle jointAngleStyle = new LineStyle(Color.Magenta.Alpha(0.6f), 4);
        static readonly LineStyle jointLinearStyle = new LineStyle(Color.Purple, Color.White, 2);

		Overlay overlay;
        public PhysicsOverlay(Overlay overlay)
        {
            this.overlay = overlay;
        }

        void GeomOutline(Geom geom,LineStyle style)
        {
            overlay.Outline(style, geom.WorldVertices);
        }

		/// <summary>
		/// Holding F8 skips the whole overlay for this call.
		/// </summary>
		public void FillOverlay(PhysicsSimulator physics)
		{
			if(Keyboard.GetState().IsKeyDown(Keys.F8)) // DEBUG
			{
				return;
			}

			foreach(Geom geom in physics.GeomList)
			{
				// A geom whose body is disabled is drawn only when IsAutoIdle is set on that body.
				if(geom.Body.IsAutoIdle || geom.Body.Enabled)
				{
					// Check order picks the style: no collision response means sensor even on a
					// static body, and static wins over the sleep and motion checks.
					if(!geom.CollisionResponseEnabled)
					{
						GeomOutline(geom,geomSensorStyle);
					}
					else if(geom.Body.IsStatic)
					{
						GeomOutline(geom,geomStaticStyle);
					}
					else if(!geom.Body.Enabled)
					{
						GeomOutline(geom,geomSleepStyle);
					}
					else if(geom.Body.Moves)
					{
						GeomOutline(geom,geomAwakeStyle);
					}
					else
					{
						GeomOutline(geom,geomRestStyle);
					}
				}
			}

			foreach(Spring spring in physics.SpringList)
			{
				if(spring.Enabled)
				{
					// Attach points are body-local and go through GetWorldPosition; the fixed
					// spring's other end is already in world coordinates.
					if(spring is FixedLinearSpring)
					{
						Body body = ((FixedLinearSpring)spring).Body;
						Vector2 p0 = body.GetWorldPosition(((FixedLinearSpring)spring).BodyAttachPoint);
						Vector2 p1 = ((FixedLinearSpring)spring).WorldAttachPoint;
                        overlay.Line(jointLinearStyle, p0, p1);
					}
					else if(spring is LinearSpring)
					{
						Body body1 = ((LinearSpring)spring).Body1;
						Vector2 p0 = body1.GetWorldPosition(((LinearSpring)spring).AttachPoint1);
						Body body2 = ((LinearSpring)spring).Body2;
						Vector2 p1 = body2.GetWorldPosition(((LinearSpring)spring).AttachPoint2);
                        overlay.Line(jointLinearStyle, p0, p1);
					}
					else if(spring is FixedAngleSpring)
					{
						// Angle springs have no attach points, so they are shown at body centres:
						// a point for the fixed form, otherwise a line between the two bodies.
						Body body = ((FixedAngleSpring)spring).Body;
                        overlay.Point(jointAngleStyle, body.Position);
					}
					else if(spring is AngleSpring)
					{
						Body body1 = ((AngleSpring)spring).Body1;
						Body body2 = ((AngleSpring)spring).Body2;
                        overlay.Line(jointAngleStyle, body1.Position, body2.Position);
					}
				}
			}

			foreach(Joint joint in physics.JointList)
			{
				if(joint.Enabled)
				{
					if(joint is FixedRevoluteJoint)
					{
                        // Revolute joints show as a point at the anchor; pin and slider joints as
                        // a line between their two world anchors.
                        overlay.Point(jointLinearStyle, ((FixedRevoluteJoint)joint).Anchor);
					}
					else if(joint is RevoluteJoint)
					{
                        overlay.Point(jointLinearStyle, ((RevoluteJoint)joint).CurrentAnchor);
					}
					else if(joint is PinJoint)
					{
						Vector2 p0 = ((PinJoint)joint).WorldAnchor1;
                        Vector2 p1 = ((PinJoint)joint).WorldAnchor2;
                        overlay.Line(jointLinearStyle, p0, p1);
					}
					else if(joint is SliderJoint)
					{
						// A slider joining two static bodies is not drawn.
						if(!((SliderJoint)joint).Body1.IsStatic || !((SliderJoint)joint).Body2.IsStatic)
						{
							Vector2 p0 = ((SliderJoint)joint).WorldAnchor1;
                            Vector2 p1 = ((SliderJoint)joint).WorldAnchor2;
                            overlay.Line(jointLinearStyle, p0, p1);
						}
					}
					else if(joint is FixedAngleJoint)
					{
						// Angle and angle-limit joints are drawn like angle springs: a point for
						// fixed forms, a line between body centres otherwise.
						Body body = ((FixedAngleJoint)joint).Body;
                        overlay.Point(jointAngleStyle, body.Position);
					}
					else if(joint is AngleJoint)
					{
						Body body1 = ((AngleJoint)joint).Body1;
						Body body2 = ((AngleJoint)joint).Body2;
                        overlay.Line(jointAngleStyle, body1.Position, body2.Position);
					}
					else if(joint is FixedAngleLimitJoint)
					{
						Body body = ((FixedAngleLimitJoint)joint).Body;
                        overlay.Point(jointAngleStyle, body.Position);
					}
					else if(joint is AngleLimitJoint)
					{
						Body body1 = ((AngleLimitJoint)joint).Body1;
						Body body2 = ((AngleLimitJoint)joint).Body2;
                        overlay.Line(jointAngleStyle, body1.Position, body2.Position);
					}
				}
			}
		}
	}
}
