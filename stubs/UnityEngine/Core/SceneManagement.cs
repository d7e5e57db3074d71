// Stand-in for UnityEngine.SceneManagement: LoadScene, at the end of the frame, destroys what
// isn't DontDestroyOnLoad and runs the scene builder registered in StandIn.Engine for that name.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
		public bool isLoaded { get { return name != null; } }
	}

	public enum LoadSceneMode { Single, Additive }

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene { name = StandIn.Engine.ActiveScene }; }
		public static void LoadScene(string sceneName) { StandIn.Engine.RequestScene(sceneName); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { StandIn.Engine.RequestScene(sceneName); }
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			StandIn.Engine.RequestScene(sceneName);
			return new AsyncOperation();
		}
	}
}
