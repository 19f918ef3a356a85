/*
 * Keeps the 2D camera centred on a target node while holding the view inside the room rectangle,
 * so the view never shows anything past the room's edges. With no target set, Update leaves the
 * camera where it is.
 */
using Microsoft.Xna.Framework;
using MiveFen_Physics2D;
using MiveFen.GameObjects;

namespace ChangeOfColor
{
    public class Camera : MiveFen_2DCamera
    {
        private MiveFen_Node m_target;
        private Rectangle m_room = Rectangle.Empty;

        public MiveFen_Node Target
        {
            get { return m_target; }
            set { m_target = value; }
        }
        public Rectangle Room
        {
            get { return m_room; }
            set { m_room = value; }
        }

        public override void Update(GameTime gameTime)
        {
            if (m_target != null)
            {
                Vector2 vector2 = Vector2.Zero;

                Vector3 pos = m_target.Position;

                float halfHeight = ViewSpace.Height * 0.5f;
                float halfWidth = ViewSpace.Width * 0.5f;

                // The centre is clamped half a view in from each edge. For a room 0..1000 wide and
                // an 800-wide view, X stays between 400 and 600.
                vector2.Y = MathHelper.Clamp(pos.Y, Room.Top + halfHeight, Room.Bottom - halfHeight);
                vector2.X = MathHelper.Clamp(pos.X, Room.Left + halfWidth, Room.Right - halfWidth);

                
                SetCameraPosition(vector2);

            }

            
        }
    }
}
