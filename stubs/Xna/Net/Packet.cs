// Stand-in for XNA's PacketWriter and PacketReader (Microsoft.Xna.Framework.Net): binary
// writers and readers over a growing buffer, with the XNA types the callers send.
using System.IO;

namespace Microsoft.Xna.Framework.Net
{
    public class PacketWriter : BinaryWriter
    {
        public PacketWriter()
            : base(new MemoryStream())
        {
        }

        public void Write(Vector2 value)
        {
            Write(value.X);
            Write(value.Y);
        }

        public void Write(Vector3 value)
        {
            Write(value.X);
            Write(value.Y);
            Write(value.Z);
        }

        public void Write(Color value)
        {
            Write(value.PackedValue);
        }

        /// <summary>The bytes written so far; the writer is empty afterwards.</summary>
        internal byte[] TakeBytes()
        {
            Flush();
            MemoryStream stream = (MemoryStream)BaseStream;
            byte[] bytes = stream.ToArray();
            stream.SetLength(0);
            return bytes;
        }
    }

    public class PacketReader : BinaryReader
    {
        public PacketReader()
            : base(new MemoryStream())
        {
        }

        public Vector2 ReadVector2()
        {
            return new Vector2(ReadSingle(), ReadSingle());
        }

        public Vector3 ReadVector3()
        {
            return new Vector3(ReadSingle(), ReadSingle(), ReadSingle());
        }

        public Color ReadColor()
        {
            Color color = new Color();
            color.PackedValue = ReadUInt32();
            return color;
        }

        /// <summary>Replaces the reader's bytes with a packet's, read from its start.</summary>
        internal void Fill(byte[] packet)
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            stream.SetLength(0);
            stream.Write(packet, 0, packet.Length);
            stream.Position = 0;
        }
    }
}
