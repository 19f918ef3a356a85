namespace Obbenix.Tweening
{
	/// <summary>
	/// Maps floats between a range and the unit interval, e.g. 0.5 mapped to (10, 20) gives 15,
	/// and 15 mapped from (10, 20) gives 0.5.
	/// </summary>
	public static class FloatMapExtensions
	{
		/// <summary>
		/// Takes x from [0, 1] to [start, end], extrapolating outside.
		/// </summary>
		public static float MapTo(this float x, float start, float end) => start + x * (end - start);
		public static float MapTo(this float x, Range range) => x.MapTo(range.start, range.end);

		/// <summary>
		/// Takes x from [start, end] to [0, 1], extrapolating outside.
		/// </summary>
		public static float MapFrom(this float x, float start, float end) => (x - start) / (end - start);
		public static float MapFrom(this float x, Range range) => x.MapFrom(range.start, range.end);

		/// <summary>
		/// Holds x within [0, 1].
		/// </summary>
		public static float Clamp(this float x) => x < 0 ? 0 : x > 1 ? 1 : x;

		/// <summary>
		/// Leaves x in [0, 1] as it is and turns anything outside off, to 0.
		/// </summary>
		public static float ClampOff(this float x) => x.IsBetween(0, 1) ? x : 0;

		/// <summary>
		/// True when x lies between the two bounds, both included, in either order.
		/// </summary>
		public static bool IsBetween(this float x, float start, float end) =>
			start <= end ? start <= x && x <= end : end <= x && x <= start;
		public static bool IsBetween(this float x, Range range) => x.IsBetween(range.start, range.end);
	}
}
