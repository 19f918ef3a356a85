/*
 * Wraps one mesh of a loaded XNA model as a scene mesh and gives each mesh part its own CShader,
 * built from the part's effect. The constructor places the node at the translation of the parent
 * bone's absolute transform and notes whether any part is transparent. Render draws opaque parts
 * and then transparent ones, binding the shared mesh's vertex and index buffers before each
 * indexed draw. SetShader replaces every part's shader with a clone of a given shader that carries
 * over the old parameters.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Framework.Gfx
{
	public class CLoadedMesh : CMesh
	{
		#region Constructors and Destructors

		/// <summary>
		/// Only the translation of the bone transform is used; its rotation and scale are dropped.
		/// Alpha blending is switched on only for parts whose shader reports transparency.
		/// </summary>
		internal			CLoadedMesh(ModelMesh mesh, Matrix boneTransform)
		{
			mMesh		= mesh;
			mShaders	= new CShader[mesh.MeshParts.Count];

			for (int i = 0; i < mShaders.Length; i++)
			{
				mShaders[i] = CShader.Create(mesh.MeshParts[i].Effect);
				mTransparent = mTransparent || mShaders[i].HasTransparency();
				mShaders[i].EnableLighting(true, true);
				mShaders[i].EnableVertexColor(false);
				mShaders[i].EnableAlphaBlend(mShaders[i].HasTransparency());
			}

			SetPosition(new TVector3(boneTransform.Translation));
		}
		#endregion
		
		#region Methods

		/// <summary>
		/// A null camera draws nothing. Opaque parts go first so blended parts are drawn over
		/// geometry already on screen.
		/// </summary>
		internal override void				Render(CCamera cam)
		{
			if (cam != null)
			{
				var dev = CEngine.GetDevice();

				// render solid parts first
				for (int i = 0; i < mMesh.MeshParts.Count; i++)
				{
					if (!mShaders[i].HasTransparency())
					{
						RenderMeshPart(mMesh.MeshParts[i], mShaders[i], cam, dev);
					}
				}

				// render transparent parts
				if (mTransparent)
				{
					for (int i = 0; i < mMesh.MeshParts.Count; i++)
					{
						if (mShaders[i].HasTransparency())
						{
							RenderMeshPart(mMesh.MeshParts[i], mShaders[i], cam, dev);
						}
					}
				}
			}
		}

		/// <summary>
		/// Shader matrices are set before BeginDraw. The draw reads PrimitiveCount triangles from
		/// StartIndex, with vertex indices offset by BaseVertex.
		/// </summary>
		void RenderMeshPart(ModelMeshPart part, CShader shader, CCamera cam, GraphicsDevice dev)
		{
			shader.SetMatrices(this, cam);
			dev.VertexDeclaration = part.VertexDeclaration;
            dev.Vertices[0].SetSource(mMesh.VertexBuffer, 0, part.VertexStride);			
			dev.Indices = mMesh.IndexBuffer;
			shader.BeginDraw();
			dev.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.BaseVertex, 0, part.NumVertices, part.StartIndex, part.PrimitiveCount);
			shader.EndDraw();
		}

		protected override bool InheritTransforms()
		{
			return true;
		}

		/// <summary>
		/// The mesh's sphere radius is kept but its centre is moved to the node position; a null
		/// camera counts as visible.
		/// </summary>
		internal override bool InCameraFrustum(CCamera cam)
		{
			BoundingSphere sphere	= mMesh.BoundingSphere;
			sphere.Center			= GetPosition().ToXnaVector3();
			if (cam == null)
			{
				return true;
			}
			return cam.BoundingSphereInFrustum(sphere);
		}

		internal override BoundingSphere GetBoundingSphere()
		{
			BoundingSphere sphere	= mMesh.BoundingSphere;
			sphere.Center			= GetPosition().ToXnaVector3();
			return sphere;
		}

		/// <summary>
		/// The transparency flag is recomputed from the new shaders. An empty or null technique
		/// leaves each clone on its own default technique.
		/// </summary>
		protected override void SetShader(CShader shader, string technique)
		{
			mTransparent = false;
			for (int i = 0; i < mMesh.MeshParts.Count; i++)
			{
				CShader newShader = shader.Clone();
				CShader.CopyParameters(mShaders[i], newShader);
				mShaders[i]		 = newShader;
				mTransparent	 = mTransparent || mShaders[i].HasTransparency();
				mShaders[i].EnableLighting(true, true);
				mShaders[i].EnableVertexColor(false);
				if (!string.IsNullOrEmpty(technique))
				{
					mShaders[i].SelectTechnique(technique);
				}
			}
		}

		public override int GetShaderCount()
		{
			return mShaders.Length;
		}

		public override CShader GetShader(int index)
		{
			return mShaders[index];
		}

		/// <summary>
		/// Chooses the part with the most primitives, and on a tie keeps the earlier one. Example:
		/// counts 12, 40, 40 give index 1; when every count is zero, part 0 is used.
		/// </summary>
		public override void ReplaceMainColor(TColor col)
		{
			int mainMesh = 0;
			int maxPrim = 0;
			for (int i = 0; i < mMesh.MeshParts.Count; i++)
			{
				if (mMesh.MeshParts[i].PrimitiveCount > maxPrim)
				{
					maxPrim = mMesh.MeshParts[i].PrimitiveCount;
					mainMesh = i;
				}
			}
			mShaders[mainMesh].SetMaterialColor(col);
		}

		#endregion
		
		#region Attributes

		private ModelMesh	mMesh;
		private CShader[]	mShaders;

		#endregion
	}
}
