/*
 * Defines the attribute that the C# compiler puts on extension methods, so that their syntax
 * compiles in this project.
 */
namespace System.Runtime.CompilerServices
{
	[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Method)]
	public sealed class ExtensionAttribute : Attribute
	{
		public ExtensionAttribute()
		{
		}
	}
}
