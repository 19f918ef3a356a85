/*
 * Lets the middle mouse button drag a physics body. A press over a geom attaches a fixed linear
 * spring from that point on the body to the cursor, each frame moves the spring's world anchor to
 * the cursor, and a release disposes it. A press over empty space leaves no spring.
 */
using FarseerGames.FarseerPhysics.Dynamics.Springs;
using Obbenix.Geometry;
using FarseerGames.FarseerPhysics;
using Microsoft.Xna.Framework.Input;
using FarseerGames.FarseerPhysics.Factories;

namespace StretchyGame
{
    class MousePickSpring
    {
        FixedLinearSpring spring;
        MouseState lastMouseState, mouseState;

        public void Update(Camera camera, PhysicsSimulator physics)
        {
            lastMouseState = mouseState;
            mouseState = Mouse.GetState();
            Microsoft.Xna.Framework.Vector2 worldMousePosition = camera.ClientToWorld(new Microsoft.Xna.Framework.Vector2(mouseState.X, mouseState.Y));

            if (lastMouseState.MiddleButton == ButtonState.Released && mouseState.MiddleButton == ButtonState.Pressed)
            {
                var geom = physics.Collide(worldMousePosition);
                if (geom != null)
                {
                    float bodyMassQuantity = geom.Body.Mass;
                    // Stiffness and damping scale with the body's mass, at 100 and 50 times, so a
                    // body of mass 2 gets 200 and 100.
                    spring = SpringFactory.Instance.CreateFixedLinearSpring(
                        physics,
                        geom.Body,
                        geom.Body.GetLocalPosition(worldMousePosition),
                        worldMousePosition,
                        bodyMassQuantity * 100f,
                        bodyMassQuantity * 50f);
                }
            }
            else if (lastMouseState.MiddleButton == ButtonState.Pressed && mouseState.MiddleButton == ButtonState.Released)
            {
                // The IsDisposed check avoids disposing a spring that was already disposed
                // elsewhere.
                if (spring != null && !spring.IsDisposed)
                {
                    spring.Dispose();
                    spring = null;
                }
            }

            if (spring != null)
            {
                spring.WorldAttachPoint = worldMousePosition;
            }
        }
    }
}
