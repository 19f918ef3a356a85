using System;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Permits the definition of extension methods in types targeting the .NET Framework 2.0 (and
    /// later frameworks) but compiled with C# 3.0 or higher.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Method)]
    public sealed class ExtensionAttribute : Attribute
    {
    }

}
