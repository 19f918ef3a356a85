using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Renderer;

using GameTimer;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Dynamics.Joints;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Mathematics;

namespace TreeDecorator
{
    /// <summary>
    /// Decoration shaped like a chain of tinsel that can be extended/retracted. 
    /// </summary>
    public class Tinsel : Decoration
    {
        /// <summary>
        /// Sprites are built at half their graphic width, since GenerateAnimated divides WidthScale
        /// by this value.
        /// </summary>
        private const float TINSEL_SCALER = 2;
        public const float PIECE_WIDTH = 25;
        public const float PIECE_HEIGHT = 7.5f;
        public const int AUTO_SPEED = 200;
        public const int AUTO_LIMIT = 10;
        private const int PIECE_MASS = 100;
        private const float DRAG_POW = 1;
        private const float SOFTNESS = .001f;
        private const int BUFF_TIME = 300;
        
        //Holds images
        private List<AnimatedRenderSprite> m_sprs;
        //Holds where physics bodies are
        private List<Body> m_bodies;
        //Holds where joints are
        private List<Joint> m_joints;
        
        //holds start pin
        private Body startPosition;
        //holds end pin
        private Body endPosition;
        
        //Fixes start position to screen
        private Joint startPin;
        //Fixed end position to last body
        private Joint endPin;
        
        //Physics world
        private PhysicsSimulator m_simulation;
        
        //the size this should be scaled to
        private Vector2 growSize;

        //Time line holders
        private List<int> m_lShowTimer;
        private bool m_bIsGrowing;
        private bool m_bIsShrinking;

        /// <summary>
        /// RenderSprite depth
        /// </summary>
        private float m_fDepth;

        /// <summary>
        /// Goal position
        /// </summary>
        private Vector2 m_vGoalPos;
        /// <summary>
        /// Point moving towards the goal position
        /// </summary>
        private Vector2 m_vGoalMover;
        /// <summary>
        /// Time I'll remain behind goal position
        /// </summary>
        private int m_iBuffTime;

        /// <summary>
        /// Given an image and a position, inputs into the general constructor
        /// </summary>
        /// <param name="img"></param>
        /// <param name="startPos"></param>
        /// <param name="depth"></param>
        /// <param name="simulation"></param>
        public Tinsel(
            int img, 
            Vector2 startPos, 
            float depth, 
            PhysicsSimulator simulation) : 
            base(img)
        {
            // A zero goal means no automatic goal, because Update and Locked only act when the
            // goal is longer than 1.
            Initialize(startPos, depth, simulation, new Vector2());
        }

        /// <summary>
        /// Given another tinsel, clone it onto this instance
        /// </summary>
        public Tinsel(Tinsel clone, float depth, PhysicsSimulator simulation) : base(clone.GetGraphicId())
        {
            // Only the first sprite's position is copied, so the clone always starts as a fresh
            // two-piece chain.
            Initialize(clone.m_sprs[0].Position, depth, simulation, new Vector2());
        }

        /// <summary>
        /// Initialize a new tinsel chain with a physics world
        /// </summary>
        /// <param name="img"></param>
        /// <param name="startPos"></param>
        /// <param name="depth"></param>
        /// <param name="simulation"></param>
        /// <param name="goalPos"></param>
        public Tinsel(
            int img, 
            Vector2 startPos, 
            float depth, 
            PhysicsSimulator simulation, 
            Vector2 goalPos) : 
            base(img)
        {
            Initialize(startPos, depth, simulation,  goalPos);
        }

