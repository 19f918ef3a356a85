// Stand-in for XNA 3.1's RenderState (GraphicsDevice.RenderState), which MonoGame (the XNA
// 4.0 API) replaced by state objects. Each setter puts a new BlendState, DepthStencilState or
// RasterizerState on the device, copied from the one there with the value changed. 4.0 has
// no fixed-function alpha test: AlphaTestEnable, AlphaFunction and ReferenceAlpha are kept
// for the callers and change nothing.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// Depth, stencil, cull and bias sets each allocate a new state object copied field by field
    /// from the device's, so the other fields keep their values. Blend state is rebuilt instead
    /// from four cached fields that start at 3.1's defaults, with alpha using the color factors.
    /// Unlike 3.1's RenderState, which reads the device, the blend getters return that cache, so a
    /// BlendState set elsewhere, as by SpriteBatch.Begin, is not reflected and is replaced on the
    /// next blend set.
    /// </summary>
    public class RenderState
    {
        readonly GraphicsDevice m_device;
        bool m_alphaBlendEnable;
        Blend m_sourceBlend = Blend.One;
        Blend m_destinationBlend = Blend.Zero;
        BlendFunction m_blendFunction = BlendFunction.Add;

        internal RenderState(GraphicsDevice device)
        {
            m_device = device;
        }

        public bool AlphaBlendEnable
        {
            get { return m_alphaBlendEnable; }
            set { m_alphaBlendEnable = value; SetBlendState(); }
        }

        public Blend SourceBlend
        {
            get { return m_sourceBlend; }
            set { m_sourceBlend = value; SetBlendState(); }
        }

        public Blend DestinationBlend
        {
            get { return m_destinationBlend; }
            set { m_destinationBlend = value; SetBlendState(); }
        }

        public BlendFunction BlendFunction
        {
            get { return m_blendFunction; }
            set { m_blendFunction = value; SetBlendState(); }
        }

        public bool AlphaTestEnable { get; set; }
        public CompareFunction AlphaFunction { get; set; }
        public int ReferenceAlpha { get; set; }

        public bool DepthBufferEnable
        {
            get { return m_device.DepthStencilState.DepthBufferEnable; }
            set { DepthStencilState s = CopyDepthStencilState(); s.DepthBufferEnable = value; m_device.DepthStencilState = s; }
        }

        public bool DepthBufferWriteEnable
        {
            get { return m_device.DepthStencilState.DepthBufferWriteEnable; }
            set { DepthStencilState s = CopyDepthStencilState(); s.DepthBufferWriteEnable = value; m_device.DepthStencilState = s; }
        }

        public bool StencilEnable
        {
            get { return m_device.DepthStencilState.StencilEnable; }
            set { DepthStencilState s = CopyDepthStencilState(); s.StencilEnable = value; m_device.DepthStencilState = s; }
        }

        public int ReferenceStencil
        {
            get { return m_device.DepthStencilState.ReferenceStencil; }
            set { DepthStencilState s = CopyDepthStencilState(); s.ReferenceStencil = value; m_device.DepthStencilState = s; }
        }

        public CompareFunction StencilFunction
        {
            get { return m_device.DepthStencilState.StencilFunction; }
            set { DepthStencilState s = CopyDepthStencilState(); s.StencilFunction = value; m_device.DepthStencilState = s; }
        }

        public StencilOperation StencilPass
        {
            get { return m_device.DepthStencilState.StencilPass; }
            set { DepthStencilState s = CopyDepthStencilState(); s.StencilPass = value; m_device.DepthStencilState = s; }
        }

        public CullMode CullMode
        {
            get { return m_device.RasterizerState.CullMode; }
            set { RasterizerState s = CopyRasterizerState(); s.CullMode = value; m_device.RasterizerState = s; }
        }

        public float DepthBias
        {
            get { return m_device.RasterizerState.DepthBias; }
            set { RasterizerState s = CopyRasterizerState(); s.DepthBias = value; m_device.RasterizerState = s; }
        }

        void SetBlendState()
        {
            if (!m_alphaBlendEnable)
            {
                m_device.BlendState = BlendState.Opaque;
                return;
            }
            BlendState s = new BlendState();
            s.ColorSourceBlend = s.AlphaSourceBlend = m_sourceBlend;
            s.ColorDestinationBlend = s.AlphaDestinationBlend = m_destinationBlend;
            s.ColorBlendFunction = s.AlphaBlendFunction = m_blendFunction;
            m_device.BlendState = s;
        }

        DepthStencilState CopyDepthStencilState()
        {
            DepthStencilState from = m_device.DepthStencilState;
            DepthStencilState s = new DepthStencilState();
            s.DepthBufferEnable = from.DepthBufferEnable;
            s.DepthBufferWriteEnable = from.DepthBufferWriteEnable;
            s.DepthBufferFunction = from.DepthBufferFunction;
            s.StencilEnable = from.StencilEnable;
            s.StencilFunction = from.StencilFunction;
            s.StencilPass = from.StencilPass;
            s.StencilFail = from.StencilFail;
            s.StencilDepthBufferFail = from.StencilDepthBufferFail;
            s.ReferenceStencil = from.ReferenceStencil;
            s.StencilMask = from.StencilMask;
            s.StencilWriteMask = from.StencilWriteMask;
            s.TwoSidedStencilMode = from.TwoSidedStencilMode;
            s.CounterClockwiseStencilFunction = from.CounterClockwiseStencilFunction;
            s.CounterClockwiseStencilPass = from.CounterClockwiseStencilPass;
            s.CounterClockwiseStencilFail = from.CounterClockwiseStencilFail;
            s.CounterClockwiseStencilDepthBufferFail = from.CounterClockwiseStencilDepthBufferFail;
            return s;
        }

        RasterizerState CopyRasterizerState()
        {
            RasterizerState from = m_device.RasterizerState;
            RasterizerState s = new RasterizerState();
            s.CullMode = from.CullMode;
            s.DepthBias = from.DepthBias;
            s.FillMode = from.FillMode;
            s.MultiSampleAntiAlias = from.MultiSampleAntiAlias;
            s.ScissorTestEnable = from.ScissorTestEnable;
            s.SlopeScaleDepthBias = from.SlopeScaleDepthBias;
            s.DepthClipEnable = from.DepthClipEnable;
            return s;
        }
    }
}
