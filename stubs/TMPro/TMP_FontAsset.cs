// Stand-in for TMPro.TMP_FontAsset (TextMesh Pro): a named font asset with its (blank) material. Holds no glyphs.
using UnityEngine;

namespace TMPro
{
	public class TMP_FontAsset : Object
	{
		Material m_Material;

		/// <summary>The font's own material (blank, named after the font), made when first asked for.</summary>
		internal Material material
		{
			get
			{
				if (m_Material == null)
					m_Material = (Material)StandIn.BlankAssets.Create(typeof(Material), name + " Material");
				return m_Material;
			}
		}
	}
}