        /// <summary>
        /// Set up variables, and instantiate a physics world
        /// </summary>
        /// <param name="startPos"></param>
        /// <param name="depth"></param>
        /// <param name="simulation"></param>
        /// <param name="goal"></param>
        public void Initialize(Vector2 startPos, float depth, PhysicsSimulator simulation, Vector2 goal)
        {
            m_iBuffTime = 0;
            // A goal of length 1 or less counts as no goal, so a goal placed at the origin is
            // never chased.
            m_vGoalPos = goal;

            //Setup graphics
            m_sprs = new List<AnimatedRenderSprite>();
            
            m_fDepth = depth;

            //Handle physics
            m_simulation = simulation;
            
            // With no simulator the tinsel keeps a single sprite and no bodies, so calls that use
            // bodies or pins will meet nulls.
            if (simulation != null)
            {
                //Setup physics lists
                m_bodies = new List<Body>();
                m_joints = new List<Joint>();

                //Create starting support body
                startPosition = BodyFactory.Instance.CreateRectangleBody(simulation, 1f, 1f, 1f);
                // The static start body anchors the whole chain in place.
                startPosition.Position = startPos;
                startPosition.IsStatic = true;

                //Create first body
                m_bodies.Add(BodyFactory.Instance.CreateRectangleBody(
                    simulation, PIECE_WIDTH, PIECE_HEIGHT, PIECE_MASS));
                // The first piece is centred half a width right of the anchor, so its left edge
                // meets the pin.
                m_bodies.Last().Position = startPosition.Position + new Vector2(PIECE_WIDTH / 2, 0);
                m_bodies.Last().LinearDragCoefficient = DRAG_POW;

                //Create first graphic
                m_sprs.Add(GenerateAnimated(m_iGraphicId));

                //Create pin to link to start position
                startPin = JointFactory.Instance.CreatePinJoint(simulation, m_bodies.Last(),
                    new Vector2(-PIECE_WIDTH / 2, 0),
                    startPosition, new Vector2(0, 0));
                startPin.Softness = SOFTNESS;

                //Create pair to represent know end position
                m_bodies.Add(BodyFactory.Instance.CreateRectangleBody(
                    simulation, PIECE_WIDTH, PIECE_HEIGHT, PIECE_MASS));
                // The second piece sits one full width to the right, so the two pieces touch end
                // to end.
                m_bodies.Last().Position = m_bodies[m_bodies.Count - 2].Position + new Vector2(PIECE_WIDTH, 0);
                m_bodies.Last().LinearDragCoefficient = DRAG_POW;

                m_sprs.Add(GenerateAnimated(m_iGraphicId));

                // The revolute joint sits at the right edge of the earlier piece, which is the
                // left edge of the new one.
                m_joints.Add(JointFactory.Instance.CreateRevoluteJoint(
                    simulation, m_bodies[m_bodies.Count - 1], m_bodies[m_bodies.Count - 2],
                    m_bodies[m_bodies.Count - 2].GetWorldPosition(new Vector2(PIECE_WIDTH/2, 0))));
                m_joints.Last().Softness = SOFTNESS;

                // The end body ignores gravity and is steered only by setting its velocity in
                // MoveEndPoint.
                endPosition = BodyFactory.Instance.CreateRectangleBody(simulation, 1f, 1f, PIECE_MASS);
                // This uses the last sprite's position, which GenerateAnimated set from the first
                // body's position when that sprite was made.
                endPosition.Position = m_sprs.Last().Position + new Vector2(PIECE_WIDTH / 2, 0);
                endPosition.IgnoreGravity = true;

                endPin = JointFactory.Instance.CreatePinJoint(simulation, endPosition, new Vector2(0, 0),
                    m_bodies.Last(), new Vector2(PIECE_WIDTH / 2, 0));
                endPin.Softness = SOFTNESS;

                //Create point traveling towards goal position
                m_vGoalMover = endPosition.Position + new Vector2(30,0);
            }
            //theory time!
            else 
            { 
                //Initialize all to null
                m_bodies = null;
                m_joints = null;

                startPosition = null;
                endPosition = null;

                endPin = null;

                m_sprs.Add(GenerateAnimated(m_iGraphicId));
                m_sprs.Last().Position = startPos;

                //Create point traveling towards goal position
                m_vGoalMover = new Vector2();
            }

            //Handle dimensions
            growSize = new Vector2(m_sprs[0].WidthScale);
            foreach (AnimatedRenderSprite arSpr in m_sprs)
            {
                arSpr.WidthScale = 0;
            }
            //itializa timers
            m_lShowTimer = new List<int>();
            // There is one show timer per sprite, and it must stay the same length as m_sprs
            // because Grow, Shrink and ScaleAround index both lists together.
            m_lShowTimer.Add(0);
            m_lShowTimer.Add(0);

            //Set to grow
            m_bIsGrowing = false;
            m_bIsShrinking = false;
        }

