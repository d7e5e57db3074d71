// The scenes the player builds: the objects the scripts look up by name, with the components they get.
using UnityEngine;

namespace Player
{
	public static class Scenes
	{
		public static void BuildSplashScene()
		{
		}

		public static void BuildNovelScene()
		{
		}
	}
}
