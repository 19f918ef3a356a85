/*
 * Holds an RGBA color as four floats meant to lie in 0..1, and converts to and from XNA colors and
 * byte channels. Constructors and setters store values as given; only the scalar multiply clamps
 * its result.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Framework{
	public struct TColor {
		//--------------------------------------------------------
		private float mRed;//0->1
		private float mGreen;
		private float mBlue;
		private float mAlpha;
		//--------------------------------------------------------
		public TColor(float red, float green, float blue) {
			mRed = red;
			mGreen = green;
			mBlue = blue;
			mAlpha = 1f;//opaco por defecto
		}
		//--------------------------------------------------------
		public TColor(float red, float green, float blue, float alpha) {
			mRed = red;
			mGreen = green;
			mBlue = blue;
			mAlpha = alpha;
		}
		//--------------------------------------------------------
		public TColor(TColor other) { 
			mRed = other.mRed;
			mGreen = other.mGreen;
			mBlue = other.mBlue;
			mAlpha = other.mAlpha;
		}
		//--------------------------------------------------------
		public TColor(Vector3 other) {
			mRed = other.X;
			mGreen = other.Y;
			mBlue = other.Z;
			mAlpha = 1f;
		}
		//--------------------------------------------------------
		public TColor(float val) {
			mRed = val;
			mGreen = val;
			mBlue = val;
			mAlpha = 1f;
		}
		//--------------------------------------------------------
		public TColor(Color xnaColor) {
			// Channels come from ToVector4, so a byte channel of 255 becomes 1.0.
			Vector4 c = xnaColor.ToVector4();
			mRed = c.X;
			mGreen = c.Y;
			mBlue = c.Z;
			mAlpha = c.W;
		}
		//--------------------------------------------------------
		private void Clamp() {
			// Forces every channel into 0..1; only operator* calls it.
			mRed = CMathUtils.Clamp(mRed, 0f, 1f);
			mGreen = CMathUtils.Clamp(mGreen, 0f, 1f);
			mBlue = CMathUtils.Clamp(mBlue, 0f, 1f);
			mAlpha = CMathUtils.Clamp(mAlpha, 0f, 1f);
		}
		//--------------------------------------------------------
		public float GetRed() {
			return mRed;
		}
		//--------------------------------------------------------
		public float GetGreen() {
			return mGreen;
		}
		//--------------------------------------------------------
		public float GetBlue() {
			return mBlue;
		}
		//--------------------------------------------------------
		public float GetAlpha() {
			return mAlpha;
		}
		//--------------------------------------------------------
		public void SetRed(float red) {
			mRed = red;
		}
		//--------------------------------------------------------
		public void SetGreen(float green) {
			mGreen = green;
		}
		//--------------------------------------------------------
		public void SetBlue(float blue) {
			mBlue = blue;
		}
		//--------------------------------------------------------
		public void SetAlpha(float alpha) {
			mAlpha = alpha;
		}
		//--------------------------------------------------------
		public byte GetRedAsByte() {
			// Truncates rather than rounds, so 0.5 gives 127, not 128. Nothing is clamped first,
			// so the channel should already be in 0..1.
			return (byte)(mRed*255);
		}
		//--------------------------------------------------------
		public byte GetGreenAsByte() {
			return (byte)(mGreen*255);
		}
		//--------------------------------------------------------
		public byte GetBlueAsByte() {
			return (byte)(mBlue*255);
		}
		//--------------------------------------------------------
		public byte GetAlphaAsByte() {
			return (byte)(mAlpha*255);
		}
		//--------------------------------------------------------
		public Color ToXnaColor() {
			return new Color(mRed, mGreen, mBlue, mAlpha);
		}
		//--------------------------------------------------------
		public static TColor operator* (TColor source, float scalar) {
			// Alpha is scaled too, then all four channels are clamped: (0.8, 0.4, 0.2, 1) * 2
			// gives (1, 0.8, 0.4, 1), and * 0.5 halves alpha to 0.5.
			TColor c;
			c = new TColor(source.mRed * scalar,
						   source.mGreen * scalar,
						   source.mBlue * scalar,
						   source.mAlpha * scalar);
			c.Clamp();
			return c;
		}
	}
}
