/*
 * Reports a fixed platform: the Xbox check returns true and the PC check false.
 */
namespace Framework
{
	public static class CPlatform
	{
		public static bool IsXbox()
		{
			return true;
		}

		public static bool IsPC()
		{
			return false;
		}

	} // Framework.CPlatform
} // Framework
