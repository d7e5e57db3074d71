// Stand-in for UnityEngine.UI.VertexHelper and IMeshModifier (Unity UI): a list of UI vertices as a triangle
// stream (three per triangle). FillMesh stores the stream with the mesh, so a VertexHelper made from that mesh
// reads it back.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.UI
{
	public interface IMeshModifier
	{
		void ModifyMesh(Mesh mesh);
		void ModifyMesh(VertexHelper verts);
	}

	public class VertexHelper : IDisposable
	{
		static readonly ConditionalWeakTable<Mesh, List<UIVertex>> s_MeshStreams = new ConditionalWeakTable<Mesh, List<UIVertex>>();

		readonly List<UIVertex> m_Stream = new List<UIVertex>();

		public VertexHelper() { }

		public VertexHelper(Mesh m)
		{
			List<UIVertex> stored;
			if (m != null && s_MeshStreams.TryGetValue(m, out stored)) m_Stream.AddRange(stored);
		}

		public void Clear()
		{
			m_Stream.Clear();
		}

		public void AddUIVertexTriangleStream(List<UIVertex> verts)
		{
			if (verts != null) m_Stream.AddRange(verts);
		}

		/// <summary>Replaces the contents of stream with this helper's triangle stream.</summary>
		public void GetUIVertexStream(List<UIVertex> stream)
		{
			stream.Clear();
			stream.AddRange(m_Stream);
		}

		public void FillMesh(Mesh mesh)
		{
			s_MeshStreams.AddOrUpdate(mesh, new List<UIVertex>(m_Stream));
		}

		public void Dispose()
		{
			m_Stream.Clear();
		}
	}
}
