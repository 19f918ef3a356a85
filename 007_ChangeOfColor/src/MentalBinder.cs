/*
 * Draws a line between two physics objects and holds them together with a pin joint. Attach is
 * called once per object: the first call records the object and its local anchor, the second
 * creates the joint, turns off auto-idle on both bodies and sets up the line sprite. Each Update
 * recomputes both world anchors, stretches the sprite to their distance and turns it toward the
 * second anchor. The binder flags itself for removal when either object is removed or the joint
 * breaks, and AfterRemove takes the joint out of the simulator.
 */
using System;
using MiveFen.GameObjects;
using MiveFen.Graphics;
using FarseerGames.FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using MiveFen;

namespace ChangeOfColor
{
    public class MentalBinder : MiveFen_2D_Object
    {
        private BaseObject m_attachObject1;
        public BaseObject AttachObject1
        {
            get { return m_attachObject1; }
            set { m_attachObject1 = value; }
        }
        private BaseObject m_attachObject2;
        private FarseerGames.FarseerPhysics.Dynamics.Joints.PinJoint m_joint;
        private PhysicsSimulator m_physics;
        private float m_targetRot;

        /// <summary>
        /// True once both objects are attached, which is when the joint exists.
        /// </summary>
        public bool Done
        {
            get {
                if (m_attachObject1 != null && m_attachObject2 != null)
                    return true;
                return false; 
            }
        }

        public override void Init()
        {
            Sprite = new MiveFen_Sprite();
            // Only the height is fixed here; the width is the anchor distance, set in Attach and
            // Update.
            Sprite.Height = 10;

            //Kan funka
            Sprite.Alignment = OriginStates.CenterLeft;
            Sprite.Color = Color.Black;
            Sprite.SetShader(new MentalBinderShader());

            Depth2D = 0.1f;
        }

        /// <summary>
        /// Restores auto-idle on both bodies, which Attach turned off while they are joined.
        /// </summary>
        public override void AfterRemove()
        {
            m_physics.Remove(m_joint);
            if (m_attachObject1 != null)
                m_attachObject1.Body.IsAutoIdle = true;
            if (m_attachObject2 != null)
                m_attachObject2.Body.IsAutoIdle = true;

            base.AfterRemove();
        }

        public override void Update(GameTime gameTime)
        {
            // Reads both objects without null checks, so it relies on both being attached.
            if (m_attachObject1.Remove || m_attachObject2.Remove)
            {
                Remove = true;
            }
            else
            {
                // Rotation2D is in degrees; each local anchor is rotated by its object's angle and
                // added to its body's position to get world anchors.
                Matrix mat = Matrix.CreateRotationZ(MathHelper.ToRadians(m_attachObject1.Rotation2D));
                Matrix mat2 = Matrix.CreateRotationZ(MathHelper.ToRadians(m_attachObject2.Rotation2D));

                Vector2 globalAnchor1 = m_joint.Body1.Position + Vector2.Transform(m_joint.Anchor1, mat);
                Vector2 globalAnchor2 = m_joint.Body2.Position + Vector2.Transform(m_joint.Anchor2, mat2);

                m_targetRot = MathHelper.ToDegrees(ManagerManager.GraphicsManager.AngleBetween(globalAnchor1, globalAnchor2));
                // The angle is kept relative to the first object's rotation. Example: if the angle
                // between the anchors comes to 90 degrees and the first object is turned 30, the
                // rotation is 60.
                m_targetRot -= m_attachObject1.Rotation2D;
                Rotation = new Vector3(0, 0, m_targetRot);

                Sprite.Width = (int)(globalAnchor1 - globalAnchor2).Length();
            }

            base.Update(gameTime);
        }

        private Vector2 m_anchor1 = Vector2.Zero;
        private Vector2 m_anchor2 = Vector2.Zero;

        /// <summary>
        /// Returns false after the first object or when the same object is passed again, and true
        /// once bound; further calls change nothing and also return true.
        /// </summary>
        public virtual bool Attach(PhysicsSimulator physics,BaseObject obj, Vector2 anchor)
        {
            m_physics = physics;
            if (m_attachObject1 == null)
            {
                m_attachObject1 = obj;
                m_anchor1 = anchor;
                ManagerManager.SoundManager.GetCue("BallHitObject").Play();
                return false;
            }
            else if (m_attachObject2 == null)
            {
                if (m_attachObject1 == obj)
                    return false;

                m_attachObject2 = obj;
                m_anchor2 = anchor;

                m_attachObject1.Body.Enabled = true;
                m_attachObject2.Body.Enabled = true;
                
                m_joint = FarseerGames.FarseerPhysics.Factories.JointFactory.Instance.CreatePinJoint(physics,
                    m_attachObject1.Body, m_anchor1, m_attachObject2.Body, m_anchor2);

                m_joint.Breakpoint = 0.9f;
                // When the joint breaks, Broke flags the binder for removal.
                m_joint.Broke += new EventHandler<EventArgs>(Broke);

                // Initial world anchors use each object's translation plus its unrotated anchor,
                // unlike Update, which rotates the anchors.
                Vector2 globalAnchor1 = new Vector2((m_attachObject1.GlobalMatrix).Translation.X, m_attachObject1.GlobalMatrix.Translation.Y) + m_anchor1;
                Vector2 globalAnchor2 = new Vector2((m_attachObject2.GlobalMatrix).Translation.X, m_attachObject2.GlobalMatrix.Translation.Y) + m_anchor2;
                
                Sprite.Width = (int)(globalAnchor1 - globalAnchor2).Length();

                Animation blank = new Animation();
                blank.SetupAnimation("Content", "Textures/Objects/BinderBlankTex");

                Sprite.AddAnimation("BASE", blank);
                Sprite.ChangeAnimation("BASE");
                Position = new Vector3(this.m_anchor1,0);

                m_targetRot = MathHelper.ToDegrees(ManagerManager.GraphicsManager.AngleBetween(globalAnchor1, globalAnchor2));
                m_targetRot -= m_attachObject1.Rotation2D;
                Rotation = new Vector3(0, 0, m_targetRot);

                m_attachObject1.Body.IsAutoIdle = false;
                m_attachObject2.Body.IsAutoIdle = false;

                ManagerManager.SoundManager.GetCue("Bind").Play();

                return true;
            }
            return true;
        }

        public void Broke(object sender, EventArgs e)
        {
            Remove = true;
        }

    }
}
