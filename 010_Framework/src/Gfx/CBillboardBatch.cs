/*
 * Keeps up to a fixed number of billboards in one vertex array and draws them as a triangle list.
 * The slots form a ring: mFirstBillboard marks where the live range starts and mActiveBillboards
 * counts live slots, so the range can wrap past the end of the array. SetBillboardData writes only
 * the CPU copy and marks it modified; one of the UpdateVertexBuffer overloads must upload it
 * before Render shows the change. Culling uses either a box rebuilt from the live slots or a
 * sphere set by the caller, whichever was chosen last.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Framework.Gfx{
	public class CBillboardBatch : CSceneNode {
		//-----------------------------------------------------------------------------------
		private const int mNumVertsPerBillboard = 6;//This is a 6 because a billboard is really 2 triangles, with 3 verts each.
		//-----------------------------------------------------------------------------------
		private VertexPositionNormalTexture[] mVertices;
		/// <summary>
		/// Render always draws from this field; in dynamic mode it refers to the same object as
		/// mDynamicVertexBuffer.
		/// </summary>
		private VertexBuffer mVertexBuffer;
		/// <summary>
		/// Non-null only in dynamic mode; the upload methods test it to choose between the dynamic
		/// and plain SetData calls.
		/// </summary>
		private DynamicVertexBuffer mDynamicVertexBuffer;
		private VertexDeclaration mVertexDeclaration;
		private int mMaxBillboards;// max num. of billboard this batch will manage
		private int mActiveBillboards;//how many of those billboards are Active, i.e., "alive."
		private int mFirstBillboard;//where the Active billboards starts in the buffer
		private CShader mShader;
		private BoundingBox mBBox;
		private BoundingSphere mSphere;
		private bool mUseBBox;//true: BBox, false: Sphere
		/// <summary>
		/// Set by SetBillboardData and cleared by either UpdateVertexBuffer overload, which skip
		/// the upload while it is false.
		/// </summary>
		private bool mModified;
		//-----------------------------------------------------------------------------------
		//CTOR
		//-----------------------------------------------------------------------------------
		internal CBillboardBatch(CShader shader, bool dynamic, int maxBillboards, string textureName) {
			//allocates memory for the vertex buffer
			int numVerts = maxBillboards * mNumVertsPerBillboard;
			// Six vertices per slot: 500 billboards need 3000 vertices, held on the CPU side until
			// uploaded.
			mVertices = new VertexPositionNormalTexture[numVerts];

			mVertexDeclaration = new VertexDeclaration(VertexPositionNormalTexture.VertexElements);
								
			//creates the vertex buffer
			if (dynamic) {
				mDynamicVertexBuffer = new DynamicVertexBuffer(CEngine.GetDevice(),
																mVertexDeclaration, numVerts,
																BufferUsage.WriteOnly);
				mVertexBuffer = mDynamicVertexBuffer;
			} else {
				mDynamicVertexBuffer = null;
				mVertexBuffer = new VertexBuffer(CEngine.GetDevice(),
												 mVertexDeclaration, numVerts,
												 BufferUsage.WriteOnly);
			}

			mMaxBillboards = maxBillboards;
			mActiveBillboards = 0;
			mFirstBillboard = 0;
			mModified = false;
			// The batch keeps and textures the object returned by shader.Clone(), and GetShader
			// returns that object.
			mShader = shader.Clone();
			mShader.SetDiffuseTexture(0, textureName);
			// The box starts inverted, with min at +LargeFloat and max at -LargeFloat, and is not
			// used for culling until UpdateBoundingBox runs.
			mBBox = new BoundingBox(new Vector3(CMathUtils.LargeFloat()), new Vector3(-CMathUtils.LargeFloat()));
			// Until SetBoundingSphere or UpdateBoundingBox is called, culling tests the default
			// sphere value.
			mUseBBox = false;
		}
		//-----------------------------------------------------------------------------------
		public CShader GetShader() {
			return mShader;
		}
		//-----------------------------------------------------------------------------------
		public override bool IsRenderable() {
			return true;
		}
		//-----------------------------------------------------------------------------------
		public override bool IsTransparent() {
			return true;
		}
		//-----------------------------------------------------------------------------------
		internal override void Render(CCamera cam) {
			// Nothing is drawn without a camera, a shader or at least one live slot.
			if (cam!=null && mActiveBillboards>0 && mShader!=null) {
				GraphicsDevice device = CEngine.GetDevice();
				device.VertexDeclaration = mVertexDeclaration;
				device.Vertices[0].SetSource(mVertexBuffer, 0, VertexPositionNormalTexture.SizeInBytes);

				//Draw the billboard
				CEngine.EnableBackFaceCulling(false);
				mShader.SetMatrices(null, cam);
				mShader.BeginDraw();
				// For a wrapped ring with max 100, first 90 and active 20, the else branch first
				// draws slots 90 to 99 from vertex 540 (20 triangles), then slots 0 to 9 from
				// vertex 0 (the remaining 20). Each slot is two triangles, hence the factor 2 in
				// the primitive counts.
				if (mFirstBillboard + mActiveBillboards <= mMaxBillboards) {
					device.DrawPrimitives(PrimitiveType.TriangleList, mFirstBillboard*mNumVertsPerBillboard, mActiveBillboards*2);
				} else {//last billboard exceeds the limit
					int numPrim = mMaxBillboards-mFirstBillboard;
					device.DrawPrimitives(PrimitiveType.TriangleList, mFirstBillboard*mNumVertsPerBillboard, numPrim*2);//numBillboards * 2 triangles
					device.DrawPrimitives(PrimitiveType.TriangleList, 0, (mActiveBillboards-numPrim)*2);
				}
				mShader.EndDraw();
				CEngine.EnableBackFaceCulling(true);
				// Clears the stream binding so this buffer is not left attached to the device.
				device.Vertices[0].SetSource(null, 0, 0);//reset vertex stream
			}
		}
		//-----------------------------------------------------------------------------------
		internal override bool InCameraFrustum(CCamera cam) {
			// Without a camera the batch counts as outside the frustum.
			bool res = false;
			if (cam!=null) {
				if (mUseBBox) {//if this obj use bbox as bounding volume
					res = cam.BoundingBoxInFrustum(mBBox);
				} else {
					res = cam.BoundingSphereInFrustum(mSphere);
				}
			}
			return res;
		}
		//-----------------------------------------------------------------------------------
		public void SetActiveBillboards(int count) { 
			// Neither this method nor the Inc/Dec methods check the range; keep the count between
			// 0 and mMaxBillboards, because Render and UpdateBoundingBox use it directly.
			mActiveBillboards = count;
		}
		//-----------------------------------------------------------------------------------
		public void IncActiveBillboards(int amount) { 
			mActiveBillboards += amount;
		}
		//-----------------------------------------------------------------------------------
		public void DecActiveBillboards(int amount) { 
			mActiveBillboards -= amount;
		}
		//-----------------------------------------------------------------------------------
		public void SetFirstBillboard(int index) {
			mFirstBillboard = index;
		}
		//-----------------------------------------------------------------------------------
		public void IncFirstBillboard(int amount) {
			// Wraps around the ring: with max 100, first 98 plus 5 gives 3.
			mFirstBillboard = (mFirstBillboard + amount) % mMaxBillboards;
		}
		//-----------------------------------------------------------------------------------
		public int GetLastBillboardIndex() {
			// With first 90 and active 20 this gives 9; with no live slots and first 0, the C#
			// remainder gives -1.
			return (mFirstBillboard + mActiveBillboards - 1) % mMaxBillboards;
		}
		//-----------------------------------------------------------------------------------
		//finalities: builds the verts of index 'index' into the buffer
		//dimensions: width & height
		//-----------------------------------------------------------------------------------
		public void SetBillboardData(int index, TVector3 pos, TVector2 dimensions, TVector2 uvMin, TVector2 uvMax, float color, float normalY, bool flipU, bool flipV) {
			mModified = true;
			// First vertex of the slot, e.g. slot 3 starts at vertex 18.
			int i = index * mNumVertsPerBillboard;
			Vector3 center = pos.ToXnaVector3();
			// Only two positions are built: the base point pos and v0, raised by the height. No
			// position carries the width; it travels in Normal.X, with normalY in Normal.Y and the
			// color value in Normal.Z.
			Vector3 v0 = center + new Vector3(0, dimensions.mY, 0);
			Vector3 norm = new Vector3(dimensions.mX, normalY, color);
			// The flip flags swap the UV bounds, so flipU puts uvMax.X on the left corners and
			// flipV puts uvMax.Y on the top corners.
			float u0 = flipU ? uvMax.mX : uvMin.mX;
			float u1 = flipU ? uvMin.mX : uvMax.mX;
			float v0u = flipV ? uvMax.mY : uvMin.mY;
			float v1 = flipV ? uvMin.mY : uvMax.mY;

			//Build the Verts:
			mVertices[i].Position = v0;
			mVertices[i].Normal = norm;
			mVertices[i].TextureCoordinate = new Vector2(u0, v0u);
			
			mVertices[i + 1].Position = v0;
			mVertices[i + 1].Normal = norm;
			mVertices[i + 1].TextureCoordinate = new Vector2(u1, v0u);
			
			mVertices[i + 2].Position = center;
			mVertices[i + 2].Normal = norm;
			mVertices[i + 2].TextureCoordinate = new Vector2(u0, v1);
			
			mVertices[i + 3].Position = center;
			mVertices[i + 3].Normal = norm;
			mVertices[i + 3].TextureCoordinate = new Vector2(u0, v1);
			
			mVertices[i + 4].Position = v0;
			mVertices[i + 4].Normal = norm;
			mVertices[i + 4].TextureCoordinate = new Vector2(u1, v0u);
			
			mVertices[i + 5].Position = center;
			mVertices[i + 5].Normal = norm;
			mVertices[i + 5].TextureCoordinate = new Vector2(u1, v1);
		}
		//-----------------------------------------------------------------------------------
		public int GetMaxBillboards() {
			return mMaxBillboards;
		}
		//-----------------------------------------------------------------------------------
		public int GetActiveBillboards() {
			return mActiveBillboards;
		}
		//-----------------------------------------------------------------------------------
		public int GetFirstBillboard() {
			return mFirstBillboard;
		}
		//-----------------------------------------------------------------------------------
		public void UpdateBoundingBox(float boxMargin) { 
			// Culling uses this box from now on, until SetBoundingSphere is called.
			mUseBBox = true;
			mBBox = new BoundingBox(new Vector3(CMathUtils.LargeFloat()), new Vector3(-CMathUtils.LargeFloat()));
			for (int i=0; i<mActiveBillboards; i++) {
				// Walks the live slots in ring order, e.g. with first 90 it visits 90..99 and then
				// 0 onward, and adds each slot's top (vertex 0) and base (vertex 2).
				int index = ((i + mFirstBillboard) % mMaxBillboards) * mNumVertsPerBillboard;
				Vector3 v0 = mVertices[index].Position;
				Vector3 v5 = mVertices[index + 2].Position;
				CMathUtils.AddPointToBBox(ref mBBox, v0);
				CMathUtils.AddPointToBBox(ref mBBox, v5);
			}
			// The margin goes on X and Z only, because the positions carry no width; the Y bounds
			// come from the vertices alone.
			mBBox.Max += new Vector3(boxMargin, 0, boxMargin);
			mBBox.Min -= new Vector3(boxMargin, 0, boxMargin);
			SetPosition(new TVector3((mBBox.Min + mBBox.Max)*0.5f));//Origin = center of the BBox
		}
		//-----------------------------------------------------------------------------------
		public void SetBoundingSphere(TVector3 center, float radius) {
			// Culling switches to this sphere, and the batch origin moves to its center.
			mUseBBox = false;
			mSphere.Center = center.ToXnaVector3();
			mSphere.Radius = radius;
			SetPosition(center);
		}
		//-----------------------------------------------------------------------------------
		public void UpdateVertexBuffer() {
			if (mModified) { 
				if (mDynamicVertexBuffer != null) {
					// Uploads the whole array, max times 6 vertices, regardless of how many slots
					// are live.
					mDynamicVertexBuffer.SetData<VertexPositionNormalTexture>(mVertices, 0, mMaxBillboards*mNumVertsPerBillboard, SetDataOptions.None);
				} else { 
					//Immutable buffer:
					mVertexBuffer.SetData<VertexPositionNormalTexture>(mVertices);
				}
				mModified = false;
			}
		}
		//-----------------------------------------------------------------------------------
		public void UpdateVertexBuffer(int firstIndex, int lastIndex) {
			if (mModified) {
				int vSize = VertexPositionNormalTexture.SizeInBytes;
				// Vertex offset of the first slot; SetData takes the destination offset in bytes,
				// hence first * vSize.
				int first = firstIndex * mNumVertsPerBillboard;
				if (mDynamicVertexBuffer != null) {
					// A wrapped range such as first 95, last 4 with max 100 is sent in two calls:
					// slots 95..99 (30 vertices) at byte offset 570 * vSize, then slots 0..4 (30
					// vertices) at offset 0.
					if (lastIndex >= firstIndex) {
						// With SetDataOptions.NoOverwrite the caller promises not to overwrite
						// vertices the device may still be drawing from, so the range should hold
						// only slots not in use by pending draws.
						mDynamicVertexBuffer.SetData<VertexPositionNormalTexture>(first * vSize, mVertices, first,
																				  (lastIndex - firstIndex + 1) * mNumVertsPerBillboard,
																				  vSize, SetDataOptions.NoOverwrite);
					} else {
						mDynamicVertexBuffer.SetData<VertexPositionNormalTexture>(first * vSize, mVertices, first,
																				  (mMaxBillboards - firstIndex) * mNumVertsPerBillboard,
																				  vSize, SetDataOptions.NoOverwrite);
						mDynamicVertexBuffer.SetData<VertexPositionNormalTexture>(0, mVertices, 0,
																				  (lastIndex + 1) * mNumVertsPerBillboard,
																				  vSize, SetDataOptions.NoOverwrite);
					}
				} else {
					//Immutable Buffer:
					if (lastIndex >= firstIndex) {
						mVertexBuffer.SetData<VertexPositionNormalTexture>(first * vSize, mVertices, first,
																		   (lastIndex - firstIndex + 1) * mNumVertsPerBillboard,
																		   vSize);
					} else {
						mVertexBuffer.SetData<VertexPositionNormalTexture>(first * vSize, mVertices, first,
																		   (mMaxBillboards - firstIndex) * mNumVertsPerBillboard,
																		   vSize);
						mVertexBuffer.SetData<VertexPositionNormalTexture>(0, mVertices, 0,
																		   (lastIndex + 1) * mNumVertsPerBillboard,
																		   vSize);
					}
				}
				mModified = false;
			}
		}
		//-----------------------------------------------------------------------------------
		//edita la textura usada por el shader y la reemplaza por el render target
		//de la escena pasada por parámetro.
		//-----------------------------------------------------------------------------------
		public void SetTextureFromRenderTarget(CScene scene) {
			// Does nothing when the scene, the shader or the render target is null; otherwise the
			// scene's render target replaces texture slot 0.
			if (scene != null && mShader != null) {
				Texture2D t = scene.GetRenderTarget();
				if (t != null) { 
					mShader.SetDiffuseTexture(0, t);
				}
			}
		}
	}
}
