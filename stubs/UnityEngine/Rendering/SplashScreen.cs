// Stand-in for UnityEngine.Rendering.SplashScreen (the engine's start-up logo): there is none, so it is always finished.
namespace UnityEngine.Rendering
{
	public static class SplashScreen
	{
		public static bool isFinished { get { return true; } }
		public static void Begin() { }
		public static void Draw() { }
	}
}
