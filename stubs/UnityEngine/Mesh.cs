// Stand-in for UnityEngine.Mesh (engine): geometry kept as its bounds and vertices.
namespace UnityEngine
{
    /// <summary>
    /// Only the vertices and bounds are stored; Unity's triangles, normals and UVs have no
    /// counterpart here.
    /// </summary>
    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];

        public Bounds bounds { get; set; } = new Bounds(Vector3.zero, Vector3.one);
        public Vector3[] vertices
        {
            get => (Vector3[])m_Vertices.Clone();
            set { m_Vertices = (Vector3[])value.Clone(); RecalculateBounds(); }
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }
    }
}
