// Stand-in for UnityEngine.Mesh and ScriptableObject: assets src/ only names.
namespace UnityEngine
{
	public class Mesh : Object
	{
	}

	public class ScriptableObject : Object
	{
	}
}
