// Stand-in for UnityEngine.UI.Graphic (Unity UI): the base of drawable UI components. Keeps colour, material and
// raycastTarget; a cross-fade sets the CanvasRenderer's tint at once. Draws nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		static Material s_DefaultMaterial;

		Color m_Color = Color.white;
		Material m_Material;

		public virtual Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public virtual bool raycastTarget { get; set; } = true;

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		/// <summary>The CanvasRenderer every Graphic has (added when missing).</summary>
		public CanvasRenderer canvasRenderer
		{
			get
			{
				CanvasRenderer renderer = GetComponent<CanvasRenderer>();
				if (renderer == null) renderer = gameObject.AddComponent<CanvasRenderer>();
				return renderer;
			}
		}

		/// <summary>The material set, or the shared default UI material when none is.</summary>
		public virtual Material material
		{
			get
			{
				if (m_Material != null) return m_Material;
				if (s_DefaultMaterial == null)
					s_DefaultMaterial = (Material)StandIn.BlankAssets.Create(typeof(Material), "Default UI Material");
				return s_DefaultMaterial;
			}
			set { m_Material = value; }
		}

		/// <summary>Nothing is drawn, so there is nothing to rebuild.</summary>
		public virtual void SetAllDirty() { }

		/// <summary>Sets the renderer's tint to the target at once (no fade over time).</summary>
		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
		{
			CanvasRenderer renderer = canvasRenderer;
			Color current = renderer.GetColor();
			if (!useAlpha) targetColor.a = current.a;
			renderer.SetColor(targetColor);
		}
	}
}
