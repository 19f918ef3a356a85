using Microsoft.Xna.Framework.Graphics;

namespace Framework.Gfx
{
    /// <summary>
    /// Static class that takes care of creating the polygons of a road segment. This includes the road itself, its shadow,
    /// and its bottom part.
    /// </summary>
    internal static class CRoadMesh
    {
        /// <summary>
        /// Creates the polygons of the road.
        /// </summary>
        /// <param name="param">Defines the road.</param>
        /// <returns></returns>
        internal static CEditMesh Create(ref TRoadParams param)
        {
            // Correct segment length, so an integer number of segments covers the whole length
            int segments = CMathUtils.Ceiling(param.mSpline.GetTotalLength() / param.mSegmentLen);
            // Shrinks the segment length so a whole number of segments covers the spline exactly.
            // For example, length 100 with 30 requested gives 4 segments of 25. The adjusted value
            // is written back through the ref parameter, so the border pass and the caller see it.
            param.mSegmentLen = param.mSpline.GetTotalLength() / segments;

            // Create polygon mesh
            int nVertices = (segments + 1) * 2;
            // Each segment is one quad made of two triangles, which is six indices. The extra
            // vertex pair closes the strip at the end.
            int nIndices = segments * 6;
            // Four blocks of the same size are needed: the top surface, its bottom copy
            // (CreateBottom doubles what exists), and the left and right borders. Indices are
            // 16-bit, so 4 * (segments + 1) * 2 must stay within the short range.
            VertexPositionColorTexture[] vertices = new VertexPositionColorTexture[nVertices * 4];
            short[] indices = new short[nIndices * 4];
            CEditMesh m = new CEditMesh(vertices.Length, indices.Length, PrimitiveType.TriangleList,
                                        VertexPositionColorTexture.VertexElements,
                                        VertexPositionColorTexture.SizeInBytes, true);

            // Create road sudface
            int resIndex = 0;
            // The spline cursors (index and distance) carry over between GetPoint calls, so each
            // point continues from the previous one.
            float location = 0;
            int slevIndex = 0;
            float sLevelloc = 0;

            float u = 1;
            float v = 0;
            // The texture repeats once per road width along the length. For example, a segment of
            // 2 with width 8 gives a step of 0.25.
            float vStep = u * param.mSegmentLen / param.mWidth;
            
            for (int i = 0; i < segments; i++)
            {
                // Calculate spline position and normal
                TVector3 position;
                TVector3 tangent;
                TVector3 normal;
                param.mSpline.GetPoint(ref resIndex, ref location, out position, out tangent, out normal);
                location += param.mSegmentLen;
                // Scaling to half the width puts the two edges one full width apart.
                normal = normal * (param.mWidth * 0.5f);
                
                // Calculate elevation
                TVector3 levelPosition=new TVector3();
                TVector3 levelTangent;
                TVector3 levelNormal;

                if (param.mElevationSpline != null)
                {
                    param.mElevationSpline.GetPoint(ref slevIndex, ref sLevelloc, out levelPosition, out levelTangent,
                                       out levelNormal);
                }
                // The elevation cursor advances even without an elevation spline, so it stays in
                // step with the road cursor.
                sLevelloc += param.mSegmentLen;

                // Calculate height over terrain
                float height = param.mHeightOffset;
                // Terrain height takes precedence over the elevation spline. Only one of them is
                // added to the offset.
                if (param.mTerrain != null)
                {
                    height += param.mTerrain.GetHeightAtPoint(position);
                }
                else if (param.mElevationSpline != null)
                {
                    height += levelPosition.mZ;
                }

                // Vertex alpha selects the second texture layer. mLayer1Start is a fraction of the
                // segment count. For example, 0.5 with 40 segments gives alpha 0 for the first 20
                // segments and 1 after.
                float v1 = i < segments * param.mLayer1Start ? 0 : 1;

                // Left side
                int vertexIndex = i * 2;
                vertices[vertexIndex].Position = (position + normal).ToXnaVector3();
                // The spline position gives only the horizontal placement; Y is replaced by the
                // computed height.
                vertices[vertexIndex].Position.Y = height;
                vertices[vertexIndex].Color = GetVertexColor(param.mTerrain, position + normal, 1, v1);
                vertices[vertexIndex].TextureCoordinate = new Microsoft.Xna.Framework.Vector2(u, v);

                // Right side
                vertices[vertexIndex + 1].Position = (position - normal).ToXnaVector3();
                vertices[vertexIndex + 1].Position.Y = height;
                vertices[vertexIndex + 1].Color = GetVertexColor(param.mTerrain, position - normal, 1, v1);
                vertices[vertexIndex + 1].TextureCoordinate = new Microsoft.Xna.Framework.Vector2(0, v);

                v += vStep;
            }

            // Add last segment with same height as first to avoid gaps
            vertices[nVertices - 1] = vertices[1];
            vertices[nVertices - 1].TextureCoordinate = new Microsoft.Xna.Framework.Vector2(0, v);
            vertices[nVertices - 2] = vertices[0];
            vertices[nVertices - 2].TextureCoordinate = new Microsoft.Xna.Framework.Vector2(u, v);

            for (int i = 0; i < segments; i++)
            {
                int indicesIndex = i * 6;
                int verticesIndex = i * 2;
                // Two triangles per quad: (left, right, next left) and (right, next right, next
                // left). CreateBottom and CreateBorder rely on this winding.
                indices[indicesIndex] = (short)verticesIndex;
                indices[indicesIndex + 1] = (short)(verticesIndex + 1);
                indices[indicesIndex + 2] = (short)(verticesIndex + 2);
                indices[indicesIndex + 3] = (short)(verticesIndex + 1);
                indices[indicesIndex + 4] = (short)(verticesIndex + 3);
                indices[indicesIndex + 5] = (short)(verticesIndex + 2);
            }

            // Create polygon grid
            if (param.mCreatePolyGrid)
            {
                // The grid is built before the bottom and borders are appended, so it covers only
                // the top surface.
                param.mPolyGrid = CPolyGrid.Create(vertices, nVertices, indices, nIndices, param.mPolyGridCellSize);
            }

            // Create road bottom
            CreateBottom(param.mThickness, vertices, ref nVertices, indices, ref nIndices);

            // Create borders
            CreateBorder(true, param.mHeightOffset * 0.6f, param, segments, vertices, ref nVertices, indices, ref nIndices);
            CreateBorder(false, param.mHeightOffset * 0.6f, param, segments, vertices, ref nVertices, indices, ref nIndices);

            // Set mesh's geometry and shader
            m.SetVertices(vertices);
            m.SetIndices(indices);
            if (!string.IsNullOrEmpty(param.mShader))
            {
                m.SetShader(param.mShader, null);
            }

            // Shader slot 0 is configured even when no shader name was set.
            m.GetShader(0).SetDiffuseTexture(0, param.mDiffuseTexture0);
            m.GetShader(0).SetDiffuseTexture(1, param.mDiffuseTexture1);
            m.GetShader(0).SetNormalMap(0, param.mNormalTexture);
            m.GetShader(0).SetLight(0, param.mLightDir, param.mLightColor);
            m.GetShader(0).SetShininess(param.mShininess);
            m.GetShader(0).SetSpecularPower(param.mSpecular);
            
            return m;
        }

