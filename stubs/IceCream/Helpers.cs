// Stand-in for the IceCream engine's small helpers (counters, math, random numbers and the
// extension methods), with only the members 011_Zenvozo calls.
using System;
using Microsoft.Xna.Framework;

namespace IceCream
{
    /// <summary>A frame counter that counts down from its maximum to zero.</summary>
    public class IceCounter
    {
        private int _max;

        public int CurrentValue { get; private set; }

        public IceCounter(int max)
            : this(max, false)
        {
        }

        /// <summary>With startEmpty the counter starts at zero instead of its maximum.</summary>
        public IceCounter(int max, bool startEmpty)
        {
            _max = max;
            CurrentValue = startEmpty ? 0 : max;
        }

        /// <summary>Counts one down; true while the counter stands at zero.</summary>
        public bool Decrement()
        {
            if (CurrentValue > 0)
                CurrentValue--;
            return CurrentValue == 0;
        }

        public void Reset()
        {
            CurrentValue = _max;
        }

        /// <summary>Sets a new maximum and starts again from it.</summary>
        public void ResetTo(int max)
        {
            _max = max;
            CurrentValue = max;
        }

        public void Empty()
        {
            CurrentValue = 0;
        }
    }

    public static class IceMath
    {
        public static int GetEnumValuesCount(Type enumType)
        {
            return Enum.GetValues(enumType).Length;
        }

        public static int Clamp(int value, int min, int max)
        {
            return Math.Min(Math.Max(value, min), max);
        }

        public static float CosFromRadians(float radians)
        {
            return (float)Math.Cos(radians);
        }

        public static float SinFromRadians(float radians)
        {
            return (float)Math.Sin(radians);
        }
    }

    public static class Randomizer
    {
        private static readonly Random _random = new Random();

        public static float Float(float min, float max)
        {
            return min + (float)_random.NextDouble() * (max - min);
        }

        /// <summary>A whole number from min to max, both included.</summary>
        public static int Integer(int min, int max)
        {
            return _random.Next(min, max + 1);
        }
    }

    public static class IceCreamExtensions
    {
        /// <summary>True when value lies within tolerance of target.</summary>
        public static bool IsWithinValue(this float value, float target, float tolerance)
        {
            return Math.Abs(value - target) <= tolerance;
        }

        /// <summary>The direction of the vector in radians, as Atan2(Y, X).</summary>
        public static float Angle(this Vector2 vector)
        {
            return (float)Math.Atan2(vector.Y, vector.X);
        }
    }
}
