// Stand-in for TMPro.TextAlignmentOptions and TMPro.TMP_VertexDataUpdateFlags (TextMesh Pro), the members src/ names.
using System;

namespace TMPro
{
	public enum TextAlignmentOptions
	{
		TopLeft = 257,
		Top = 258,
		BottomLeft = 1025,
		Bottom = 1026,
	}

	[Flags]
	public enum TMP_VertexDataUpdateFlags
	{
		None = 0,
		Colors32 = 16,
	}
}