        /// <summary>
        /// Creates one of the borders of the road.
        /// </summary>
        /// <param name="left">Whether it's the left or right border.</param>
        /// <param name="width">Border width.</param>
        /// <param name="param">Parameters defining the road.</param>
        /// <param name="segmentCount">Number of segments in this road.</param>
        /// <param name="vertices">Road vertices where the topology is going to be stored.</param>
        /// <param name="verticesOffs">Current offset inside the vertices array. It will be increased by the number of
        /// vertices added.</param>
        /// <param name="indices">Road indices where the topology is going to be stored.</param>
        /// <param name="indicesOffs">Current offset inside the indices array. It will be increased by the number of
        /// indices added.</param>
        private static void CreateBorder(bool left,
                                        float width,
                                        TRoadParams param,
                                        int segmentCount,
                                        VertexPositionColorTexture[] vertices, ref int verticesOffs,
                                        short[] indices, ref int indicesOffs)
        {
            // The border has the same vertex and index layout as one road surface block.
            int nVertices = (segmentCount + 1) * 2;
            int nIndices = segmentCount * 6;
            int resIndex = 0;
            float location = 0;
            int slevIndex = 0;
            float sLevelloc = 0;

            // The border's u span is its thickness relative to the width, so texels keep the same
            // aspect as on the top surface.
            float u = param.mThickness / param.mWidth;
            float l = left ? u : 0;
            float r = left ? 0 : u;
            float v = 0;
            float vStep = param.mSegmentLen / param.mWidth;

            // Create road sudface
            for (int i = 0; i < segmentCount; i++)
            {
                // Calculate spline position and normal
                TVector3 position;
                TVector3 tangent;
                TVector3 normal;
                // This uses its own cursors from the start of the spline, matching the positions
                // the top surface used.
                param.mSpline.GetPoint(ref resIndex, ref location, out position, out tangent, out normal);
                location += param.mSegmentLen;
                // Flipping the normal picks which edge of the road this border runs along.
                normal = normal * (left ? -1 : 1);

                // Calculate elevation
                TVector3 levelPosition=new TVector3();
                TVector3 levelTangent;
                TVector3 levelNormal;

                // Calculate elevation
                if (param.mElevationSpline != null)
                {
                    param.mElevationSpline.GetPoint(ref slevIndex, ref sLevelloc, out levelPosition, out levelTangent,
                                       out levelNormal);
                }

                sLevelloc += param.mSegmentLen;

                // Calculate dot product between normal and pseudo-normal at the current position
                TVector3 pseudoNormal = new TVector3(0, 0, 1);
                // The shade factor is limited to 0.5..1, so a border is never darker than half
                // brightness.
                float dot = CMathUtils.Clamp(normal.Dot(pseudoNormal), 0.5f, 1);

                // Extend position so the road doesn't cut holes in the borders when it has elevation
                TVector3 longPosition = normal * width;
                Microsoft.Xna.Framework.Vector3 xnaLongPosition = longPosition.ToXnaVector3();

                // Calculate side normal
                normal = normal * (param.mWidth * 0.5f);

                // Calculate side color
                Microsoft.Xna.Framework.Color sideColor = GetVertexColor(param.mTerrain,
                                                                                  position + normal,
                                                                                  dot, 0);

                // Calculate side height
                float height = param.mHeightOffset;
                if (param.mTerrain != null)
                {
                    height += param.mTerrain.GetHeightAtPoint(position);
                }
                else if (param.mElevationSpline != null)
                {
                    height += levelPosition.mZ;
                }

                // Side top
                int vertexIndex = verticesOffs + i * 2;
                vertices[vertexIndex].Position = (position + normal).ToXnaVector3();
                // Top and bottom heights swap between the two sides. This reverses the triangle
                // winding so each border faces outward.
                vertices[vertexIndex].Position.Y = height - (left ? 0 : param.mThickness);
                vertices[vertexIndex].Color = sideColor;
                vertices[vertexIndex].TextureCoordinate = new Microsoft.Xna.Framework.Vector2(r, v);

                // Side bottom
                vertices[vertexIndex + 1].Position = (position + normal).ToXnaVector3();
                vertices[vertexIndex + 1].Position.Y = height - (left ? param.mThickness : 0);
                vertices[vertexIndex + 1].Color = sideColor;
                vertices[vertexIndex + 1].TextureCoordinate = new Microsoft.Xna.Framework.Vector2(l, v);

                v += vStep;
            }

            // Add last segment with same height as first to avoid gaps
            vertices[verticesOffs + nVertices - 1] = vertices[verticesOffs + 1];
            vertices[verticesOffs + nVertices - 1].TextureCoordinate = new Microsoft.Xna.Framework.Vector2(l, v);
            vertices[verticesOffs + nVertices - 2] = vertices[verticesOffs];
            vertices[verticesOffs + nVertices - 2].TextureCoordinate = new Microsoft.Xna.Framework.Vector2(r, v);

            for (int i = 0; i < segmentCount; i++)
            {
                int indicesIndex = indicesOffs + i * 6;
                int verticesIndex = verticesOffs + i * 2;
                // Indices are offset by the block's starting vertex, because they address the
                // shared array.
                indices[indicesIndex] = (short)verticesIndex;
                indices[indicesIndex + 1] = (short)(verticesIndex + 1);
                indices[indicesIndex + 2] = (short)(verticesIndex + 2);
                indices[indicesIndex + 3] = (short)(verticesIndex + 1);
                indices[indicesIndex + 4] = (short)(verticesIndex + 3);
                indices[indicesIndex + 5] = (short)(verticesIndex + 2);
            }

            // Increase current number of vertices and indices
            verticesOffs += nVertices;
            indicesOffs += nIndices;
        }


