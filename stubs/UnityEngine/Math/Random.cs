// Stand-in for UnityEngine.Random: a seeded generator, started afresh with each engine reset so runs repeat.
namespace UnityEngine
{
	public static class Random
	{
		const int Seed = 12345;
		static System.Random rng = new System.Random(Seed);

		static Random() { StandIn.Engine.Resetting += () => rng = new System.Random(Seed); }

		/// <summary>An int in [min, max): the upper bound is excluded (min when max &lt;= min).</summary>
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
		/// <summary>A float in [min, max].</summary>
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
	}
}
