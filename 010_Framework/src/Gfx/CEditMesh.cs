using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Framework.Gfx
{
    // Dynamic high-efficient procedural mesh for rendering vertices and indices in real-time
    public class CEditMesh : CMesh
    {
        // Member variables
        private VertexDeclaration mVertexDeclaration;
        private VertexBuffer mVertexBuffer;
        private IndexBuffer mIndexBuffer;
        private int mVertexCount;
        private int mIndexCount;
        private PrimitiveType mPrimType;   // Primitive type used when rendering an edit mesh (triangle list, triangle strip, etc.)
        private int mPrimCount;            // Number of primitives to draw
        private BoundingBox mBBox;
        private CShader mShader;
        private bool mWorldSpaceVertices;  // True if vertices stored in vertex buffer are defined in world space

        // Initializes the vertex buffer with the given data
        // Initializes the index buffer with the given data if indices actually are provided
        // Method is called by CEngine only whenever an edit mesh is created
        internal CEditMesh(int vertexCount, int indexCount, PrimitiveType primType, VertexElement[] vertexElements, int vertexSize, bool worldSpaceVertices)
        {
            // Initialize members
            mVertexCount = vertexCount;
            mIndexCount = indexCount;
            mPrimType = primType;
            // With indices the count assumes a triangle list (e.g. 36 indices -> 12 triangles);
            // without them it assumes a strip (e.g. 10 vertices -> 8 triangles), whatever
            // mPrimType says.
            mPrimCount = (indexCount > 0) ? indexCount / 3 : vertexCount - 2;
            mWorldSpaceVertices = worldSpaceVertices;
            // Create the vertex declaration
            mVertexDeclaration = new VertexDeclaration(vertexElements);
            // Create the vertex buffer
            mVertexBuffer = new VertexBuffer(CEngine.GetDevice(), mVertexDeclaration, vertexCount, BufferUsage.WriteOnly);

            // Create the index buffer only if indices actually are provided
            if (mIndexCount > 0)
            {
                int maxIndexValue = vertexCount - 1;
                // 16-bit indices address at most 65536 vertices (0..65535), so 32-bit indices are
                // chosen only when the highest index would be 65536 or more.
                Type indexType = (maxIndexValue > 65535) ? typeof(int) : typeof(short);  // If there's enough vertices in the buffer, 32 bit indices will be used
                mIndexBuffer = new IndexBuffer(CEngine.GetDevice(), indexType == typeof(int) ? IndexElementSize.ThirtyTwoBits : IndexElementSize.SixteenBits, indexCount, BufferUsage.WriteOnly);
            }

            // Starts with the default shader so rendering works before any SetShader call, and so
            // its parameters can be copied into a later shader.
            mShader = new CDefaultShader();

            // Initialize bounding box to extreme values
            mBBox = new BoundingBox(new Vector3(CMathUtils.LargeFloat()), new Vector3(-CMathUtils.LargeFloat()));
        }

        // Overridden from CMesh
        protected override void SetShader(CShader shader, string technique)
        {
            // The shader is cloned so technique and parameter changes here do not affect other
            // meshes using the same shader.
            CShader cloned = shader.Clone();
            // Transfer parameters of default shader to cloned shader
            CShader.CopyParameters(mShader, cloned);
            mShader = cloned;

            if (!String.IsNullOrEmpty(technique))
                mShader.SelectTechnique(technique);
        }

        // Overridden from CMesh
        // Edit meshs so far only use one single shader
        public override int GetShaderCount()
        {
            return 1;
        }

        // Overridden from CMesh
        public override CShader GetShader(int index)
        {
            return mShader;
        }

        // Overridden from CSceneNode
        // Draws the editable mesh, i.e. the triangles of its vertex and index buffer
        internal override void Render(CCamera cam)
        {
            // No meshes without a camera allowed
            if (cam != null)
            {
                // Attach the mesh's vertex and index buffers to the graphics device (GPU)
                GraphicsDevice device = CEngine.GetDevice();
                device.VertexDeclaration = mVertexDeclaration;
                // Stride is worked out from buffer size / vertex count, so the vertex size given
                // at construction must match the vertex struct that is uploaded.
                device.Vertices[0].SetSource(mVertexBuffer, 0, mVertexBuffer.SizeInBytes / mVertexCount);
                device.Indices = mIndexBuffer;

                // Draw the index/vertex mesh
                mShader.SetMatrices(mWorldSpaceVertices ? null : this, cam);
                mShader.BeginDraw();
                if (mIndexBuffer != null)
                    device.DrawIndexedPrimitives(mPrimType, 0, 0, mVertexCount, 0, mPrimCount);
                else
                    device.DrawPrimitives(mPrimType, 0, mPrimCount);
                mShader.EndDraw();
            }
        }

        // Public functions
        // Copies the given data into the meshes internal vertex buffer
        public void SetVertices(VertexPositionNormalTexture[] vertices)
        {
            // The copy process to the vertex buffer
            mVertexBuffer.SetData<VertexPositionNormalTexture>(vertices);

            // Recalculate the bounding box since a new set of vertices will surely have another min and max point
            mBBox = new BoundingBox(new Vector3(CMathUtils.LargeFloat()), new Vector3(-CMathUtils.LargeFloat()));
            for (int i = 0; i < vertices.Length; i++)
                CMathUtils.AddPointToBBox(ref mBBox, vertices[i].Position);

            // Update scene node parameters
            SetPosition(new TVector3((mBBox.Min + mBBox.Max) * 0.5f));
        }
        public void SetVertices(VertexPositionColorTexture[] vertices)
        {
            // The copy process to the vertex buffer
            mVertexBuffer.SetData<VertexPositionColorTexture>(vertices);

            // Recalculate the bounding box since a new set of vertices will surely have another min and max point
            mBBox = new BoundingBox(new Vector3(CMathUtils.LargeFloat()), new Vector3(-CMathUtils.LargeFloat()));
            for (int i = 0; i < vertices.Length; i++)
                CMathUtils.AddPointToBBox(ref mBBox, vertices[i].Position);

            // Update scene node parameters
            SetPosition(new TVector3((mBBox.Min + mBBox.Max) * 0.5f));
        }

        // Copies the given data into the meshes internal index buffer
        public void SetIndices(short[] indices)
        {
            // Requires indexCount > 0 at construction, otherwise no index buffer exists; the
            // element type must match the one picked in the constructor.
            mIndexBuffer.SetData<short>(indices);
        }
        public void SetIndices(int[] indices)
        {
            mIndexBuffer.SetData<int>(indices);
        }

        public int GetVertexCount()
        {
            return mVertexCount;
        }

        public int GetIndexCount()
        {
            return mIndexCount;
        }

        // Checks whether 32 bit indices are used for the mesh's index buffer
        // This function can be useful since 32 bit are used automatically for vertex counts > 65536
        public bool Has32bitIndices()
        {
            return (mIndexBuffer != null) ? mIndexBuffer.IndexElementSize == IndexElementSize.ThirtyTwoBits : false;
        }

        internal override bool InCameraFrustum(CCamera cam)
        {
            BoundingBox bbox = GetBoundingBox();

            // World-space vertices -> No need to touch the bounding box
            if (!mWorldSpaceVertices)
            {
                // Set to world-space: Scene node position added to the min and max offset values
                Vector3 nodePos = GetPosition().ToXnaVector3();
                // Only a translation is applied; node rotation is ignored when testing against the
                // frustum.
                bbox.Max += nodePos;
                bbox.Min += nodePos;
            }

            // If there is no camera, the mesh will be rendered anyway
            // This is useful if the scene isn't supposed to have a camera (e.g. in GUIs)
            return (cam != null) ? cam.BoundingBoxInFrustum(bbox) : true;
        }

        internal BoundingBox GetBoundingBox()
        {
            return mBBox;
        }
    }
}
