/*
 * Wraps one Farseer joint or spring that ties level objects' physics bodies to each other or to
 * the world. Init reads a BinderInfo and looks up its attach-point ids in the scene's 2D tree. It
 * then dispatches on the type to one InitAs method and registers the binder in scene.Binders. Each
 * InitAs method records the type and settings and builds either m_joint or m_spring, with anchors
 * given as fractions of a sprite's size. RemoveFromSimulation takes whichever was built back out
 * of the simulator, and JointBroke clears both objects' collision groups when a weld breaks.
 */
using System;
using MiveFen.Graphics;
using MiveFen.GameObjects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Dynamics.Joints;
using FarseerGames.FarseerPhysics.Dynamics.Springs;

namespace ChangeOfColor
{
    /// <summary>
    /// The kinds of binder Init can build. The FIXED_ variants attach a single object, since Init
    /// reads only AttachPoint1ID for them, and the two SPRING kinds build a spring instead of a
    /// joint.
    /// </summary>
    public enum BinderType
    {
        ANGLE_JOINT,
        FIXED_ANGLE_JOINT,
        REVOLUTE_JOINT,
        FIXED_REVOLUTE_JOINT,
        PIN_JOINT,
        SLIDER_JOINT,
        FIXED_ANGLE_SPRING,
        WELD_JOINT,
        ANGLE_SPRING,
    }
        
    public class Binder
    {
        /// <summary>
        /// Starts empty; Init replaces it with info.ID.
        /// </summary>
        private string m_id = string.Empty;
        /// <summary>
        /// Each InitAs method sets only one of these two, leaving the other null, which
        /// RemoveFromSimulation checks before removing.
        /// </summary>
        private Joint m_joint;
        private Spring m_spring;
        
        private BinderType m_binderType;
        private BaseObject m_attachObject1;
        private BaseObject m_attachObject2;
        
        /// <summary>
        /// Only InitAsAngleJoint sets softness and bias; for every other type both stay 0.
        /// </summary>
        private float m_softness;
        private float m_biasFactor;
        
        /// <summary>
        /// Reused per type: slider limits as fractions of the first sprite's width, spring and
        /// damping constants for the springs, and the weld breakpoint in m_max alone. m_max starts
        /// at 1, so an unset slider maximum is one full sprite width.
        /// </summary>
        private float m_min;
        private float m_max = 1f;
        
        /// <summary>
        /// Normalized sprite coordinates: (0,0) and (1,1) are opposite corners and (0.5,0.5) is the
        /// centre, which maps to a zero offset.
        /// </summary>
        private Vector2 m_anchorPosition1 = Vector2.Zero;
        private Vector2 m_anchorPosition2 = Vector2.Zero;
        
        
        public string Id { set { m_id = value; } get { return m_id; } }
        
        public BinderType BinderType { get { return m_binderType; } }
        
        public BaseObject AttachObject1 { get { return m_attachObject1; } }
        
        public BaseObject AttachObject2 { get { return m_attachObject2; } }
        
        public float Softness { get { return m_softness; } }
        
        public float BiasFactor { get { return m_biasFactor; } }
        
        public Vector2 AnchorPosition1 { set { m_anchorPosition1 = value; } get { return m_anchorPosition1; } }
        
        public Vector2 AnchorPosition2 { set { m_anchorPosition2 = value; } get { return m_anchorPosition2; } }
        
        /// <summary>
        /// Setting Min or Max after an InitAs call changes only the stored value, because the built
        /// joint or spring received its own float copies.
        /// </summary>
        public float Min { set { m_min = value; } get { return m_min; } }
        
        public float Max { set { m_max = value; } get { return m_max; } }
        
