/*
 * Scrolls a 2D scene by moving an assigned world node opposite to the camera, and records the
 * camera offset in Position. Init reads the viewport size from the game's GraphicsDevice, so that
 * device must exist before either constructor runs. Without a world node, Move only logs a message
 * and SetCameraPosition resets Position to zero.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using MiveFen.Managers;

namespace MiveFen.GameObjects
{
    /// <summary>
    /// A camera for 2D games
    /// </summary>
    public class MiveFen_2DCamera
    {
        private Rectangle m_viewSpace = Rectangle.Empty;

        private MiveFen_Node m_worldNode = null;
        private Vector2 m_position = Vector2.Zero;

        public Rectangle ViewSpace
        {
            get { return m_viewSpace; }
            set { m_viewSpace = value; }
        }
        
        public MiveFen_Node WorldNode
        {
            get { return m_worldNode; }
            set { m_worldNode = value; }
        }
        public Vector2 Position
        {
            get { return m_position; }
        }
        public MiveFen_2DCamera()
        {
            Init();
        }
        public MiveFen_2DCamera(MiveFen_Node worldNode)
        {
            m_worldNode = worldNode;
            Init();
        }
        public virtual void Init()
        {
            // The view rectangle starts at (0,0) with the viewport's size and keeps that size
            // until ViewSpace is set from outside.
            m_viewSpace = new Rectangle(0, 0, ManagerManager.GameManager.GraphicsDevice.Viewport.Width, ManagerManager.GameManager.GraphicsDevice.Viewport.Height);
        }
        public virtual void Move(Vector2 distance)
        {
            if (m_worldNode != null)
            {
                // The world moves against the camera. Example: Move((5,0)) shifts the world node 5
                // to the left and adds 5 to Position.X.
                m_worldNode.Position += new Vector3(-distance.X, -distance.Y, 0.0f);
                m_position += distance;
            }
            else
            {
                ManagerManager.LogManager.Log("Tried to move 2D camera without having a world node assigned");
            }
        }


        public virtual void SetCameraPosition(Vector2 position)
        {
            if (m_worldNode != null)
            {
                // Centers the given point on screen. Example: position (500,300) on an 800x600
                // viewport gives center (400,300) and world position (-100,0), so Position becomes
                // (100,0).
                Vector2 centerOfScreen = new Vector2(ManagerManager.GameManager.GraphicsDevice.Viewport.Width * 0.5f, ManagerManager.GameManager.GraphicsDevice.Viewport.Height * 0.5f);
                m_worldNode.Position = new Vector3(-position + centerOfScreen, m_worldNode.Position.Z);
                m_position = new Vector2(-m_worldNode.Position.X, -m_worldNode.Position.Y);
            }
            else
            {
                m_position = Vector2.Zero;
            }
        }
        public virtual bool IsObjectWithinViewSpace(MiveFen_2D_Object obj)
        {
            Rectangle objectRect = obj.GetHitBox();

            // The hit box is tested against the view rectangle as it is, with no camera offset
            // applied. Any overlap counts as visible.
            if (m_viewSpace.Contains(objectRect) || m_viewSpace.Intersects(objectRect))
            {
                return true;
            }

            return false;
        }
        public virtual void Update(GameTime gameTime)
        {
        }
    }
}
