// Stand-in for UnityEngine.MeshRenderer (engine): a renderer of a MeshFilter's mesh.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