        /// <summary>
        /// Both attach-point ids must name BaseObject nodes under scene.Root2D. Otherwise the "as"
        /// cast gives null and the InitAs call fails when it reads Body. A type with no case here
        /// builds nothing.
        /// </summary>
        public void Init( LevelScene scene, BinderInfo info )
        {
            Id = info.ID;
            switch( info.Type )
            {
                case BinderType.ANGLE_JOINT:
                BaseObject object1 = scene.Root2D.Traverse( info.AttachPoint1ID ) as BaseObject;
                BaseObject object2 = scene.Root2D.Traverse( info.AttachPoint2ID ) as BaseObject;
                InitAsAngleJoint( scene.Physics, object1, object2, info.Softness, info.BiasFactor );
                break;
                
                case BinderType.FIXED_ANGLE_JOINT:
                BaseObject object3 = scene.Root2D.Traverse( info.AttachPoint1ID ) as BaseObject;
                InitAsFixedAngleJoint( scene.Physics, object3 );
                break;
                
                case BinderType.REVOLUTE_JOINT:
                BaseObject object4 = scene.Root2D.Traverse( info.AttachPoint1ID ) as BaseObject;
                BaseObject object5 = scene.Root2D.Traverse( info.AttachPoint2ID ) as BaseObject;
                InitAsRevoluteJoint( scene.Physics, object4, object5, info.AnchorPosition1 );
                break;
                
                case BinderType.FIXED_REVOLUTE_JOINT:
                BaseObject object6 = scene.Root2D.Traverse( info.AttachPoint1ID ) as BaseObject;
                InitAsFixedRevoluteJoint( scene.Physics, object6, info.AnchorPosition1 );
                break;
                
                case BinderType.PIN_JOINT:
                BaseObject object7 = scene.Root2D.Traverse( info.AttachPoint1ID ) as BaseObject;
                BaseObject object8 = scene.Root2D.Traverse( info.AttachPoint2ID ) as BaseObject;
                InitAsPinJoint( scene.Physics, object7, object8, info.AnchorPosition1, info.AnchorPosition2 );
                break;
                
                case BinderType.SLIDER_JOINT:
                BaseObject object9 = scene.Root2D.Traverse( info.AttachPoint1ID ) as BaseObject;
                BaseObject object10 = scene.Root2D.Traverse( info.AttachPoint2ID ) as BaseObject;
                InitAsSliderJoint( scene.Physics, object9, object10, info.AnchorPosition1, info.AnchorPosition2, info.Min, info.Max );
                break;
                
                // For springs, info.Min and info.Max carry the spring constant and the damping
                // constant, not limits.
                case BinderType.FIXED_ANGLE_SPRING:
                BaseObject object11 = scene.Root2D.Traverse( info.AttachPoint1ID ) as BaseObject;
                InitAsFixedAngleSpring( scene.Physics, object11, info.Min, info.Max );
                break;
                
                case BinderType.WELD_JOINT:
                BaseObject object12 = scene.Root2D.Traverse( info.AttachPoint1ID ) as BaseObject;
                BaseObject object13 = scene.Root2D.Traverse( info.AttachPoint2ID ) as BaseObject;
                // The weld takes its breakpoint from info.Max and ignores info.Min and
                // AnchorPosition2.
                InitAsWeldJoint( scene.Physics, object12, object13, info.AnchorPosition1, info.Max );
                break;
                
                case BinderType.ANGLE_SPRING:
                BaseObject object14 = scene.Root2D.Traverse( info.AttachPoint1ID ) as BaseObject;
                BaseObject object15 = scene.Root2D.Traverse( info.AttachPoint2ID ) as BaseObject;
                InitAsAngleSpring( scene.Physics, object14, object15, info.Min, info.Max );
                break;
            }
            // Runs after every branch, so the scene holds the binder even when no case matched.
            scene.Binders.Add( this );
        }
        
        /// <summary>
        /// Softness and bias are passed straight to Farseer's angle joint, which constrains the
        /// relative angle of the two bodies.
        /// </summary>
        public virtual void InitAsAngleJoint( PhysicsSimulator physics, BaseObject attachPoint1, BaseObject attachPoint2, float softness, float biasfactor )
        {
            m_binderType = BinderType.ANGLE_JOINT;
            
            m_softness = softness;
            m_biasFactor = biasfactor;
            m_attachObject1 = attachPoint1;
            m_attachObject2 = attachPoint2;
                        
            m_joint = JointFactory.Instance.CreateAngleJoint( physics, m_attachObject1.Body, m_attachObject2.Body, m_softness, m_biasFactor );
        }
        
        public virtual void InitAsFixedAngleJoint( PhysicsSimulator physics, BaseObject attachPoint )
        {
            m_binderType = BinderType.FIXED_ANGLE_JOINT;
            
            m_attachObject1 = attachPoint;
            
            m_joint = JointFactory.Instance.CreateFixedAngleJoint( physics, m_attachObject1.Body );
        }
        
