using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#if XBOX_AVATARS
using CustomAvatarAnimation;
#endif
using Framework;
using Framework.Logic;
using Framework.Audio;
using Framework.Gui;
using Framework.Gfx;

namespace Framework.Gfx
{
    public static class CEngine
    {
        public delegate void DrawSpriteCallback(SpriteBatch batch);
        private static float mAspectRatio = 16.0f/9.0f;

        private static GraphicsDevice mDevice;
        private static ContentManager mContent;

        private static CArray<CScene> mScenes;

        private static CFrameRateCounter mFrameRateCounter;



        /// <summary>
        /// Fills in presentation settings before the device is created and records the aspect ratio
        /// that GetAspectRatio returns.
        /// </summary>
        public static void SelectVideoMode( PresentationParameters present, GraphicsAdapter adapter )
        {
            if (CPlatform.IsXbox())
            {
                DisplayMode currModeInfo = adapter.CurrentDisplayMode;

                if (adapter.IsWideScreen == true)
                {
                    // Widescreen modes wider than 900 pixels are drawn at 1280x720; narrower ones
                    // keep the current mode size.
                    bool hd = (currModeInfo.Width > 900);
                    present.BackBufferWidth = hd ? 1280 : currModeInfo.Width;
                    present.BackBufferHeight = hd ? 720 : currModeInfo.Height;
                    mAspectRatio = 16.0f / 9.0f;
                }
                else
                {
                    // 960x720 keeps a 4:3 back buffer at a 720-line height.
                    present.BackBufferWidth = 960;
                    present.BackBufferHeight = 720;
                    mAspectRatio = 4.0f / 3.0f;
                }
                present.MultiSampleType = MultiSampleType.FourSamples;
                present.MultiSampleQuality = 0;
                present.SwapEffect = SwapEffect.Discard;
                present.PresentationInterval = PresentInterval.One;
                present.EnableAutoDepthStencil = true;
                present.AutoDepthStencilFormat = DepthFormat.Depth24Stencil8;
            }
            else
            {
                // On PC the ratio comes from the back buffer size already requested, e.g.
                // 1280/1024 = 1.25.
                mAspectRatio = (float)present.BackBufferWidth / present.BackBufferHeight;

                if (present.IsFullScreen)
                {
                    present.FullScreenRefreshRateInHz = 60;
                }
                present.MultiSampleQuality = 0;
                present.MultiSampleType = MultiSampleType.None;
                // The result is dropped, and multisampling stays off on PC either way.
                AntiAliasSupported(adapter, present.IsFullScreen);
                present.PresentationInterval = PresentInterval.One;
                present.SwapEffect = SwapEffect.Discard;
                present.EnableAutoDepthStencil = true;
                present.AutoDepthStencilFormat = DepthFormat.Depth24Stencil8;
            }
        }

        /// <summary>
        /// Asks whether the adapter can do 4x multisampling in the current display format.
        /// </summary>
        private static bool AntiAliasSupported(GraphicsAdapter adapter, bool fullScreen)
        {
            return adapter.CheckDeviceMultiSampleType(DeviceType.Hardware, adapter.CurrentDisplayMode.Format, fullScreen, MultiSampleType.FourSamples);
        }

        /// <summary>
        /// Must run before any other CEngine call; every member uses the device, content manager or
        /// scene list set here.
        /// </summary>
        public static void Init(GraphicsDevice device, ContentManager content, int sceneCount)
        {
            mDevice = device;
            mContent = content;

            mFrameRateCounter = new CFrameRateCounter();

            //create default scene
            mScenes = new CArray<CScene>();
            for (int i = 0; i < sceneCount; i++)
            {
                mScenes.Add(new CScene(content));
            }
        }

        public static int GetScreenWidth()
        {
            return mDevice.PresentationParameters.BackBufferWidth;
        }

        public static int GetScreenHeight()
        {
            return mDevice.PresentationParameters.BackBufferHeight;
        }

        public static bool GetFullScreen()
        {
            return mDevice.PresentationParameters.IsFullScreen;
        }

        public static int GetRefreshRate()
        {
            return mDevice.DisplayMode.RefreshRate;
        }

        public static float GetAspectRatio()
        {
            return mAspectRatio;
        }

