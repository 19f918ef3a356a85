using Microsoft.Xna.Framework.Graphics;

namespace Framework.Gfx
{
    /// <summary>
    /// Crowd layout settings read from level data.
    /// </summary>
    public struct TCrowdParams
    {
        /// <summary>
        /// Number of people in the very first row.
        /// </summary>
        public int mNumRows;

        /// <summary>
        /// Distance between people to the right.
        /// </summary>
        public float mHorizontalSpacing;

        /// <summary>
        /// Distance between people upwards.
        /// </summary>
        public float mVerticalSpacing;

        /// <summary>
        /// Distance between people to the back.
        /// </summary>
        public float mDepthSpacing;

        /// <summary>
        /// Base point from which to start.
        /// </summary>
        public TVector3 mBaseStartPoint;

        /// <summary>
        /// Base point to end.
        /// </summary>
        public TVector3 mBaseEndPoint;

        /// <summary>
        /// Number of times the rest of the parameters are repeated.
        /// </summary>
        public int mRepeatTimes;

        /// <summary>
        /// Vertical offset to start new crowd.
        /// </summary>
        public TVector3 mRepeatOffset;

        /// <summary>
        /// Name of the shader used to draw the crowd. An effect must be provided.
        /// </summary>
        public string mShaderName;

        /// <summary>
        /// Name of the cutout texture that defines the crowd.
        /// </summary>
        public string mTextureName;

        /// <summary>
        /// Size of the person again the cutout.
        /// </summary>
        public TVector2 mBillboardSize;

        /// <summary>
        /// Number of frames (columns) of the crowd texture.
        /// </summary>
        public int mTextureFrames;
    }

    /// <summary>
    /// Input and output for CRoadMesh. Create overwrites mSegmentLen with the adjusted length and
    /// may fill mPolyGrid.
    /// </summary>
    public struct TRoadParams
    {
        /// <summary>
        /// Road path.
        /// </summary>
        public CBezierSpline mSpline;

        /// <summary>
        /// Elevation path. Must have the same number of points as the road path (same number of points will be used of the path with less points).
        /// </summary>
        public CBezierSpline mElevationSpline;

        /// <summary>
        /// Road width. Set to 0 or negative to keep original width.
        /// </summary>
        public float mWidth;

        /// <summary>
        /// Road thickness as a 3D object.
        /// </summary>
        public float mThickness;

        /// <summary>
        /// Minimum segment length.
        /// </summary>
        public float mSegmentLen;

        /// <summary>
        /// The terrain to follow.
        /// </summary>
        public CTerrain mTerrain;

        /// <summary>
        /// Height offset over the terrain.
        /// </summary>
        public float mHeightOffset;

        /// <summary>
        /// First texture name.
        /// </summary>
        public string mDiffuseTexture0;

        /// <summary>
        /// Second texture name.
        /// </summary>
        public string mDiffuseTexture1;

        /// <summary>
        /// Texture name. Can be null.
        /// </summary>
        public string mNormalTexture;

        /// <summary>
        /// Shadow texture name. Can be null.
        /// </summary>
        public string mShadowTexture;

        /// <summary>
        /// Shader name.
        /// </summary>
        public string mShader;

        /// <summary>
        /// Optional technique for shadow shader. Set to null for default technique.
        /// </summary>
        public string mShadowTechnique;

        /// <summary>
        /// Directional light source direction.
        /// </summary>
        public TVector3 mLightDir;

        /// <summary>
        /// Directional light source color.
        /// </summary>
        public TColor mLightColor;

        /// <summary>
        /// Shininess factor.
        /// </summary>
        public float mShininess;

        /// <summary>
        /// Specular factor.
        /// </summary>
        public float mSpecular;

        /// <summary>
        /// Whether a polygon grid should be generated after mesh is created.
        /// </summary>
        public bool mCreatePolyGrid;

        /// <summary>
        /// Polygon grid cell size.
        /// </summary>
        public float mPolyGridCellSize;

        /// <summary>
        /// Output polygon grid.
        /// </summary>
        public CPolyGrid mPolyGrid;

        /// <summary>
        /// Point on the road where the texture starts blending to the second texture.
        /// </summary>
        public float mLayer1Start;

        /// <summary>
        /// If shadow should be created.
        /// </summary>
        public bool mCreateShadow;

        /// <summary>
        /// Height of shadow mesh.
        /// </summary>
        public float mFloorHeight;
    }

    /// <summary>
    /// Water surface settings read from level data.
    /// </summary>
    public struct TWaterParams
    {
        /// <summary>
        /// Size of the mesh in x axis.
        /// </summary>
        public float mSizeX;

        /// <summary>
        /// Size of the mesh in z axis.
        /// </summary>
        public float mSizeZ;

        /// <summary>
        /// Position of water in y axis.
        /// </summary>
        public float mPosY;

        /// <summary>
        /// Color for the far areas.
        /// </summary>
        public TColor mColor1;

        /// <summary>
        /// Color for the near areas.
        /// </summary>
        public TColor mColor2;

        /// <summary>
        /// Name of the shader used.
        /// </summary>
        public string mShaderName;

        /// <summary>
        /// Name of the mask texture.
        /// </summary>
        public string mMaskTexture;

        /// <summary>
        /// Name of the normal map texture.
        /// </summary>
        public string mNormalMap;

        /// <summary>
        /// Horizontal texture repeat factor.
        /// </summary>
        public float mTextureRepeatX;

        /// <summary>
        /// Vertical texture repeat factor.
        /// </summary>
        public float mTextureRepeatZ;

        /// <summary>
        /// Directional light source direction.
        /// </summary>
        public TVector3 mLightDirection;

        /// <summary>
        /// Light effect strength.
        /// </summary>
        public float mShininess;

        /// <summary>
        /// Light specular intensity.
        /// </summary>
        public float mSpecularPower;

        /// <summary>
        /// Color light emits.
        /// </summary>
        public TColor mSpecularColor;

        /// <summary>
        /// If fog is used or not.
        /// </summary>
        public bool mFogEnabled;

        /// <summary>
        /// Color for fog.
        /// </summary>
        public TColor mFogColor;

        /// <summary>
        /// Distance at which fog stars to hide water.
        /// </summary>
        public float mFogDistance;

        /// <summary>
        /// Rate at which water texture is scrolled to fake wind or flow. Can be negative.
        /// </summary>
        public float mScrollSpeed;
    }
}
