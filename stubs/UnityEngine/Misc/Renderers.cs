// Stand-in for UnityEngine.Renderer, SkinnedMeshRenderer and MeshFilter: components src/ only names in lists.
namespace UnityEngine
{
	public class Renderer : Component
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class MeshFilter : Component
	{
	}
}
