// Stand-in for IceCream's drawing: layers with parallax, the render targets that post-process
// effects read, and the effect base class. Only the members 011_Zenvozo calls.
using System.Collections.Generic;
using System.Linq;
using IceCream.SceneItems;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace IceCream.Drawing
{
    public enum AssetScope
    {
        /// <summary>Loaded through the global content manager.</summary>
        Common
    }

    public enum RenderTargetInstance
    {
        Target0
    }

    public class IceEffectParameters
    {
    }

    /// <summary>
    /// A post-process effect: Effects[0] is the effect asset "Content/Shaders/" + its name, loaded
    /// before the first draw; Draw reads the frame drawn so far and draws over it.
    /// </summary>
    public abstract class IceEffect
    {
        private readonly string _assetName;

        public List<Effect> Effects { get; private set; }
        public List<string> ParametersProperties { get; set; }

        protected IceEffect(AssetScope scope, string assetName)
        {
            _assetName = assetName;
            Effects = new List<Effect>();
        }

        public abstract void Draw(SpriteBatch spriteBatch);

        public abstract void SetParameters(IceEffectParameters parameters);

        /// <summary>Called once the effect asset is loaded, to look up its parameters.</summary>
        public virtual void LoadParameters()
        {
        }

        internal void Load()
        {
            if (Effects.Count > 0)
                return;
            Effects.Add(SceneManager.GlobalDataHolder.ContentManager.Load<Effect>("Content/Shaders/" + _assetName));
            LoadParameters();
        }

        /// <summary>Draws the texture over the whole screen through the effect.</summary>
        protected void DrawFullScreenQuad(SpriteBatch spriteBatch, Texture2D texture, Effect effect)
        {
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, SamplerState.LinearClamp, null, null, effect);
            spriteBatch.Draw(texture, DrawingManager.GraphicsDevice.Viewport.Bounds, Color.White);
            spriteBatch.End();
        }
    }

    /// <summary>
    /// Two screen-sized targets: the frame is drawn into one; resolving hands it to the effects as a
    /// texture and drawing goes on in the other.
    /// </summary>
    public class RenderTargetManager
    {
        private readonly RenderTarget2D[] _targets = new RenderTarget2D[2];
        private readonly Dictionary<RenderTargetInstance, Texture2D> _resolved = new Dictionary<RenderTargetInstance, Texture2D>();
        private int _current;

        internal RenderTargetManager(GraphicsDevice device)
        {
            for (int i = 0; i < _targets.Length; i++)
                _targets[i] = new RenderTarget2D(device, device.PresentationParameters.BackBufferWidth,
                    device.PresentationParameters.BackBufferHeight);
        }

        internal RenderTarget2D Current
        {
            get { return _targets[_current]; }
        }

        public void ResolveToTexture(RenderTargetInstance instance)
        {
            _resolved[instance] = _targets[_current];
            _current = 1 - _current;
            DrawingManager.GraphicsDevice.SetRenderTarget(_targets[_current]);
        }

        public Texture2D GetTexture(RenderTargetInstance instance)
        {
            return _resolved[instance];
        }
    }

    /// <summary>
    /// Draws the scenes: the active one, with the inactive ones that render while inactive beneath
    /// it, each item by layer (higher layers behind), moved by the first camera times the layer's
    /// parallax, then the scene's post-process effects.
    /// </summary>
    public static class DrawingManager
    {
        private static readonly Dictionary<int, Vector3> _parallax = new Dictionary<int, Vector3>();
        private static SpriteBatch _spriteBatch;

        public static GraphicsDevice GraphicsDevice { get; private set; }
        public static RenderTargetManager RenderTargetManager { get; private set; }

        /// <summary>A white pixel: the material of items whose art is missing.</summary>
        internal static Texture2D Blank { get; private set; }

        /// <summary>How far a layer moves with the camera: 1 with the world, 0 fixed on screen.</summary>
        public static void SetLayerParallax(int layer, Vector3 parallax)
        {
            _parallax[layer] = parallax;
        }

        internal static void Reset()
        {
            _parallax.Clear();
        }

        internal static void Initialize(GraphicsDevice device)
        {
            GraphicsDevice = device;
            _spriteBatch = new SpriteBatch(device);
            RenderTargetManager = new RenderTargetManager(device);
            Blank = new Texture2D(device, 1, 1);
            Blank.SetData(new[] { Color.White });
        }

        internal static Matrix CameraMatrix(Vector2 cameraPosition, Vector3 parallax)
        {
            Viewport viewport = GraphicsDevice.Viewport;
            return Matrix.CreateTranslation(-cameraPosition.X * parallax.X, -cameraPosition.Y * parallax.Y, 0)
                * Matrix.CreateTranslation(viewport.Width / 2f, viewport.Height / 2f, 0);
        }

        internal static void Draw(IEnumerable<IceScene> scenes, IceScene activeScene)
        {
            GraphicsDevice.SetRenderTarget(RenderTargetManager.Current);
            GraphicsDevice.Clear(activeScene.ClearColor);
            foreach (IceScene scene in scenes.Where(s => s == activeScene || s.WillRenderNotActive).ToArray())
            {
                Vector2 camera = scene.ActiveCameras[0].Position;
                foreach (IGrouping<int, SceneItem> layer in scene.SceneItems.Where(i => !(i is PostProcessAnimation))
                    .GroupBy(i => i.Layer).OrderByDescending(g => g.Key))
                {
                    Vector3 parallax;
                    if (!_parallax.TryGetValue(layer.Key, out parallax))
                        parallax = Vector3.One;
                    _spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null,
                        CameraMatrix(camera, parallax));
                    foreach (SceneItem item in layer)
                        item.Draw(_spriteBatch, Vector2.Zero);
                    _spriteBatch.End();
                }
                foreach (PostProcessAnimation postProcess in scene.SceneItems.OfType<PostProcessAnimation>().ToArray())
                    postProcess.DrawEffect(_spriteBatch);
            }
            Texture2D frame = RenderTargetManager.Current;
            GraphicsDevice.SetRenderTarget(null);
            _spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque);
            _spriteBatch.Draw(frame, GraphicsDevice.Viewport.Bounds, Color.White);
            _spriteBatch.End();
        }
    }
}
