// Stand-in for UnityEngine.UI.Image (Unity UI): keeps sprite and override sprite (the override, when set,
// is the one shown and the one overrideSprite reads back). Draws nothing.
namespace UnityEngine.UI
{
	public class Image : Graphic
	{
		Sprite m_Sprite;
		Sprite m_OverrideSprite;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		public Sprite overrideSprite
		{
			get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; }
			set { m_OverrideSprite = value; }
		}
	}
}