        /// <summary>
        /// Creates the bottom of the road.
        /// </summary>
        /// <param name="thickness">Vertical depth (in negative direction) of the road.</param>
        /// <param name="vertices">Road vertices where the topology is going to be stored.</param>
        /// <param name="verticesOffs">Current offset inside the vertices array. It will be increased by the number of
        /// vertices added.</param>
        /// <param name="indices">Road indices where the topology is going to be stored.</param>
        /// <param name="indicesOffs">Current offset inside the indices array. It will be increased by the number of
        /// indices added.</param>
        private static void CreateBottom(float thickness,
                                         VertexPositionColorTexture[] vertices, ref int verticesOffs,
                                         short[] indices, ref int indicesOffs)
        {
            // Add vertices shifted down thickness units.
            for (int i = 0; i < verticesOffs; i++)
            {
                // Every vertex written so far is copied, shifted down by the thickness. The copies
                // get a fixed grey of 0.4 with alpha 0, whatever the terrain.
                vertices[verticesOffs + i] = vertices[i];
                vertices[verticesOffs + i].Position.Y -= thickness;
                vertices[verticesOffs + i].Color = GetVertexColor(null, new TVector3(), 0.4f, 0);
            }

            // Add indices with opposite winding order
            for (int i = 0; i < indicesOffs; i += 3)
            {
                // Swapping the second and third index reverses the winding, so the bottom faces
                // downward.
                indices[indicesOffs + i] = (short)(indices[i] + verticesOffs);
                indices[indicesOffs + i + 1] = (short)(indices[i + 2] + verticesOffs);
                indices[indicesOffs + i + 2] = (short)(indices[i + 1] + verticesOffs);
            }

            // The bottom adds exactly as many vertices and indices as already existed, so both
            // counts double.
            verticesOffs += verticesOffs;
            indicesOffs += indicesOffs;
        }

