// Stand-in for the engine's Mathf and Random.
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;

		public static float Sin(float f) => (float)Math.Sin(f);
		public static float Cos(float f) => (float)Math.Cos(f);
		public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
		public static float Pow(float f, float p) => (float)Math.Pow(f, p);
		public static float Abs(float f) => Math.Abs(f);
		public static float Min(float a, float b) => a < b ? a : b;
		public static float Floor(float f) => (float)Math.Floor(f);

		// Halves go to the even neighbour, as in the engine.
		public static int RoundToInt(float f) => (int)Math.Round(f);

		// Moves by at most maxDelta degrees along the shorter way round.
		public static float MoveTowardsAngle(float current, float target, float maxDelta)
		{
			float delta = (target - current) % 360f;
			if (delta < 0f)
				delta += 360f;
			if (delta > 180f)
				delta -= 360f;
			if (Math.Abs(delta) <= maxDelta)
				return target;
			return current + Math.Sign(delta) * maxDelta;
		}
	}

	public static class Random
	{
		static readonly System.Random rng = new System.Random();

		// Both ends can come out.
		public static float Range(float min, float max) => min + (max - min) * (float)(rng.Next() / (double)(int.MaxValue - 1));

		// max is never returned unless it equals min; with min > max the result lies in (max, min].
		public static int Range(int min, int max)
		{
			if (min < max)
				return rng.Next(min, max);
			if (min > max)
				return (int)(min - rng.NextInt64((long)min - max));
			return min;
		}
	}
}
