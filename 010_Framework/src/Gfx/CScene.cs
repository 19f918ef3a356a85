using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;


namespace Framework.Gfx
{
    /// <summary>
    /// Owns a scene graph rooted at an internal node plus a camera table, and renders into either
    /// the back buffer or an off-screen render target with up to two camera passes.
    /// </summary>
    public class CScene
    {
        //
        // Render Target Params
        //
        public enum ERenderTargetType
        {
            TEXTURE,
            SHADOWMAP,
            HDR,
        }

        public struct TRenderTargetParams
        {
            public int mWidth;
            public int mHeight;
            public TColor mClearColor;
            public ERenderTargetType mType;
            public bool mUseDepthBuffer;
            public bool mAntiAlias;            
        }


        private CSceneNode mRoot;
        private ContentManager mContent;
        private CSceneRenderer mRenderer;

        // Cameras
        private CDictionary<int, CCamera> mCameras;
        private int mFirstCameraId;
        private int mSecondCameraId;

        // Render Target stuff
        private RenderTarget2D mRenderTarget;
        private DepthStencilBuffer mDepthBuffer;

        private bool mEnabled;
        private bool mRenderTargetResolved;
        private TColor mClearColor;
        private int mRenderTargetWidth;        
        private int mRenderTargetHeight;



                
        internal CScene(ContentManager content)
        {
            mRoot = new CSceneNode();
            mContent = content;
            mRenderer = new CSceneRenderer();
            mCameras = new CDictionary<int,CCamera>();
            mFirstCameraId = -1;
            mSecondCameraId = -1;

            mRenderTarget = null;
            mDepthBuffer = CEngine.GetDevice().DepthStencilBuffer;

            mEnabled = false;
            mRenderTargetResolved = false;
            mClearColor = new TColor(0f, 0f, 0f, 1f);
            mRenderTargetWidth = CEngine.GetScreenWidth();
            mRenderTargetHeight = CEngine.GetScreenHeight();
        }


        public void Enable( bool enable )
        {
            mEnabled = enable;
        }

        public bool IsEnabled()
        {
            return mEnabled;
        }
        

        internal void AddNode(CSceneNode node, CSceneNode parent)
        {            
            if (node == null)
                return;

            if (parent == null)
                node.Attach(mRoot);
            else
                node.Attach(parent);
        }

        internal void RemoveNode(CSceneNode node)
        {
            if (node == null)
                return;

            // The root is never detached, so the scene always keeps a graph to attach to.
            if (node == mRoot)
                return;

            node.Detach();
        }

        internal void RemoveChildren(CSceneNode node)
        {
            if (node == null)
                return;
            
            CSceneNode child;

            // Detaching changes what GetChild returns, so the loop drains children one at a time
            // until none remain, recursing to empty each subtree.
            while ((child = node.GetChild()) != null)
            {
                child.Detach();
                RemoveChildren( child );
            }
        }
        

        // Visibility Culling
        private void VisibilityCulling(CCamera cam)
        {
            if (mRenderer == null || mRoot == null)
                return;

            CullNode(mRoot, cam);
        }

