// Stand-in for UnityEngine.Time: every frame advances a fixed 1/60 s, scaled by timeScale;
// real time advances by the same unscaled step, so every run is repeatable.
namespace UnityEngine
{
	public static class Time
	{
		public const float Step = 1f / 60f;
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		internal static float levelLoadTime;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;

		internal static void Reset()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = levelLoadTime = 0f;
			timeScale = 1f;
			frameCount = 0;
		}

		internal static void Advance()
		{
			frameCount++;
			unscaledDeltaTime = Step;
			unscaledTime += Step;
			deltaTime = Step * timeScale;
			time += deltaTime;
		}
	}
}
