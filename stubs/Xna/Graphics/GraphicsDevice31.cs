// Stand-in for XNA 3.1's GraphicsDevice members that MonoGame (the XNA 4.0 API) does not
// have, each handing on to its 4.0 form: ResolveBackBuffer (a copy of the back buffer into a
// ResolveTexture2D), SetRenderTarget(index, target), Vertices[0].SetSource (SetVertexBuffer),
// VertexDeclaration (4.0 takes the declaration from the vertex buffer) and DepthStencilBuffer
// (4.0 render targets carry their own depth buffer, so the one set is only kept).
using System.Runtime.CompilerServices;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum MultiSampleType
    {
        None = 0,
        FourSamples = 4,
    }

    /// <summary>A texture that receives a copy of the back buffer (GraphicsDevice.ResolveBackBuffer).</summary>
    public class ResolveTexture2D : Texture2D
    {
        public ResolveTexture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : base(graphicsDevice, width, height, numberLevels > 1, format)
        {
        }
    }

    /// <summary>A depth buffer's description; 4.0 render targets make their own.</summary>
    public class DepthStencilBuffer
    {
        public DepthStencilBuffer(GraphicsDevice graphicsDevice, int width, int height, DepthFormat format,
            MultiSampleType multiSampleType, int multiSampleQuality)
        {
            Width = width;
            Height = height;
            Format = format;
            MultiSampleType = multiSampleType;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public DepthFormat Format { get; private set; }
        public MultiSampleType MultiSampleType { get; private set; }
    }

    /// <summary>The device's vertex streams: stream 0 hands on to SetVertexBuffer.</summary>
    public class VertexStreamCollection
    {
        readonly GraphicsDevice m_device;

        internal VertexStreamCollection(GraphicsDevice device)
        {
            m_device = device;
        }

        public VertexStream this[int index]
        {
            get { return new VertexStream(m_device); }
        }
    }

    public class VertexStream
    {
        readonly GraphicsDevice m_device;

        internal VertexStream(GraphicsDevice device)
        {
            m_device = device;
        }

        public void SetSource(VertexBuffer vertexBuffer, int offsetInBytes, int vertexStride)
        {
            if (vertexBuffer == null)
                m_device.SetVertexBuffer(null);
            else
                m_device.SetVertexBuffer(vertexBuffer, vertexStride == 0 ? 0 : offsetInBytes / vertexStride);
        }
    }

    public static class GraphicsDevice31
    {
        sealed class State
        {
            public RenderState RenderState;
            public VertexDeclaration VertexDeclaration;
            public DepthStencilBuffer DepthStencilBuffer;
            public bool DepthStencilBufferSet;
        }

        static readonly ConditionalWeakTable<GraphicsDevice, State> s_states = new ConditionalWeakTable<GraphicsDevice, State>();

        static State StateOf(GraphicsDevice device)
        {
            return s_states.GetValue(device, d => new State { RenderState = new RenderState(d) });
        }

        extension(GraphicsDevice device)
        {
            /// <summary>The 3.1 render states, each setter handing on to the device's 4.0 state objects.</summary>
            public RenderState RenderState
            {
                get { return StateOf(device).RenderState; }
            }

            public VertexStreamCollection Vertices
            {
                get { return new VertexStreamCollection(device); }
            }

            public VertexDeclaration VertexDeclaration
            {
                get { return StateOf(device).VertexDeclaration; }
                set { StateOf(device).VertexDeclaration = value; }
            }

            /// <summary>The depth buffer last set, or one that describes the back buffer's.</summary>
            public DepthStencilBuffer DepthStencilBuffer
            {
                get
                {
                    State state = StateOf(device);
                    if (state.DepthStencilBufferSet)
                        return state.DepthStencilBuffer;
                    PresentationParameters pp = device.PresentationParameters;
                    if (pp.DepthStencilFormat == DepthFormat.None)
                        return null;
                    return new DepthStencilBuffer(device, pp.BackBufferWidth, pp.BackBufferHeight, pp.DepthStencilFormat,
                        (MultiSampleType)pp.MultiSampleCount, 0);
                }
                set
                {
                    State state = StateOf(device);
                    state.DepthStencilBuffer = value;
                    state.DepthStencilBufferSet = true;
                }
            }

            public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget)
            {
                device.SetRenderTarget(renderTarget);
            }

            /// <summary>Copies the back buffer (as much as fits) into the texture.</summary>
            public void ResolveBackBuffer(ResolveTexture2D resolveTarget)
            {
                PresentationParameters pp = device.PresentationParameters;
                int width = System.Math.Min(resolveTarget.Width, pp.BackBufferWidth);
                int height = System.Math.Min(resolveTarget.Height, pp.BackBufferHeight);
                Color[] pixels = new Color[width * height];
                device.GetBackBufferData(new Rectangle(0, 0, width, height), pixels, 0, pixels.Length);
                resolveTarget.SetData(0, new Rectangle(0, 0, width, height), pixels, 0, pixels.Length);
            }
        }

        extension(RenderTarget2D renderTarget)
        {
            /// <summary>In 4.0 the render target is itself the texture.</summary>
            public Texture2D GetTexture()
            {
                return renderTarget;
            }
        }
    }
}
