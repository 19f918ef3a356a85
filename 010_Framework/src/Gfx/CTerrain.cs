/*
 * Builds a terrain from a height map as a 3x3 grid of meshes added to a scene, and answers height
 * and color queries at world points. The constructor loads the height, light and blend maps and
 * derives world units per texel. It then cuts the texel grid into sectors that share their border
 * rows and columns, and CreateSector turns each sector into a CEditMesh with vertices, indices and
 * shader settings. The queries map world X and Z back to map coordinates with the formula the
 * vertices use, X = mLengthX - i * mScaleX, so world X and Z shrink as map indices grow.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Framework.Gfx {
	public class CTerrain {
		//--------------------------------------------------------------------
		public struct TParams {
			public string mHeightMap;
			public string mLightMap;
			public string mBlendMap;//mapa para los colores del terreno (rgb), si es null usa el lightmap coloreado
			
			public float mLengthX;
			public float mLengthZ;
			public float mMaxHeight;
			
			public string mTexture0;
			public string mTexture1;
			public string mTexture2;
			public string mTexture3;
			public string mNormalMapSuffix;

			public float mTextureRepeat;//no. of tiles of the tecture along each axis
			public float mDetailRepeat;//no. of tiles of the tecture along each axis
			public string mShader;

			//fog
			public TColor mFogColor;
			public bool mFogEnabled;
			public float mFogDistance;

			//light params
			public TVector3 mLight0Dir;
			public TColor mLight0Color;
			public float mShininess;
			public float mSpecular;
		}
		//--------------------------------------------------------------------
		private TParams mParams;
		private CHeightMap mHeightMap;
		private CHeightMap mLightMap;
		private Texture2D mBlendMapTexture;
		private Color[] mBlendMapColors;//para acceso rapido
		
		private float mScaleX;//factor de escala para obtener las coordenadas de textura, i/Width(X) y j/Height(Z)
		private float mScaleZ;
		private float mMinHeight;
		//--------------------------------------------------------------------
		private struct TSectorParams {
			public int mX0;
			public int mY0;
			public int mX1;
			public int mY1;
			public float mIncU;//texture u step
			public float mIncV;//texture v step
		}
		//--------------------------------------------------------------------
		internal CTerrain(TParams param, CScene scene) {
			mParams = param;
			// Starts at 100 and each sector can only lower it, so GetMinHeight never returns more
			// than 100.
			mMinHeight = 100f;
			mHeightMap = new CHeightMap(CEngine.LoadTexture(param.mHeightMap));
			mLightMap = new CHeightMap(CEngine.LoadTexture(param.mLightMap));
			mBlendMapTexture = CEngine.LoadTexture(param.mBlendMap);

			// One-element placeholder when no blend map loads; InitVertices and
			// GetBlendMapColorAtPoint read the array only when the texture exists.
			mBlendMapColors = new Color[1];
			if (mBlendMapTexture != null) { 
				mBlendMapColors = new Color[mBlendMapTexture.Width * mBlendMapTexture.Height];
				mBlendMapTexture.GetData<Color>(mBlendMapColors);
			}

			// World units per texel: an mLengthX of 512 over a 256-texel map gives 2.
			mScaleX = param.mLengthX / mHeightMap.GetSizeX();
			mScaleZ = param.mLengthZ / mHeightMap.GetSizeY();

			//define cuantas hojas y el tamaño de cada una de ellas
			int numSectorsX = 3;
			int numSectorsZ = 3;
			// The last sector takes the remainder: for 257 texels, sizes are 85, 85 and 86.
			int sizeSectorX = mHeightMap.GetSizeX() / numSectorsX;
			int sizeLastSectorX = mHeightMap.GetSizeX() - 1 - (numSectorsX-1)*sizeSectorX;
			int sizeSectorZ = mHeightMap.GetSizeY() / numSectorsZ;
			int sizeLastSectorZ = mHeightMap.GetSizeY() - 1 - (numSectorsZ-1)*sizeSectorZ;

			TSectorParams sector;
			sector.mY0 = 0;
			sector.mY1 = sizeSectorZ;
			// u steps over the whole map rather than per sector, so the texture repeats
			// mTextureRepeat times across the terrain and stays continuous across sector seams:
			// with repeat 8 and 257 texels the step is 0.03125, and texel 256 gets u = 8.
			sector.mIncU = param.mTextureRepeat / (mHeightMap.GetSizeX()-1);
			sector.mIncV = param.mTextureRepeat / (mHeightMap.GetSizeY()-1);
			for (int j=0; j<numSectorsZ; j++) {
				sector.mX0 = 0;
				sector.mX1 = sizeSectorX;
				for (int i=0; i<numSectorsX; i++) {
					CreateSector(param, scene, sector);
					sector.mX0 = sector.mX1;
					// Each next sector ends one normal size further on, except the last, which
					// takes the remainder; with 257 texels the X ranges are 0..85, 85..170 and
					// 170..256, so neighbors share a vertex column.
					sector.mX1 = sector.mX0 + ((i+1<numSectorsX-1) ? sizeSectorX : sizeLastSectorX);
				}
				sector.mY0 = sector.mY1;
				sector.mY1 = sector.mY0 + ((j+1<numSectorsZ-1) ? sizeSectorZ : sizeLastSectorZ);
			}
		}
		//--------------------------------------------------------------------
		private void CreateSector(TParams param, CScene scene, TSectorParams sector) {
			//dimensiones del sector
			int sizeX = sector.mX1 - sector.mX0 + 1;
			int sizeZ = sector.mY1 - sector.mY0 + 1;
			int numVerts = sizeX * sizeZ;
			int numFaces = (sizeX-1) * (sizeZ-1) * 2;
			
			//crea el mesh
			CEditMesh mesh = new CEditMesh(numVerts, numFaces*3, PrimitiveType.TriangleList,
										   VertexPositionColorTexture.VertexElements, VertexPositionColorTexture.SizeInBytes, true);
			InitVertices(mesh, param, sector);
			if (mesh.Has32bitIndices()) {
				InitIntFaces(mesh, sizeX, sizeZ);
			} else {
				InitShortFaces(mesh, sizeX, sizeZ);
			}

			// The shader is replaced before any parameter is set, so the settings below apply to
			// the final shader.
			if (!String.IsNullOrEmpty(param.mShader)) {
				mesh.SetShader(param.mShader, null);
			}
			mesh.GetShader(0).SetDiffuseTexture(0, param.mTexture0);
			mesh.GetShader(0).SetDiffuseTexture(1, param.mTexture1);
			mesh.GetShader(0).SetDiffuseTexture(2, param.mTexture2);
			mesh.GetShader(0).SetDiffuseTexture(3, param.mTexture3);
			mesh.GetShader(0).SetFogColor(param.mFogColor);
			mesh.GetShader(0).SetFogEnabled(param.mFogEnabled);
			mesh.GetShader(0).SetFogDistance(param.mFogDistance);
			mesh.GetShader(0).SetTexCoordScale(param.mDetailRepeat);
			// Normal maps go only to textures 1 to 3, in normal map slots 0 to 2, each named by
			// appending the suffix; texture 0 gets none.
			if (!String.IsNullOrEmpty(param.mNormalMapSuffix)) {
				mesh.GetShader(0).SetNormalMap(0, param.mTexture1 + param.mNormalMapSuffix);
				mesh.GetShader(0).SetNormalMap(1, param.mTexture2 + param.mNormalMapSuffix);
				mesh.GetShader(0).SetNormalMap(2, param.mTexture3 + param.mNormalMapSuffix);
			}
			mesh.GetShader(0).SetLight(0, param.mLight0Dir, param.mLight0Color);
			mesh.GetShader(0).SetShininess(param.mShininess);
			mesh.GetShader(0).SetSpecularPower(param.mSpecular);
			
			// The mesh is handed to the scene, and the terrain keeps no reference to it.
			mMinHeight = CMathUtils.Min(mMinHeight, mesh.GetBoundingBox().Min.Y);
			scene.AddNode(mesh, null);
		}
		//--------------------------------------------------------------------
		//inicializa los vertices de la subhoja
		//las coordenadas x,z las obtiene a partir de los índices i,j del mapa
		//y: toma la altura del el color R del mapa de alturas
		//textura: coordenadas normalizadas a partir de los índices i,j
		//--------------------------------------------------------------------
		private void InitVertices(CEditMesh mesh, TParams param, TSectorParams sector) {
			//inicializa los vertices del mallado
			VertexPositionColorTexture[] verts = new VertexPositionColorTexture[mesh.GetVertexCount()];
			int index = 0;
			// Vertices are laid out row by row, so sector vertex (i, j) sits at (i - mX0) + (j -
			// mY0) * sizeX, the layout the face builders assume.
			for (int j=sector.mY0; j<=sector.mY1; j++) {
				float z = param.mLengthZ - j*mScaleZ;//coordenada Z
				for (int i=sector.mX0; i<=sector.mX1; i++) {
					verts[index].Position.X = param.mLengthX - i*mScaleX;//coordenada X
					verts[index].Position.Y = mHeightMap.GetPointHeight(i,j) * param.mMaxHeight;//coordenada Y
					verts[index].Position.Z = z;
					Color c = Color.White;//color RGB
					if (mBlendMapTexture!=null) {
						// Indexes the blend map with height-map texel coordinates, so the blend
						// map must be at least as wide and tall as the height map.
						c = mBlendMapColors[i+j*mBlendMapTexture.Width];
					}
					// Convert.ToByte rounds to the nearest value and throws OverflowException if
					// the product falls outside 0..255.
					c.A = Convert.ToByte(mLightMap.GetPointHeight(i,j)*255);//alpha (light coefficient)
					verts[index].Color = c;
					verts[index].TextureCoordinate = new Vector2(i*sector.mIncU, j*sector.mIncV);//coordenadas de textura
					index++;
				}
			}
			mesh.SetVertices(verts);
		}
		//--------------------------------------------------------------------
		private void InitIntFaces(CEditMesh mesh, int sizeX, int sizeZ) {
			int[] faces = new int[mesh.GetIndexCount()];
			int index = 0;
			for (int j=0; j<sizeZ-1; j++) {
				// The diagonals alternate per cell, and the starting pattern alternates per row,
				// giving a checkerboard of split directions. Even cells split from vi to
				// vi+sizeX+1: with sizeX 86 and vi 0 the triangles are (0, 87, 86) and (0, 1, 87).
				// Odd cells split from vi+1 to vi+sizeX.
				bool evenRow = (j % 2==0);
				for (int i=0; i<sizeX-1; i++) {
					int vi = i + j*sizeX;//index vertice superior-izquierdo del cuadrado a trazar
					int incX = 1;
					int incZ = sizeX;
					if (evenRow) {
						faces[index++] = vi;
						faces[index++] = vi+incZ+incX;
						faces[index++] = vi+incZ;

						faces[index++] = vi;
						faces[index++] = vi+incX;
						faces[index++] = vi+incZ+incX;
					} else {
						faces[index++] = vi;
						faces[index++] = vi+incX;
						faces[index++] = vi+incZ;

						faces[index++] = vi+incZ;
						faces[index++] = vi+incX;
						faces[index++] = vi+incZ+incX;
					}
					evenRow = !evenRow;
				}
			}
			mesh.SetIndices(faces);
		}
		//--------------------------------------------------------------------
		private void InitShortFaces(CEditMesh mesh, int sizeX, int sizeZ) {
			// Same layout as InitIntFaces, with every index cast to short.
			short[] faces = new short[mesh.GetIndexCount()];
			int index = 0;
			for (int j=0; j<sizeZ-1; j++) {
				bool evenRow = (j % 2==0);
				for (int i=0; i<sizeX-1; i++) {
					int vi = i + j*sizeX;//index vertice superior-izquierdo del cuadrado a trazar
					int incX = 1;
					int incZ = sizeX;
					if (evenRow) {
						faces[index++] = (short)vi;
						faces[index++] = (short)(vi+incZ+incX);
						faces[index++] = (short)(vi+incZ);

						faces[index++] = (short)vi;
						faces[index++] = (short)(vi+incX);
						faces[index++] = (short)(vi+incZ+incX);
					} else {
						faces[index++] = (short)vi;
						faces[index++] = (short)(vi+incX);
						faces[index++] = (short)(vi+incZ);

						faces[index++] = (short)(vi+incZ);
						faces[index++] = (short)(vi+incX);
						faces[index++] = (short)(vi+incZ+incX);
					}
					evenRow = !evenRow;
				}
			}
			mesh.SetIndices(faces);
		}
		//--------------------------------------------------------------------
		//accesors:
		//--------------------------------------------------------------------
		public float GetMaxHeight() {
			return mParams.mMaxHeight;
		}
		//--------------------------------------------------------------------
		public float GetMinHeight() {
			return mMinHeight;
		}
		//--------------------------------------------------------------------
		public float GetScaleFactorX() {
			return mScaleX;
		}
		//--------------------------------------------------------------------
		public float GetScaleFactorZ() {
			return mScaleZ;
		}
		//--------------------------------------------------------------------
		public CHeightMap GetHeightMap() {
			return mHeightMap;
		}
		//--------------------------------------------------------------------
		public CHeightMap GetLightMap() {
			return mLightMap;
		}
		//--------------------------------------------------------------------
		public float GetHeightAtPoint(TVector3 point) {
			// Inverse of the vertex mapping: with mLengthX 512 and scale 2, world X 500 gives u =
			// 6. The interpolated map value is scaled by mMaxHeight.
			float u = (mParams.mLengthX - point.mX) / mScaleX;//coordinate X
			float v = (mParams.mLengthZ - point.mZ) / mScaleZ;//coordinate Z
			return mHeightMap.GetInterpolatedPointHeight(u, v) * mParams.mMaxHeight;
		}
		//--------------------------------------------------------------------
		public Color GetColorAtPoint(TVector3 point, float scale, float alpha) {
			float x = (mParams.mLengthX - point.mX) / mScaleX;//coordinate X
			float z = (mParams.mLengthZ - point.mZ) / mScaleZ;//coordinate Z
			// The light map value at the point is multiplied by scale, clamped to 0..1 and
			// returned as an equal gray with the given alpha.
			float height = mLightMap.GetInterpolatedPointHeight(x, z);
			height = CMathUtils.Clamp(height*scale, 0f, 1f);
			return new Color(height, height, height, alpha);
		}
		//--------------------------------------------------------------------
		//obtiene el color del mapa de colores rgb
		//--------------------------------------------------------------------
		public Color GetBlendMapColorAtPoint(TVector3 point) {
			Color c = Color.White;
			if (mBlendMapTexture != null && mBlendMapColors != null) {
				// Rounds to the nearest texel and clamps to the map edges, so points outside the
				// terrain read edge colors; without a blend map the result stays white.
				int x = CMathUtils.Round((mParams.mLengthX - point.mX) / mScaleX);//coordinate X
				int z = CMathUtils.Round((mParams.mLengthZ - point.mZ) / mScaleZ);//coordinate Z
				x = CMathUtils.Clamp(x, 0, mBlendMapTexture.Width - 1);
				z = CMathUtils.Clamp(z, 0, mBlendMapTexture.Height - 1);
				c = mBlendMapColors[x + z * mBlendMapTexture.Width];
			}
			return c;
		}
	}
}
