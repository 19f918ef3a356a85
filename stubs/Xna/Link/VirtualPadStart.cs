// Compiled into every program (Directory.Build.targets): before Main, hooks the virtual pad and
// the window focus of stubs/Xna/Input/VirtualPad.cs into MonoGame's SDL.
using System.Runtime.CompilerServices;

namespace Microsoft.Xna.Framework.Input
{
    static class VirtualPadStart
    {
        [ModuleInitializer]
        internal static void Start() => VirtualPad.StartIfAsked();
    }
}