        /// <summary>
        /// Walks the child/sibling tree. A renderable node that fails the distance or frustum test
        /// hides its whole subtree; non-renderable nodes always let recursion continue into
        /// children. Siblings are visited regardless.
        /// </summary>
        private void CullNode(CSceneNode node, CCamera cam)
        {
            bool stopRecursion = true;
            bool visible;

            if (node.IsRenderable())
            {
                visible = true;

                if (cam != null)
                {
                    // The squared distance is cached on the node before the view distance test,
                    // which reads it.
                    node.CalcSqDistToCam(cam.GetPosition());
                    visible = node.WithinViewDistance() && node.InCameraFrustum(cam);
                }

                if (visible)
                    mRenderer.AddNode(node);
                
                stopRecursion = visible;
            }

            if (stopRecursion && node.GetChild() != null)
                CullNode(node.GetChild(), cam);

            if (node.GetSibling() != null)
                CullNode(node.GetSibling(), cam);
        }




        
        private void SetViewport(GraphicsDevice dev, int x, int y, int w, int h)
        {
            Viewport viewport = dev.Viewport;
            viewport.X = x;
            viewport.Y = y;
            viewport.Width = w;
            viewport.Height = h;
            dev.Viewport = viewport;
        }
        
        
        internal void Render()
        {
            GraphicsDevice dev = CEngine.GetDevice();
            dev.SetRenderTarget(0, mRenderTarget);

            // depthbuffer
            DepthStencilBuffer depthBuffer = dev.DepthStencilBuffer;
            dev.DepthStencilBuffer = mDepthBuffer;

            // first camera
            SetViewport(dev, 0, 0, mRenderTargetWidth, mRenderTargetHeight);
            // Without a depth buffer only the color target is cleared; clearing depth or stencil
            // with no depth buffer bound is not requested.
            var clear = mDepthBuffer == null ? ClearOptions.Target : ClearOptions.Target | ClearOptions.DepthBuffer | ClearOptions.Stencil;
            dev.Clear(clear, mClearColor.ToXnaColor(), 1.0f, 0);

            CCamera cam = GetFirstCamera();
            if (cam != null)
            {
                cam.UpdateMatrices();
                Rectangle viewport = cam.GetViewport();
                // A camera viewport width or height of zero means "use the full render target" in
                // that dimension.
                SetViewport(dev, viewport.X, viewport.Y, viewport.Width == 0 ? mRenderTargetWidth : viewport.Width, viewport.Height == 0 ? mRenderTargetHeight : viewport.Height);
            }
            // Culling runs even with no first camera; a null camera marks every renderable node
            // visible.
            VisibilityCulling(cam);
            mRenderer.Render3d( cam );

            // second camera
            cam = GetSecondCamera();
            if (cam != null)
            {
                cam.UpdateMatrices();
                Rectangle viewport = cam.GetViewport();
                SetViewport(dev, viewport.X, viewport.Y, viewport.Width == 0 ? mRenderTargetWidth : viewport.Width, viewport.Height == 0 ? mRenderTargetHeight : viewport.Height);
                // The second pass culls again with its own camera, so nodes are added to the
                // renderer a second time for this view.
                VisibilityCulling(cam);
                mRenderer.Render3d(cam);
            }

            // The 2D pass always uses the full target, and gets the second camera if one exists,
            // otherwise null.
            SetViewport(dev, 0, 0, mRenderTargetWidth, mRenderTargetHeight);
            mRenderer.Render2d( cam );

            dev.SetRenderTarget(0, null);
            dev.DepthStencilBuffer = depthBuffer;
            // Marks the target as holding finished content so GetRenderTarget can hand out its
            // texture.
            mRenderTargetResolved = true;
        }


        public void SetRenderTarget(TRenderTargetParams param)
        {
            GraphicsDevice dev = CEngine.GetDevice();
            int backBufferWidth = dev.PresentationParameters.BackBufferWidth;
            int backBufferHeight = dev.PresentationParameters.BackBufferHeight;
            SurfaceFormat backBufferFormat = dev.PresentationParameters.BackBufferFormat;

            // A width or height of zero means the back buffer size.
            param.mWidth = param.mWidth == 0 ? backBufferWidth : param.mWidth;
            param.mHeight = param.mHeight == 0 ? backBufferHeight : param.mHeight;
            MultiSampleType sampleType = param.mAntiAlias ? MultiSampleType.FourSamples : MultiSampleType.None;

            if (param.mUseDepthBuffer)
            {
                // A new depth buffer is created when none exists, the size differs from the back
                // buffer or the existing buffer, or the sample count changed. At back buffer size with
                // a matching size and sample count the existing buffer, possibly the device's own, is reused.
                if (mDepthBuffer == null || param.mWidth != backBufferWidth || param.mHeight != backBufferHeight || param.mWidth != mDepthBuffer.Width || param.mHeight != mDepthBuffer.Height || sampleType != mDepthBuffer.MultiSampleType)
                {
                    // Keeps the device's depth format when it has one, otherwise falls back to
                    // 24-bit depth with 8-bit stencil.
                    DepthFormat depthFormat = dev.DepthStencilBuffer == null ? DepthFormat.Depth24Stencil8 : dev.DepthStencilBuffer.Format;
                    mDepthBuffer = new DepthStencilBuffer(dev, param.mWidth, param.mHeight, depthFormat, sampleType, 0);
                }
            }
            else
            {
                mDepthBuffer = null;
            }

            // Shadow maps store one float per texel instead of a color.
            SurfaceFormat bufferFormat = (param.mType == ERenderTargetType.SHADOWMAP) ? SurfaceFormat.Single : backBufferFormat;
            mRenderTarget = new RenderTarget2D(dev, param.mWidth, param.mHeight, false, bufferFormat, mDepthBuffer == null ? DepthFormat.None : mDepthBuffer.Format, (int)sampleType, RenderTargetUsage.PreserveContents);
            // A newly created target holds no rendered content until the next Render call.
            mRenderTargetResolved = false;
            mRenderTargetWidth = mRenderTarget.Width;
            mRenderTargetHeight = mRenderTarget.Height;

            mClearColor = param.mClearColor;
        }


