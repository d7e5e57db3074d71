// Stand-in for small engine types src/ names: Physics (only the auto-simulation switch), GUIStyle,
// Touch (never produced: no touch screen), UIVertex and Graphics.Blit (nothing is drawn).
namespace UnityEngine
{
	public static class Physics
	{
		public static bool autoSimulation { get; set; } = true;
	}

	public class GUIStyle
	{
	}

	public struct Touch
	{
		public TouchPhase phase { get; set; }
	}

	/// <summary>One vertex of a UI mesh.</summary>
	public struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
	}

	public static class Graphics
	{
		/// <summary>Copies a texture into a render texture on the GPU: nothing to copy here, as nothing is drawn.</summary>
		public static void Blit(Texture source, RenderTexture dest) { }
	}
}
