/*
 * Wraps one XNA NetworkSession: CreateSession creates and stores it, Update pumps it each frame,
 * and CleanUp disposes it.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace MiveFen
{
    public class MiveFen_NetworkManager
    {
        //Variables
        private NetworkSession m_networkSession;

        //Proerties
        public NetworkSession Session
        {
            get { return m_networkSession; }
        }

        //Constructor
        public MiveFen_NetworkManager()
        { }

        //Class Functions
        public virtual NetworkSession CreateSession(NetworkSessionType type, int maxLocalGamers, int maxGamers)
        {
            // If NetworkSession.Create throws, the method returns null and the stored session
            // keeps its earlier value, because the assignment never happens.
            try
            {
                m_networkSession = NetworkSession.Create(type, maxLocalGamers, maxGamers);
                return m_networkSession;
            }
            catch (Exception e)
            {
                string msg = e.Message;
                return null;
            }
        }

        public virtual void CleanUp()
        {
            if (m_networkSession != null)
                m_networkSession.Dispose();
        }

        public virtual void Update(GameTime gameTime)
        {
            // Until a session has been created, Update does nothing.
            if (m_networkSession != null)
                m_networkSession.Update();
        }

    }
}
