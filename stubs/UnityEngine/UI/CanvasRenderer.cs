// Stand-in for UnityEngine.CanvasRenderer: holds the colour a Graphic's cross-fades set (the tint drawn over
// the graphic's own colour). Draws nothing.
namespace UnityEngine
{
	public sealed class CanvasRenderer : Component
	{
		Color m_Color = Color.white;

		public Color GetColor()
		{
			return m_Color;
		}

		public void SetColor(Color color)
		{
			m_Color = color;
		}
	}
}
