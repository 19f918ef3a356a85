/*
 * Per-vertex data for round-line drawing: a position, two two-float values and an index, laid out
 * for the graphics pipeline as eight floats.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Obbenix.Graphics;

namespace OverlayDrawing
{
    struct RoundLineVertex
    {
        public Vector3 pos;
        public Vector2 rhoTheta;
        public Vector2 scaleTrans;
        public float index;
        /// <summary>
        /// norm fills rhoTheta, bound to the Normal usage; tex fills scaleTrans, the first texture
        /// coordinate.
        /// </summary>
        public RoundLineVertex(Vector3 pos, Vector2 norm, Vector2 tex, float index)
        {
            this.pos = pos;
            this.rhoTheta = norm;
            this.scaleTrans = tex;
            this.index = index;
        }

        /// <summary>
        /// (3+2+2+1)*4 = 32 bytes per vertex.
        /// </summary>
        public static int SizeInBytes = (3 + 2 + 2 + 1) * sizeof(float);

        /// <summary>
        /// Offsets follow field order at 0, 12, 20 and 28 bytes; index uses texture coordinate
        /// usage 1 to keep it apart from scaleTrans.
        /// </summary>
        public static VertexElement[] VertexElements = new VertexElement[]
        {
            new VertexElement(0 * sizeof(float), VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(3 * sizeof(float), VertexElementFormat.Vector2, VertexElementUsage.Normal, 0),
            new VertexElement(5 * sizeof(float), VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
            new VertexElement(7 * sizeof(float), VertexElementFormat.Single, VertexElementUsage.TextureCoordinate, 1),
        };
    }
}
