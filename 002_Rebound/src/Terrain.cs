/*
 * Turns a height map into a grid mesh with positions, texture coordinates and smoothed normals,
 * then uploads it to a vertex buffer and an index buffer on the device. All the work happens in
 * Load, which must run before the buffers are used. The diffuse texture is only stored here.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Rebound
{
    /// <summary>
    /// Land built from a height map: one vertex per pixel, its red channel the height.
    /// </summary>
    class Terrain
    {
        private VertexBuffer vertexBuffer;
        private IndexBuffer indexBuffer;
        private Texture2D diffuse;

        /// <summary>
        /// The map is stretched over width by length units around the origin, up to height units
        /// high; the diffuse texture repeats textureRepeat times across it.
        /// </summary>
        public void Load(GraphicsDevice graphicsDevice, Texture2D heightMap, float width, float length, float height, Texture2D diffuse, float textureRepeat)
        {
            this.diffuse = diffuse;
            int w = heightMap.Width, l = heightMap.Height;
            Color[] pixels = new Color[w * l];
            heightMap.GetData(pixels);

            VertexPositionNormalTexture[] vertices = new VertexPositionNormalTexture[w * l];
            for (int z = 0; z < l; z++)
            {
                for (int x = 0; x < w; x++)
                {
                    // u and v run from 0 to 1 across the map, so the map needs at least two pixels
                    // each way for w - 1 and l - 1 to be nonzero.
                    float u = x / (float)(w - 1), v = z / (float)(l - 1);
                    // For example, with width 100 on a 5-pixel-wide map, x = 4 gives u = 1 and X =
                    // 50. A red value of 255 gives the full height, and a red value of 0 sits at
                    // 0.
                    vertices[z * w + x].Position = new Vector3((u - 0.5f) * width, pixels[z * w + x].R / 255.0f * height, (v - 0.5f) * length);
                    vertices[z * w + x].TextureCoordinate = new Vector2(u * textureRepeat, v * textureRepeat);
                }
            }
            // Each quad takes six indices for two triangles that share the corner + 1 to corner +
            // w diagonal. For example, with w = 3 the quad at corner 0 becomes triangles (0, 1, 3)
            // and (1, 4, 3).
            int[] indices = new int[(w - 1) * (l - 1) * 6];
            int n = 0;
            for (int z = 0; z < l - 1; z++)
            {
                for (int x = 0; x < w - 1; x++)
                {
                    int corner = z * w + x;
                    indices[n++] = corner;
                    indices[n++] = corner + 1;
                    indices[n++] = corner + w;
                    indices[n++] = corner + 1;
                    indices[n++] = corner + w + 1;
                    indices[n++] = corner + w;
                }
            }
            // Each vertex's normal sums the faces around it.
            for (int i = 0; i < indices.Length; i += 3)
            {
                Vector3 a = vertices[indices[i]].Position, b = vertices[indices[i + 1]].Position, c = vertices[indices[i + 2]].Position;
                // The cross product's length is twice the triangle's area, so larger faces weigh
                // more in the sum. With this winding a flat patch gives +Y: for a = 0, b = +X and
                // c = +Z, Cross(+Z, +X) points up. Normals start at zero, so adding to them builds
                // the sum.
                Vector3 face = Vector3.Cross(c - a, b - a);
                vertices[indices[i]].Normal += face;
                vertices[indices[i + 1]].Normal += face;
                vertices[indices[i + 2]].Normal += face;
            }
            for (int i = 0; i < vertices.Length; i++)
                vertices[i].Normal.Normalize();

            vertexBuffer = new VertexBuffer(graphicsDevice, typeof(VertexPositionNormalTexture), vertices.Length, BufferUsage.WriteOnly);
            vertexBuffer.SetData(vertices);
            // Thirty-two-bit indices let maps with more vertices than 16-bit indices can address
            // still index correctly.
            indexBuffer = new IndexBuffer(graphicsDevice, IndexElementSize.ThirtyTwoBits, indices.Length, BufferUsage.WriteOnly);
            indexBuffer.SetData(indices);
        }
    }
}