        /// <summary>
        /// Clear all objects
        /// </summary>
        public void Clear()
        {
            // Pins are disposed before the bodies they join; the simulator itself is not disposed
            // here.
            endPin.Dispose();
            endPosition.Dispose();

            startPin.Dispose();
            startPosition.Dispose();

            //cycle through joints
            foreach (Joint j in m_joints)
            {
                j.Dispose();
            }
            //cycle through bodies
            foreach (Body b in m_bodies)
            {
                b.Dispose();
            }
        }

        /// <summary>
        /// Get how many segments I have
        /// </summary>
        /// <returns></returns>
        public int GetNumSegments()
        {
            return m_sprs.Count();
        }

        /// <summary>
        /// Default graphic invoking
        /// </summary>
        /// <returns></returns>
        public AnimatedRenderSprite GenerateAnimated(int img)
        {
            //Setup initial timer
            float initialTimer = 0;       //How far through the cycle we're starting off
            // A new sprite takes the last sprite's animation timer, so the pieces animate in step.
            if (m_sprs.Count > 0)
            {
                initialTimer = m_sprs.Last().Timer;
            }
            // The new sprite is placed at the last body, so in MoveEndPoint it must be made after
            // the new body is added.
            AnimatedRenderSprite p = GraphicGrabber.GetGraphic(img, (m_bodies == null) ? new Vector2() : m_bodies.Last().Position, m_fDepth, m_sprs.Count(), initialTimer);

            //Fix size issues for my graphics
            p.WidthScale /= TINSEL_SCALER;

            //Lets see what we've done!
            return p;
        }

        /// <summary>
        /// Move the ending position
        /// </summary>
        /// <param name="v"></param>
        /// <param name="maxForce"></param>
        public void MoveEndPoint(Vector2 v, float maxForce)
        {
            //Grow
            while ((startPosition.Position - v).Length() >=
                PIECE_WIDTH * (m_bodies.Count + 1) * 0.95f)
            {
                m_bodies.Add(BodyFactory.Instance.CreateRectangleBody
                    (m_simulation, PIECE_WIDTH, PIECE_HEIGHT, PIECE_MASS));
                m_bodies.Last().Position = m_bodies[m_bodies.Count - 2].GetWorldPosition(
                    new Vector2(PIECE_WIDTH / 2, 0)) + new Vector2(PIECE_WIDTH / 2, 0);
                m_bodies.Last().LinearDragCoefficient = DRAG_POW;

                //Create and match a graphic
                m_sprs.Add(GenerateAnimated(m_iGraphicId));
                // A new piece starts at zero width and fades in through its own show timer, which
                // starts at zero below.
                m_sprs.Last().WidthScale = 0;

                m_joints.Add(JointFactory.Instance.CreateRevoluteJoint(
                    m_simulation, m_bodies[m_bodies.Count - 1], m_bodies[m_bodies.Count - 2],
                    m_bodies[m_bodies.Count - 2].GetWorldPosition(new Vector2(PIECE_WIDTH/2, 0))));
                m_joints.Last().Softness = SOFTNESS;

                //Move us to new end, fix pin
                endPin.Dispose();
                endPosition.Position = m_bodies.Last().Position + new Vector2(PIECE_WIDTH / 2, 0);
                endPin = JointFactory.Instance.CreatePinJoint(m_simulation, endPosition, new Vector2(0, 0),
                    m_bodies.Last(), new Vector2(PIECE_WIDTH / 2, 0));
                endPin.Softness = SOFTNESS;

                //Setup
                m_lShowTimer.Add(0);
                // This restarts the grow timeline so the new piece widens in.
                m_bIsGrowing = true;
            }

            //Shrink
            while (Math.Max((startPosition.Position - v).Length(), 100f) <
                PIECE_WIDTH * (m_bodies.Count) * 0.95f)
            {
                //Get rid of the first end joint
                endPin.Dispose();
                m_joints.Last().Dispose();
                m_joints.Remove(m_joints.Last());

                //Get rid of other references
                m_bodies.Last().Dispose();
                m_bodies.Remove(m_bodies.Last());
                m_sprs.Remove(m_sprs.Last());

                //Move us to new end, fix pin
                endPosition.Position = m_bodies.Last().GetWorldPosition(new Vector2(PIECE_WIDTH/2, 0));
                endPin = JointFactory.Instance.CreatePinJoint(m_simulation, endPosition, new Vector2(0, 0),
                    m_bodies.Last(), new Vector2(PIECE_WIDTH / 2, 0));
                endPin.Softness = SOFTNESS;

                //No longer show the last one
                m_lShowTimer.RemoveAt(m_lShowTimer.Count - 1);
            }
            
            //Point towards the mouse, with some velocity for flying-piece action
            Vector2 v1 = v - endPosition.Position;
            // Velocity is ten times the gap, so the end closes about a tenth of the distance every
            // tenth of a second. A maxForce of zero or less leaves it uncapped.
            v1 *= 10.0f;
            if (maxForce > 0 && v1.Length() > maxForce)
            {
                //Normalize and restrain
                v1.Normalize();
                v1 *= maxForce;
            }
            endPosition.LinearVelocity = v1;
        }

