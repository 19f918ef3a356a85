/*
 * Simulates and draws a stretchy arm on a hero. The arm is a chain of small circle bodies linked
 * by slider joints, with the first link jointed to the hero's body. Throw enables every link,
 * loosens the joints and pushes the chain toward a target. The tip's collision callback only
 * records a hit on a static geom. Update then performs the grab: it freezes the tip and turns on a
 * spring that reels the hero in. Retraction tightens the joints and Update removes links from the
 * tip end. SetupPhysics must run before any other method, because every method reads the body,
 * joint and spring lists it fills.
 */
using System;
using System.Collections.Generic;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Dynamics.Joints;
using FarseerGames.FarseerPhysics.Dynamics.Springs;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using OverlayDrawing;
using Obbenix.Geometry;

namespace StretchyGame
{
    class Arm
    {
        // configuration

        public static float width = 10.0f;

        /// <summary>
        /// Sets the length of every per-link array and list, and the joint count, which is links -
        /// 1.
        /// </summary>
        public const int links = 20;
        public static float linkMass = 0.01f; // watch for mass ratio issues
        public static float lastLinkMass = 0.05f;
        public static float linkLength = 10.0f;
        /// <summary>
        /// Evaluated once when the type initializes, as 100*1000*0.01/20 = 50. Changing linkMass or
        /// links later does not change it.
        /// </summary>
        public static float baseForce = 100*1000 * linkMass / links;

        /// <summary>
        /// The pull spring's rest-length curve runs between these two distances; see Update.
        /// </summary>
        public static float pullToDistance = 200.0f;
        public static float holdAtDistance = 50.0f;

        /// <summary>
        /// The push on the hero, across the arm and forward, at full sway.
        /// </summary>
        public static float swayForce = 900.0f;
        public static float handSize = 24.0f;

        // collision groups

        public const int CollisionGroup = 12345;

        // state variables

        private Hero hero;
        private List<Body> bodies = new List<Body>();
        private List<Geom> geoms = new List<Geom>();
        private List<SliderJoint> joints = new List<SliderJoint>();
        private SliderJoint connectToHero = null;
        private Vector2 heroConnectPoint;
        private bool wantGrab = false;
        private LinearSpring pullSpring = null;
        private bool retracting = false;
        private double retractTimer = 0;
        /// <summary>
        /// Bodies 0 through enabledLinks-1 are active. The joint at index k links body k to body
        /// k+1.
        /// </summary>
        private int enabledLinks; // for retraction
        /// <summary>
        /// Seconds of retraction before links start being removed.
        /// </summary>
        private const double retractRate = 0.20;
        /// <summary>
        /// Retraction stops removing links at this count, and the Retracted property checks against
        /// it.
        /// </summary>
        private const int minEnabled = 5;
        /// <summary>
        /// Number of strained updates a joint may accumulate before a forced retract.
        /// </summary>
        private const int linkPainLimit = 60;
        /// <summary>
        /// Joint error beyond this counts as one strained update.
        /// </summary>
        private const float linkPainDistance = 40.0f;
        /// <summary>
        /// Only indices 0 through links-2 are used, one per joint.
        /// </summary>
        private int[] linkPain = new int[links];
        private Geom grabGeom;
        private WorldTile grabbedTile;
        private Overlay overlay = new Overlay();

        /// <summary>
        /// Raised on each grab with the grab point snapped onto the tile.
        /// </summary>
        public event Action<Vector2> GrabEvent;

        /// <summary>
        /// Fully drawn in: retracting, and down to the links it keeps.
        /// </summary>
        public bool Retracted { get { return retracting && enabledLinks <= minEnabled; } }

        public bool IsGrabbing { get { return grabbedTile != null; } }

        /// <summary>
        /// The tile held, or null.
        /// </summary>
        public WorldTile GrabbedTile { get { return grabbedTile; } }

        public Arm(Vector2 heroConnectPoint)
        {
            this.heroConnectPoint = heroConnectPoint;
        }

