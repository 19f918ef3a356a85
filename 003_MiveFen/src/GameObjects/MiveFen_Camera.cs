/*
 * A scene node that turns its own global transform into the view and projection matrices that
 * drawing code reads through the camera manager's current camera. Each Update can zero the roll,
 * sets the look-at point one unit along the node's forward axis, rebuilds both matrices, and then
 * runs the base node update. Yaw, Pitch and Roll each overwrite one component of the inherited
 * Rotation vector instead of adding to it. Init reads the viewport to get the aspect ratio, so the
 * graphics device must exist before Init runs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiveFen.GameObjects
{
    public class MiveFen_Camera : MiveFen_Node
    {
        private Matrix m_view;
        public Matrix ViewMatrix
        {
            get { return m_view; }
            set { m_view = value; }
        }

        private Matrix m_projection;
        public Matrix ProjectionMatrix
        {
            get { return m_projection; }
            set { m_projection = value; }
        }

        private Vector3 m_lookAt;
        public Vector3 LookAt
        {
            get { return m_lookAt; }
            set { m_lookAt = value; }
        }

        private float m_fov;
        public float FOV
        {
            get { return m_fov; }
            set { m_fov = value; }
        }

        private float m_farClip;
        public float FarClip
        {
            get { return m_farClip; }
            set { m_farClip = value; }
        }

        private float m_nearClip;
        public float NearClip
        {
            get { return m_nearClip; }
            set { m_nearClip = value; }
        }

        private float m_aspectRatio;
        public float AspectRatio
        {
            get { return m_aspectRatio; }
            set { m_aspectRatio = value; }
        }

        private bool m_lockRoll;
        public bool LockRoll
        {
            get { return m_lockRoll; }
            set { m_lockRoll = value; }
        }

        /// <summary>
        /// On by default, so Pitch rejects out-of-range values unless a caller turns this off.
        /// </summary>
        private bool m_preventUpSideDown = true;
        public bool PreventUpSideDown
        {
            get { return m_preventUpSideDown; }
            set { m_preventUpSideDown = value; }
        }

        public override void Init()
        {
            Type = "MiveFen_Camera";
            NearClip = 1;
            FarClip = 10000;
            FOV = MathHelper.PiOver4;
            // The float cast avoids integer division, so a 1280x720 viewport gives about 1.78
            // instead of 1.
            AspectRatio = ManagerManager.GameManager.GraphicsDevice.Viewport.Width / (float)ManagerManager.GameManager.GraphicsDevice.Viewport.Height;
            base.Init();
        }

        public override void Update(GameTime gameTime)
        {
            if(LockRoll)
            {
                // Resets roll before the look-at point and matrices are built in this update.
                AdjustLockedRoll();
            }
            // Forward is a unit direction, so the look-at target sits one unit in front of the
            // camera's position. Only the direction matters to CreateLookAt.
            m_lookAt = this.GlobalMatrix.Translation + this.GlobalMatrix.Forward;
            this.BuildViewMatrix();
            this.BuildProjectionMatrix();
            base.Update(gameTime);
        }

        public virtual void BuildViewMatrix()
        {
            // The up vector comes from the node's own matrix, so any roll left in the transform
            // tilts the view.
            m_view = Matrix.CreateLookAt(this.GlobalMatrix.Translation, m_lookAt, this.GlobalMatrix.Up);
        }

        public virtual void BuildProjectionMatrix()
        {
            m_projection = Matrix.CreatePerspectiveFieldOfView(m_fov, m_aspectRatio, m_nearClip, m_farClip);
        }

        /// <summary>
        /// Sets an absolute angle rather than a delta: calling Yaw(0.5) twice leaves Rotation.Y at
        /// 0.5, not 1.0.
        /// </summary>
        public virtual void Yaw(float yaw)
        {
            Vector3 newRotation = this.Rotation;
            newRotation.Y = yaw;
            this.Rotation = newRotation;
        }

        public virtual void Pitch(float pitch)
        {
            if (PreventUpSideDown)
            {
                // Both bounds are exclusive. Pitch(45) is stored, but Pitch(90) or Pitch(-95) is
                // ignored without notice and the previous pitch stays.
                if (pitch < 90 && pitch > -90)
                {
                    Vector3 newRotation = this.Rotation;
                    newRotation.X = pitch;
                    this.Rotation = newRotation;
                }
            }
            else
            {
                Vector3 newRotation = this.Rotation;
                newRotation.X = pitch;
                this.Rotation = newRotation;
            }
        }

        /// <summary>
        /// Like Yaw, this overwrites Rotation.Z. AdjustLockedRoll relies on that to force it to
        /// zero each update.
        /// </summary>
        public virtual void Roll(float roll)
        {
            Vector3 newRotation = this.Rotation;
            newRotation.Z = roll;
            this.Rotation = newRotation;

        }

        public virtual float GetPitch()
        {
            return this.Rotation.X;
        }

        public virtual float GetYaw()
        {
            return this.Rotation.Y;
        }

        public virtual float GetRoll()
        {
            return this.Rotation.Z;
        }

        private void AdjustLockedRoll()
        {
            Roll(0);
        }

        private void AllowPitchChange(float newPitch)
        {

        }
    }
}
