/*
 * Holds the number of textures for tile explosions.
 */
using Obbenix.Tweening;
using Microsoft.Xna.Framework;
namespace StretchyGame
{
	static class TileExplosionInfo
	{
		public const int textureCount = 10;
	}
}
