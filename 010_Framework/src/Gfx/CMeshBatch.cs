/*
 * Builds one editable mesh that holds a copy of a model's first mesh part for each entry in
 * positions, each copy moved by its own position, optional rotation and scale. Create reads the
 * part's vertices and indices once, then fills one combined vertex array through AppendVertices
 * and one combined index array through AppendIndices. Each copy's indices are shifted by the
 * vertices of the copies before it. Index width follows what the new mesh reports. For a
 * BasicEffect part, its texture, material color and transparency are then copied onto the mesh's
 * first shader.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;


namespace Framework.Gfx
{
    internal static class CMeshBatch
    {
        /// <summary>
        /// The instance count comes from positions alone, so rotations and scales, when given, must
        /// have at least as many entries; a null scales means a scale of 1 for every copy.
        /// </summary>
        internal static CEditMesh Create(Model model, CArray<TVector3> positions, CArray<TAngle3> rotations, CArray<float> scales, bool flatten, CTerrain terrain, float terrainHeightOffset)
        {
            // 0. Get model objects
            VertexBuffer modelVertices = model.Meshes[0].VertexBuffer;
            IndexBuffer modelIndices = model.Meshes[0].IndexBuffer;
            ModelMeshPart meshPart = model.Meshes[0].MeshParts[0];

            // Calculate buffer sizes

            int instances = positions.Size();
            int verticesPerInstance = meshPart.NumVertices;
            // Assumes 16-bit indices: each index of the mesh part takes two bytes in the index buffer.
            int indicesPerInstance = meshPart.PrimitiveCount * 3;

            // Create mesh
            VertexElement[] elements = meshPart.VertexDeclaration.GetVertexElements();
            // The mesh is sized for every copy up front, with the source part's vertex layout and
            // stride.
            CEditMesh mesh = new CEditMesh(verticesPerInstance * instances, indicesPerInstance * instances, PrimitiveType.TriangleList, elements, meshPart.VertexStride, true);

            // 1. Read native mesh's data          
            VertexPositionNormalTexture[] srcModelVertices = new VertexPositionNormalTexture[verticesPerInstance];
            // The buffer is read as VertexPositionNormalTexture starting at its first vertex, so
            // the model's vertices are expected in that layout.
            modelVertices.GetData<VertexPositionNormalTexture>(srcModelVertices);

            // 2. Fill vertex data          
            VertexPositionNormalTexture[] destVertices = new VertexPositionNormalTexture[verticesPerInstance * instances];

            // Without rotations the cheaper overload only scales and translates; normals are
            // copied unchanged, and flatten, terrain and terrainHeightOffset are not used.
            if (rotations == null)
            {
                // Copy i fills vertices i*verticesPerInstance up to the next copy, so with 24
                // vertices per instance copy 3 starts at vertex 72.
                for (int i = 0; i < instances; i++)
                    AppendVertices(srcModelVertices, destVertices, i * verticesPerInstance, positions.Get(i), scales != null ? scales.Get(i) : 1f);
            }
            else
            {
                for (int i = 0; i < instances; i++)
                    AppendVertices(srcModelVertices, destVertices, i * verticesPerInstance, positions.Get(i), rotations.Get(i), scales != null ? scales.Get(i) : 1f, flatten, terrain, terrainHeightOffset);
            }

            mesh.SetVertices(destVertices);

            // 3. Fill indices data      
            short[] srcModelIndices = new short[indicesPerInstance];
            // Only this part's indices are read, beginning at its StartIndex rather than at the
            // start of the buffer.
            modelIndices.GetData<short>(meshPart.StartIndex * 2, srcModelIndices, 0, indicesPerInstance);

            if (mesh.Has32bitIndices())
            {
                int[] destIndices = new int[indicesPerInstance * instances];

                // Every copy reuses the same source indices, shifted so they point at that copy's
                // own vertices.
                for (int i = 0; i < instances; i++)
                    AppendIndices(srcModelIndices, destIndices, i * indicesPerInstance, i * verticesPerInstance);

                mesh.SetIndices(destIndices);
            }
            else
            {
                short[] destIndices = new short[indicesPerInstance * instances];

                for (int i = 0; i < instances; i++)
                    AppendIndices(srcModelIndices, destIndices, i * indicesPerInstance, (short)(i * verticesPerInstance));

                mesh.SetIndices(destIndices);
            }


            // Convert to shader if the model is custom shader compatible
            BasicEffect bEffect = meshPart.Effect as BasicEffect;
            // Parts whose effect is not a BasicEffect keep the mesh's own shader settings.
            if (bEffect != null)
            {
                // The CDefaultShader is built here only to read the material color and
                // transparency out of the BasicEffect.
                CDefaultShader shader = new CDefaultShader(bEffect);
                mesh.GetShader(0).SetDiffuseTexture(0, bEffect.Texture);
                mesh.GetShader(0).SetMaterialColor(shader.GetMaterialColor());
                mesh.GetShader(0).EnableAlphaBlend(shader.HasTransparency());
            }

            return mesh;
        }

        /// <summary>
        /// Each vertex is scaled about the model origin and then moved, so vertex (1,0,0) with
        /// scale 2 and translation (10,0,5) lands at (12,0,5).
        /// </summary>
        private static void AppendVertices( VertexPositionNormalTexture[] src, VertexPositionNormalTexture[] dest, int destOffset, TVector3 translation, float scale )
        {
            for (int i = 0; i < src.Length; i++)
            {
                dest[destOffset + i] = src[i];
                dest[destOffset + i].Position *= scale;
                dest[destOffset + i].Position += translation.ToXnaVector3();
            }
        }

        
        private static void AppendVertices(VertexPositionNormalTexture[] src, VertexPositionNormalTexture[] dest, int destOffset, TVector3 translation, TAngle3 rotation, float scale, bool flatten, CTerrain terrain, float terrainHeightOffset)
        {
            float yaw = rotation.mYaw.ToRadians(false);
            float pitch = rotation.mPitch.ToRadians(false);
            float roll = rotation.mRoll.ToRadians(false);

            Vector3 shadowScale = new Vector3(0.75f, 1, -0.75f);
            Matrix shadow = flatten ? Matrix.CreateShadow(shadowScale, new Plane(Vector3.UnitY, 0f)) : Matrix.Identity;

            // Applied left to right: scale, then yaw/pitch/roll, then the optional flattening onto
            // the Y=0 plane along shadowScale, then translation.
            Matrix world = Matrix.CreateScale(scale) * Matrix.CreateFromYawPitchRoll(yaw, pitch, roll) * shadow * Matrix.CreateTranslation(translation.ToXnaVector3());
                                   
            for (int i = 0; i < src.Length; i++)
            {
                int idx = destOffset + i;
                Vector3 position = src[i].Position;
                dest[idx] = src[i];

                dest[idx].Position = Vector3.Transform(position, world);
                // Normals go through the same matrix without translation and are not renormalized,
                // so their length changes with scale and with flattening.
                dest[idx].Normal = Vector3.TransformNormal(src[i].Normal, world);

                if (flatten)
                {
                    // When flattening, every vertex's height is replaced, so the translation's Y
                    // is discarded and the copy sits at terrainHeightOffset plus the terrain
                    // height at its own X and Z.
                    dest[idx].Position.Y = terrainHeightOffset;

                    if (terrain != null)
                        dest[idx].Position.Y += terrain.GetHeightAtPoint(new TVector3(dest[idx].Position));
                }
            }
        }
        

        private static void AppendIndices(short[] src, short[] dest, int destOffset, short firstVertex)
        {
            for (int i = 0; i < src.Length; i++)
                dest[destOffset + i] = (short)(src[i] + firstVertex);
        }

        private static void AppendIndices(short[] src, int[] dest, int destOffset, int firstVertex)
        {
            for (int i = 0; i < src.Length; i++)
                dest[destOffset + i] = src[i] + firstVertex;
        }

    }


}
