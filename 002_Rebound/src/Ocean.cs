/*
 * Builds the triangle index list once in Load and rewrites every vertex on each Draw, so Load must
 * run first. Draw snaps the grid to the camera position. It sets each vertex's height from two
 * sine waves, one along X and one along Z, which move with total game time. It then draws the mesh
 * with the environment-map effect, using the sky cube it is given. Texture coordinates come from
 * world position, so the water texture stays fixed in the world while the grid moves.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Rebound
{
    /// <summary>
    /// The sea around the island: a grid of waves under the camera that reflects the sky cube.
    /// </summary>
    class Ocean
    {
        /// <summary>
        /// The grid has 49 by 49 vertices, 2401 in all, which fit the 16-bit indices; its cells
        /// need 13824 indices.
        /// </summary>
        private const int GRID = 48;
        private const float SIZE = 400.0f;
        /// <summary>
        /// Sea level, the height the island is placed at.
        /// </summary>
        private const float LEVEL = -6.0f;

        private EnvironmentMapEffect effect;
        private VertexPositionNormalTexture[] vertices;
        private short[] indices;

        public void Load(ContentManager content, GraphicsDevice graphicsDevice)
        {
            effect = new EnvironmentMapEffect(graphicsDevice);
            effect.Texture = content.Load<Texture2D>("Images/Water");
            effect.EnableDefaultLighting();
            effect.EnvironmentMapAmount = 0.6f;

            vertices = new VertexPositionNormalTexture[(GRID + 1) * (GRID + 1)];
            indices = new short[GRID * GRID * 6];
            int n = 0;
            for (int z = 0; z < GRID; z++)
            {
                for (int x = 0; x < GRID; x++)
                {
                    // corner is the first vertex of the cell, with rows GRID + 1 vertices apart.
                    // The two triangles together cover the cell's four corners.
                    short corner = (short)(z * (GRID + 1) + x);
                    indices[n++] = corner;
                    indices[n++] = (short)(corner + 1);
                    indices[n++] = (short)(corner + GRID + 1);
                    indices[n++] = (short)(corner + 1);
                    indices[n++] = (short)(corner + GRID + 2);
                    indices[n++] = (short)(corner + GRID + 1);
                }
            }
        }

        /// <summary>
        /// Moves the grid under the camera position (in whole cells, so the waves stay put) and
        /// raises the waves for this moment.
        /// </summary>
        public void Draw(GameTime gameTime, GraphicsDevice graphics, Matrix view, Vector3 position, TextureCube sky, Matrix projection)
        {
            float t = (float)gameTime.TotalGameTime.TotalSeconds;
            float cell = SIZE / GRID;
            // Cells are 400/48, about 8.33 units. A camera at X 20 rounds to cell 2, which gives a
            // left edge of 16.67 - 200 = -183.33, so the grid stays centred near the camera.
            float left = (float)Math.Round(position.X / cell) * cell - SIZE / 2;
            float back = (float)Math.Round(position.Z / cell) * cell - SIZE / 2;
            for (int z = 0; z <= GRID; z++)
            {
                for (int x = 0; x <= GRID; x++)
                {
                    float px = left + x * cell, pz = back + z * cell;
                    float a = 0.15f * px + t, b = 0.2f * pz + 1.3f * t;
                    float height = 0.3f * (float)Math.Sin(a) + 0.2f * (float)Math.Sin(b);
                    // The height slopes are 0.3 × 0.15 cos a along X and 0.2 × 0.2 cos b along Z.
                    // The normal is (-slope X, 1, -slope Z), normalised.
                    Vector3 normal = Vector3.Normalize(new Vector3(-0.045f * (float)Math.Cos(a), 1.0f, -0.04f * (float)Math.Cos(b)));
                    vertices[z * (GRID + 1) + x] = new VertexPositionNormalTexture(
                        new Vector3(px, LEVEL + height, pz), normal, new Vector2(px / 20.0f, pz / 20.0f));
                }
            }

            effect.World = Matrix.Identity;
            effect.View = view;
            effect.Projection = projection;
            effect.EnvironmentMap = sky;
            graphics.BlendState = BlendState.Opaque;
            graphics.DepthStencilState = DepthStencilState.Default;
            graphics.RasterizerState = RasterizerState.CullNone;
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                graphics.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertices, 0, vertices.Length, indices, 0, indices.Length / 3);
            }
        }
    }
}
