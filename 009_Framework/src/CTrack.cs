/*
 * Builds a race track from a spline. The constructor creates the guide and the checkpoint ring.
 * BeginConstruction adds the road, the wall meshes and the start flag to the main scene and sets
 * up the wall physics. Each later ContinueConstruction call then adds one pair of physics wall
 * bodies until it returns false. The counter fields carry that state between calls, so
 * BeginConstruction must run before ContinueConstruction.
 */
using Framework;
using Framework.Gfx;

/**
 * Data which describes a track
 */
public class CTrack
{
	public struct TParams
	{
        public CBezierSpline mSpline;
		public CTerrain mTerrain;
		public CTrackDatabase.TRecord mTrackData;
		public int mCategory;
	}

	struct TRoadWallParams
	{
		public CBezierSpline mSpline;
		public float mMaxEdgeLength;
		public float mWallDistance;
		public float mRestitution;
		public float mFriction;
	}

	CBezierSpline mSpline;
	CTrackGuide mTrackGuide;
	CCheckPointList mCheckPoints;
	/// <summary>
	/// Wall settings filled in BeginConstruction and read by both the mesh step and the physics
	/// step.
	/// </summary>
	TRoadWallParams mWallParam;
	
	/// <summary>
	/// Physics segments still to build; each successful ContinueCreateRoadWallPhysics call takes
	/// one off.
	/// </summary>
	int mSegmentCounter;
	/// <summary>
	/// Points per physics body: two rows of mSegmentEdges + 1 points each.
	/// </summary>
	int mVertexCount;
	int mSegmentEdges;
	/// <summary>
	/// Spline cursor passed by ref to GetPoint across calls, so each physics segment starts where
	/// the previous one ended.
	/// </summary>
	int mSplineSection;
	float mSplineDistance;
	float mEdgeLen;

	/**
	 * Constructor
	 */
	public CTrack(TParams param)
	{
		mSpline = param.mSpline;
		mTrackGuide = new CTrackGuide(param.mSpline, CGearBox.GetNumGears(), param.mCategory);
		// Checkpoint lines are four times the wall distance long, reaching twice the wall distance
		// to each side, which matches the outer edge of the physics walls.
		mCheckPoints = new CCheckPointList(mSpline, param.mTrackData.mCheckPointDistance, param.mTrackData.mRoadWallDistance * 4.0f);

		mSegmentCounter = 0;
		mVertexCount = 0;
		mSegmentEdges = 0;
		mSplineSection = 0;
		mSplineDistance = 0.0f;
		mEdgeLen = 1.0f;
	}

	/**
	 * Release
	 */
	public void Release()
	{
		mCheckPoints.Release();
		mCheckPoints = null;
	}

	/**
	 * Begin constructing track
	 */
	public void BeginConstruction(TParams param, out int steps)
	{
		// The road has no elevation spline, no shadow and no poly grid, and its light shines
		// straight down with white colour.
		TRoadParams roadParam;

		roadParam.mSpline = mSpline;
		roadParam.mElevationSpline = null;
		roadParam.mWidth = param.mTrackData.mRoadWidth;
		roadParam.mThickness = 0.05f;
		roadParam.mSegmentLen = param.mTrackData.mRoadSegmentLength;
		roadParam.mTerrain = param.mTerrain;
		roadParam.mHeightOffset = param.mTrackData.mRoadHeightOffset;
		roadParam.mDiffuseTexture0 = param.mTrackData.mRoadDiffuseTexture;
		roadParam.mDiffuseTexture1 = null;
		roadParam.mNormalTexture = param.mTrackData.mRoadNormalTexture;
		roadParam.mShadowTexture = null;
		roadParam.mShader = param.mTrackData.mRoadShader;
		roadParam.mShadowTechnique = null;
		roadParam.mLightDir = new TVector3(0.0f, 1.0f, 0.0f);
		roadParam.mLightColor = new TColor(1.0f);
		roadParam.mShininess = param.mTrackData.mRoadShininess;
		roadParam.mSpecular = param.mTrackData.mRoadSpecular;
		roadParam.mCreatePolyGrid = false;
		roadParam.mPolyGridCellSize = 0.0f;
		roadParam.mPolyGrid = null;
		roadParam.mLayer1Start = 0.0f;
		roadParam.mCreateShadow = false;
		roadParam.mFloorHeight = 0.0f;

		CEngine.GetScene((int)ESceneId.MAIN).CreateRoad(ref roadParam);

		mWallParam.mSpline = mSpline;
		mWallParam.mMaxEdgeLength = param.mTrackData.mRoadWallLength;
		mWallParam.mWallDistance = param.mTrackData.mRoadWallDistance;
		mWallParam.mRestitution = 0.0f;
		mWallParam.mFriction = 0.1f;
		
		CreateRoadWallMeshes(param);
		
		CModel model = CEngine.GetScene((int)ESceneId.MAIN).CreateModel("models\\StartingFlag");

		int section = 0;
		float distance = 0.0f;
		TVector3 pos, dir, normal;
		
		mSpline.GetPoint(ref section, ref distance, out pos, out dir, out normal);
		// The flag stands at the spline start, at terrain height plus the road offset plus 0.02,
		// so it sits just above the road surface.
		pos.mY = param.mTerrain.GetHeightAtPoint(pos) + roadParam.mHeightOffset + 0.02f;

		model.SetPosition(pos);
		model.SetRotation(new TAngle3(dir.GetAngleXZ(), new TAngle(), new TAngle()));
		model.SetRenderOrder(-1);
		
		CMesh mesh = model.GetFirstMesh();
		
		while (mesh != null)
		{
		    mesh.SetRenderOrder(-1);
		    mesh.SetShader("shaders\\Trees");
		    mesh.GetShader().SetAmbientColor(new TColor(0.25f));
		    mesh.GetShader().SetLight(0, new TVector3(-1.0f, 1.0f, 1.0f), new TColor(0.8f));
		    
		    mesh = model.GetNextMesh();
		}
		
		BeginCreateRoadWallPhysics(out steps);
	}

