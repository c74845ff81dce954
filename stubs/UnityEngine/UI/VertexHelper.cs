// Stand-in for the Unity engine: UnityEngine.UIVertex and UnityEngine.UI.VertexHelper, the mesh a graphic builds.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>One vertex of a UI mesh.</summary>
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector2 uv0;
    }
}

namespace UnityEngine.UI
{
    /// <summary>Collects the vertices and triangle indices of a UI mesh.</summary>
    public class VertexHelper
    {
        private readonly List<UIVertex> m_Verts = new List<UIVertex>();
        private readonly List<int> m_Indices = new List<int>();

        public int currentVertCount { get { return m_Verts.Count; } }

        public int currentIndexCount { get { return m_Indices.Count; } }

        public void Clear()
        {
            m_Verts.Clear();
            m_Indices.Clear();
        }

        public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
        {
            m_Verts.Add(new UIVertex { position = position, color = color, uv0 = uv0 });
        }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            m_Indices.Add(idx0);
            m_Indices.Add(idx1);
            m_Indices.Add(idx2);
        }

        public void AddUIVertexQuad(UIVertex[] verts)
        {
            int start = currentVertCount;
            for (int i = 0; i < 4; i++)
            {
                AddVert(verts[i].position, verts[i].color, verts[i].uv0);
            }
            AddTriangle(start, start + 1, start + 2);
            AddTriangle(start + 2, start + 3, start);
        }

        public void PopulateUIVertex(ref UIVertex vertex, int i)
        {
            vertex = m_Verts[i];
        }

        // One vertex per triangle corner, in index order.
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int i in m_Indices)
            {
                stream.Add(m_Verts[i]);
            }
        }
    }
}
