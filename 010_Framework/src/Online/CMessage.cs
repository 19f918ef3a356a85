/*
 * Base for network messages: fields are packed into the session's shared packet writer and read
 * back from its shared reader in the same order. GetSendOptions turns the reliable and in-order
 * flags into the delivery mode used for sending.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

namespace Framework.Online
{
    public class CMessage
    {
        PacketReader    mReader;
        PacketWriter    mWriter;

        bool            mReliable;
        bool            mInOrder;
        int             mCode;
        bool            mDispatchToSender;

        public CMessage(int code, bool reliable, bool inOrder, bool dispatchToSender)
        {
            // Reader and writer come from the global session, so all messages write into and read
            // from the same shared pair.
            mReader = CSession.Global().GetPacketReader();
            mWriter = CSession.Global().GetPacketWriter();

            mReliable = reliable;
            mInOrder = inOrder;
            mCode = code;
            mDispatchToSender = dispatchToSender;
        }
        
        /// <summary>
        /// Writes the code first and then the dispatch flag; fields packed by subclasses follow,
        /// and the receiver must read them back in the same order and types.
        /// </summary>
        public virtual void Pack()
        {
            PackInt(mCode);
            PackBool(mDispatchToSender);
        }
        
        /// <summary>
        /// The base reads nothing, even though Pack writes the code and the flag.
        /// </summary>
        public virtual void Unpack()
        {
        }

        // Packer
        protected void PackBool(bool data)
        {
            mWriter.Write(data);
        }

        protected void PackInt(int data)
        {
            mWriter.Write(data);
        }

        protected void PackFloat(float data)
        {
            mWriter.Write( data );
        }

        protected void PackVector2(TVector2 data)
        {
            mWriter.Write( data.ToXnaVector2() );
        }

        protected void PackVector3(TVector3 data)
        {
            mWriter.Write( data.ToXnaVector3() );
        }

        protected void PackColor(TColor data)
        {
            mWriter.Write(data.ToXnaColor());
        }

        protected void PackString(string data)
        {
            mWriter.Write(data);
        }

        protected void PackByteArray(byte[] data)
        {
            // PacketWriter writes the raw bytes with no length prefix, so the receiver must
            // already know the count for UnpackByteArray, for example from a PackInt sent first.
            mWriter.Write(data);
        }

        // Unpacker
        protected bool UnpackBool()
        {
            return mReader.ReadBoolean();
        }

        protected int UnpackInt()
        {
            return mReader.ReadInt32();
        }

        protected float UnpackFloat()
        {
            return mReader.ReadSingle();
        }

        protected TVector2 UnpackVector2()
        {
            return new TVector2( mReader.ReadVector2() );
        }

        protected TVector3 UnpackVector3()
        {
            return new TVector3( mReader.ReadVector3() );
        }

        protected TColor UnpackColor()
        {
            return new TColor(mReader.ReadColor());
        }

        protected string UnpackString()
        {
            return mReader.ReadString();
        }

        protected byte[] UnpackByteArray(int count)
        {
            return mReader.ReadBytes(count);
        }

        internal SendDataOptions GetSendOptions()
        {
            if (mReliable)
            {
                // Reliable and in-order gives ReliableInOrder, reliable alone gives Reliable,
                // in-order alone gives InOrder, and neither gives None.
                return mInOrder ? SendDataOptions.ReliableInOrder : SendDataOptions.Reliable;
            }
            else
            {
                return mInOrder ? SendDataOptions.InOrder : SendDataOptions.None;
            }
        }

        public int GetCode()
        {
            return mCode;
        }
    }
}