        /// <summary>
        /// Joints and the spring refer to bodies in the list, so all bodies are built first.
        /// BeginRetract at the end calls UnGrab, which needs pullSpring to exist already.
        /// </summary>
        public void SetupPhysics(PhysicsSimulator physics, Hero owner)
        {
            this.hero = owner;

            for (int i = 0; i < links; ++i)
            {
                Body b = BodyFactory.Instance.CreateCircleBody(width/2.0f, linkMass);
                bodies.Add(b);
                physics.Add(b);

                Geom g = GeomFactory.Instance.CreateCircleGeom(bodies[i], width/2.0f, 6);
                g.CollisionGroup = Arm.CollisionGroup; // only collides with stuff not on this group
                g.CollisionCategories = CollisionCategoryOf.Grabbing;
                g.CollidesWith = CollidableWith.Grabbing;
                geoms.Add(g);
                physics.Add(g);
            }

            // Drag on only the four links nearest the hero.
            bodies[0].LinearDragCoefficient = 0.1f;
            bodies[1].LinearDragCoefficient = 0.1f;
            bodies[2].LinearDragCoefficient = 0.08f;
            bodies[3].LinearDragCoefficient = 0.05f;

            // The tip is five times heavier than the other links, and it is the only link that
            // reacts to impacts.
            bodies[links - 1].Mass = lastLinkMass;
            geoms[links - 1].OnCollision = ImpactHandler;

            for (int i = 0; i < links - 1; ++i)
            {
                SliderJoint j = JointFactory.Instance.CreateSliderJoint(bodies[i], Vector2.Zero, bodies[i + 1], Vector2.Zero, 0, 0);
                joints.Add(j);
                physics.Add(j);
            }

            // Ties link 0 to the hero's shoulder point and lets it slide out to half a link
            // length.
            connectToHero = JointFactory.Instance.CreateSliderJoint(physics, owner.body, heroConnectPoint, bodies[0], Vector2.Zero, 0, linkLength / 2.0f);

            // Runs from the hero's shoulder to the tip, with stiffness 150 and damping 50. It
            // stays off until Grab.
            pullSpring = SpringFactory.Instance.CreateLinearSpring(physics, owner.body, heroConnectPoint, bodies[links - 1], Vector2.Zero, 150.0f, 50.0f);
            pullSpring.Enabled = false;

            enabledLinks = Arm.links;

            BeginRetract();
        }


        /// <summary>
        /// Empties every list and drops the joint and spring. SetupPhysics must run again before
        /// Update, Draw or Throw.
        /// </summary>
        public void ClearPhysics(PhysicsSimulator physics)
        {
            hero = null;

            foreach (var b in bodies) physics.Remove(b);
            bodies.Clear();
            foreach (var g in geoms) physics.Remove(g);
            geoms.Clear();
            foreach (var j in joints) physics.Remove(j);
            joints.Clear();
            physics.Remove(connectToHero); connectToHero = null;
            physics.Remove(pullSpring); pullSpring = null;
        }

        /// <summary>
        /// Runs from Update, not from the collision callback. It freezes the chain's motion,
        /// shortens each joint's slack to linkLength/16 = 0.625 with zero softness, and pins the
        /// tip, so the spring pulls the hero toward it.
        /// </summary>
        private void Grab()
        {
            for (int i = 0; i < links-1; ++i)
            {
                // stop the dead inwards motion when we snag, for now
                bodies[i].LinearVelocity = Vector2.Zero;
                bodies[i].AngularVelocity = 0;

                joints[i].Max = Arm.linkLength / 16.0f;

                joints[i].Softness = 0.0f;
                joints[i].BiasFactor = 0.04f;

            }
            // stop the dead inwards motion when we snag, for now
            bodies[links - 1].LinearVelocity = Vector2.Zero;
            bodies[links - 1].AngularVelocity = 0;

            bodies[links - 1].IsStatic = true; // don't care about joint slop here

            pullSpring.Enabled = true;

            // The tip is put on the tile's surface, where the grab is reported.
            grabbedTile = grabGeom.Tag as WorldTile;
            // If the hit geom's Tag is not a WorldTile, the tip is still pinned and the spring
            // still pulls, but IsGrabbing stays false.
            if (grabbedTile != null)
                bodies[links - 1].Position = grabbedTile.SnapGrabPosition(bodies[links - 1].Position);
            Game1.grabSound?.Play();
            GrabEvent?.Invoke(bodies[links - 1].Position);
        }

        /// <summary>
        /// The release sound plays only when a tile was actually held. The spring and the tip's
        /// freedom are always reset.
        /// </summary>
        private void UnGrab()
        {
            if (IsGrabbing)
                Game1.releaseSound?.Play();
            grabbedTile = null;
            pullSpring.Enabled = false;
            bodies[links - 1].IsStatic = false;
        }

