// Stand-in for the Unity 4 engine's UnityEngine.Random, drawn from one System.Random.
namespace UnityEngine
{
	public static class Random
	{
		private static int currentSeed = System.Environment.TickCount;
		private static System.Random generator = new System.Random(currentSeed);

		// min to max, both inclusive.
		public static float Range(float min, float max)
		{
			return min + (float)generator.NextDouble() * (max - min);
		}

		// min inclusive, max exclusive; min when max is not above min.
		public static int Range(int min, int max)
		{
			if (max <= min)
				return min;
			return generator.Next(min, max);
		}
	}
}
