/*
 * Turns an XNA Model into a scene node that owns a named set of meshes, one CLoadedMesh per model
 * mesh, and a bounding sphere merged from every mesh. AddToScene inserts the model and then its
 * meshes as its children, and RemoveFromScene removes the meshes before the model. GetFirstMesh
 * and GetNextMesh share the dictionary's single enumeration state, so GetFirstMesh must come
 * first, and AddToScene or RemoveFromScene restart that state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Framework.Gfx
{
	public class CModel : CSceneNode
	{
		#region Constructors and Destructors

		internal			CModel(Model model)
		{
			mModel = model;
			mBoneTransforms = new Matrix[model.Bones.Count];
			// Absolute transforms let each mesh take its position from the whole bone chain, not
			// just its own bone.
			model.CopyAbsoluteBoneTransformsTo(mBoneTransforms);
			mMeshes = new CDictionary<string, CMesh>();
			int meshIndex = 0;
			foreach (ModelMesh mesh in model.Meshes)
			{
				string name = mesh.Name;
				if (string.IsNullOrEmpty(name))
				{
					// The counter advances only for unnamed meshes. For example, meshes named "",
					// "Hull" and "" become mesh_0, Hull and mesh_1.
					name = string.Format("mesh_{0:D}", meshIndex);
					meshIndex++;
				}

				// The first mesh sets the sphere and each later one is merged into it.
				if (mMeshes.Size() == 0)
				{
					mSphere = mesh.BoundingSphere;
				}
				else
				{
					mSphere = BoundingSphere.CreateMerged(mSphere, mesh.BoundingSphere);
				}
				mMeshes.Add(name, new CLoadedMesh(mesh, mBoneTransforms[mesh.ParentBone.Index]));
			}
		}

		/// <summary>
		/// Builds an empty model with no meshes; the sphere is set by the first AddMesh, and
		/// mBoneTransforms stays null.
		/// </summary>
		internal			CModel()
		{
			mModel	= null;
			mMeshes	= new CDictionary<string, CMesh>();
		}
		
		#endregion
		
		#region Accessors

		public CMesh		GetMesh(string name)
		{
			CMesh val = null;
			mMeshes.Get(name, out val);
			return val;
		}

		public CMesh		GetFirstMesh()
		{
			CMesh val = null;
			mMeshes.BeginEnumeration();
			mMeshes.Enumerate(ref val);
			return val;
		}

		public CMesh		GetNextMesh()
		{
			CMesh val = null;
			mMeshes.Enumerate(ref val);
			return val;
		}

		/// <summary>
		/// Besides growing the sphere, also adds the mesh to the scene as a child of this node.
		/// </summary>
		public void AddMesh(CMesh mesh, string name, CScene scene)
		{
			if (mMeshes.Size() == 0)
			{
				mSphere = mesh.GetBoundingSphere();
			}
			else
			{
				mSphere = BoundingSphere.CreateMerged(mSphere, mesh.GetBoundingSphere());
			}
			mMeshes.Add(name, mesh);
			scene.AddNode(mesh, this);
		}
		
		#endregion
		
		#region Methods

		internal void AddToScene(CScene scene, CSceneNode parent)
		{
			if (scene != null)
			{
				scene.AddNode(this, parent);
				CMesh mesh = null;
				mMeshes.BeginEnumeration();
				while (mMeshes.Enumerate(ref mesh))
				{
					scene.AddNode(mesh, this);
				}
			}
		}

		internal void RemoveFromScene(CScene scene)
		{
			if (scene != null)
			{
				CMesh mesh = null;
				mMeshes.BeginEnumeration();
				while (mMeshes.Enumerate(ref mesh))
				{
					scene.RemoveNode(mesh);
				}
				scene.RemoveNode(this);
			}
		}

		public override bool IsRenderable()
		{
			return true;
		}

		/// <summary>
		/// Writes the node position into the stored merged sphere on each call, then tests it. The
		/// radius is unchanged.
		/// </summary>
		internal override bool InCameraFrustum(CCamera cam)
		{
			mSphere.Center = GetPosition().ToXnaVector3();
			if (cam == null)
			{
				return true;
			}
			return cam.BoundingSphereInFrustum(mSphere);
		}

		#endregion
		
		#region Attributes

		private Model						mModel;
		private CDictionary<string,CMesh>	mMeshes;
		private Matrix[]					mBoneTransforms;
		private BoundingSphere				mSphere;
		
		#endregion
	}
}
