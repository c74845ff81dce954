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
    /// <summary>Collects the vertices of a UI mesh; triangles are not kept, as nothing draws them.</summary>
    public class VertexHelper
    {
        private readonly List<UIVertex> m_Verts = new List<UIVertex>();

        public int currentVertCount { get { return m_Verts.Count; } }

        public void Clear()
        {
            m_Verts.Clear();
        }

        public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
        {
            m_Verts.Add(new UIVertex { position = position, color = color, uv0 = uv0 });
        }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
        }

        public void AddUIVertexQuad(UIVertex[] verts)
        {
            for (int i = 0; i < 4; i++)
            {
                AddVert(verts[i].position, verts[i].color, verts[i].uv0);
            }
        }

        public void PopulateUIVertex(ref UIVertex vertex, int i)
        {
            vertex = m_Verts[i];
        }
    }
}