	/**
	 * Continue constructing track
	 */
	public bool ContinueConstruction()
	{
		return ContinueCreateRoadWallPhysics();
	}
	
	void CreateRoadWallMeshes(TParams trackParam)
	{
		int section = 0;
		float distance = 0.0f;
		// Samples every 5% of the wall edge length. For example, with an edge length of 10 it
		// samples every 0.5 units and keeps a piece only if it lies more than 9.5 from the last
		// kept piece on the same side.
		float distPerEdge = mWallParam.mMaxEdgeLength * 0.05f;
		int numSegments = CMathUtils.Ceiling(mWallParam.mSpline.GetTotalLength() / distPerEdge);
        // Wall pieces are centred half a wall width beyond mWallDistance.
        float wallDist = mWallParam.mWallDistance + trackParam.mTrackData.mRoadWallWidth * 0.5f;
		TVector3 lastGoodLeftWallPos = new TVector3();
		TVector3 lastGoodRightWallPos = new TVector3();
		float maxDistance = mWallParam.mMaxEdgeLength * 0.95f;
		CArray<TVector3> positions = new CArray<TVector3>();
		CArray<TAngle3> rotations = new CArray<TAngle3>();
		
		while (numSegments > 0)
		{
			--numSegments;
			
			TVector3 pos, dir, normal;
			
			mWallParam.mSpline.GetPoint(ref section, ref distance, out pos, out dir, out normal);
			distance += distPerEdge;
			// Alternates between +0.01 and -0.01 each sample, so wallDist swings within 0.01 of
			// its starting value instead of drifting.
			wallDist += (numSegments & 1) != 0 ? 0.01f : -0.01f;

			bool include = true;
			TVector3 leftWallPos = pos - normal * wallDist;
			leftWallPos.mY = trackParam.mTerrain.GetHeightAtPoint(leftWallPos);
			
			if (positions.Size() > 0)
			{
			    include = (leftWallPos - lastGoodLeftWallPos).Length() > maxDistance;
			}
			
			if (include)
			{
				positions.Add(leftWallPos);
				lastGoodLeftWallPos = leftWallPos;
			}
			
			// positions and rotations are added under the same condition, so matching indices
			// describe the same wall piece.
			if (include)
			{
				TAngle3 leftRot = new TAngle3();
				
				leftRot.mYaw = dir.GetAngleXZ();
				TVector3 endPos = leftWallPos + dir * trackParam.mTrackData.mRoadWallLength * 0.5f;
				TVector3 startPos = leftWallPos - dir * trackParam.mTrackData.mRoadWallLength * 0.5f;
				endPos.mY = trackParam.mTerrain.GetHeightAtPoint(endPos);
				startPos.mY = trackParam.mTerrain.GetHeightAtPoint(startPos);
				// Pitch comes from terrain heights half a wall length ahead of and behind the
				// piece, so each piece follows the ground slope.
				leftRot.mPitch = TAngle.GetSlope(endPos, startPos);
				rotations.Add(leftRot);
			}
			
			include = true;
			TVector3 rightWallPos = pos + normal * wallDist;
			rightWallPos.mY = trackParam.mTerrain.GetHeightAtPoint(rightWallPos);
			
			if (positions.Size() > 0)
			{
			    include = (rightWallPos - lastGoodRightWallPos).Length() > maxDistance;
			}
			
			if (include)
			{
				positions.Add(rightWallPos);
				lastGoodRightWallPos = rightWallPos;
			}
			
			if (include)
			{
				TAngle3 rightRot = new TAngle3();
				
				rightRot.mYaw = dir.GetAngleXZ();
				TVector3 endPos = rightWallPos + dir * trackParam.mTrackData.mRoadWallLength * 0.5f;
				TVector3 startPos = rightWallPos - dir * trackParam.mTrackData.mRoadWallLength * 0.5f;
				endPos.mY = trackParam.mTerrain.GetHeightAtPoint(endPos);
				startPos.mY = trackParam.mTerrain.GetHeightAtPoint(startPos);
				rightRot.mPitch = TAngle.GetSlope(endPos, startPos);
				rotations.Add(rightRot);
			}
		}

		CScene scene = CEngine.GetScene((int)ESceneId.MAIN);

		{
		    CEditMesh mesh = scene.CreateMeshBatch("models\\roadwall2", positions, rotations, null, false, null, 0.0f);
		    mesh.SetShader("shaders\\Trees", "Lit");
		    mesh.GetShader().SetAmbientColor(new TColor(0.25f));
		    mesh.GetShader().SetLight(0, new TVector3(-1.0f, 1.0f, 1.0f), new TColor(0.8f));
		    
		    {
		        CShader shader = mesh.GetShader();
		        
		        shader.SetFogColor(trackParam.mTrackData.mFogColor);
		        shader.SetFogEnabled(trackParam.mTrackData.mFogEnabled);
		        shader.SetFogDistance(trackParam.mTrackData.mFogDistance);
		    }
		}

		{
		    // A second batch of the same pieces, also given the terrain, drawn with the Shadow
		    // technique using alpha blending, stencil, no depth writes and render order 10.
		    CEditMesh mesh = scene.CreateMeshBatch("models\\roadwall2", positions, rotations, null, true, trackParam.mTerrain, 0.01f);
		    mesh.SetShader("shaders\\Trees", "Shadow");
		    mesh.GetShader().EnableAlphaBlend(true);
		    mesh.GetShader().EnableDepthWrite(false);
		    mesh.GetShader().EnableStencil(true);
		    
		    {
		        CShader shader = mesh.GetShader();
		        
		        shader.SetFogColor(trackParam.mTrackData.mFogColor);
		        shader.SetFogEnabled(trackParam.mTrackData.mFogEnabled);
		        shader.SetFogDistance(trackParam.mTrackData.mFogDistance);
		    }
		    
		    mesh.SetRenderOrder(10);
		}
	}
	