        /// <summary>
        /// Checks if given vector is touching us
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        public bool Touching(Vector2 pos)
        {
            //For each marker, check if touching
            foreach (AnimatedRenderSprite spr in m_sprs)
            {
                Vector2 normalized = new Vector2();

                //Get distance to object
                Vector2 distToObj = pos - spr.Position;

                //Rotate clockwise to object orientation
                MathTools.VectorTools.Rotate(ref distToObj, spr.Rotation, ref normalized);

                //Fix it to corner for touching
                normalized += spr.GetRenderSprite().SurfaceScale / 2;

                //If within the bounds, success
                if (normalized.X >= 0 && normalized.X <= spr.GetRenderSprite().SurfaceScale.X &&
                    normalized.Y >= 0 && normalized.Y <= spr.GetRenderSprite().SurfaceScale.Y)
                {
                    return true;
                }
            }
            //fail
            return false;
        }

        /// <summary>
        /// Fix the end point in place
        /// </summary>
        public void LockEndPoint()
        {
            endPosition.IsStatic = true;
            endPosition.LinearVelocity = new Vector2();
        }

        /// <summary>
        /// The tinsel counts as locked while an automatic goal is set, even before it arrives, so
        /// it is not dragged by hand.
        /// </summary>
        public bool Locked()
        {
            return endPosition.IsStatic ||
                m_vGoalPos.Length() > 1;
        }

        /// <summary>
        /// Get where we're finishing at
        /// </summary>
        /// <returns></returns>
        public Vector2 GetEndPosition()
        {
            return endPosition.Position;
        }
        public Vector2 GetStartPosition()
        {
            return startPosition.Position;
        }

        public Vector2 Position
        {
            get
            {
                return m_sprs[0].Position;
            }
            set
            {
                m_sprs[0].Position = value;
            }
        }
        public override Vector2 GetPosition()
        {
            return m_sprs[0].Position;
        }

