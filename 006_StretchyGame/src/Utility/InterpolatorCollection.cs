/*
 * Pools interpolators, advances the live ones on each Update and then has the pool clean up, using
 * IsActive to tell live entries apart. Create takes an entry from the pool and resets it with new
 * values. Update and Create both lock the pool, so they do not interleave.
 */
using System;
using Microsoft.Xna.Framework;

namespace Utility
{
	public sealed class InterpolatorCollection
	{
		readonly Pool<Interpolator> interpolators =
		        new Pool<Interpolator>(10, i => i.IsActive);

		public void Update(GameTime gameTime)
		{
			lock (interpolators)
			{
				// Only the first ValidCount entries are updated. CleanUp runs after the loop, so
				// indices stay fixed while iterating.
				for (int i = 0; i < interpolators.ValidCount; ++i)
				{
					interpolators[i].Update(gameTime);
				}

				interpolators.CleanUp();
			}
		}

		public Interpolator Create(float start, float end, Action<Interpolator> step,
		                           Action<Interpolator> completed)
		{
			// Defaults to a length of 1.0 and a linear scale.
			return Create(start, end, 1.0f, InterpolatorScales.Linear, step, completed);
		}

		public Interpolator Create(float start, float end, float length,
		                           Action<Interpolator> step,
		                           Action<Interpolator> completed)
		{
			return Create(start, end, length, InterpolatorScales.Linear, step, completed);
		}

		public Interpolator Create(float start, float end, float length,
		                           InterpolatorScaleDelegate scale,
		                           Action<Interpolator> step,
		                           Action<Interpolator> completed)
		{
			lock (interpolators)
			{
				var interpolator = interpolators.New();
				interpolator.Reset(start, end, length, scale, step, completed);
				return interpolator;
			}
		}
	}
}
