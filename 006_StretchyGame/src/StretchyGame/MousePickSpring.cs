/*
 * Lets the right mouse button drag physics bodies. A press over a body attaches a fixed linear
 * spring from the clicked point on the body to the cursor. The spring's world end then follows the
 * cursor each frame, and release disposes the spring. Update must run once per frame, because
 * presses and releases are found by comparing this frame's mouse state with the last.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Mathematics;

using Obbenix.Geometry;

namespace StretchyGame
{
	class MousePickSpring
	{
		private FarseerGames.FarseerPhysics.Dynamics.Springs.FixedLinearSpring spring;

		//one per frame state
		MouseState lastMouseState;
		MouseState mouseState;

		public void Update(Camera camera, FarseerGames.FarseerPhysics.PhysicsSimulator physics)
		{
			lastMouseState = mouseState;
			mouseState = Mouse.GetState();

			var mouseWorldSpace = camera.ClientToWorld(new Vector2(mouseState.X, mouseState.Y));

			// Press edge: released last frame and pressed now. The spring's last two arguments are
			// set to 100 and 50 times the body's mass.
			if ((lastMouseState.RightButton == ButtonState.Released)
				&& (mouseState.RightButton == ButtonState.Pressed))
			{
				var collidedWith = physics.Collide(mouseWorldSpace);
				if (collidedWith != null)
				{
					float mass = collidedWith.Body.Mass;
					spring = SpringFactory.Instance.CreateFixedLinearSpring(
						physics, collidedWith.Body, collidedWith.Body.GetLocalPosition(mouseWorldSpace),
						mouseWorldSpace, mass * 100, mass * 50);
				}
			}
			else if ((lastMouseState.RightButton == ButtonState.Pressed)
				&& (mouseState.RightButton == ButtonState.Released))
			{
				// Only a live spring is disposed, and the field is cleared so the follow step
				// below stops.
				if (spring != null && !spring.IsDisposed)
				{
					spring.Dispose();
					spring = null;
				}
			}

			if (spring != null)
			{
				spring.WorldAttachPoint = mouseWorldSpace;
			}
		}

		public void Rebase(Vector2 worldDelta)
		{
			if (spring != null)
			{
				spring.WorldAttachPoint += worldDelta;
			}
		}
	}
}
