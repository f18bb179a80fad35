// Stand-in for Unity's Random: a seeded generator (deterministic after EngineStandIn.Reset).
using System;

namespace UnityEngine
{
	public static class Random
	{
		static int s_Seed = 0x5eed;
		static System.Random s_Rng = new System.Random(s_Seed);

		internal static void ResetState()
		{
			seed = 0x5eed;
		}

		public static int seed
		{
			get { return s_Seed; }
			set { s_Seed = value; s_Rng = new System.Random(value); }
		}

		public static float value { get { return (float)s_Rng.NextDouble(); } }

		public static float Range(float min, float max)
		{
			// NextDouble stays below 1, so max is never returned here, while Unity's float Range
			// includes max.
			return min + (float)s_Rng.NextDouble() * (max - min);
		}

		public static int Range(int min, int max)
		{
			if (max <= min) return min;
			return s_Rng.Next(min, max);
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				double angle = s_Rng.NextDouble() * Math.PI * 2;
				double r = Math.Sqrt(s_Rng.NextDouble());
				return new Vector2((float)(Math.Cos(angle) * r), (float)(Math.Sin(angle) * r));
			}
		}
	}
}
