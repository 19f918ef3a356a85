// Stand-in for XNA 3.1's vertex and index buffer members that MonoGame (the XNA 4.0 API) does
// not have: the vertex types' static SizeInBytes and VertexElements (4.0 keeps both in their
// VertexDeclaration), the buffers' SizeInBytes, a model mesh's shared VertexBuffer and
// IndexBuffer (4.0 keeps them on each part: the first part's are the mesh's) and a part's
// VertexDeclaration, VertexStride and BaseVertex (4.0's VertexOffset).
namespace Microsoft.Xna.Framework.Graphics
{
    public static class Buffers31
    {
        extension(VertexBuffer buffer)
        {
            public int SizeInBytes
            {
                get { return buffer.VertexCount * buffer.VertexDeclaration.VertexStride; }
            }
        }

        extension(IndexBuffer buffer)
        {
            public int SizeInBytes
            {
                get { return buffer.IndexCount * (buffer.IndexElementSize == IndexElementSize.SixteenBits ? 2 : 4); }
            }
        }

        extension(ModelMesh mesh)
        {
            public VertexBuffer VertexBuffer
            {
                get { return mesh.MeshParts[0].VertexBuffer; }
            }

            public IndexBuffer IndexBuffer
            {
                get { return mesh.MeshParts[0].IndexBuffer; }
            }
        }

        extension(ModelMeshPart part)
        {
            public VertexDeclaration VertexDeclaration
            {
                get { return part.VertexBuffer.VertexDeclaration; }
            }

            public int VertexStride
            {
                get { return part.VertexBuffer.VertexDeclaration.VertexStride; }
            }

            public int BaseVertex
            {
                get { return part.VertexOffset; }
            }
        }
    }

    public static class VertexPositionColor31
    {
        extension(VertexPositionColor)
        {
            public static VertexElement[] VertexElements { get { return VertexPositionColor.VertexDeclaration.GetVertexElements(); } }
        }
    }

    public static class VertexPositionColorTexture31
    {
        extension(VertexPositionColorTexture)
        {
            public static int SizeInBytes { get { return VertexPositionColorTexture.VertexDeclaration.VertexStride; } }
            public static VertexElement[] VertexElements { get { return VertexPositionColorTexture.VertexDeclaration.GetVertexElements(); } }
        }
    }

    public static class VertexPositionNormalTexture31
    {
        extension(VertexPositionNormalTexture)
        {
            public static int SizeInBytes { get { return VertexPositionNormalTexture.VertexDeclaration.VertexStride; } }
            public static VertexElement[] VertexElements { get { return VertexPositionNormalTexture.VertexDeclaration.GetVertexElements(); } }
        }
    }
}
