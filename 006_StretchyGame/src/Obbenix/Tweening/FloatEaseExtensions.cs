namespace Obbenix.Tweening
{
	public static class FloatEaseExtensions
	{
		/// <summary>
		/// Map x ∈ [0, .5) to [0, 1), and [.5, 1] to (1, 0]
		/// </summary>
		public static float Triangle(this float x)
		{
			if (x < .5f) return x * 2;
			return 2 - x * 2;
		}
		/// <summary>
		/// Maps x ∈ [0, 1) to [0, 1) using cubic smoothstep.
		/// First derivative is 0 at 0 and 1, and 1.5 at .5
		/// </summary>
		public static float SmoothStep(this float x) => x * x * (3 - 2 * x);
		public static float EaseInQuad(this float x) => x * x;
		/// <summary>
		/// Equals 1 - (1 - x)², rising fast near 0 and flattening at 1.
		/// </summary>
		public static float EaseOutQuad(this float x) => -(x * (x - 2));
		public static float EaseInOutQuad(this float x)
		{
			const float t = .5f;
			x *= 2;
			// Both halves give .5 at x = .5 and reach 1 at x = 1.
			return t * (x < 1 ? x * x : -((x - 1) * (x - 3) - 1));
		}
	}
}
