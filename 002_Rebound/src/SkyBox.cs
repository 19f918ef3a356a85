using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Rebound
{
    /// <summary>
    /// A cube around the origin for the sky, large enough to hold the camera and inside its far
    /// plane. Draw only sends its triangles, with whatever effect the caller has begun (the sky
    /// shader, which looks its colour up in the sky cube).
    /// </summary>
    class SkyBox
    {
        private VertexPosition[] vertices;
        private short[] indices;

        private const float SIZE = 30.0f;

        public SkyBox()
        {
            vertices = new VertexPosition[8];
            for (int i = 0; i < 8; i++)
                vertices[i] = new VertexPosition(SIZE * new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
            // Two triangles per face; corner i has bit 0 = x, bit 1 = y, bit 2 = z.
            indices = new short[] {
                0, 1, 3, 0, 3, 2,   4, 6, 7, 4, 7, 5,
                0, 4, 5, 0, 5, 1,   2, 3, 7, 2, 7, 6,
                0, 2, 6, 0, 6, 4,   1, 5, 7, 1, 7, 3 };
        }

        public void Draw(GraphicsDevice graphicsDevice)
        {
            graphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertices, 0, vertices.Length, indices, 0, indices.Length / 3);
        }
    }
}
