/*
 * Builds one static mesh holding linesPerBatch copies of a rounded-line template and draws lines
 * from a LineBuffer in batches of that size. Init loads the effect, caches its parameters and
 * builds the vertex and index buffers, so it must run before Draw. Every template vertex carries
 * its instance number j. Draw uploads each batch's position, color and radius arrays to the
 * effect, which places each copy. Each instance's triangles are contiguous in the index buffer, so
 * drawing the first N×28 primitives draws exactly N lines.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace OverlayDrawing
{
	public class RoundLineManager
	{
		/// <summary>
		/// Number of line instances in the mesh and in each draw call; one LineBuffer sub-buffer
		/// feeds one batch.
		/// </summary>
		public const int linesPerBatch = 104;

		GraphicsDevice device;
		Effect effect;

		EffectParameter viewProjMatrixParameter;
		EffectParameter inverseScaleRadiusParameter;

		EffectParameter instancePositionParameter;
		EffectParameter instanceRadiusParameter;
		EffectParameter instanceColorParameter;

		VertexBuffer vb;
		IndexBuffer ib;
		VertexDeclaration vdecl;

		int numVertices;
		int numIndices;
		int numPrimitivesPerInstance;
		int numPrimitives;

		int bytesPerVertex;

		public void Init(GraphicsDevice device, ContentManager content)
		{
			this.device = device;
			effect = content.Load<Effect>("RoundLine");

			viewProjMatrixParameter = effect.Parameters["viewProj"];

			instancePositionParameter = effect.Parameters["instancePosition"];
			instanceColorParameter = effect.Parameters["instanceColor"];
			instanceRadiusParameter = effect.Parameters["instanceRadius"];

			inverseScaleRadiusParameter = effect.Parameters["inverseScaleRadius"];

			CreateRoundLineMesh();
		}

		void CreateRoundLineMesh()
		{
			//Each round line has 60 vertices and 28 primitives.
			numVertices = 60 * linesPerBatch;
			// Per line, 8 body vertices plus two fans of 13 center-rim pairs give 60 vertices, and
			// 4 body triangles plus 2×12 fan triangles give 28. With 104 lines that is 6240
			// vertices, within the range of 16-bit indices, and 8736 indices.
			numPrimitivesPerInstance = 28;
			numPrimitives = numPrimitivesPerInstance * linesPerBatch;
			numIndices = 3 * numPrimitives;

			var indices = new short[numIndices];

			bytesPerVertex = RoundLineVertex.SizeInBytes;
			var vertices = new RoundLineVertex[numVertices];

			int vertIndex = 0;
			int indexIndex = 0;

			for (int j = 0; j < linesPerBatch; j++)
			{
				// ind marks this instance's first vertex, so its triangles index only its own
				// vertices.
				int ind = vertIndex;

				// The body is two quads: vertices 0–3 lie between y -1 and 0, and vertices 4–7 lie
				// between 0 and 1. Each position appears twice, differing only in the third
				// argument.
				vertices[vertIndex++] = new RoundLineVertex(new Vector3(0, -1, 0), new Vector2(1, 3 * MathHelper.PiOver2), new Vector2(0, 0), j);
				vertices[vertIndex++] = new RoundLineVertex(new Vector3(0, -1, 0), new Vector2(1, 3 * MathHelper.PiOver2), new Vector2(0, 1), j);

				vertices[vertIndex++] = new RoundLineVertex(new Vector3(0, 0, 0), new Vector2(0, 3 * MathHelper.PiOver2), new Vector2(0, 1), j);
				vertices[vertIndex++] = new RoundLineVertex(new Vector3(0, 0, 0), new Vector2(0, 3 * MathHelper.PiOver2), new Vector2(0, 0), j);

				vertices[vertIndex++] = new RoundLineVertex(new Vector3(0, 0, 0), new Vector2(0, MathHelper.PiOver2), new Vector2(0, 1), j);
				vertices[vertIndex++] = new RoundLineVertex(new Vector3(0, 0, 0), new Vector2(0, MathHelper.PiOver2), new Vector2(0, 0), j);

				vertices[vertIndex++] = new RoundLineVertex(new Vector3(0, 1, 0), new Vector2(1, MathHelper.PiOver2), new Vector2(0, 1), j);
				vertices[vertIndex++] = new RoundLineVertex(new Vector3(0, 1, 0), new Vector2(1, MathHelper.PiOver2), new Vector2(0, 0), j);

				// Two triangles per quad; the second quad lists its vertices in a different order.
				indices[indexIndex++] = (short)(ind + 0);
				indices[indexIndex++] = (short)(ind + 1);
				indices[indexIndex++] = (short)(ind + 2);
				indices[indexIndex++] = (short)(ind + 2);
				indices[indexIndex++] = (short)(ind + 3);
				indices[indexIndex++] = (short)(ind + 0);

				indices[indexIndex++] = (short)(ind + 4);
				indices[indexIndex++] = (short)(ind + 6);
				indices[indexIndex++] = (short)(ind + 5);
				indices[indexIndex++] = (short)(ind + 6);
				indices[indexIndex++] = (short)(ind + 7);
				indices[indexIndex++] = (short)(ind + 5);

				//create 2 fans.
				ind = vertIndex;
				// Fan triangles are written through currentIndex, while indexIndex advances by the
				// same amount so the next instance starts after them.
				int currentIndex = indexIndex;

				{
					const int fans = 13;
					const float size = MathHelper.Pi / (fans - 1);

					for (int i = 0; i < fans; i++)
					{
						// Angles run from π/2 to 3π/2, the left half of a unit circle, in 12 steps
						// of π/12; each center vertex carries the mid-angle of its slice.
						float angle = MathHelper.PiOver2 + i * size;
						float angle2 = angle + size / 2;

						vertices[ind] = new RoundLineVertex(new Vector3(0, 0, 0), new Vector2(0, angle2), new Vector2(0, 0), j);

						float x = (float)(Math.Cos(angle));
						float y = (float)(Math.Sin(angle));

						vertices[ind + 1] = new RoundLineVertex(new Vector3(x, y, 0), new Vector2(1, angle), new Vector2(1, 0), j);

						{
							// Each triangle is (center i, rim i, rim i+1), where ind+3 is the next
							// step's rim vertex, so the last step adds vertices but no triangle.
							if (i < fans - 1)
							{
								indices[currentIndex++] = (short)(ind + 0);
								indices[currentIndex++] = (short)(ind + 1);
								indices[currentIndex++] = (short)(ind + 3);
								indexIndex += 3;
							}
							vertIndex += 2;
							ind = vertIndex;
						}
					}
				}

				{
					const int fans = 13;
					const float size = MathHelper.Pi / (fans - 1);

					for (int i = 0; i < fans; i++)
					{
						// The second fan covers 3π/2 to 5π/2, the right half of the circle.
						float angle = 3 * MathHelper.PiOver2 + i * size;
						float angle2 = angle + size / 2;

						vertices[ind] = new RoundLineVertex(new Vector3(0, 0, 0), new Vector2(0, angle2), new Vector2(0, 1), j);

						float x = (float)(Math.Cos(angle));
						float y = (float)(Math.Sin(angle));

						vertices[ind + 1] = new RoundLineVertex(new Vector3(x, y, 0), new Vector2(1, angle), new Vector2(1, 1), j);

						{
							if (i < fans - 1)
							{
								indices[currentIndex++] = (short)(ind + 0);
								indices[currentIndex++] = (short)(ind + 1);
								indices[currentIndex++] = (short)(ind + 3);
								indexIndex += 3;
							}
							vertIndex += 2;
							ind = vertIndex;
						}
					}
				}
			}

			// The vertex buffer and the device use separate VertexDeclaration instances built from
			// the same elements.
			vb = new VertexBuffer(device, new VertexDeclaration(RoundLineVertex.VertexElements), numVertices, BufferUsage.None);
			vb.SetData(vertices);
			vdecl = new VertexDeclaration(RoundLineVertex.VertexElements);

			ib = new IndexBuffer(device, IndexElementSize.SixteenBits, numIndices, BufferUsage.None);
			ib.SetData(indices);
		}

		public void Draw(LineBuffer lines, Matrix viewProjMatrix, float inverseScaleRadius)
		{
			device.VertexDeclaration = vdecl;
			device.Vertices[0].SetSource(vb, 0, bytesPerVertex);
			device.Indices = ib;

			viewProjMatrixParameter.SetValue(viewProjMatrix);
			inverseScaleRadiusParameter.SetValue(inverseScaleRadius);

			// Start the effect
			effect.CurrentTechnique = effect.Techniques[0];
			effect.Begin();

			// Only the first technique and its first pass are used.
			var pass = effect.CurrentTechnique.Passes[0];

			pass.Begin();
			// One draw per batch: with 250 lines, i takes 0, 104 and 208, sub-buffers 0, 1 and 2
			// are uploaded, and the last draw covers 42 lines, or 1176 primitives. With zero lines
			// nothing is drawn, but the effect still begins and ends.
			for (int i = 0; i < lines.count; i += linesPerBatch)
			{
				instancePositionParameter.SetValue(lines.subBuffers[i / linesPerBatch].positionData);
				instanceColorParameter.SetValue(lines.subBuffers[i / linesPerBatch].colorData);
				instanceRadiusParameter.SetValue(lines.subBuffers[i / linesPerBatch].radiusData);
				
				// Parameters set after the pass has begun take effect only once committed.
				effect.CommitChanges();

				// Every draw starts at index 0, so only the first primCount instances of the mesh
				// are used.
				int primCount = Math.Min(linesPerBatch, lines.count - i);
				device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, numVertices, 0,
				                             numPrimitivesPerInstance * primCount);
			}
			pass.End();
			effect.End();
		}
	}
}
