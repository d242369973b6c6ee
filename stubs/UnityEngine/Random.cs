// Stand-in for UnityEngine.Random (deterministic: a seeded System.Random, so runs repeat).
using System;

namespace UnityEngine
{
	public static class Random
	{
		const int DefaultSeed = 12345;

		static System.Random s_Rng = new System.Random(DefaultSeed);

		// Setting reseeds. Reading hands out a fresh seed and reseeds with it, so that setting the
		// read value back later carries on the same sequence (the game saves and restores it).
		public static int seed
		{
			get
			{
				int s = s_Rng.Next(int.MinValue, int.MaxValue);
				s_Rng = new System.Random(s);
				return s;
			}
			set => s_Rng = new System.Random(value);
		}

		/// <summary>A fresh engine draws the same numbers again.</summary>
		internal static void Reset() { s_Rng = new System.Random(DefaultSeed); }

		// 0..1, both ends included.
		public static float value => (float)(s_Rng.Next(0, 16777217) / 16777216.0);

		// min..max, both ends included.
		public static float Range(float min, float max) => min + (max - min) * value;

		// min included, max excluded; min when they are equal; (max, min] when min > max.
		public static int Range(int min, int max)
		{
			if (min == max)
				return min;
			if (min < max)
				return (int)((long)min + (long)(s_Rng.NextDouble() * ((long)max - min)));
			return (int)((long)min - (long)(s_Rng.NextDouble() * ((long)min - max)));
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (p.sqrMagnitude <= 1f)
						return p;
				}
			}
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				while (true)
				{
					Vector2 p = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
					if (p.sqrMagnitude <= 1f)
						return p;
				}
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 p = insideUnitSphere;
					float m = p.magnitude;
					if (m > 1e-4f)
						return p / m;
				}
			}
		}

		public static Quaternion rotation
		{
			get
			{
				// Uniform random unit quaternion from three uniforms.
				double u1 = s_Rng.NextDouble(), u2 = s_Rng.NextDouble() * 2 * Math.PI, u3 = s_Rng.NextDouble() * 2 * Math.PI;
				double a = Math.Sqrt(1 - u1), b = Math.Sqrt(u1);
				return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
			}
		}
	}
}