        /// <summary>
        /// Returns null until the current target has been rendered at least once.
        /// </summary>
        internal Texture2D GetRenderTarget()
        {
            return mRenderTargetResolved ? mRenderTarget.GetTexture() : null;
        }

        //
        // Management
        //
        public void Clear()
        {
            RemoveChildren(mRoot);
            mCameras.Clear();
            mFirstCameraId = -1;
            mSecondCameraId = -1;
        }



        // Cameras
        public CCamera CreateCamera( int id, CCamera.EMode mode, float near, float far, float fov )
        {
            float aspect = CEngine.GetAspectRatio();
            
            CCamera cam = new CCamera(id, mode, aspect, near, far, fov);

            AddNode(cam, null);

            // The first camera created becomes the default first camera; later ones need
            // SetFirstCameraId or SetSecondCameraId to be drawn.
            if (mCameras.Size() == 0)
                mFirstCameraId = id;

            mCameras.Add( id, cam ); 

            return cam;
        }
        
        public void DestroyCamera(ref CCamera cam)
        {
            if (cam == null)
                return;

            RemoveNode(cam);
            mCameras.Remove(cam.GetId());
            // Clears the caller's reference through ref. The stored first or second camera id is
            // left unchanged, so the lookup by that id returns null afterwards.
            cam = null;
        }

        public void DestroyCamera(int id)
        {
            CCamera cam = GetCamera(id);
            
            if (cam == null)
                return;

            RemoveNode(cam);
            mCameras.Remove(id);
        }

        public CCamera GetCamera(int id)
        {
            CCamera cam = null;          
            mCameras.Get(id, out cam);
            return cam;
        }

        public CCamera GetFirstCamera()
        {
            CCamera cam = null;
            mCameras.Get(mFirstCameraId, out cam);
            return cam;
        }

        public int GetFirstCameraId()
        {
            return mFirstCameraId;
        }

        public void SetFirstCameraId(int id)
        {
            mFirstCameraId = id;
        }

        public CCamera GetSecondCamera()
        {
            CCamera cam = null;
            mCameras.Get(mSecondCameraId, out cam);
            return cam;
        }

        public int GetSecondCameraId()
        {
            return mSecondCameraId;
        }

        public void SetSecondCameraId(int id)
        {
            mSecondCameraId = id;
        }



        // Sprites
        public CSprite CreateSprite(string textureName, string maskName)
        {
            Texture2D texture = mContent.Load<Texture2D>(textureName);
            CSprite sprite = new CSprite(texture);
            AddNode(sprite, null);
            return sprite;
        }

        public CSprite CreateTextSprite(string fontName, string text, bool center)
        {
            SpriteFont font = mContent.Load<SpriteFont>(fontName);
            CSprite sprite = new CSprite(font, text, center);
            AddNode(sprite, null);
            return sprite;
        }

        public void DestroySprite(ref CSprite sprite)
        {
            RemoveNode(sprite);
            sprite = null;
        }


        // Models
        public CModel CreateModel(string modelName)
        {
            Model model = mContent.Load<Model>(modelName);
            CModel node = new CModel(model);
            node.AddToScene( this, null );
            return node;
        }

        public CModel CreateModel()
        {
            CModel node = new CModel();
            node.AddToScene(this, null);
            return node;
        }

