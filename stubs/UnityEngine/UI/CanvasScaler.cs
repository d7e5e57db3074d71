// Stand-in for UnityEngine.UI.CanvasScaler (Unity UI): keeps the reference resolution and scale factor.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class CanvasScaler : UIBehaviour
	{
		public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
		public float scaleFactor { get; set; } = 1f;
	}
}