        /// <summary>
        /// Only records a wanted grab: the hit must be a static body, the arm must not be
        /// retracting, and the hit must be outside the arm's group. If several geoms are hit before
        /// the next Update, the last one is kept.
        /// </summary>
        private bool ImpactHandler(Geom me, Geom hit, ContactList contacts)
        {
            if (hit.Body.IsStatic
                && !retracting // capture bad state
                && hit.CollisionGroup != CollisionGroup) // don't collide on our own links (shouldn't happen anyways with collision groups)
            {
                wantGrab = true; // delay until update
                grabGeom = hit;
            }

            // Returning true lets the contact be resolved normally.
            return true;
        }

        /// <summary>
        /// Removes the outermost enabled link and the joint feeding it. Link 0 is never removed.
        /// </summary>
        private void DisableLink()
        {
            if (enabledLinks > 1)
            {
                --enabledLinks;
                bodies[enabledLinks].Enabled = false;
                joints[enabledLinks - 1].Enabled = false;
            }
        }

        /// <summary>
        /// The new link starts at its predecessor's position and velocity, so the arm grows from
        /// the current tip without a jump.
        /// </summary>
        public void EnableLink()
        {
            if (enabledLinks < links)
            {
                bodies[enabledLinks].Enabled = true;
                bodies[enabledLinks].Position = bodies[enabledLinks - 1].Position;
                bodies[enabledLinks].LinearVelocity = bodies[enabledLinks - 1].LinearVelocity;
                bodies[enabledLinks].AngularVelocity = bodies[enabledLinks - 1].AngularVelocity;
                joints[enabledLinks - 1].Enabled = true;
                joints[enabledLinks - 1].Anchor1 = Vector2.Zero;
                joints[enabledLinks - 1].Anchor2 = Vector2.Zero;
                ++enabledLinks;
            }
        }

        /// <summary>
        /// All links are enabled first, so the force pattern below always covers the whole chain.
        /// </summary>
        public void Throw(Vector2 target)
        {
            while (enabledLinks < links)
            {
                EnableLink();
            }

            for (int i = 0; i < links-1; ++i)
            {
                joints[i].Max = Arm.linkLength;

                joints[i].Softness = 0.3f;
                joints[i].BiasFactor = 0.05f;
            }

            Vector2 normal = VectorHelper.ZeroNaN(Vector2.Normalize(target - hero.body.Position));

            for (int i = 0; i < links; ++i)
            {
                bodies[i].LinearVelocity = Vector2.Zero;
                bodies[i].AngularVelocity = 0;

                // The force grows along the chain: link i gets 50*i, so the tip end is pushed
                // hardest.
                float addForce = baseForce * i;
                bodies[i].ApplyForce(normal * addForce);

            }

            // An extra push of 50*20*5 = 5000 on the tip, on top of its 950 from the loop.
            bodies[links - 1].ApplyForce(normal * (baseForce * links) * (lastLinkMass / linkMass));

            retracting = false;
            retractTimer = 0;

            ResetLinkPain();

            // Null after death, so the arms retract silently.
            Game1.throwSound?.Play();
        }

        /// <summary>
        /// Lets go of any grab; an arm already retracting is left as it is.
        /// </summary>
        public void BeginRetract()
        {
            UnGrab();
            wantGrab = false;
            if (retracting)
            {
                return;
            }

            // Slack of a quarter link length and near-zero softness draw the chain in tight.
            for (int i = 0; i < links-1; ++i)
            {
                joints[i].Max = Arm.linkLength / 4.0f;

                joints[i].Softness = 0.0001f;
                joints[i].BiasFactor = 0.05f;
            }

            for (int i = 0; i < links; ++i)
            {
                bodies[i].LinearVelocity = Vector2.Zero;
                bodies[i].AngularVelocity = 0;
            }

            retracting = true;
        }

        private void ResetLinkPain()
        {
            for (int i = 0; i < links; ++i)
            {
                linkPain[i] = 0;
            }
        }

