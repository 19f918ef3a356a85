using System;
using Microsoft.Xna.Framework;

namespace Framework.Online
{
    /// <summary>
    /// Interface that must be implemented to handle the creation of network messages. It is important that this
    /// interface is implemented so the session can call the correct constructor when receiving a message.
    /// </summary>
    public interface IMessageFactory
    {
        /// <summary>
        /// Called by the session to create a new network object by id.
        /// </summary>
        /// <param name="code">Object unique id.</param>
        /// <returns>The newly created message.</returns>
        CMessage CreateMessage(int code, bool reliable, bool inOrder, bool dispatchToSender);
    }

    /// <summary>
    /// Interface that must be implemented to receive network messages. It is required in order to use network sending.
    /// </summary>
    public interface IMessageReceiver
    {
        /// <summary>
        /// Called by the session when a message is received.
        /// </summary>
        /// <param name="msg">Received message.</param>
        /// <param name="player">Player that created the message object.</param>
        void OnMessage(CMessage msg, CPlayer player);
    }
}
