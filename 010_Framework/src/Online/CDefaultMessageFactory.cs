/*
 * Creates each message as a plain CMessage, passing the code and the reliable, in-order and
 * dispatch-to-sender flags straight through.
 */
namespace Framework.Online
{
    class CDefaultMessageFactory : IMessageFactory
    {
        /////////////////////////////////////////////////////////////////////////
        // interface IMessageFactory 

        public CMessage CreateMessage(int code, bool reliable, bool inOrder, bool dispatchToSender)
        {
            return new CMessage(code, reliable, inOrder, dispatchToSender);
        }

    }; // class CDefaultMessageFactory

}; // namespace Framework.Online