        public virtual void InitAsRevoluteJoint( PhysicsSimulator physics, BaseObject attachPoint1, BaseObject attachPoint2, Vector2 anchorPosition )
        {
            m_binderType = BinderType.REVOLUTE_JOINT;
            
            m_attachObject1 = attachPoint1;
            m_attachObject2 = attachPoint2;
            m_anchorPosition1 = anchorPosition;
            
            // A revolute anchor is a world point, so the sprite-relative offset Width*(X-0.5),
            // Height*(Y-0.5) is added to the body's position. Example: a 100x60 sprite at
            // (300,200) with anchor (1,0.5) gives offset (50,0) and world anchor (350,200).
            Vector2 anchor = m_attachObject1.Body.Position + new Vector2( attachPoint1.Sprite.Width * m_anchorPosition1.X - attachPoint1.Sprite.Width * 0.5f, 
                                attachPoint1.Sprite.Height * anchorPosition.Y - attachPoint1.Sprite.Height * 0.5f );
            
            m_joint = JointFactory.Instance.CreateRevoluteJoint( physics, m_attachObject1.Body, m_attachObject2.Body, anchor  );
        }
        
        public virtual void InitAsFixedRevoluteJoint( PhysicsSimulator physics, BaseObject attachPoint1, Vector2 anchorPosition )
        {
            m_binderType = BinderType.FIXED_REVOLUTE_JOINT;
            
            m_attachObject1 = attachPoint1;
            // This changes the shared Body object itself, so it persists for as long as that body
            // exists, not just while the joint does.
            m_attachObject1.Body.MinimumVelocity = 0f;
            m_anchorPosition1 = anchorPosition;
            
            // The offset is computed as in the revolute case and added to the body position,
            // giving the world point the single body turns around.
            Vector2 anchor = m_attachObject1.Body.Position + new Vector2( attachPoint1.Sprite.Width * m_anchorPosition1.X - attachPoint1.Sprite.Width * 0.5f, 
                                attachPoint1.Sprite.Height * anchorPosition.Y - attachPoint1.Sprite.Height * 0.5f );
            
            m_joint = JointFactory.Instance.CreateFixedRevoluteJoint( physics, m_attachObject1.Body, anchor );
        }
        
        public virtual void InitAsPinJoint( PhysicsSimulator physics, BaseObject attachPoint1, BaseObject attachPoint2, Vector2 anchorPosition1, Vector2 anchorPosition2 )
        {
            m_binderType = BinderType.PIN_JOINT;
            
            m_attachObject1 = attachPoint1;
            m_attachObject2 = attachPoint2;
            m_anchorPosition1 = anchorPosition1;
            m_anchorPosition2 = anchorPosition2;
            
            // Unlike the revolute anchors, these offsets are not added to the body positions, so
            // each stays relative to its own body. Example: a 40-wide sprite with X = 0 gives an X
            // offset of -20.
            Vector2 anchor1 = new Vector2( attachPoint1.Sprite.Width * m_anchorPosition1.X - attachPoint1.Sprite.Width * 0.5f, 
                                attachPoint1.Sprite.Height * m_anchorPosition1.Y - attachPoint1.Sprite.Height * 0.5f );
            Vector2 anchor2 = new Vector2( attachPoint2.Sprite.Width * m_anchorPosition2.X - attachPoint2.Sprite.Width * 0.5f, 
                                attachPoint2.Sprite.Height * m_anchorPosition2.Y - attachPoint2.Sprite.Height * 0.5f );
            
            m_joint = JointFactory.Instance.CreatePinJoint( physics, m_attachObject1.Body, anchor1, m_attachObject2.Body, anchor2 );
        }
        