        private static Microsoft.Xna.Framework.Color GetVertexColor(CTerrain terrain,
                                                                             TVector3 position,
                                                                             float diffuse, float alpha)
        {
            Microsoft.Xna.Framework.Color c = Microsoft.Xna.Framework.Color.White;

            // Is there a terrain below?
            if (terrain != null)
            {
                // With a terrain, the color comes from the terrain at that point. Without one, it
                // is a grey of the given diffuse level with the given alpha.
                c = terrain.GetColorAtPoint(position, diffuse, alpha);
            }
            else
            {
                c = new Microsoft.Xna.Framework.Color(new Microsoft.Xna.Framework.Vector4(diffuse, diffuse, diffuse, alpha));
            }

            return c;
        }

        /// <summary>
        /// Builds a flat strip the width of the road at mFloorHeight. It ignores terrain and
        /// elevation and has no bottom or borders.
        /// </summary>
        internal static CEditMesh CreateShadow(ref TRoadParams param)
        {
            // Correct segment length, so an integer number of segments covers the whole length
            int segments = CMathUtils.Ceiling(param.mSpline.GetTotalLength() / param.mSegmentLen);
            param.mSegmentLen = param.mSpline.GetTotalLength() / segments;

            // Create polygon mesh
            int nVertices = (segments + 1) * 2;
            int nIndices = segments * 6;
            VertexPositionColorTexture[] vertices = new VertexPositionColorTexture[nVertices];
            short[] indices = new short[nIndices];
            CEditMesh m = new CEditMesh(vertices.Length, indices.Length, PrimitiveType.TriangleList,
                                        VertexPositionColorTexture.VertexElements,
                                        VertexPositionColorTexture.SizeInBytes, true);

            // Create road sudface
            int resIndex = 0;
            float location = 0;
            // u is an int here, so the texture spans exactly 0..1 across the width.
            int u = 1;
            float v = 0;
            float vStep = u * param.mSegmentLen / param.mWidth;

            for (int i = 0; i < segments; i++)
            {
                // Calculate spline position and normal
                TVector3 position;
                TVector3 tangent;
                TVector3 normal;
                param.mSpline.GetPoint(ref resIndex, ref location, out position, out tangent, out normal);
                location += param.mSegmentLen;
                normal = normal * (param.mWidth * 0.5f);

                // Left side
                int vertexIndex = i * 2;
                vertices[vertexIndex].Position = (position + normal).ToXnaVector3();
                vertices[vertexIndex].Position.Y = param.mFloorHeight;
                vertices[vertexIndex].Color = Microsoft.Xna.Framework.Color.White;
                vertices[vertexIndex].TextureCoordinate = new Microsoft.Xna.Framework.Vector2(u, v);

                // Right side
                vertices[vertexIndex + 1].Position = (position - normal).ToXnaVector3();
                vertices[vertexIndex + 1].Position.Y = param.mFloorHeight;
                vertices[vertexIndex + 1].Color = Microsoft.Xna.Framework.Color.White;
                vertices[vertexIndex + 1].TextureCoordinate = new Microsoft.Xna.Framework.Vector2(0, v);

                v += vStep;
            }

            // Add last segment with same height as first to avoid gaps
            vertices[nVertices - 1] = vertices[1];
            vertices[nVertices - 1].TextureCoordinate = new Microsoft.Xna.Framework.Vector2(0, v);
            vertices[nVertices - 2] = vertices[0];
            vertices[nVertices - 2].TextureCoordinate = new Microsoft.Xna.Framework.Vector2(u, v);

            for (int i = 0; i < segments; i++)
            {
                int indicesIndex = i * 6;
                int verticesIndex = i * 2;
                indices[indicesIndex] = (short)verticesIndex;
                indices[indicesIndex + 1] = (short)(verticesIndex + 1);
                indices[indicesIndex + 2] = (short)(verticesIndex + 2);
                indices[indicesIndex + 3] = (short)(verticesIndex + 1);
                indices[indicesIndex + 4] = (short)(verticesIndex + 3);
                indices[indicesIndex + 5] = (short)(verticesIndex + 2);
            }

            // Set mesh's geometry and shader
            m.SetVertices(vertices);
            m.SetIndices(indices);
            if (!string.IsNullOrEmpty(param.mShader))
            {
                m.SetShader(param.mShader, param.mShadowTechnique);
            }

            m.GetShader(0).SetDiffuseTexture(0, param.mShadowTexture);
            // The shadow is blended without writing depth and drawn with render order 10.
            m.GetShader(0).EnableAlphaBlend(true);
            m.GetShader(0).EnableDepthWrite(false);
            m.GetShader(0).EnableStencil(true);
            m.SetRenderOrder(10);

            return m;
        }
    }
}
