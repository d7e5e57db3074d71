// Stand-in for UnityEngine.UI.Navigation and ColorBlock (Unity UI): how a Selectable is navigated to its
// neighbours, and the tints of its states.
namespace UnityEngine.UI
{
	public struct Navigation
	{
		/// <summary>None: not navigable; Automatic: nearest selectable in the direction; Explicit: the set targets.</summary>
		public enum Mode { None = 0, Automatic = 3, Explicit = 4 }

		public Mode mode { get; set; }
		public Selectable selectOnUp { get; set; }
		public Selectable selectOnDown { get; set; }
		public Selectable selectOnLeft { get; set; }
		public Selectable selectOnRight { get; set; }
	}

	public struct ColorBlock
	{
		public Color normalColor { get; set; }
		public Color highlightedColor { get; set; }
		public Color pressedColor { get; set; }
		public Color disabledColor { get; set; }
		public float colorMultiplier { get; set; }
		public float fadeDuration { get; set; }

		/// <summary>The tints a new Selectable starts with.</summary>
		internal static ColorBlock defaultColorBlock
		{
			get
			{
				ColorBlock block = new ColorBlock();
				block.normalColor = new Color(1f, 1f, 1f, 1f);
				block.highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f);
				block.pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f);
				block.disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f);
				block.colorMultiplier = 1f;
				block.fadeDuration = 0.1f;
				return block;
			}
		}
	}
}
