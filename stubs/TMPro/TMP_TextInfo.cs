// Stand-in for TMPro.TMP_TextInfo, TMP_CharacterInfo and TMP_MeshInfo (TextMesh Pro): what a text's last mesh
// build holds: one entry per character (rich-text tags are not characters), four vertices each, in one mesh.
using UnityEngine;

namespace TMPro
{
	public struct TMP_CharacterInfo
	{
		public char character;
		/// <summary>Index of the character's first vertex (bottom-left, top-left, top-right, bottom-right).</summary>
		public int vertexIndex;
		public int materialReferenceIndex;
		public float baseLine;
	}

	public struct TMP_MeshInfo
	{
		public Vector3[] vertices;
		public Color32[] colors32;
	}

	public class TMP_TextInfo
	{
		/// <summary>The text whose build this is.</summary>
		internal TMP_Text textComponent;

		public int characterCount;
		public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
		public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[0];
	}
}
