// Stand-in for Unity's UnityEngine.Random (not Unity's code).
using System;

namespace UnityEngine
{
	public static class Random
	{
		private static int _seed = Environment.TickCount;
		private static System.Random _rng = new System.Random(_seed);

		public static int seed
		{
			get { return _seed; }
			set
			{
				_seed = value;
				_rng = new System.Random(value);
			}
		}

		public static void InitState(int seed)
		{
			Random.seed = seed;
		}

		public static float value { get { return (float)_rng.NextDouble(); } }

		public static int Range(int min, int max)
		{
			if (min == max)
			{
				return min;
			}
			return min < max ? _rng.Next(min, max) : max + 1 + _rng.Next(0, min - max);
		}

		/// <summary>
		/// Unity's float Range includes max; here max comes only through float rounding.
		/// </summary>
		public static float Range(float min, float max)
		{
			return min + (float)_rng.NextDouble() * (max - min);
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				double angle = _rng.NextDouble() * Math.PI * 2.0;
				double r = Math.Sqrt(_rng.NextDouble());
				return new Vector2((float)(Math.Cos(angle) * r), (float)(Math.Sin(angle) * r));
			}
		}
	}
}