        /// <summary>
        /// Start showing
        /// </summary>
        public override void Show()
        {
            m_bIsShrinking = false;
            m_bIsGrowing = true;
            for (int i = 0; i < m_sprs.Count; i++)
            {
                m_lShowTimer[i] = 0;
            }
        }
        /// <summary>
        /// Start hiding
        /// </summary>
        public override void Hide()
        {
            m_bIsShrinking = true;
            for (int i = 0; i < m_sprs.Count; i++)
            {
                m_lShowTimer[i] = BUFF_TIME;
            }
        }
        /// <summary>
        /// Update resources
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(TimeTracker gameTime)
        {
            //Handle goal position
            if (m_vGoalPos.Length() > 1 && !endPosition.IsStatic)
            {
                Vector2 middle = m_vGoalPos - endPosition.Position;
                if (middle.Length() <= 10)
                {
                    if (m_iBuffTime < 0)
                    {
                        endPosition.IsStatic = true;
                    }
                    else {
                        m_iBuffTime -= gameTime.ElapsedMilli;
                        MoveEndPoint(m_vGoalPos, -1);
                    }
                }
                else
                {
                    Vector2 goalDir = m_vGoalPos - m_vGoalMover;
                    if (goalDir.Length() > 0)
                    {
                        goalDir.Normalize();
                        // The mover advances at AUTO_SPEED units per second toward the goal.
                        m_vGoalMover += goalDir * AUTO_SPEED * gameTime.FractionOfSecond;
                    }

                    Vector2 end = endPosition.Position - m_vGoalMover;
                    // If the mover is further from the end than the goal is, it has overshot, so
                    // it snaps onto the goal.
                    if (end.Length() > (endPosition.Position - m_vGoalPos).Length())
                    {
                        m_vGoalMover = m_vGoalPos;
                    }

                    m_iBuffTime = BUFF_TIME;
                    MoveEndPoint(m_vGoalMover, -1);
                }
            }

            //Updates all images, just count physics objs
            for (int i = 0; i < m_sprs.Count; i++)
            {
                //Fix positions
                if (m_simulation != null)
                {
                    // Sprite i follows body i, which relies on m_bodies and m_sprs staying the
                    // same length.
                    m_sprs[i].Position = m_bodies[i].Position;
                    m_sprs[i].Rotation = m_bodies[i].Rotation;
                }
                //update graphics
                m_sprs[i].Update(gameTime);
            }

            //Handle timers
            if (m_bIsGrowing)
            {
                Grow(gameTime);
            }
            if (m_bIsShrinking)
            {
                Shrink(gameTime);
            }
        }

        /// <summary>
        /// Handle grow time line
        /// </summary>
        /// <param name="gameTime"></param>
        private void Grow(TimeTracker gameTime)
        {
            //Call off search after timers finished
            m_bIsGrowing = false;

            //go add time
            for (int i = 0; i < m_sprs.Count; i++)
            {
                m_lShowTimer[i] += gameTime.ElapsedMilli;
                // Timers are capped at BUFF_TIME exactly, because IsFullyShown tests for equality.
                if (m_lShowTimer[i] > BUFF_TIME)
                {
                    m_lShowTimer[i] = BUFF_TIME;
                }
                else
                {
                    m_bIsGrowing = true;
                }
            }

            //fix size
            ScaleAround();
        }

        /// <summary>
        /// Handle shrink time line
        /// </summary>
        /// <param name="gameTime"></param>
        private void Shrink(TimeTracker gameTime)
        {
            //Call off search after timers finished
            m_bIsShrinking = false;

            //go add time
            for (int i = 0; i < m_sprs.Count; i++)
            {
                m_lShowTimer[i] -= gameTime.ElapsedMilli;
                if (m_lShowTimer[i] < 0)
                {
                    // Timers are clamped at zero, because IsFullyHidden tests for equality.
                    m_lShowTimer[i] = 0;
                }
                else
                {
                    m_bIsShrinking = true;
                }
            }

            //fix size
            ScaleAround();
        }

        /// <summary>
        /// Scales each piece according to its show timer
        /// </summary>
        private void ScaleAround()
        {
            for (int i = 0; i < m_sprs.Count; i++)
            {
                //Grow size
                float goalScale = Math.Min(1, m_lShowTimer[i] / (float)BUFF_TIME);
                //Fish eye effect
                goalScale = (float)(Math.Sin(SINE_STOP * goalScale) /
                                Math.Sin(SINE_STOP));

                //Assign size
                m_sprs[i].WidthScale = goalScale * growSize.X;
            }
        }

        public override bool IsFullyShown()
        {
            for (int i = 0; i < m_sprs.Count; i++)
            {
                if (m_lShowTimer[i] != BUFF_TIME) { return false; }
            }
            return true;
        }

        public override bool IsFullyHidden()
        {
            for (int i = 0; i < m_sprs.Count; i++)
            {
                if (m_lShowTimer[i] != 0) { return false; }
            }
            return true;
        }

        /// <summary>
        /// Draw my contents
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(TimeTracker gameTime)
        {
            for (int i = 0; i < m_sprs.Count; i++)
            {
                m_sprs[i].Draw(gameTime);
            }
        }
    }
}
