// A plain stand-in for Farseer Physics 2.x (no registry serves it), written from the calls that
// the parts make: see README.md (stubs). Controllers act on the world each step.
using System;
using FarseerGames.FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Controllers
{
    public abstract class Controller
    {
        public bool Enabled = true;

        internal abstract void Update(float dt);
    }

    /// <summary>
    /// Puts auto-idle bodies to sleep (disables them) once they have moved slower than their
    /// MinimumVelocity for MaxIdleTime seconds, and wakes sleeping ones when a moving body comes
    /// within ActivationDistance of them.
    /// </summary>
    public class InactivityController : Controller
    {
        public float ActivationDistance = 100;
        public float MaxIdleTime = 2;
        readonly PhysicsSimulator simulator;

        public InactivityController(PhysicsSimulator simulator)
        {
            this.simulator = simulator;
        }

        internal override void Update(float dt)
        {
            foreach (Body body in simulator.BodyList)
            {
                if (!body.IsAutoIdle || body.IsStatic || !body.Enabled)
                    continue;
                bool slow = body.LinearVelocity.Length() < body.MinimumVelocity && Math.Abs(body.AngularVelocity) < body.MinimumVelocity;
                body.IdleTime = slow ? body.IdleTime + dt : 0;
                if (body.IdleTime > MaxIdleTime)
                {
                    body.Enabled = false;
                    body.ResetDynamics();
                }
            }
            foreach (Body sleeper in simulator.BodyList)
            {
                if (!sleeper.IsAutoIdle || sleeper.Enabled || sleeper.IsStatic)
                    continue;
                foreach (Body body in simulator.BodyList)
                    if (body.Enabled && !body.IsStatic && body.IdleTime == 0
                        && Vector2.Distance(body.Position, sleeper.Position) < ActivationDistance)
                    {
                        sleeper.WakeUp();
                        break;
                    }
            }
        }
    }
}
