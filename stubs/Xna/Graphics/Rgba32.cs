// Stand-in for XNA 3.1's PackedVector.Rgba32 (four bytes, red in the low byte), which
// MonoGame (the XNA 4.0 API) does not have.
namespace Microsoft.Xna.Framework.Graphics.PackedVector
{
    public struct Rgba32
    {
        public uint PackedValue;

        public Vector4 ToVector4()
        {
            return new Vector4(PackedValue & 0xFF, (PackedValue >> 8) & 0xFF, (PackedValue >> 16) & 0xFF, PackedValue >> 24) / 255f;
        }
    }
}
