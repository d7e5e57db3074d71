// Stand-in for UnityEngine.UI.Text (Unity UI, legacy text): keeps the string and its text settings. Draws nothing.
namespace UnityEngine.UI
{
	public class Text : Graphic
	{
		string m_Text = "";

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}

		public int fontSize { get; set; } = 14;
		public FontStyle fontStyle { get; set; }
		public TextAnchor alignment { get; set; }
		public HorizontalWrapMode horizontalOverflow { get; set; }
		public VerticalWrapMode verticalOverflow { get; set; }
	}
}
