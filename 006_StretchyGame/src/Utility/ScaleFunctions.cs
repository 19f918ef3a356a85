/*
 * Declares a delegate that maps a float progress value to a float result.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Obbenix.Tweening;
namespace Utility
{
	public delegate float InterpolatorScaleDelegate(float progress);
}