        private void HandleLinkPain()
        {
            for (int i = 0; i < links - 1; ++i)
            {
                if (Math.Abs(joints[i].JointError) > linkPainDistance)
                {
                    ++linkPain[i];
                }
                // Pain only accumulates (reset only by Throw); after more than 60 strained updates
                // this fires on every later update, and the arm stays retracting.
                if (linkPain[i] > linkPainLimit)
                {
                    BeginRetract();
                    // Only a joint among the first four triggers trimming. For example, at i = 2
                    // the arm is cut back to 3 links and then regrown to 5 from there.
                    if (i + 1 < minEnabled)
                    {
                        while (enabledLinks > i + 1)
                        {
                            DisableLink();
                        }
                        while (enabledLinks < minEnabled)
                        {
                            EnableLink();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Order matters: pain may start a retraction before retraction advances. The grab wanted
        /// by the last physics step is applied before the spring is tuned.
        /// </summary>
        public void Update(Obbenix.Geometry.Camera camera, PhysicsSimulator physics, double seconds, float sway)
        {
            HandleLinkPain();

            if (retracting)
            {
                if (enabledLinks > minEnabled)
                {
                    // The timer is reset only by Throw. Once it passes 0.20 s, each later Update
                    // removes one link until only minEnabled remain.
                    retractTimer += seconds;
                    if (retractTimer > retractRate)
                    {
                        DisableLink();
                    }
                }
            }

            if (wantGrab)
            {
                Grab();
                wantGrab = false;
            }

            // This uses the spring's own endpoints, so it measures shoulder-to-tip even while the
            // spring is off.
            Vector2 startPoint = pullSpring.Body1.Position + pullSpring.AttachPoint1;
            Vector2 endPoint = pullSpring.Body2.Position; // attach point 2 is always zero

            // cut off spring on overshoot
            if (startPoint.Y > endPoint.Y)
            {
                // Only Grab turns the spring back on.
                pullSpring.Enabled = false;
            }

            float d = Vector2.Distance(startPoint, endPoint);

            // Between d = 50 and d = 350, the rest length follows 50 + 300*(t - t*t/2) with t =
            // (d-50)/300. So d = 200 gives 162.5, and d = 350 gives 200, matching pullToDistance.
            // Below 50 the rest length equals d, so the spring exerts no pull.
            float radiusSize = (pullToDistance - holdAtDistance);
            float h = 2.0f * radiusSize;
            float retY = (d - holdAtDistance) / h;
            if (d < holdAtDistance)
            {
                pullSpring.RestLength = d;
            }
            else if (d > holdAtDistance + h)
            {
                pullSpring.RestLength = pullToDistance;
            }
            else
            {
                pullSpring.RestLength = holdAtDistance + h * (retY - 0.5f * retY * retY);
            }

            // Sway pushes the hero across the arm, the forward way, so a held hero swings on.
            Vector2 across = VectorHelper.SafeNormalize(VectorHelper.Cartes.Rotate90CW(endPoint - startPoint));
            // Multiplying by the sign of X makes the push's X part non-negative, so the sign of
            // sway picks the direction. If the arm is horizontal, across.X is 0 and no force is
            // applied.
            hero.body.ApplyForce(across * Math.Sign(across.X) * swayForce * sway);
        }

        public void Rebase(Vector2 worldDelta)
        {
            // Moves only the arm's bodies; the hero is not shifted here.
            foreach (var b in bodies) b.Position += worldDelta;
        }

        /// <summary>
        /// The chain of enabled links, then the hand at its end: holding, thrown or relaxed.
        /// </summary>
        public void Draw(Obbenix.Geometry.Camera camera, RoundLineManager rlm, SpriteBatch sb, Texture2D handHold, Texture2D handThrow, Texture2D handRelax)
        {
            // Width 8 gives a stroke radius of 4 and a black band of radius 5 behind it.
            var lineStyle = new LineStyle(Color.BlanchedAlmond, Color.Black, 8);
            overlay.BeginFrame();
            for (int i = 0; i < enabledLinks-1; ++i)
            {
                overlay.Line(lineStyle, joints[i].WorldAnchor1, joints[i].WorldAnchor2);
            }
            // This overlay never queues text, so the null font is never measured and DrawString is
            // never reached.
            overlay.EndFrame(camera, rlm, sb, null);

            Texture2D hand = IsGrabbing ? handHold : retracting ? handRelax : handThrow;
            Vector2 tip = bodies[enabledLinks - 1].Position;
            // Math.Max keeps the index valid when only one link is enabled; the direction is then
            // zero.
            Vector2 direction = tip - bodies[Math.Max(enabledLinks - 2, 0)].Position;
            sb.Begin();
            sb.DrawWorld(hand, camera, tip, Alignment.MiddleCenter, direction.Angle(), new Vector2(handSize), Color.White);
            sb.End();
        }
    }
}
