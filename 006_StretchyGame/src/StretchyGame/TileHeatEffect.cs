/*
 * Draws a circle texture that grows out from a point over a clip box, inside one alpha-blended
 * SpriteBatch pass.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Obbenix.Geometry;
using Obbenix.Tweening;
using System;
using Utility;
namespace StretchyGame
{
	static class TileHeatEffect
	{
		public static void Draw(Texture2D mipCircle, SpriteBatch sb, Camera camera, Vector2 radiateFrom, AABB clip,
		                        float textureSize, float textureUseSize, float time, Color color)
		{
			// Finds the farthest corner of the clip box, using squared distances until the single
			// square root, so that at time 1 the circle reaches every corner.
			float maxDistance = Vector2.DistanceSquared(clip.CartesTL, radiateFrom);
			maxDistance = Math.Max(maxDistance, Vector2.DistanceSquared(clip.CartesTR, radiateFrom));
			maxDistance = Math.Max(maxDistance, Vector2.DistanceSquared(clip.CartesBR, radiateFrom));
			maxDistance = Math.Max(maxDistance, Vector2.DistanceSquared(clip.CartesBL, radiateFrom));
			maxDistance = (float)Math.Sqrt(maxDistance);
			float radius = maxDistance * time;
			// Draws only when the circle's used square overlaps the clip. The square is scaled by
			// textureUseSize, while the drawn sprite is scaled by textureSize.
			AABB clipAround = AABB.CreateBySize(radiateFrom, radius * textureUseSize * 2);
			if (AABB.Intersect(ref clip, ref clipAround, out AABB drawArea))
			{
				sb.Begin(SpriteBlendMode.AlphaBlend);
				WorldSprite.DrawWorldClipped(sb, mipCircle, camera, AABB.CreateBySize(radiateFrom, radius * textureSize * 2), drawArea, color);
				sb.End();
			}
		}
	}
}
