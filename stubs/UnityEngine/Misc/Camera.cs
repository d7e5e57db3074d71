// Stand-in for UnityEngine.Camera: keeps its target texture; renders nothing.
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public RenderTexture targetTexture { get; set; }

		/// <summary>The enabled cameras on active objects.</summary>
		public static Camera[] allCameras { get { return FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray(); } }
		public static int allCamerasCount { get { return allCameras.Length; } }

		/// <summary>Draws the scene into targetTexture: nothing is drawn here.</summary>
		public void Render() { }
	}
}
