/*
 * Holds one global force vector that callers can read and set. This class does not apply it to
 * anything.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using MiveFen.Managers;
using MiveFen.GameObjects;

namespace MiveFen.Managers
{
    public class MiveFen_PhysicsManager
    {
        private Vector3 m_globalForce = Vector3.Zero;

        public Vector3 GlobalForce
        {
            get { return m_globalForce; }
            set { m_globalForce = value; }
        }
    }
}
