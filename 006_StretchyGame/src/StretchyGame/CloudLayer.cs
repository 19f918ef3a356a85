/*
 * Draws one parallax cloud layer as a chain of 29 overlapping circle sprites, plus a solid fill
 * below them. The constructor seeds the chain from the player's start position. Each later circle
 * is placed at random to the right of the one before it. Update recycles one circle per call,
 * taking it from the end that left the view and regenerating it at the other end, so the chain
 * keeps covering the view. Rebase moves the chain when the world origin shifts. DrawSprites draws
 * only the circles that overlap the view.
 */
using System;
using Obbenix.Geometry;
using Microsoft.Xna.Framework;
using Obbenix;
using Microsoft.Xna.Framework.Graphics;
namespace StretchyGame
{
	class CloudLayer
	{
		private const float CircleSpriteDrawSize = 341.33334f;
		public const float CircleRadius = 100;
		private const float MaximumRange = 228;
		private const float MinCircleRadiiShift = -0.5f;
		private const float MaxCircleRadiiShift = 0.8f;
		static readonly Rectangle baseSourceRectangle = new Rectangle(246, 246, 20, 20);
		private Color color;
		private float paralax;
		private float cloudTop;
		private float cloudBottom;
		private float nextLayerBottom;
		private const float MinCircleDistance = 50;
		private const float CoverWorldWidth = 1280;
		private const int CircleCount = 29;
		private Vector2[] circlePositions = new Vector2[CircleCount];
		public CloudLayer(Color color, float paralax, float cloudTop, float cloudBottom, float nextLayerBottom)
		{
			this.color = color;
			this.paralax = paralax;
			this.cloudTop = cloudTop;
			// Keeps the band at most MaximumRange tall: with a top of 500 and a bottom of 200, the
			// bottom becomes 272.
			this.cloudBottom = Math.Max(cloudBottom, cloudTop - MaximumRange);
			this.nextLayerBottom = nextLayerBottom;
			float pushRight = Game1.RNG.NextFloat(MinCircleRadiiShift, MaxCircleRadiiShift);
			circlePositions[0].X = ContinuousWorld.PlayerStartPosition.X - CoverWorldWidth / 2 + (pushRight - 1) * CircleRadius;
			circlePositions[0].Y = Game1.RNG.NextFloat(cloudBottom, cloudTop);
			for (int i = 1; i < CircleCount; i++)
				circlePositions[i] = RandomNextCirclePosition(circlePositions[i - 1], 1);
		}
		/// <summary>
		/// Steps one radius in the given direction, plus a shift of -0.5 to 0.8 radii, so centres
		/// end up 50 to 180 apart. The vertical move is limited so the two circles still touch, and
		/// is clipped to the band. Example: deltaX 60 gives a vertical reach of sqrt(10000 - 3600)
		/// = 80, and x moves by 160.
		/// </summary>
		private Vector2 RandomNextCirclePosition(Vector2 from, float direction)
		{
			float deltaX = Game1.RNG.NextFloat(MinCircleRadiiShift, MaxCircleRadiiShift) * direction * CircleRadius;
			float maxTodeltaY = (float)Math.Sqrt(CircleRadius * CircleRadius - deltaX * deltaX);
			float low = Math.Max(from.Y - maxTodeltaY, cloudBottom);
			float high = Math.Min(from.Y + maxTodeltaY, cloudTop);
			float y = Game1.RNG.NextFloat(low, high);
			return new Vector2(from.X + deltaX + CircleRadius * direction, y);
		}
		/// <summary>
		/// Scales the shift by the parallax factor, so that the layer keeps its place relative to
		/// the camera.
		/// </summary>
		public void Rebase(Vector2 worldDelta)
		{
			for (int i = 0; i < circlePositions.Length; i++)
				circlePositions[i] += worldDelta * paralax;
		}
		private void ShiftLeft()
		{
			// Moves every circle up one slot, which drops the rightmost circle, then builds a new
			// leftmost circle from the old first one.
			Array.Copy(circlePositions, 0, circlePositions, 1, circlePositions.Length - 1);
			circlePositions[0] = RandomNextCirclePosition(circlePositions[1], -1);
		}
		private void ShiftRight()
		{
			int length = circlePositions.Length;
			Array.Copy(circlePositions, 1, circlePositions, 0, length - 1);
			circlePositions[length - 1] = RandomNextCirclePosition(circlePositions[length - 2], 1);
		}
		public void Update(Camera camera, float seconds)
		{
			float cornerX = camera.WorldTarget.X * paralax;
			float left = cornerX - CoverWorldWidth / 2;
			float right = cornerX + CoverWorldWidth / 2;
			
			int last = circlePositions.Length - 1;
			// Tests the second circle from each end, so that one circle is always left beyond the
			// view edge. Only one shift happens per call.
			if (circlePositions[last - 1].X < right)
				ShiftRight();
			else if (circlePositions[1].X > left)
				ShiftLeft();
		}
		public void DrawSprites(Camera camera, SpriteBatch sb, Texture2D cloudBit)
		{
			float cornerX = camera.WorldTarget.X * paralax;
			float left = cornerX - CoverWorldWidth / 2;
			float right = cornerX + CoverWorldWidth / 2;
			
			int i = 0;
			for (; i < CircleCount; i++)
			{
				if (circlePositions[i].X + CircleRadius < left) continue;
				// Circles are in order of increasing X because each step to the right is at least
				// 50, so the first circle past the right edge ends the loop.
				if (circlePositions[i].X - CircleRadius > right) break;
				// Adding WorldTarget times (1 - paralax) makes the layer move slower than the
				// camera when paralax is below 1.
				WorldSprite.DrawWorld(sb, cloudBit, camera, circlePositions[i] + camera.WorldTarget * (1 - paralax), Alignment.TopCenter, 0,
				                      new Vector2(CircleSpriteDrawSize), color: color);
			}
			
			// Fills the gap from the circle tops down towards the next layer with a stretched
			// patch of the texture, but only when that gap has positive height.
			float drawTop = cloudTop - CircleSpriteDrawSize;
			float drawBottom = nextLayerBottom - CircleSpriteDrawSize + MaximumRange;
			if (drawTop > drawBottom)
			{
				float height = drawTop - drawBottom;
				WorldSprite.DrawWorld(sb, cloudBit, baseSourceRectangle, camera, new Vector2(camera.WorldTarget.X - CoverWorldWidth / 2, drawTop),
				                      Alignment.TopLeft, 0, new Vector2(CoverWorldWidth, height), color);
			}
		}
	}
}