        public virtual void InitAsSliderJoint( PhysicsSimulator physics, BaseObject attachPoint1, BaseObject attachPoint2, Vector2 anchorPosition1, Vector2 anchorPosition2, float min, float max )
        {
            m_binderType = BinderType.SLIDER_JOINT;
            
            m_attachObject1 = attachPoint1;
            m_attachObject2 = attachPoint2;
            m_anchorPosition1 = anchorPosition1;
            m_anchorPosition2 = anchorPosition2;
            m_min = min;
            m_max = max;
            
            Vector2 anchor1 = new Vector2( attachPoint1.Sprite.Width * m_anchorPosition1.X - attachPoint1.Sprite.Width * 0.5f, 
                                attachPoint1.Sprite.Height * m_anchorPosition1.Y - attachPoint1.Sprite.Height * 0.5f );
            Vector2 anchor2 = new Vector2( attachPoint2.Sprite.Width * m_anchorPosition2.X - attachPoint2.Sprite.Width * 0.5f, 
                                attachPoint2.Sprite.Height * m_anchorPosition2.Y - attachPoint2.Sprite.Height * 0.5f );
            
            // Both limits scale by the first object's sprite width. Example: width 200 with min
            // 0.1 and max 0.5 gives limits 20 and 100.
            float minimum = m_attachObject1.Sprite.Width * m_min;
            float maximum = m_attachObject1.Sprite.Width * m_max;
            
            m_joint = JointFactory.Instance.CreateSliderJoint( physics, m_attachObject1.Body, anchor1, m_attachObject2.Body, anchor2, minimum, maximum );
        }
        
        public virtual void InitAsFixedAngleSpring( PhysicsSimulator physics, BaseObject attachPoint1, float springConstant, float dampingConstant )
        {
            m_binderType = BinderType.FIXED_ANGLE_SPRING;
            
            m_attachObject1 = attachPoint1;
            // The spring settings are stored through the Min/Max setters, so the Softness and
            // BiasFactor properties stay 0 for springs.
            Min = springConstant;
            Max = dampingConstant;
            
            m_spring = SpringFactory.Instance.CreateFixedAngleSpring( physics, m_attachObject1.Body, Min, Max );
        }
        
        public virtual void InitAsAngleSpring( PhysicsSimulator physics, BaseObject attachPoint1, BaseObject attachPoint2, float springConstant, float dampingConstant )
        {
            m_binderType = BinderType.ANGLE_SPRING;
            
            m_attachObject1 = attachPoint1;
            m_attachObject2 = attachPoint2;
            Min = springConstant;
            Max = dampingConstant;
            
            // Both bodies must be non-null; the spring links their relative angle using the stored
            // constants.
            m_spring = SpringFactory.Instance.CreateAngleSpring( physics, m_attachObject1.Body, m_attachObject2.Body, Min, Max );
        }
        
        public virtual void InitAsWeldJoint( PhysicsSimulator physics, BaseObject attachPoint1, BaseObject attachPoint2, Vector2 anchorPosition, float breakingPoint )
        {
            m_binderType = BinderType.WELD_JOINT;
            
            m_attachObject1 = attachPoint1;
            m_attachObject2 = attachPoint2;
            m_anchorPosition1 = anchorPosition;
            // The weld breakpoint is kept in Max; the Min value is left unchanged.
            Max = breakingPoint;
            
            // A body-relative offset, computed as for the pin joint and not added to the position.
            Vector2 anchor = new Vector2( attachPoint1.Sprite.Width * m_anchorPosition1.X - attachPoint1.Sprite.Width * 0.5f, 
                                attachPoint1.Sprite.Height * m_anchorPosition1.Y - attachPoint1.Sprite.Height * 0.5f );
            
            // Built with its constructor instead of the factory. Its breakpoint and Broke handler
            // are therefore set before physics.Add registers the joint with the simulator.
            m_joint = new WeldJoint( m_attachObject1.Body, m_attachObject2.Body, anchor );
            (m_joint as WeldJoint).Breakpoint = Max;
            (m_joint as WeldJoint).Broke += JointBroke;
            physics.Add( m_joint );
        }
        
        /// <summary>
        /// Removes only the parts that were built. The binder itself stays in scene.Binders; this
        /// method does not touch that list.
        /// </summary>
        public virtual void RemoveFromSimulation( PhysicsSimulator physics )
        {
            if( m_joint != null )
                physics.Remove( m_joint );
            if( m_spring != null )
                physics.Remove( m_spring );
        }
        
        /// <summary>
        /// Farseer treats collision group 0 as no group. After the weld breaks, neither geometry is
        /// kept from colliding by a shared group. Both attach objects must be set, which
        /// InitAsWeldJoint guarantees.
        /// </summary>
        private void JointBroke( object sender, EventArgs e )
        {
            m_attachObject1.Geomatry.CollisionGroup = 0;
            
            m_attachObject2.Geomatry.CollisionGroup = 0;
        }
    }
}