        public static CScene GetScene(int id)
        {
            return mScenes.Get(id);
        }

        internal static GraphicsDevice GetDevice()
        {
            return mDevice;
        }

        internal static ContentManager GetContentManager()
        {
            return mContent;
        }

        public static void AddDrawSpriteCallback(DrawSpriteCallback callback)
        {
        }

        public static void Render(TTime elapsed)
        {
            mFrameRateCounter.Update(elapsed);
            // Scenes draw in index order, so later scenes draw over earlier ones.
            for (int sceneIndex = 0; sceneIndex < mScenes.Size(); sceneIndex++)
            {
                CScene currentScene = mScenes.Get(sceneIndex);
                if (currentScene.IsEnabled() == true)
                {
                    currentScene.Render();
                }
            }
        }
               

        /// <summary>
        /// An empty or null name returns null without touching the content manager.
        /// </summary>
        internal static Texture2D LoadTexture(string textureName)
        {
            Texture2D texture = null;
            if (string.IsNullOrEmpty(textureName) == false)
            {
                texture = mContent.Load<Texture2D>(textureName);
            }
            return texture;
        }

        internal static TextureCube LoadTextureCube(string textureName)
        {
            TextureCube texture = null;
            if (string.IsNullOrEmpty(textureName) == false)
            {
                texture = mContent.Load<TextureCube>(textureName);
            }
            return texture;
        }

        internal static CShader CreateShader(string shaderName)
        {
            Effect effect = mContent.Load<Effect>(shaderName);
            return CShader.Create(effect);
        }

#if XBOX_AVATARS
        internal static CustomAvatarAnimationData LoadAnimation(string name)
        {
            return mContent.Load<CustomAvatarAnimationData>(name);
        }
#endif

        public static void EnableFrameRateCounter(int sceneId, string fontName, TVector3 pos)
        {
            mFrameRateCounter.Reset();
            mFrameRateCounter.EnableDisplay(mScenes.Get(sceneId), fontName, pos);
        }

        public static void DisableFrameRateCounter(int sceneId)
        {
            mFrameRateCounter.DisableDisplay(mScenes.Get(sceneId));
        }

        public static void ResetFrameRateCounter()
        {
            mFrameRateCounter.Reset();
        }

        internal static void EnableAlphaBlend(bool enable, bool additive)
        {
            mDevice.RenderState.AlphaBlendEnable = enable;
            if (enable)
            {
                mDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                mDevice.RenderState.DestinationBlend = additive ? Blend.One : Blend.InverseSourceAlpha;
                mDevice.RenderState.BlendFunction = BlendFunction.Add;
            }
        }

        internal static void EnableAlphaTest(bool enable)
        {
            mDevice.RenderState.AlphaTestEnable = enable;
            if (enable)
            {
                mDevice.RenderState.AlphaFunction = CompareFunction.Greater;
                // With the Greater test, only texels with alpha above 128 out of 255 are drawn.
                mDevice.RenderState.ReferenceAlpha = 128;
            }
        }

        internal static void EnableDepthTest(bool enable)
        {
            mDevice.RenderState.DepthBufferEnable = enable;
        }

        internal static void EnableDepthWrite(bool enable)
        {
            mDevice.RenderState.DepthBufferWriteEnable = enable;
        }

        internal static void EnableBackFaceCulling(bool enable)
        {
            mDevice.RenderState.CullMode = enable ? CullMode.CullCounterClockwiseFace : CullMode.None;
        }

        internal static void SetDepthBias(float bias)
        {
            bias = CMathUtils.Clamp(bias, 0, 1);
            // Any positive bias is reduced to one fixed small offset; the requested amount only
            // decides on or off.
            mDevice.RenderState.DepthBias = bias > 0 ? -0.00006f : 0;
        }

        internal static void EnableStencil(bool enable)
        {
            // When enabled, a pixel passes only where the stencil is still 0, then increments it,
            // so each pixel is drawn at most once until the stencil is cleared.
            mDevice.RenderState.StencilEnable = enable;
            if (enable)
            {
                mDevice.RenderState.ReferenceStencil = 0;
                mDevice.RenderState.StencilFunction = CompareFunction.Equal;
                mDevice.RenderState.StencilPass = StencilOperation.Increment;
            }
        }
    }
}