        public void DestroyModel(ref CModel model)
        {
            if (model != null)
            {
                model.RemoveFromScene(this);
                model = null;
            }
        }


#if XBOX_AVATARS
        // Avatar       
        public CAvatarModel CreateAvatarModel(AvatarDescription avatarDesc)
        {
            CAvatarModel model = new CAvatarModel(avatarDesc);
            AddNode(model, null);
            return model;
        }

        public void DestroyAvatarModel(ref CAvatarModel model)
        {
            if (model != null)
            {
                RemoveNode(model);
                model = null;
            }
        }
#endif




        // SkyBox
        public void CreateSkyBox(string modelName, string textureName, string shaderName, float posY, TColor fogColor, TColor skyColor)
        {
            Model model = mContent.Load<Model>(modelName);

            CSkyBox node = new CSkyBox( model, posY );
            // A render order of -1 sorts the sky ahead of other nodes.
            node.SetRenderOrder(-1);
            node.SetShader( shaderName, null );
            node.GetShader(0).SetEnvironmentMap(textureName);
            node.GetShader(0).SetFogColor(fogColor);
            node.GetShader(0).SetMaterialColor(skyColor);

            AddNode(node, null);
        }




        // Road
        public void CreateRoad(ref TRoadParams param)
        {
            CEditMesh mesh = CRoadMesh.Create(ref param);
            AddNode(mesh, null);

            if (param.mCreateShadow)
            {
                mesh = CRoadMesh.CreateShadow(ref param);
                AddNode(mesh, null);
            }
        }


        // Terrain
        public CTerrain CreateTerrain(CTerrain.TParams param)
        {
            CTerrain node = new CTerrain(param, this);
            return node;
        }




        // Mesh Batch
        public CEditMesh CreateMeshBatch(string modelName, CArray<TVector3> positions, CArray<TAngle3> rotations, CArray<float> scales, bool flatten, CTerrain terrain, float terrainHeightOffset)
        {
            Model model = mContent.Load<Model>(modelName);
            CEditMesh node = CMeshBatch.Create(model, positions, rotations, scales, flatten, terrain, terrainHeightOffset);
            AddNode(node, null);
            return node;
        }



        // Billboard Batch
        public CBillboardBatch CreateBillboardBatch(string shaderName, bool dynamic, int maxBillboards, string textureName)
        {
            CShader shader = CEngine.CreateShader(shaderName);
            CBillboardBatch node = new CBillboardBatch(shader, dynamic, maxBillboards, textureName);
            AddNode(node, null);
            return node;
        }


        public void DestroyBillboardBatch(ref CBillboardBatch batch)
        {
            if (batch != null)
            {
                RemoveNode(batch);
                batch = null;
            }
        }



        // Water
        public void CreateWater(TWaterParams param)
        {
            CWater node = new CWater( param );
            AddNode( node, null );
        }


        // Crowd
        public void CreateCrowd(TCrowdParams param, TVector3 offset)
        {
            CBillboardBatch node = CCrowd.Create(param, offset);
            AddNode(node, null);
        }

        public CBillboardBatch CreateCrowdMultiple(CArray<TCrowdParams> paramList, TVector3 offset)
        {
            CBillboardBatch node = CCrowd.CreateMultiple(paramList, offset);
            AddNode(node, null);
            return node;
        }


        // Post Processor
        public CShader SetPostProcessor(string shaderName, CScene source1, CScene source2)
        {
            CShader shader = CEngine.CreateShader(shaderName);
            // The post processor is sized from the render target at the time of this call; a later
            // SetRenderTarget does not resize it.
            CPostProcessor postProcessor = new CPostProcessor(source1, source2, mRenderTargetWidth, mRenderTargetHeight, shader);
            mRenderer.SetPostProcessor(postProcessor);
            return postProcessor.GetShader();
        }

        public CShader GetPostProcessor()
        {
            CPostProcessor postProcessor = mRenderer.GetPostProcessor();
            return postProcessor == null ? null : postProcessor.GetShader();
        }


        // Utils
        public int GetRenderTargetWidth()
        {
            return mRenderTargetWidth;
        }

        public int GetRenderTargetHeight()
        {
            return mRenderTargetHeight;
        }

    }
}