	void BeginCreateRoadWallPhysics(out int steps)
	{
		float distPerSegment = 20.0f;

		// Splits the wall into segments of about 20 units. For example, a total length of 130
		// gives 7 segments of 18.571 units, 19 edges of 0.977 units each, and 40 vertices.
		mSegmentCounter = CMathUtils.Ceiling(mWallParam.mSpline.GetTotalLength() / distPerSegment);
		distPerSegment = mWallParam.mSpline.GetTotalLength() / mSegmentCounter;

		mEdgeLen = 1.0f;
		mSegmentEdges = CMathUtils.Ceiling(distPerSegment / mEdgeLen);
		mEdgeLen = distPerSegment / mSegmentEdges;

		mVertexCount = (mSegmentEdges + 1) * 2;

		mSplineSection = 0;
		mSplineDistance = 0.0f;

		// Equals the number of ContinueConstruction calls that will return true.
		steps = mSegmentCounter;
	}

	bool ContinueCreateRoadWallPhysics()
	{
		if (mSegmentCounter > 0)
		{
			TVector3[] vertices = new TVector3[mVertexCount];
			TVector3[] vertices2 = new TVector3[mVertexCount];

			for (int i = 0; i < mSegmentEdges + 1; ++i)
			{
				TVector3 pos, dir, normal;

				mWallParam.mSpline.GetPoint(ref mSplineSection, ref mSplineDistance, out pos, out dir, out normal);
				normal *= mWallParam.mWallDistance;

				// The cursor does not advance after the last point, so the next segment starts at
				// the same spline point and leaves no gap.
				if (i < mSegmentEdges)
				{
					mSplineDistance += mEdgeLen;
				}

				// Each body is a closed outline: the front half runs forward along the inner edge
				// and the back half runs back along the outer edge. This gives a strip between one
				// and two wall distances from the spline, on the minus-normal side here and the
				// plus-normal side in vertices2.
				vertices[i] = pos - normal;
				vertices[mVertexCount - 1 - i] = pos - normal * 2.0f;
				vertices2[i] = pos + normal * 2.0f;
				vertices2[mVertexCount - 1 - i] = pos + normal;
			}

			Framework.Phys.CEngine.CreateStaticBody(vertices, 0.0f, mWallParam.mRestitution, mWallParam.mFriction);
			Framework.Phys.CEngine.CreateStaticBody(vertices2, 0.0f, mWallParam.mRestitution, mWallParam.mFriction);

			mSegmentCounter -= 1;
			return true;
		}

		return false;
	}

	/**
	 * Get track spline
	 */
	public CBezierSpline GetSpline()
	{
		return mSpline;
	}

	/**
	 * Get guide
	 */
	public CTrackGuide GetGuide()
	{
		return mTrackGuide;
	}

	/**
	 * Get checkpoints list
	 */
	public CCheckPointList GetCheckPointList()
	{
		return mCheckPoints;
	}
}
