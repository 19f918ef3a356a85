// Stand-in for XNA 3.1's PresentationParameters members, GraphicsAdapter's multisample check
// and DisplayMode.RefreshRate, which MonoGame (the XNA 4.0 API) does not have. The sample
// count and depth format hand on to 4.0's MultiSampleCount and DepthStencilFormat; the swap
// effect, sample quality and refresh rate are the driver's on the desktop and are not kept.
namespace Microsoft.Xna.Framework.Graphics
{
    public enum SwapEffect
    {
        Default,
        Discard,
    }

    public enum DeviceType
    {
        Hardware,
    }

    public static class Presentation31
    {
        extension(PresentationParameters pp)
        {
            public MultiSampleType MultiSampleType
            {
                get { return (MultiSampleType)pp.MultiSampleCount; }
                set { pp.MultiSampleCount = (int)value; }
            }

            public int MultiSampleQuality
            {
                get { return 0; }
                set { }
            }

            public SwapEffect SwapEffect
            {
                get { return SwapEffect.Discard; }
                set { }
            }

            public int FullScreenRefreshRateInHz
            {
                get { return 0; }
                set { }
            }

            public bool EnableAutoDepthStencil
            {
                get { return pp.DepthStencilFormat != DepthFormat.None; }
                set
                {
                    if (!value)
                        pp.DepthStencilFormat = DepthFormat.None;
                    else if (pp.DepthStencilFormat == DepthFormat.None)
                        pp.DepthStencilFormat = DepthFormat.Depth24;
                }
            }

            public DepthFormat AutoDepthStencilFormat
            {
                get { return pp.DepthStencilFormat; }
                set { pp.DepthStencilFormat = value; }
            }
        }

        extension(GraphicsAdapter adapter)
        {
            /// <summary>Desktop GL drivers offer multisampling; the back buffer falls back where they don't.</summary>
            public bool CheckDeviceMultiSampleType(DeviceType deviceType, SurfaceFormat surfaceFormat, bool isFullScreen,
                MultiSampleType sampleType)
            {
                return true;
            }
        }

        extension(DisplayMode mode)
        {
            /// <summary>MonoGame does not report the refresh rate; desktop displays run at 60 Hz.</summary>
            public int RefreshRate
            {
                get { return 60; }
            }
        }
    }
}
