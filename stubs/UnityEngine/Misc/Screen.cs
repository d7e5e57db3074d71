// Stand-in for UnityEngine.Screen and Resolution: a 1920x1080 display whose size SetResolution changes.
namespace UnityEngine
{
	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }

		public override string ToString() { return width + " x " + height; }
	}

	public static class Screen
	{
		static readonly Resolution[] modes = {
			new Resolution { width = 1280, height = 720 },
			new Resolution { width = 1600, height = 900 },
			new Resolution { width = 1920, height = 1080 },
		};

		static Screen() { StandIn.Engine.Resetting += Reset; }

		static void Reset()
		{
			width = 1920;
			height = 1080;
			fullScreen = true;
		}

		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		public static bool fullScreen { get; set; } = true;

		/// <summary>The display's modes, smallest first.</summary>
		public static Resolution[] resolutions { get { return (Resolution[])modes.Clone(); } }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}
}
