// Stand-in for UnityEngine.UI.VertexHelper and UnityEngine.UIVertex (engine not available): the
// vertices and triangle indices of a graphic, kept in lists (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public partial struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Color32 color;
        public Vector2 uv0;
        public Vector2 uv1;
    }
}

namespace UnityEngine.UI
{
    public partial class VertexHelper : System.IDisposable
    {
        private readonly List<UIVertex> m_Vertices = new List<UIVertex>();
        private readonly List<int> m_Indices = new List<int>();

        public int currentVertCount { get { return m_Vertices.Count; } }
        public int currentIndexCount { get { return m_Indices.Count; } }

        public void Clear() { m_Vertices.Clear(); m_Indices.Clear(); }
        public void AddVert(UIVertex v) { m_Vertices.Add(v); }
        public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
        {
            m_Vertices.Add(new UIVertex { position = position, color = color, uv0 = uv0, normal = Vector3.back });
        }
        public void AddTriangle(int idx0, int idx1, int idx2) { m_Indices.Add(idx0); m_Indices.Add(idx1); m_Indices.Add(idx2); }
        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = m_Vertices[i]; }
        public void SetUIVertex(UIVertex vertex, int i) { m_Vertices[i] = vertex; }
        /// <summary>
        /// Dispose only empties the two lists in this stub, and the helper keeps working
        /// afterwards; Unity's VertexHelper hands its lists back to a pool instead.
        /// </summary>
        public void Dispose() { Clear(); }
    }
}
