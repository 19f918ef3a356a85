/*
 * Draws a sky box mesh that follows the camera. Each Render moves the box to the camera's X and Z
 * at a fixed height, binds the first part of the model's first mesh and draws it with a single
 * shader. The box ignores parent transforms and is never frustum-culled, so it is drawn whenever
 * the scene renders it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Framework.Gfx {
	internal class CSkyBox : CMesh {
		//----------------------------------------------------------------
		private ModelMesh mMesh;
		private CShader mShader;
		private float mPosY;
		//----------------------------------------------------------------
		internal CSkyBox(Model model, float posY) {
			mMesh = model.Meshes[0];
			mShader = CShader.Create(mMesh.Effects[0]);
			mPosY = posY;

			// Lighting, vertex color and depth testing and writing are switched off, so the box
			// neither hides nor is hidden by depth.
			mShader.EnableLighting(false, false);
			mShader.EnableVertexColor(false);
			mShader.EnableDepthTest(false);
			mShader.EnableDepthWrite(false);
		}
		//----------------------------------------------------------------
		internal override void Render(CCamera cam) {
			if (cam != null) {
				GraphicsDevice device = CEngine.GetDevice();

				// actualiza la posicion para que quede centrada en el eje XZ con la camara
				TVector3 pos = cam.GetPosition();
				// Y stays fixed at mPosY, so the box only slides horizontally with the camera.
				pos.mY = mPosY;
				SetPosition(pos);

				// aplica los parametros del shader
				mShader.SetMatrices(this, cam);

				// and render
				CEngine.EnableBackFaceCulling(false);
				ModelMeshPart meshPart = mMesh.MeshParts[0];
				device.VertexDeclaration = meshPart.VertexDeclaration;
				device.Vertices[0].SetSource(mMesh.VertexBuffer, 0, meshPart.VertexStride);
				device.Indices = mMesh.IndexBuffer;
				
				mShader.BeginDraw();
				// Only the first mesh part is drawn; any other parts of the model are ignored.
				device.DrawIndexedPrimitives(PrimitiveType.TriangleList, meshPart.BaseVertex, 0, meshPart.NumVertices, meshPart.StartIndex, meshPart.PrimitiveCount);
				mShader.EndDraw();
				
				CEngine.EnableBackFaceCulling(true);
			}
		}
		//----------------------------------------------------------------
		protected override bool InheritTransforms() {
			return false;
		}
		//----------------------------------------------------------------
		internal override bool InCameraFrustum(CCamera cam) {
			return true;
		}
		//----------------------------------------------------------------
		protected override void SetShader(CShader shader, string technique) {
			// The current shader's parameters are copied into the new one before it takes over;
			// the technique argument is unused.
			CShader.CopyParameters(mShader, shader);
			mShader = shader;
		}
		//----------------------------------------------------------------
		public override int GetShaderCount() {
			return 1;
		}
		//----------------------------------------------------------------
		public override CShader GetShader(int index) {
			return mShader;
		}
	}
}
