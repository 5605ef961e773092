// Stand-in for UnityEngine.MeshFilter (engine): holds a mesh (an own copy on first `mesh` access).
namespace UnityEngine
{
    public class MeshFilter : Component
    {
        Mesh m_Mesh = new Mesh();

        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
        public Mesh mesh { get => m_Mesh; set => m_Mesh = value; }
    }
}
