/*
 * Eases a float toward Target at constant per-second speeds, WarmRate when rising and CoolRate
 * when falling, and stops exactly on Target; the constructor stores both rates as absolute values.
 */
using System;

namespace Obbenix.Tweening
{
	struct AutoTweeningValue
	{
		public float CoolRate;
		public float WarmRate;
		public float Value;
		public float Target;

		public AutoTweeningValue(float initialValue, float coolRate, float warmRate)
		{
			Target = Value = initialValue;
			CoolRate = Math.Abs(coolRate);
			WarmRate = Math.Abs(warmRate);
		}

		public void Update(float deltaTime)
		{
			if (Value < Target)
			{
				Value = Math.Min(Target, Value + WarmRate * deltaTime);
			}
			else if (Value > Target)
			{
				Value = Math.Max(Target, Value - CoolRate * deltaTime);
			}
		}
	}
}
